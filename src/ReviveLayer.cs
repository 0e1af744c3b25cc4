/*
 * Drives the revive offer after a failure. CheckReviveResult opens the panel with a countdown only
 * while the stored revive count is below GameControll's maximum, and otherwise goes straight to
 * the settle screen. Update ticks the countdown, spins the timer background and pulses the heart,
 * and the panel closes itself when the count reaches -1. Skipping or timing out clears the stored
 * score and shows SettleLayer, while the free revive button hides the panel, requests an ad and
 * records one more revive.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ReviveLayer : MonoBehaviour
{
    //Singleton
    private static ReviveLayer _instance;
    private CanvasGroup m_reviveCG;
    private Button m_freeReviveBtn;
    private Button m_diaReviveBtn;
    private Button m_passBtn;
    private Button m_closeBtn;
    private Button m_addBtn;
    private Sequence sequence;
    private Text m_timeTxt;
    private Text m_diaNumTxt;
    private Image m_heart;
    private Image m_timerBg;
    [SerializeField]
    private int m_timer = 9;
    /// <summary>
    /// Seconds left until the next countdown tick.
    /// </summary>
    private float m_intervalTime = 1;
    public bool m_isOpenTimer = false;
    public Text m_text;

    public static ReviveLayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ReviveLayer();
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
        m_reviveCG = GameObject.Find("RevivePanel").GetComponent<CanvasGroup>();
        // The panel starts hidden and ignores clicks until ShowLayer.
        GameControll.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        m_freeReviveBtn = GameObject.Find("freeReviveBtn").GetComponent<Button>();
        m_freeReviveBtn.onClick.AddListener(OnFreeReviveBtnClick);
        m_passBtn = GameObject.Find("passBtn").GetComponent<Button>();
        m_passBtn.onClick.AddListener(OnPassBtnClick);
        m_closeBtn = GameObject.Find("closeBtn").GetComponent<Button>();
        m_closeBtn.onClick.AddListener(OnCloseBtnClick);
        m_timeTxt = GameObject.Find("timer").GetComponent<Text>();
        m_timeTxt.text = m_timer.ToString();
        m_timerBg = GameObject.Find("timeBG").GetComponent<Image>();
        m_heart = GameObject.Find("heart").GetComponent<Image>();
        sequence = DOTween.Sequence();
        sequence.Append(m_heart.transform.DOScale(1.3f, 0.5f)).Append(m_heart.transform.DOScale(1f, 0.5f)).SetLoops(-1);
        // The heart pulse is built paused and plays only once the timer is open.
        sequence.Pause();
    }

    void Update()
    {
        ShowReviveLayer();
    }

    public void CheckReviveResult()
    {
        GameControll.Instance.m_reviveCount = PlayerPrefs.GetInt("ReviveCount", 0);
        // Example: with a maximum of 1, a stored count of 0 opens the offer and a count of 1 skips
        // it.
        if (GameControll.Instance.m_reviveCount < GameControll.Instance.m_maxReviveCount)
        {
            m_isOpenTimer = true;
            m_timer = 9;
            m_timeTxt.text = m_timer.ToString();
            ShowLayer();
        }
        else
        {
            OnPassBtnClick();
        }
    }
    void RefreshSlider()
    {
        // Remaining share, at least 1, e.g. 15 of 20 done gives 100 - 75 = 25.
        int precent = 100 - GameControll.Instance.m_curTarget * 100 / GameControll.Instance.m_targetCount;
        if (precent <= 1)
        {
            precent = 1;
        }
        m_text.text = "剩余：" + precent + "%";
    }

    public void ShowReviveLayer()
    {
        if (m_isOpenTimer)
        {
            sequence.Play();
            // Spins the timer background at 60 degrees per second, clockwise on screen.
            m_timerBg.transform.localRotation *= Quaternion.Euler(0, 0, -60 * Time.deltaTime);
            if(m_timer > -1)
            {
                m_intervalTime -= Time.deltaTime;
                if(m_intervalTime <= 0)
                {
                    m_intervalTime = 1;
                    m_timer--;
                    m_timeTxt.text = m_timer.ToString();
                }
            }
            // The close path clears m_isOpenTimer, so the timeout runs only once.
            if (m_timer == -1)
            {
                m_timeTxt.text = m_timer.ToString();
                OnCloseBtnClick();
            }
        }
    }
    public void ShowLayer()
    {
        UnityCallJava.Instance.TJCustomEvent("zltq_end", GameControll.Instance.m_curLevel.text);
        RefreshSlider();
        GameControll.Instance.SetLayerShowOrHide(m_reviveCG, 1, true, true);
    }

    void OnFreeReviveBtnClick()
    {
        m_isOpenTimer = false;
        GameControll.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        //广告调原生
        UnityCallJava.Instance.openAd("level_fail_mfzs");
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_revive", "video");
        // Rereads the stored count before adding one, so the saved value is always the base.
        GameControll.Instance.m_reviveCount = PlayerPrefs.GetInt("ReviveCount", 0);
        GameControll.Instance.m_reviveCount ++;
        PlayerPrefs.SetInt("ReviveCount", GameControll.Instance.m_reviveCount);

    }
    void OnDiaReviveBtnClick()
    {
        m_isOpenTimer = false;
        GameControll.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        // Resumes at once with the score kept, through GameControll.ReviveGame.
        GameControll.Instance.ReviveGame(10, true);
    }

    /// <summary>
    /// Public so CheckReviveResult can fall back to it when no revives remain.
    /// </summary>
    public void OnPassBtnClick()
    {
        PlayerPrefs.SetInt("CurSorce", 0);
        m_isOpenTimer = false;
        GameControll.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        SettleLayer.Instance.ShowLayer();
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_revive", "skip");
    }
    /// <summary>
    /// Same as skipping but without the analytics event; the countdown uses it on timeout.
    /// </summary>
    void OnCloseBtnClick()
    {
        PlayerPrefs.SetInt("CurSorce", 0);
        m_isOpenTimer = false;
        GameControll.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        SettleLayer.Instance.ShowLayer();
    }
    void OnAddBtnClick()
    {

    }
}
