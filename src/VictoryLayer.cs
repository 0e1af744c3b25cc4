using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Victory screen shown when the level's final segment is passed.
/// </summary>
public class VictoryLayer : MonoBehaviour
{
    //Singleton
    private static VictoryLayer _instance;
    private CanvasGroup m_victoryCG;
    private Button m_nextBtn;

    public static VictoryLayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VictoryLayer();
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
        m_victoryCG = GameObject.Find("VictoryPanel").GetComponent<CanvasGroup>();
        GameControll.Instance.SetLayerShowOrHide(m_victoryCG, 0, false, false);
        m_nextBtn = GameObject.Find("nextBtn").GetComponent<Button>();
        m_nextBtn.onClick.AddListener(OnNextBtnClick);
    }

    /// <summary>
    /// Victory has already saved the next level, so reloading the scene starts it.
    /// </summary>
    void OnNextBtnClick()
    {
        PlayerPrefs.SetInt("ReviveCount", 0);
        PlayerPrefs.SetInt("CurSorce", 0);
        SceneManager.LoadScene("MainScene");
    }

    public void ShowLayer()
    {
        GameControll.Instance.SetLayerShowOrHide(m_victoryCG, 1, true, true);
    }
}
