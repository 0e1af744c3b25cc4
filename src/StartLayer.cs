/*
 * Runs the start menu. Start finds UI objects by scene name, wires the button handlers, resets the
 * current score, shows the stored highest score and asks the UnityCallJava bridge for a banner.
 * Each mode button stores its mode in the persistent GameData, resets the revive count and current
 * score in PlayerPrefs, sends a tap event and loads that mode's scene. The settings button toggles
 * a panel open and shut with tweens, and Update checks for Escape every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class StartLayer : MonoBehaviour
{
    private Button m_startBtnLevel;
    private Button m_startBtnEndless;
    private Button m_settingBtn;
    private Button m_skinBtn;
    private Button m_shareBtn;
    private Button m_helpBtn;
    private Button m_soundBtn;
    private Text m_scoreTxt;
    /// <summary>
    /// Starts false, so the first settings click runs the opening branch.
    /// </summary>
    private bool m_isSetBgopen;
    [SerializeField]
    public float m_rotateTime = 0.2f;
    private GameObject m_setBg;
    private Image m_iamge;

    private void Start()
    {
        //开始按钮
        m_startBtnLevel = GameObject.Find("StartBtnLevel").GetComponent<Button>();
        m_startBtnLevel.onClick.AddListener(OnStartBtnLevelClick);
        
        m_startBtnEndless = GameObject.Find("StartBtnEndless").GetComponent<Button>();
        m_startBtnEndless.onClick.AddListener(OnStartBtnEndlessClick);

        //设置按钮
        m_settingBtn = GameObject.Find("SettingBtn").GetComponent<Button>();
        m_settingBtn.onClick.AddListener(OnSettingBtnClick);
        m_setBg = GameObject.Find("SetBg");
        
        //重置
        PlayerPrefs.SetInt("CurSorce",0);
        //显示最高分数
        m_scoreTxt = GameObject.Find("Score").GetComponent<Text>();
        // Concatenating with string.Empty turns the int into text. The key reads as 0 when nothing
        // is stored.
        m_scoreTxt.text = string.Empty +  PlayerPrefs.GetInt("HightestScore",0);

        //打开banner
        UnityCallJava.Instance.openAd("banner");
    }
    private void Update()
    {
        getKeyboardEcs();
    }

    private void OnStartBtnLevelClick()
    {
        // The mode is written to the object that survives LoadScene, so the next scene can read
        // it.
        GameData.Instance.m_gameMode = GameData.GameMode.LevelMode;
        PlayerPrefs.SetInt("ReviveCount", 0);
        PlayerPrefs.SetInt("CurSorce", 0);
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_home", "start");
        SceneManager.LoadScene("MainScene");
    }

    private void OnStartBtnEndlessClick()
    {
        GameData.Instance.m_gameMode = GameData.GameMode.EndlessMode;
        PlayerPrefs.SetInt("ReviveCount", 0);
        PlayerPrefs.SetInt("CurSorce", 0);
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_home", "start");
        SceneManager.LoadScene("EndlessScene");
    }

    private void OnSettingBtnClick()
    {
        RectTransform btnRect = m_settingBtn.GetComponent<RectTransform>();
        RectTransform bgRect = m_setBg.GetComponent<RectTransform>();
        // Closing turns the button back to 0 degrees and shrinks the panel's X scale to 0. Opening
        // scales it to 1 and turns the button 180 degrees. Both take m_rotateTime seconds, 0.2 by
        // default.
        if (m_isSetBgopen)
        {
            btnRect.DORotate(new Vector3(0, 0, 0), m_rotateTime);
            bgRect.DOScaleX(0, m_rotateTime);
            m_isSetBgopen = false;
        } else
        {
            bgRect.DOScaleX(1, m_rotateTime);
            btnRect.DORotate(new Vector3(0, 0, 180), m_rotateTime);
            m_isSetBgopen = true;
        }
    }

    private void OnSkinBtnClick()
    {
    }

    private void OnShareBtnClick()
    {
    }

    private void OnHelpBtnClick()
    {
    }


    private void getKeyboardEcs()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape calls Application.Quit only in the Windows editor. On Android or iPhone it
            // asks the bridge for its exit prompt, and on other platforms it does nothing.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                Application.Quit();
            }
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                UnityCallJava.Instance.openExitGame();
            }

        }
    }


}
