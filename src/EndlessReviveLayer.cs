/*
 * Drives the revive panel after a failed run. Start hides RevivePanel, wires the free-revive, pass
 * and close buttons, and builds a looping heart pulse that stays paused. CheckReviveResult uses
 * the revive count in PlayerPrefs to either open the panel with a countdown or go straight to the
 * settle panel. While m_isOpenTimer is set, Update runs the countdown, and every exit method
 * clears that flag and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class EndlessReviveLayer : MonoBehaviour {
    private static EndlessReviveLayer _instance;
    private CanvasGroup m_reviveCG;
    private Button m_freeReviveBtn;
    private Button m_diaReviveBtn;
    private Button m_passBtn;
    private Button m_closeBtn;
    private Button m_addBtn;
    private Text m_timeTxt;
    private Text m_diaNumTxt;
    /// <summary>
    /// Seconds left on the countdown; set back to 9 whenever the panel opens and counted down to
    /// -1.
    /// </summary>
    [SerializeField]private int m_timer = 9;
    private float m_intervalTime = 1;
    private Image m_heart;
    private Image m_timerBg;
    public bool m_isOpenTimer = false;
    Sequence sequence;

    public Text m_higText;
    public Text m_curText;

    public static EndlessReviveLayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EndlessReviveLayer();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start () {
        m_reviveCG = GameObject.Find("RevivePanel").GetComponent<CanvasGroup>();
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);

        m_freeReviveBtn = GameObject.Find("freeReviveBtn").GetComponent<Button>();
        m_passBtn = GameObject.Find("passBtn").GetComponent<Button>();
        m_closeBtn = GameObject.Find("closeBtn").GetComponent<Button>();
        m_timeTxt = GameObject.Find("timer").GetComponent<Text>();
        m_timeTxt.text = m_timer.ToString();
        m_timerBg = GameObject.Find("timeBG").GetComponent<Image>();
        m_heart = GameObject.Find("heart").GetComponent<Image>();

        m_freeReviveBtn.onClick.AddListener(OnFreeReviveBtnClick);
        m_passBtn.onClick.AddListener(OnPassBtnClick);
        m_closeBtn.onClick.AddListener(OnCloseBtnClick);
        
        // SetLoops(-1) repeats the pulse forever; pausing it keeps the heart still until the
        // countdown starts playing it.
        sequence = DOTween.Sequence();
        sequence.Append(m_heart.transform.DOScale(1.3f, 0.5f))
                .Append(m_heart.transform.DOScale(1.0f, 0.5f)).SetLoops(-1);
        sequence.Pause();
    }

    // Update is called once per frame
    void Update () {
        ShowReviveLayer();
    }

    public void CheckReviveResult()
    {
        EndlessGameCtrl.Instance.m_reviveCount =  PlayerPrefs.GetInt("ReviveCount", 0);
        // With m_maxReviveCount at 1, a player who has already revived once goes straight to the
        // settle panel.
        if (EndlessGameCtrl.Instance.m_reviveCount < EndlessGameCtrl.Instance.m_maxReviveCount)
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

    void RefreshText()
    {
        m_higText.text = EndlessGameCtrl.Instance.GetHightestScore().ToString();
        m_curText.text = EndlessGameCtrl.Instance.m_score.ToString();
    }

    //倒计时
    public void ShowReviveLayer()
    {
        if (m_isOpenTimer)
        {
            sequence.Play();
            // Spins the timer background clockwise at 60 degrees per second, independent of frame
            // rate.
            m_timerBg.transform.localRotation *= Quaternion.Euler(0, 0, -60f*Time.deltaTime);
            if (m_timer >-1)
            {
                // Frame time is subtracted until a full second passes, so the shown number drops
                // once per second and takes about ten seconds to go from 9 to -1.
                m_intervalTime -= Time.deltaTime;
                if(m_intervalTime <= 0)
                {
                    m_intervalTime = 1;
                    m_timer--;
                    m_timeTxt.text = m_timer.ToString();
                }

            }

            // Running out acts like the close button; that clears m_isOpenTimer, so this branch
            // fires only once.
            if(m_timer ==-1)
            {
                m_timeTxt.text = m_timer.ToString();
                OnCloseBtnClick();
            }

        }

    }

    //展示复活界面
    public void ShowLayer()
    {
        UnityCallJava.Instance.TJCustomEvent("zltq_end", EndlessGameCtrl.Instance.m_score.ToString());
        RefreshText();
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_reviveCG, 1, true, true);
    }

    //免费复活
     void OnFreeReviveBtnClick()
    {
        // Hides the panel, opens the ad and counts the revive in PlayerPrefs; this method does not
        // call ReviveGame itself.
        m_isOpenTimer = false;
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        UnityCallJava.Instance.openAd("level_fail_mfzs");
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_revive", "video");
        EndlessGameCtrl.Instance.m_reviveCount = PlayerPrefs.GetInt("ReviveCount", 0);
        EndlessGameCtrl.Instance.m_reviveCount++;
        PlayerPrefs.SetInt("ReviveCount", EndlessGameCtrl.Instance.m_reviveCount);
    }

    //付费复活
    void OnDiaReviveBtnClick()
    {
        m_isOpenTimer = false;
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        // Resumes at once with isLooKed true, so the current score is saved and play continues.
        EndlessGameCtrl.Instance.ReviveGame(10, true);
    }

    //放弃复活
    public void OnPassBtnClick()
    {
        // Pass and close both clear the saved score and show the settle panel; only pass also
        // sends the skip event.
        PlayerPrefs.SetInt("CurSorce", 0);
        m_isOpenTimer = false;
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        EndlessSettleLayer.Instance.ShowLayer();
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_revive", "skip");
    }

    //关闭复活界面
    void OnCloseBtnClick()
    {
        PlayerPrefs.SetInt("CurSorce", 0);
        m_isOpenTimer = false;
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_reviveCG, 0, false, false);
        EndlessSettleLayer.Instance.ShowLayer();

    }

    //钻石兑换
    void OnAddBtnClick()
    {

    }

}
