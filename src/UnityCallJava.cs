/*
 * Bridges Unity and the Android activity by calling methods on the current activity and taking
 * string callbacks from it. The first copy to run Awake survives scene loads and becomes Instance;
 * later copies destroy themselves. Start looks up the activity, runs native init, then schedules
 * the splash ad and the StartScene load. Every forwarding method calls the Java method of the same
 * name and does nothing when no activity was found. JavaAdCallBack and AndroidAdCheck take
 * "id#name" strings and route revive results to the level or endless controllers according to
 * GameData's current mode.
 */
using UnityEngine;

public class UnityCallJava : MonoBehaviour {

    /// <summary>
    /// Static, so it outlives scene loads. The first Awake sets it, and every later copy finds it
    /// true and destroys itself.
    /// </summary>
    private static bool isExist = false;

    private static UnityCallJava _instance;

    /// <summary>
    /// Normally returns the copy registered in Awake, so callers in any scene reach the one
    /// surviving bridge.
    /// </summary>
    public static UnityCallJava Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UnityCallJava();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Keeps one bridge. For example, if a scene that holds this object loads again, the new
        // copy goes to the else branch and is destroyed, and the first copy stays registered.
        if (!isExist)
        {
            DontDestroyOnLoad(gameObject);
            isExist = true;
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    //安卓调用对象
    private AndroidJavaClass m_unityPlayer;
    /// <summary>
    /// Every forwarding method below checks this for null, so calls made before Start, or when the
    /// lookup returned null, do nothing.
    /// </summary>
    private AndroidJavaObject m_curActivity;

    // 广告ID
    public int AdResultID = 0;

    // 广告名称
    public string AdName = "defult";

    // Use this for initialization
    void Start () {

        // Reads UnityPlayer's static currentActivity. Every later Call needs a method of the same
        // name and parameter types on that activity.
        m_unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        m_curActivity = m_unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        // Runs before the scheduled calls below, so native init reaches the activity before the
        // splash ad is requested.
        AndroidNativeInit();

        // Invoke finds methods by name string, so renaming ShowSplash or ShowStartScene stops
        // these calls without a compile error. The splash opens at 0.5 s and the scene load
        // follows 0.3 s later, at 0.8 s.
        Invoke("ShowSplash", 0.5f);
        Invoke("ShowStartScene",0.8f);

    }

    // 初始化
    void AndroidNativeInit()
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("AndroidNativeInit");
            Debug.Log("AndroidNativeInit is running...");
        }
    }

    // 显示开屏
    void ShowSplash()
    {
        if (m_curActivity != null)
        {
            openAd("splash");
            Debug.Log("调用了开屏广告!");
        }
    }

    // 显示开始场景
    void ShowStartScene()
    {
        Debug.Log("游戏开始!");
        // StartScene must be in the build's scene list. This object survives the load because of
        // DontDestroyOnLoad.
        UnityEngine.SceneManagement.SceneManager.LoadScene("StartScene");
    }


    // 检查结果回调【Java调用】
    public void JavaAdCallBack(string javaParams)
    {
        // Expects "id#name". For example, "1#level_fail_mfzs" gives id 1 and name level_fail_mfzs.
        // A string without '#' makes temp[1] throw, and a non-numeric id makes int.Parse throw.
        string[] temp = javaParams.Split('#');
        int id = int.Parse(temp[0]); //广告ID
        string name = temp[1];       //广告名称
        Debug.Log("Java回调函数  JavaAdCallBack:id=" + id + "  name=" + name);
        // Only this ad name is acted on; any other name is just logged. A mode other than
        // LevelMode or EndlessMode also does nothing.
        if (name == "level_fail_mfzs") //闯关模式复活广告回调
        {
            if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
            {
                if (id == 1)  //广告点击成功
                {
                    // The count is reloaded from PlayerPrefs before the increment, so the stored
                    // total is the base. For example, a stored 2 becomes 3, which is saved and
                    // kept on the controller. Both modes share the ReviveCount key.
                    GameControll.Instance.m_reviveCount = PlayerPrefs.GetInt("ReviveCount", 0);  //提取复活次数
                    GameControll.Instance.m_reviveCount++;                                       //复活次数加1
                    PlayerPrefs.SetInt("ReviveCount", GameControll.Instance.m_reviveCount);      //保存复活次数
                    GameControll.Instance.ReviveGame(0, true);//成功复活
                }
                else
                {
                    // Any id other than 1 is treated as a failed revive.
                    GameControll.Instance.ReviveGame(0, false);//复活失败
                }
            }
            else if (GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
            {
                if (id == 1)  //广告点击成功
                {
                    EndlessGameCtrl.Instance.m_reviveCount = PlayerPrefs.GetInt("ReviveCount", 0);  //提取复活次数
                    EndlessGameCtrl.Instance.m_reviveCount++;                                       //复活次数加1
                    PlayerPrefs.SetInt("ReviveCount", EndlessGameCtrl.Instance.m_reviveCount);      //保存复活次数
                    EndlessGameCtrl.Instance.ReviveGame(0, true);//成功复活
                }
                else
                {
                    EndlessGameCtrl.Instance.ReviveGame(0, false);//复活失败
                }
            }
        }

    }

    // 广告检查回调
    public void AndroidAdCheck(string javaParams)
    {
        // Same "id#name" parsing and the same exceptions as JavaAdCallBack, but nothing is logged
        // when the name does not match.
        string[] temp = javaParams.Split('#');
        int id = int.Parse(temp[0]); //广告ID
        string name = temp[1];       //广告名称

        if (name == "level_fail_mfzs") //闯关模式复活广告回调
        {
            if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
            {
                // An id of 1 moves on to CheckReviveResult; any other id calls OnPassBtnClick
                // instead.
                if (id == 1)   //广告准备好了
                {
                    Debug.Log("Unity检查回调:广告准备好了");
                    ReviveLayer.Instance.CheckReviveResult();
                }
                else
                {
                    ReviveLayer.Instance.OnPassBtnClick();
                    Debug.Log("Unity检查回调:广告没准备好");
                }
            }
            else if (GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
            {
                if (id == 1)   //广告准备好了
                {
                    Debug.Log("Unity检查回调:广告准备好了");
                    EndlessReviveLayer.Instance.CheckReviveResult();
                }
                else
                {
                    EndlessReviveLayer.Instance.OnPassBtnClick();
                    Debug.Log("Unity检查回调:广告没准备好");
                }
            } 
        }
    }

    /// <summary>
    /// Returns nothing; it only forwards the ad name to the activity.
    /// </summary>
    public void isAdReady(string nameAd)    //播放广告前检查是否加载
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("isAdReady", nameAd);
        }
    }

    public void openAd(string nameAd)             //播放广告
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("openAd", nameAd);
        }

    }


    public void closeAd(string nameAd)               //关闭广告
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("closeAd", nameAd);
        }

    }

    public void useCDKey(string dhm)        //通过兑换码领取物品
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("useCDKey", dhm);
        }
    }

    // 判断是否领取过礼包
    public int  getGiftCtrlFlagUse(int giftId)
    {
        if (m_curActivity != null)
        {
            // Returns the Java int. When there is no activity the result is 0, which callers
            // cannot tell apart from a native 0.
            return m_curActivity.Call<int>("getGiftCtrlFlagUse", giftId);
        }
        return 0;
    }

    public void openExitGame()    //关闭游戏
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("openExitGame");
        }
    }
    public void openActivity()      //打开活动界面
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("openActivity");
        }
    }

    public void openActivityNotice()   //打开公众号界面
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("openActivityNotice");
        }
    }

    public void openRank()      //打开排行界面
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("openRank");
        }
    }

    public void openUserAgreement()     //打开玩家须知界面
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("openUserAgreement");
        }
    }

    /// <summary>
    /// The three overloads pass their arguments through Call, so the Java side needs matching
    /// signatures: (int), (int, String) and (int, int, String).
    /// </summary>
    public void orderPay(int payId)     //支付订单
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("orderPay", payId);
        }
    }
    public void orderPay(int payId, string userData)     //支付订单
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("orderPay", payId, userData);
        }
    }
    public void orderPay(int payId, int price, string userData)     //支付订单
    {
        if (m_curActivity != null) {
            m_curActivity.Call("orderPay", payId, price, userData);
        }
    }

    public bool isMoreGameBtn()          //检查是否显示更多精彩按钮
    {
        if (m_curActivity != null)
        {
            // Returns false when there is no activity.
            return m_curActivity.Call<bool>("isMoreGameBtn");
        }
        return false;
    }
    public void openMoreGame()          //打开更多精彩
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("openMoreGame");
        }
    }
    /// <summary>
    /// Both overloads need Java methods (String) and (String, String) under the same name.
    /// </summary>
    public void TJCustomEvent(string eventId)  //统计自定义事件
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("TJCustomEvent", eventId);
        }
    }
    public void TJCustomEvent(string eventId, string label)//统计自定义事件
    {
        if (m_curActivity != null)
        {
            m_curActivity.Call("TJCustomEvent", eventId, label);

        }
    }

}
