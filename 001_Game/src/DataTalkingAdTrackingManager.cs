/*
 * Forwards ad-tracking events from Unity to a Java class through Unity's Android bridge. Init must
 * run first, with the current activity and the app and channel IDs; each of the other static
 * methods names one Java static method and its arguments. Every call goes through one of two
 * helpers. They create the AndroidJavaClass on first use, cache it in jc, and log exceptions
 * instead of rethrowing them, so a failed report never reaches the caller.
 */
using UnityEngine;
using System;

public class DataTalkingAdTrackingManager
{
    /// <summary>
    /// Cached Java class handle, created lazily by the helpers and reused for every later call.
    /// </summary>
    private static AndroidJavaClass jc = null;
    private static string JavaClassName = "com.tendcloud.appcpa.TalkingDataAppCpa";
    private static AndroidJavaObject _plugin;

    public DataTalkingAdTrackingManager()
    {

    }
    /// <summary>
    /// 初始化 TalkingData Ad-Tracking SDK，只能调用一次
    /// </summary>
    /// <param name="dtID">注册时获取</param>
    /// <param name="chanelID">自定义渠道code</param>
    public static void Init(string dtID, string chanelID)
    {
        AndroidJavaClass _jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = _jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The activity comes first, then the two IDs, matching the argument order passed to the
        // Java init method.
        object[] param = new object[3] { jo, dtID, chanelID };
        CallAndroidJar("init", param);
    }
    /// <summary>
    /// 注册上报方法
    /// </summary>
    /// <param name="userID">用户账号ID</param>
    public static void OnRegister(string userID)
    {
        CallAndroidJar("onRegister", new object[1] { userID });
    }

    /// <summary>
    /// 登录上报方法
    /// </summary>
    /// <param name="userID">用户账号ID</param>
    public static void OnLogin(string userID)
    {
        CallAndroidJar("onLogin", new object[1] { userID });

    }

    /// <summary>
    /// 角色创建上报
    /// </summary>
    /// <param name="userID">用户账号ID</param>
    public static void CreateRole(string userID)
    {
        CallAndroidJar("onCreateRole", new object[1] { userID });

    }

    /// <summary>
    /// Maps 1 to 10 onto the argument-less Java methods onCustEvent1 to onCustEvent10, e.g. 3 calls
    /// onCustEvent3; any other value sends nothing.
    /// </summary>
    public static void onCustEvent(int i)
    {

        if (i == 1)
        {
            CallAndroidJarBase("onCustEvent1");
        }
        if (i == 2)
        {
            CallAndroidJarBase("onCustEvent2");
        }
        if (i == 3)
        {
            CallAndroidJarBase("onCustEvent3");
        }
        if (i == 4)
        {
            CallAndroidJarBase("onCustEvent4");
        }
        if (i == 5)
        {
            CallAndroidJarBase("onCustEvent5");
        }
        if (i == 6)
        {
            CallAndroidJarBase("onCustEvent6");
        }
        if (i == 7)
        {
            CallAndroidJarBase("onCustEvent7");
        }
        if (i == 8)
        {
            CallAndroidJarBase("onCustEvent8");
        }
        if (i == 9)
        {
            CallAndroidJarBase("onCustEvent9");
        }
        if (i == 10)
        {
            CallAndroidJarBase("onCustEvent10");
        }
    }
    public static void Pay(string userID, string orderID, int Amount, string currencyType, string payType)
    {
        // Amount is boxed as an int and passed along with the four strings in this order.
        CallAndroidJar("onOrderPaySucc", new object[5] { userID, orderID, Amount, currencyType, payType });
    }
    /// <summary>
    /// Variant for Java methods that take no arguments.
    /// </summary>
    static void CallAndroidJarBase(string methodName)
    {
        Debug.Log("CallAndroidJar:" + JavaClassName + "," + methodName);
        if (jc == null)
        {
            jc = new AndroidJavaClass(JavaClassName);
        }
        try
        {
            jc.CallStatic(methodName);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
    static void CallAndroidJar(string methodName, params object[] args)
    {
        Debug.Log("CallAndroidJar:" + JavaClassName + "," + methodName + "," + args);
        if (jc == null)
        {
            jc = new AndroidJavaClass(JavaClassName);
        }
        try
        {
            jc.CallStatic(methodName, args);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
}
