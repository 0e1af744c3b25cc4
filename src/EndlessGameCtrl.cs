/*
 * Runs the endless tower mode: it reads weight data, builds two pipe segments under the
 * GameCylinder tower, turns the tower from a mouse drag in the Windows editor or a touch drag on
 * mobile, and refills a segment with weighted random ring prefabs when CreateItemsToCylinder is
 * called. Other scripts reach it through the static Instance assigned in Awake and use it to end,
 * revive or pause the run and to show or hide UI panels. Score, best score, revive count and guide
 * state are kept in PlayerPrefs, and each prefab pick uses the weight column for the current score
 * bracket.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndlessGameCtrl : MonoBehaviour
{
    private static EndlessGameCtrl _instance;
    private Text m_scoreText;
    [HideInInspector]
    public int m_score;
    [SerializeField]
    public float m_rate0 = 10;
    [SerializeField]
    public float m_rate = 1;
    private GameObject m_mainCylinder;
    public GameObject[] m_prefabsPool;
    public GameObject[] m_safePrefabs;
    public GameObject m_CylinderPrefab;
    private GameObject cylinder01;
    private GameObject cylinder02;
    private bool isRotating = false;
    /// <summary>
    /// Allowed yaw angles for spawned rings, so every random rotation is a multiple of 90 degrees.
    /// </summary>
    private float[] m_angles = { 0, 90, 180, 270 };
    /// <summary>
    /// Heights of the seven ring slots in a segment, from the top down; spawn positions add the
    /// segment's y to these, so slot 0 of a segment at 28 lands at 55.
    /// </summary>
    private float[] m_posY = { 27, 23, 19, 15, 11, 7, 3 };
    [SerializeField]
    public float m_bounceForce = 250f;
    [SerializeField]
    public float m_bounceRadius = 100f;
    [HideInInspector]
    public bool m_isGameOver = false;
    [HideInInspector]
    public bool m_isReviveGame = false;
    private int m_hightScore;
    [HideInInspector]
    public int m_breakForce = 0;
    public GameObject m_noviceGuide;
    private bool m_isCloseGuide = true;
    [SerializeField]
    public GameObject m_flutter;
    [HideInInspector]
    public XmlReader.EndlessData[] m_dataED = null;
    [SerializeField]
    public float m_breakPointY = -0.5f;
    public int m_maxReviveCount = 1;
    public int m_reviveCount = 0;
    public float m_cylinderDistance = 28f;            //两个水管间距
    public Material m_sectorMaterial;
    public Material m_cylinderMaterial;
    [SerializeField]
    public Color[] m_colors;
    [HideInInspector]
    public int m_clearColorID;
    [HideInInspector]
    public float m_failedPos = 0.0f;
    [HideInInspector]
    public float  m_revivePos = 0.0f;
    [HideInInspector]
    public GameObject m_failedCylinder;
    public GameObject m_moveSign;

    /// <summary>
    /// Returns the component stored in Awake; the revive and settle layers call through this, so
    /// they rely on this object's Awake having run first.
    /// </summary>
    public static EndlessGameCtrl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EndlessGameCtrl();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    //=================================================================================

    // Use this for initialization
    void Start()
    {

        m_scoreText = GameObject.Find("ScoreText").GetComponent<Text>();

        m_mainCylinder = GameObject.Find("GameCylinder");

        // Resumes from the score saved under CurSorce; ReviveGame keeps it on a revive, and the
        // revive and settle layers set it to 0 when a run ends.
        m_score = PlayerPrefs.GetInt("CurSorce", 0);
        m_scoreText.text = m_score.ToString();


        //读取游戏数据
        ReadGameData();

        //初始化创建水管
        initPrefabsRandom(0);
        // The second segment sits m_cylinderDistance above the first and only gets a tag, no
        // rings; both calls need ReadGameData to have filled m_dataED first, because picking a
        // prefab reads it.
        initPrefabsRandom(m_cylinderDistance);

        //获取创建的游戏水管
        cylinder01 = GameObject.FindGameObjectWithTag("Cylinder0");
        // These tag lookups only work after the two initPrefabsRandom calls, which set the tags.
        cylinder02 = GameObject.FindGameObjectWithTag("Cylinder1");

        //读取存档
        m_hightScore = PlayerPrefs.GetInt("HightestScore", 0);

        AudioManger.Instance.SetAudioMute();

        // A stored 0, or no stored value, means the guide was never finished, so it is shown; the
        // first real drag later stores 1.
        int isGuide = PlayerPrefs.GetInt("IsNoviceGuide", 0);
        if (isGuide == 0)
        {
            OpenNoviceGuide();
        }

        // The revive layer compares this count with m_maxReviveCount to decide whether to offer a
        // revive.
        m_reviveCount = PlayerPrefs.GetInt("ReviveCount", 0);
    }

    // Update is called once per frame
    void Update()
    {
        m_scoreText.text = m_score.ToString();

        // Writes the new best score to PlayerPrefs in the same frame that the live score passes
        // it.
        FlushHightestScore();

        IsCompleteNoviceGuide();

        getKeyboardEcs();
    }

    /// <summary>
    /// The platform picks the input: mouse drag only in the Windows editor, touch only on Android
    /// and iOS; on any other platform the tower does not turn.
    /// </summary>
    private void FixedUpdate()
    {
        //按键控制旋转
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            RotateCylinder();
        }
        //触屏控制旋转
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OnTouchRotateObject();
        }


    }

    //==========================================================================

    //旋转水管
    void RotateCylinder()
    {
        float x = Input.GetAxis("Mouse X");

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
            // A dead zone of 0.1 ignores small mouse jitter, and the first real drag also
            // dismisses the guide.
            if (x > 0.1 || x < -0.1)
            {
                if (!m_isCloseGuide)
                {
                    PlayerPrefs.SetInt("IsNoviceGuide", 1);
                    CloseNoviceGuide();
                }

                if (m_mainCylinder)
                {
                    // rotX and rotZ are quaternion components, not Euler angles; they stay 0 while
                    // the tower turns only about its Y axis.
                    float rotX = m_mainCylinder.transform.rotation.x;
                    float rotZ = m_mainCylinder.transform.rotation.z;
                    // Negated so the tower turns against the mouse motion: x = 0.5 with m_rate0 =
                    // 10 gives -5 degrees this step.
                    float rotY = 0 - x * m_rate0;
                    m_mainCylinder.transform.Rotate(new Vector3(rotX, rotY, rotZ));
                }
            }

        }
    }

    //触屏旋转
    void OnTouchRotateObject()
    {
        // Touch rotation stops once the game is over; the mouse path has no such check.
        if (m_isGameOver) return;

        if (Input.touchCount > 0)
        {
            Touch touch0 = Input.GetTouch(0);
            if (touch0.phase == TouchPhase.Moved && m_mainCylinder)
            {
                Vector2 delta = Input.GetTouch(0).deltaPosition;
                float rotX = m_mainCylinder.transform.rotation.x;
                float rotZ = m_mainCylinder.transform.rotation.z;
                // Dividing by the screen width keeps the turn independent of resolution: a
                // 108-pixel drag on a 1080-wide screen with m_rate 1 turns -0.1 degrees.
                float rotY = -delta.x * m_rate / Screen.width;
                m_mainCylinder.transform.Rotate(new Vector3(rotX, rotY, rotZ));
            }
        }
    }

    //初始化创建水管
    void initPrefabsRandom(float y)
    {
        // Spawns a segment under the tower. Only the segment at y 0 is filled, and its topmost
        // slot always takes an unrotated safe prefab, so the first ring never comes from the
        // weighted pool.
        GameObject cylinder = Instantiate(m_CylinderPrefab, new Vector3(0, y, 0), Quaternion.identity);
        cylinder.transform.SetParent(m_mainCylinder.transform);

        // Any y other than exactly 0 gives the empty Cylinder1 segment.
        if (y == 0)
        {
            cylinder.tag = "Cylinder0";

            for (int i = 0; i < m_posY.Length; i++)
            {
                //每个水管第一个扇环设置为白色
                if (i == 0)
                {
                    int n = UnityEngine.Random.Range(0, m_safePrefabs.Length);
                    GameObject safePrefab = Instantiate(m_safePrefabs[n], new Vector3(0, m_posY[i] + y, 0), Quaternion.Euler(new Vector3(-90, 0, 0)));
                    safePrefab.transform.SetParent(cylinder.transform);
                }
                else
                {
                    //按照随机权重生成下标n
                    int n = ItemIndexWithPrority();
                    // Rings are tipped -90 about X and given a random yaw; the pool index depends
                    // on the current score bracket.
                    GameObject prefab = Instantiate(m_prefabsPool[n], new Vector3(0, m_posY[i] + y, 0), Quaternion.Euler(new Vector3(-90, m_angles[UnityEngine.Random.Range(0, m_angles.Length)], 0)));
                    prefab.transform.SetParent(cylinder.transform);
                }
            }
        }
        else
        {
            cylinder.tag = "Cylinder1";
        }
    }

    //生成X对象到当前水管下
    public void CreateItemsToCylinder(string cylinderName)
    {
        // Any name other than Cylinder0 selects the second segment.
        GameObject spawnCylinder;
        if (cylinderName == "Cylinder0")
        {
            spawnCylinder = cylinder01;
        }
        else
        {
            spawnCylinder = cylinder02;
        }
        

        if (spawnCylinder)
        {
            //清除所有物体
            for (int i = 0; i < spawnCylinder.transform.childCount; i++)
            {
                Transform trans = spawnCylinder.transform.GetChild(i);
                // The pipe meshes and the move sign are kept; every other child is treated as an
                // old ring.
                if (trans.name == "cylinder01" || trans.name == "cylinder02" || trans.name == "moveSign(Clone)") continue;
                Debug.Log(trans.name);
                Destroy(trans.gameObject);
            }

            //创建生成新的物体
            for (int i = 0; i < m_posY.Length; i++)
            {
                int n = ItemIndexWithPrority();
                // The world y of the segment is added here, because the segment may have been
                // moved since it was created.
                GameObject prefab = Instantiate(m_prefabsPool[n], new Vector3(0, m_posY[i] + spawnCylinder.transform.position.y, 0), Quaternion.Euler(new Vector3(-90, m_angles[UnityEngine.Random.Range(0, m_angles.Length)], 0)));
                prefab.transform.SetParent(spawnCylinder.transform);
            }
        }
    }

    //物体添加随机角度
    public void RotateItemRandom(GameObject[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            // Rotate adds to each item's current rotation instead of replacing it.
            items[i].transform.Rotate(new Vector3(0, m_angles[UnityEngine.Random.Range(0, m_angles.Length)], 0));
        }
    }
    
    //复活游戏
    public void ReviveGame(int diaNum, bool isLooKed)
    {
        // diaNum is not read. isLooKed chooses between resuming with the score kept and ending the
        // run with the saved score cleared.
        if (isLooKed)
        {
            PlayerPrefs.SetInt("CurSorce", m_score);
            ContinueGame();
        }
        else
        {
            PlayerPrefs.SetInt("CurSorce", 0);
            EndlessSettleLayer.Instance.ShowLayer();
            Debug.Log("复活失败");
        }
        
    }

    //回到游戏
    private void ContinueGame()
    {
        m_isGameOver = false;

        EggMove.Instance.ReviveGame();

        // The safe ring goes 4 units above the fail height, so a fail at 11 puts it at 15. It is
        // parented to m_failedCylinder, so both values must already hold the failure point,
        // because this method only reads them.
        m_revivePos = m_failedPos + 4;
        int n = UnityEngine.Random.Range(0, m_safePrefabs.Length);
        GameObject safePrefab = Instantiate(m_safePrefabs[n], new Vector3(0, m_revivePos, 0), Quaternion.Euler(new Vector3(-90, 0, 0)));
        safePrefab.transform.SetParent(m_failedCylinder.transform);     

    }

    /*************游戏暂停与继续
     * 0:暂停; 1:继续;
     * 原理：通过设置Time.timeScale为0来实现暂停功能。
          * 1:继续*/
    public void SetGameStatue(int timeScale)
    {
        // Any int is accepted: 0 pauses, 1 resumes, and other values scale time.
        Time.timeScale = timeScale;
    }

    //游戏Over
    public void GameOver()
    {
        m_isGameOver = true;

        // The game-over flag also stops touch rotation, and the ad check uses the same placement
        // that the free revive later opens.
        UnityCallJava.Instance.isAdReady("level_fail_mfzs");
    }

    //退出游戏
    public void QuitGame()
    {
        Application.Quit();
    }

    public int GetHightestScore()
    {
        // Reads PlayerPrefs on each call, so it reflects any update FlushHightestScore made this
        // frame.
        m_hightScore = PlayerPrefs.GetInt("HightestScore", 0);
        return m_hightScore;
    }

    //刷新HightestScore
    void FlushHightestScore()
    {
        int hightScore = PlayerPrefs.GetInt("HightestScore", 0);
        if (m_score > hightScore)
        {
            PlayerPrefs.SetInt("HightestScore", m_score);
        }
    }

    /// <summary>
    /// The alpha is an int, so callers can only fully show or fully hide the panel.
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
    /// On mobile the guide closes on the first touch drag, even if the game is over.
    /// </summary>
    void IsCompleteNoviceGuide()
    {
        if (m_isCloseGuide)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                PlayerPrefs.SetInt("IsNoviceGuide", 1);
                CloseNoviceGuide();
            }
        }
    }

    //+号特效
    public void CreatFlutter(string sorce)
    {
        // Reparented under Fullter and moved to local (0, 20). It scales to 1 over 0.3 s while a
        // parallel tween lifts it to y 350, then it rises to y 500 over 0.2 s and is destroyed.
        GameObject flutter = Instantiate(m_flutter, new Vector3(320, 606.4f, 0), Quaternion.identity);
        flutter.transform.SetParent(GameObject.Find("Fullter").transform);
        flutter.transform.localPosition = new Vector3(0, 20, 0);

        flutter.transform.GetComponent<Text>().text = sorce;

        flutter.transform.DOLocalMoveY(350, 0.3f);

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(flutter.transform.DOScale(1f, 0.3f));                                      //放大
        mySequence.Append(flutter.transform.DOLocalMoveY(500, 0.2f).OnComplete(() => {              //上升并销毁
            Destroy(flutter);
        }));
    }

    private void getKeyboardEcs()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape, which is also the Android back button, leaves for StartScene from anywhere
            // in the run.
            SceneManager.LoadScene("StartScene");
        }
        
    }

    private void ReadGameData()
    {
        m_dataED = GameData.Instance.m_dataED;

        // These are shared material assets, so the colors change on every renderer that uses them.
        m_sectorMaterial.color = Color.black;
        m_cylinderMaterial.color = Color.white;
    }

    //根据随机权重返回物体在对象池的下标
    int ItemIndexWithPrority()
    {
        //读取配置文件的m_dataED的长度
        int prefabNum = m_dataED.Length - 1;

        // Weights are scaled by 100, e.g. weights 5 and 3 become 500 and 300 and n is drawn from
        // 0 to 799.
        int total = ProrityToInt(prefabNum);
        int n = UnityEngine.Random.Range(0, total);

        // The bound for n is the scaled weight of the last m_dataED entry. Each earlier entry i
        // takes the range from the sum of the weights before it to the sum through it, and the
        // first range that holds n wins. With weights 2, 3 and 5, n is drawn from 0 to 499, so n =
        // 250 falls in 200–500 and returns 1.
        for (int i = 0; i < prefabNum; i++)
        {
            int start = 0;
            int end = 0;
            for (int j = 0; j <= i; j++)
            {
                end += ProrityToInt(j);
            }
            start = end - ProrityToInt(i);

            if (start <= n && n <= end)
            {
                return i;
            }
        }

        return 0;
    }

    //根据分数将消息权重返回
    int ProrityToInt(int index)
    {
        // The score bracket picks the weight column: 0–50 reads column 0, 51–120 column 1, and
        // anything above 1500 column 8, so a score of 200 reads weights[3]. A negative score
        // matches no bracket and leaves the weight at 1.
        int n = 1;

        //根据得分不同返回不同权重数
        if (m_score >= 0 && m_score <= 50)
        {
            n = m_dataED[index].weights[0] * 100;
        }
        else if (m_score > 50 && m_score <= 120)
        {
            n = m_dataED[index].weights[1] * 100;
        }
        else if (m_score > 120 && m_score <= 180)
        {
            n = m_dataED[index].weights[2] * 100;
        }
        else if (m_score > 180 && m_score <= 250)
        {
            n = m_dataED[index].weights[3] * 100;
        }
        else if (m_score > 250 && m_score <= 300)
        {
            n = m_dataED[index].weights[4] * 100;
        }
        else if (m_score > 300 && m_score <= 500)
        {
            n = m_dataED[index].weights[5] * 100;
        }
        else if (m_score > 500 && m_score <= 800)
        {
            n = m_dataED[index].weights[6] * 100;
        }
        else if (m_score > 800 && m_score <= 1500)
        {
            n = m_dataED[index].weights[7] * 100;
        }
        else if (m_score > 1500 && m_score <= 3000)
        {
            n = m_dataED[index].weights[8] * 100;
        }
        else if (m_score > 3000)
        {
            n = m_dataED[index].weights[8] * 100;
        }

        return n;
    }

}
