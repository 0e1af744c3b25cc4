/*
 * Controls the settle panel at the end of a run. Start hides SettlePanel and wires the again and
 * home buttons, and ShowLayer fills the current and best score texts, reveals the panel and opens
 * an ad. Restarting clears ReviveCount and CurSorce before reloading EndlessScene, so the next run
 * starts at zero with its revive available again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndlessSettleLayer : MonoBehaviour {
    private static EndlessSettleLayer _instance;

    private CanvasGroup m_gameOverCG;
    private Button m_againBtn;
    private Button m_homeBtn;

    public Text m_curText;
    public Text m_higText;

    public static EndlessSettleLayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EndlessSettleLayer();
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
        
        m_gameOverCG = GameObject.Find("SettlePanel").GetComponent<CanvasGroup>();
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_gameOverCG, 0, false, false);

        m_againBtn = GameObject.Find("againBtn").GetComponent<Button>();
        m_againBtn.onClick.AddListener(OnAgainBtnClick);

        m_homeBtn = GameObject.Find("homeBtn").GetComponent<Button>();
        m_homeBtn.onClick.AddListener(OnHomeBtnClick);
        // Sent when the scene starts, not when the panel is shown, so it reports the score held at
        // load time.
        UnityCallJava.Instance.TJCustomEvent("zltq_end", EndlessGameCtrl.Instance.m_score.ToString());
    }

    //刷新文本
    void RefreshText()
    {
        m_higText.text = EndlessGameCtrl.Instance.GetHightestScore().ToString();
        m_curText.text = EndlessGameCtrl.Instance.m_score.ToString();
    }
    
    //再来一局
    void OnAgainBtnClick()
    {
        PlayerPrefs.SetInt("ReviveCount", 0);
        PlayerPrefs.SetInt("CurSorce", 0);
        SceneManager.LoadScene("EndlessScene");
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_end", "restart");
    }

    //返回首页
    void OnHomeBtnClick()
    {
        // Going home leaves CurSorce and ReviveCount as they are.
        SceneManager.LoadScene("StartScene");
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_end", "back");
    }

    void OnShareBtnClick()
    {

    }

    public void ShowLayer()
    {
        RefreshText();
        EndlessGameCtrl.Instance.SetLayerShowOrHide(m_gameOverCG, 1, true, true);
        UnityCallJava.Instance.openAd("level_fail");
    }
}
