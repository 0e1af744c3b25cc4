/*
 * Runs one level of a game where an egg descends a rotating stack of platforms. On start it loads
 * the level's target count, item prefabs and colours from GameData and PlayerPrefs, then builds
 * two cylinders under the GameCylinder parent, which it turns from mouse or touch drags each
 * physics step. Platforms are picked by weighted random choice. The first cylinder is filled at
 * once, and the other is refilled through CreateItemsToCylinder whenever MoveSign moves it below
 * the first. Score, best score, level, revive count and the guide flag persist in PlayerPrefs, and
 * other layers reach this object through the static Instance stored in Awake.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameControll : MonoBehaviour
{
    //Singleton
    private static GameControll _instance;
    /// <summary>
    /// Looked up by name in Start and rewritten every frame from m_score.
    /// </summary>
    private Text m_scoreText;

    [HideInInspector]
    public int m_score = 0;

    private GameObject m_mainCylinder;
    /// <summary>
    /// Filled by InitPrefabs from m_prefabsPool using the level's item IDs; the weighted picker's
    /// indexes refer to this array.
    /// </summary>
    public GameObject[] m_prefabs;
    /// <summary>
    /// Level item IDs are 1-based indexes into this pool, and its last entry is the prefab placed
    /// as the final platform of a level.
    /// </summary>
    public GameObject[] m_prefabsPool;
    public GameObject[] m_safePrefabs;
    public GameObject m_CylinderPrefab;
    private GameObject cylinder01;
    private GameObject cylinder02;
    private bool isRotating;
    [SerializeField]
    public float m_rate0 = 10;
    [SerializeField]
    public float m_rate = 100;
    [HideInInspector]
    public bool m_isGameOver;
    [HideInInspector]
    public bool m_isReviveGame;
    private int m_hightScore;
    [HideInInspector]
    public int m_breakForce;
    /// <summary>
    /// Yaw angles an item may receive; each call picks one of the four uniformly.
    /// </summary>
    float[] m_angles = new float[] { 0, 90, 180, 270 };
    /// <summary>
    /// Heights of the seven platform slots on a cylinder, relative to its base, top to bottom in
    /// steps of 4.
    /// </summary>
    float[] m_posY = new float[] { 27, 23, 19, 15, 11, 7, 3 };
    [SerializeField]
    public float m_bounceForce = 250;
    [SerializeField]
    public float m_bounceRadius = 100;
    /// <summary>
    /// True while the guide is hidden; only OpenNoviceGuide sets it false, and only when the guide
    /// object exists.
    /// </summary>
    private bool m_isCloseGuide = true;
    public GameObject m_noviceGuide;
    [SerializeField]
    public float m_breakPointY = -0.5f;

    [SerializeField]
    public GameObject m_flutter;
    [HideInInspector]
    public XmlReader.LevelData[] m_dataLD;
    [HideInInspector]
    public XmlReader.ItemData[] m_dataID;
    public int m_maxReviveCount = 1;
    public int m_reviveCount = 0;
    [SerializeField]
    public Color[] m_colors;
    public Material m_sectorMaterial;
    public Material m_cylinderMaterial;
    [HideInInspector]
    public int m_level;
    public Text m_curLevel;
    public Text m_nextLevel;
    [HideInInspector]
    public int m_targetCount;
    [HideInInspector]
    public int m_itemColorID;
    [HideInInspector]
    public int m_clearColorID;
    [HideInInspector]
    public int m_cylinderColorID;
    public Slider m_slider;
    [HideInInspector]
    public int m_curTarget;
    [HideInInspector]
    public bool m_isVictory;
    [HideInInspector]
    public int m_maxLevel;

    [HideInInspector]
    public int m_itemCount;
    public Text m_degreeText;
    /// <summary>
    /// Y offset of the second cylinder; MoveSign moves a cylinder down by twice this value.
    /// </summary>
    public float m_cylinderDistance = 28;

    [HideInInspector]
    public float m_failedPos;
    /// <summary>
    /// ContinueGame sets this to m_failedPos + 4 and places the revive platform there.
    /// </summary>
    [HideInInspector]
    public float m_revivePos;
    [HideInInspector]
    public GameObject m_failedCylinder;

    public GameObject m_moveSign;

    /// <summary>
    /// Returns the component stored by Awake, so callers rely on Awake having run first.
    /// </summary>
    public static GameControll Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameControll();
            }

            return _instance;
        }
    }
    private void Awake()
    {
        _instance = this;
    }
    void Start()
    {
        m_scoreText = GameObject.Find("ScoreText").GetComponent<Text>();
        m_mainCylinder = GameObject.Find("GameCylinder");
        m_score = PlayerPrefs.GetInt("CurSorce", 0);
        m_scoreText.text = m_score.ToString();
        // Must run before RefreshSlider, which divides by m_targetCount and would throw
        // DivideByZeroException while it is still 0.
        ReadGameData();
        m_curLevel.text = m_level.ToString();
        m_nextLevel.text = (m_level + 1).ToString();
        RefreshSlider();
        // Cylinders go at Y 0 and Y m_cylinderDistance; the tags are set inside initPrefabsRandom,
        // so the tag lookups below must come after these calls.
        initPrefabsRandom(0);
        initPrefabsRandom(m_cylinderDistance);
        cylinder01 = GameObject.FindGameObjectWithTag("Cylinder0");
        cylinder02 = GameObject.FindGameObjectWithTag("Cylinder1");
        m_hightScore = PlayerPrefs.GetInt("HightestScore", 0);
        AudioManger.Instance.SetAudioMute();
        // The guide appears only until the stored flag becomes 1, which happens on the first drag.
        int isNovice = PlayerPrefs.GetInt("IsNoviceGuide", 0);
        if (isNovice == 0)
        {
            OpenNoviceGuide();
        }
        m_reviveCount = PlayerPrefs.GetInt("ReviveCount", 0);
        m_degreeText.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        m_scoreText.text = m_score.ToString();
        // Runs every frame, so the best score is saved as soon as the current score passes it.
        FlushHightestScore();
        RefreshSlider();
        IsCompleteNoviceGuide();
        getKeyboardEcs();
    }

    private void FixedUpdate()
    {
        // Mouse control works only in the Windows editor and touch control only on Android and
        // iOS; on any other platform the cylinder does not turn.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            RotateCylinder();
        }

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OnTouchRotateObject();
        }
    }
    public void Victory()
    {
        m_isVictory = true;
        m_curTarget = m_targetCount;
        // Advances the stored level by one unless it already equals m_maxLevel, e.g. 3 of 10
        // becomes 4 and 10 stays 10.
        int index = PlayerPrefs.GetInt("GameLevel", 1);
        if (index == m_maxLevel)
        {
            index = m_maxLevel;
            Debug.Log("congratulation! you have arrive at max level!");
        }
        else
        {
            index++;
        }
        PlayerPrefs.SetInt("GameLevel", index);//当前关卡

        VictoryLayer.Instance.ShowLayer();
    }

    void RefreshSlider()
    {
        // Integer percent, e.g. 7 of 20 gives 700 / 20 = 35; anything past 100 is clamped.
        int precent = m_curTarget * 100 / m_targetCount;
        if (precent >= 100)
        {
            precent = 100;
        }
        m_slider.value = precent;
        m_degreeText.text = "已完成：" + precent + "%";
    }

    void RotateCylinder()
    {
        float h = Input.GetAxis("Mouse X");

        if (Input.GetMouseButtonDown(0))
        {
            isRotating = true;
        }
        if (Input.GetMouseButtonUp(0))
        {
            isRotating = false;
        }
        if (isRotating)
        {
            // A dead zone of 0.1 on the axis ignores tiny mouse jitter.
            if (h > 0.1 || h < -0.1)
            {
                if (!m_isCloseGuide)
                {
                    PlayerPrefs.SetInt("IsNoviceGuide", 1);
                    CloseNoviceGuide();
                }
                if (m_mainCylinder)
                {
                    // The Y turn is -h * m_rate0, so the cylinder turns opposite to the mouse's
                    // horizontal movement.
                    m_mainCylinder.transform.Rotate(new Vector3(m_mainCylinder.transform.rotation.x, (0 - h) * m_rate0, m_mainCylinder.transform.rotation.z));
                }
            }
        }
    }

    void OnTouchRotateObject()
    {
        // Touch rotation stops after GameOver until ContinueGame clears the flag.
        if (m_isGameOver)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                if (m_mainCylinder)
                {
                    Vector2 v = Input.GetTouch(0).deltaPosition;
                    // Example: deltaPosition.x 54 on a 1080-pixel-wide screen with m_rate 100
                    // turns the cylinder by -5 degrees this step.
                    m_mainCylinder.transform.Rotate(new Vector3(m_mainCylinder.transform.rotation.x, (-v.x) * m_rate / Screen.width, m_mainCylinder.transform.rotation.z));
                }
            }
        }
    }
    /// <summary>
    /// With y equal to 0 it builds Cylinder0 with a safe platform in the top slot and a weighted
    /// item in each of the six slots below; any other y yields an empty cylinder tagged Cylinder1.
    /// </summary>
    void initPrefabsRandom(float y)
    {
        GameObject cylinder = Instantiate(m_CylinderPrefab, new Vector3(0, y, 0), Quaternion.identity);
        cylinder.transform.SetParent(m_mainCylinder.transform);
        if (y == 0)
        {
            cylinder.tag = "Cylinder0";
            for (int i = 0; i < m_posY.Length; i++)
            {
                if (i == 0)
                {
                    int index = UnityEngine.Random.Range(0, m_safePrefabs.Length);
                    GameObject safeZone = Instantiate(m_safePrefabs[index], new Vector3(0, m_posY[i] + y, 0), Quaternion.Euler(new Vector3(-90, 0, 0)));
                    safeZone.transform.SetParent(cylinder.transform);
                }
                else
                {
                    int index = ItemIndexWithPrority();
                    // Random.Range with int bounds excludes the upper bound, so m_angles.Length
                    // picks one of the four angles.
                    GameObject item = Instantiate(m_prefabs[index], new Vector3(0, m_posY[i] + y, 0), Quaternion.Euler(new Vector3(-90, m_angles[UnityEngine.Random.Range(0, m_angles.Length)], 0)));
                    item.transform.SetParent(cylinder.transform);
                }
                // Counts the safe platform too, so m_itemCount is 7 after Start.
                m_itemCount++;
                Debug.Log("已生成平台数：" + Instance.m_itemCount + "目标数：" + Instance.m_targetCount);
            }
        }
        else
        {
            cylinder.tag = "Cylinder1";
        }
    }

    /// <summary>
    /// Refills a recycled cylinder: it clears the old platforms, then places new ones at the
    /// cylinder's current height until m_itemCount reaches m_targetCount.
    /// </summary>
    public void CreateItemsToCylinder(string cylinderName)
    {
        GameObject cylinder;
        if (cylinderName == "Cylinder0")
        {
            cylinder = cylinder01;
        }
        else
        {
            cylinder = cylinder02;
        }
        if (cylinder)
        {
            // Destroy takes effect after the frame, so childCount and the child indexes stay
            // stable while this loop runs.
            for (int i = 0; i < cylinder.transform.childCount; i++)
            {
                Transform child = cylinder.transform.GetChild(i);
                // Keeps the cylinder bodies and the move sign that MoveSign just attached.
                if (child.name == "cylinder01" || child.name == "cylinder02" || child.name == "moveSign(Clone)")
                {
                    continue;
                }
                Debug.Log(child.name);
                Destroy(child.gameObject);
            }
            for (int i = 0; i < m_posY.Length; i++)
            {
                // Example: target 20 and count 18 gives a weighted item (19), then the final pool
                // prefab (20), then the loop returns, leaving the remaining slots empty.
                if (m_itemCount == m_targetCount)
                {
                    return;
                }
                if (m_itemCount == m_targetCount - 1 )
                {
                    // Uses the last pool prefab without a random yaw as the level's final
                    // platform.
                    GameObject item = Instantiate(m_prefabsPool[m_prefabsPool.Length-1], new Vector3(0, m_posY[i] + cylinder.transform.position.y, 0), Quaternion.Euler(new Vector3(-90, 0, 0)));
                    item.transform.SetParent(cylinder.transform);
                }
                else
                {
                    int index = ItemIndexWithPrority();
                    GameObject item = Instantiate(m_prefabs[index], new Vector3(0, m_posY[i] + cylinder.transform.position.y, 0), Quaternion.Euler(new Vector3(-90, m_angles[UnityEngine.Random.Range(0, m_angles.Length)], 0)));
                    item.transform.SetParent(cylinder.transform);
                }
                m_itemCount++;
            }
        }
    }

    /// <summary>
    /// Adds a random quarter-turn yaw to each item in the array.
    /// </summary>
    public void RotateItemRandom(GameObject[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].transform.Rotate(new Vector3(0, m_angles[UnityEngine.Random.Range(0, m_angles.Length)], 0));
        }
    }

    /// <summary>
    /// A true isLooKed keeps the current score and resumes play; otherwise the stored score is
    /// zeroed and the settle screen opens.
    /// </summary>
    public void ReviveGame(int diaNum, bool isLooKed)
    {
        if (isLooKed)
        {
            PlayerPrefs.SetInt("CurSorce", m_score);
            ContinueGame();
        }
        else
        {
            PlayerPrefs.SetInt("CurSorce", 0);
            SettleLayer.Instance.ShowLayer();
            Debug.Log("复活失败");
        }
    }

    void ContinueGame()
    {
        m_isGameOver = false;
        EggMove.Instance.ReviveGame();
        // The safe platform is placed 4 units above where the egg failed, on the cylinder where
        // the failure happened.
        m_revivePos = m_failedPos + 4;
        int index = UnityEngine.Random.Range(0, m_safePrefabs.Length);
        GameObject safeZone = Instantiate(m_safePrefabs[index], new Vector3(0, m_revivePos, 0), Quaternion.Euler(new Vector3(-90, 0, 0)));
        safeZone.transform.SetParent(m_failedCylinder.transform);
        // Raising both counts keeps the number of platforms still to generate unchanged, so a
        // revive does not shorten the level.
        m_itemCount++;
        m_targetCount++;
    }

    public void SetGameStatue(int timeScale)
    {
        // Integer scale, so in practice 0 pauses and 1 resumes.
        Time.timeScale = timeScale;
    }
    public void GameOver()
    {
        m_isGameOver = true;
        // Also blocks touch rotation, and asks the native side whether an ad is ready for this
        // placement string.
        UnityCallJava.Instance.isAdReady("level_fail_mfzs");
    }

    public void QuitGame()
    {

    }

    public int GetHightestScore()
    {
        m_hightScore = PlayerPrefs.GetInt("HightestScore", 0);
        return m_hightScore;
    }

    void FlushHightestScore()
    {
        int hightScore = PlayerPrefs.GetInt("HightestScore", 0);
        if (m_score > hightScore)
        {
            PlayerPrefs.SetInt("HightestScore", m_score);
        }
    }

    /// <summary>
    /// With an int alpha a layer is either fully hidden (0) or fully shown (1); the two flags
    /// decide whether it takes input.
    /// </summary>
    public void SetLayerShowOrHide(CanvasGroup CG, int aplpha, bool interactable, bool blocksRaycasts)
    {
        CG.alpha = aplpha;
        CG.interactable = interactable;
        CG.blocksRaycasts = blocksRaycasts;
    }

    void CloseNoviceGuide()
    {
        if (m_noviceGuide)
        {
            m_noviceGuide.SetActive(false);
            m_isCloseGuide = true;
        }
    }

    void OpenNoviceGuide()
    {
        if (m_noviceGuide)
        {
            m_noviceGuide.SetActive(true);
            m_isCloseGuide = false;
        }
    }

    /// <summary>
    /// The first touch drag while the guide is showing stores the flag and hides the guide.
    /// </summary>
    void IsCompleteNoviceGuide()
    {
        if (m_isCloseGuide)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                PlayerPrefs.SetInt("IsNoviceGuide", 1);
                CloseNoviceGuide();
            }
        }
    }

    /// <summary>
    /// Spawns a score pop-up under the "Fullter" object and sets its local position to (0, 20, 0).
    /// It rises to local Y 350 over 0.3 s while scaling to 1, then moves to 500 over 0.2 s and is
    /// destroyed when that move completes.
    /// </summary>
    public void CreatFlutter(string sorce)
    {
        GameObject flutter = Instantiate(m_flutter, new Vector3(320, 606.4f, 0), Quaternion.identity);
        flutter.transform.SetParent(GameObject.Find("Fullter").transform);
        flutter.transform.localPosition = new Vector3(0, 20, 0);
        flutter.transform.GetComponent<Text>().text = sorce;
        flutter.transform.DOLocalMoveY(350, 0.3f);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(flutter.transform.DOScale(1, 0.3f)).
        Append(flutter.transform.DOLocalMoveY(500, 0.2f).OnComplete(delegate ()
        {
            Destroy(flutter);
        }));
    }

    void getKeyboardEcs()
    {
        // Escape, which the Android back button also sends in Unity, returns to StartScene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene("StartScene");
        }
    }
    void ReadGameData()
    {
        m_dataLD = GameData.Instance.m_dataLD;
        m_dataID = GameData.Instance.m_dataID;
        // The highest level is the last index of m_dataID, and the stored level indexes both data
        // arrays directly.
        m_maxLevel = m_dataID.Length - 1;
        m_level = PlayerPrefs.GetInt("GameLevel", 1);
        m_targetCount = m_dataLD[m_level].targetCount;
        m_itemColorID = m_dataLD[m_level].itemColorId;
        m_clearColorID = m_dataLD[m_level].clearColorID;
        m_cylinderColorID = m_dataLD[m_level].cylinderColorID;
        // Needs m_level to be set first, because it reads that level's item list.
        InitPrefabs();
        m_sectorMaterial.color = m_colors[m_itemColorID];
        m_cylinderMaterial.color = m_colors[m_cylinderColorID];
    }
    /// <summary>
    /// Maps the level's 1-based item IDs onto the pool, e.g. ID 3 becomes m_prefabsPool[2]; entries
    /// beyond the list keep their inspector values.
    /// </summary>
    void InitPrefabs()
    {
        int m = m_dataID[m_level].items.Length;
        for (int i = 0; i < m; i++)
        {
            int id = m_dataID[m_level].items[i];
            m_prefabs[i] = m_prefabsPool[id - 1];
        }
    }
    /// <summary>
    /// Draws a number in [0, sum*100) and returns the first weight whose cumulative interval
    /// contains it. Example: weights {2,3,5} with sum 10 give intervals [0,200], [200,500] and
    /// [500,1000], so a draw of 350 returns 1 and a draw on a shared edge such as 200 goes to the
    /// lower index. A draw that matches no interval returns 1.
    /// </summary>
    int ItemIndexWithPrority()
    {
        int sum = m_dataLD[m_level].sum * 100;
        int randomNumber = UnityEngine.Random.Range(0, sum);
        int m = m_dataLD[m_level].weights.Length;
        for (int i = 0; i < m; i++)
        {
            int left;
            int right = 0;
            for (int j = 0; j <= i; j++)
            {
                right += ProrityToInt(j);
            }
            left = right - ProrityToInt(i);
            if (left <= randomNumber && randomNumber <= right)
            {
                return i;
            }
        }
        return 1;
    }
    /// <summary>
    /// Weights are scaled by 100 to match the scaled sum in ItemIndexWithPrority.
    /// </summary>
    int ProrityToInt(int index)
    {
        return m_dataLD[m_level].weights[index] * 100;
    }
}
