/*
 * Shows the end-of-run panel. It starts hidden, and ShowLayer fills in the level number and
 * completion percent from GameControll, makes the panel visible and clickable, and requests an ad.
 * Again clears the stored revive count and score and reloads MainScene, while Home returns to
 * StartScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettleLayer : MonoBehaviour
{
    //Singleton
    private static SettleLayer _instance;
    private CanvasGroup m_gameOverCG;
    private Button m_againBtn;
    private Button m_homeBtn;
    public Text m_curLevelTxt;
    public Text m_degreeTxt;

    public static SettleLayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SettleLayer();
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
        m_gameOverCG = GameObject.Find("SettlePanel").GetComponent<CanvasGroup>();
        GameControll.Instance.SetLayerShowOrHide(m_gameOverCG, 0, false, false);
        m_againBtn = GameObject.Find("againBtn").GetComponent<Button>();
        m_againBtn.onClick.AddListener(OnAgainBtnClick);
        m_homeBtn = GameObject.Find("homeBtn").GetComponent<Button>();
        m_homeBtn.onClick.AddListener(OnHomeBtnClick);
        // Set here and again in RefreshSlider, so the label matches the level on each show.
        m_curLevelTxt.text = "第" + GameControll.Instance.m_level + "关";
        UnityCallJava.Instance.TJCustomEvent("zltq_end", GameControll.Instance.m_curLevel.text);
    }

    void RefreshSlider()
    {
        m_curLevelTxt.text = "第" + GameControll.Instance.m_level + "关";
        // Capped at 99 so this panel never shows 100, e.g. 20 of 20 reads 99%.
        int precent = GameControll.Instance.m_curTarget * 100 / GameControll.Instance.m_targetCount;
        if (precent >= 100)
        {
            precent = 99;
        }
        m_degreeTxt.text = "完成：" + precent + "%";
    }

    void OnAgainBtnClick()
    {
        // Resetting the count gives the next run a fresh revive allowance.
        PlayerPrefs.SetInt("ReviveCount", 0);
        PlayerPrefs.SetInt("CurSorce", 0);
        // LoadScene finishes after the current frame, so the event call below still runs.
        SceneManager.LoadScene("MainScene");
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_end", "restart");
    }
    void OnHomeBtnClick()
    {
        SceneManager.LoadScene("StartScene");
        UnityCallJava.Instance.TJCustomEvent("zltq_tap_end", "back");
    }
    void OnShareBtnClick()
    {

    }

    public void ShowLayer()
    {
        RefreshSlider();
        GameControll.Instance.SetLayerShowOrHide(m_gameOverCG, 1, true, true);
        UnityCallJava.Instance.openAd("level_fail");
    }
}
