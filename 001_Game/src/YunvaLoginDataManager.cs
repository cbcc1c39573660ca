/*
 * Keeps the voice-chat (Yunva) login of the game's account for the scripts. The SDK's reply
 * classes queue themselves on YunVaImInterface.eventQueue from its thread; Update, run on the main
 * thread, takes them: a login reply is kept and handed to the callback the script set. Other
 * replies are logged and dropped (nothing else listens to the queue).
 */
using System;
using UnityEngine;
using YunvaIM;

public class YunvaLoginDataManager
{
    private static readonly YunvaLoginDataManager s_instance = new YunvaLoginDataManager();

    public static YunvaLoginDataManager Instance
    {
        get { return s_instance; }
    }

    // Called with each login reply; set by the script.
    public Action<ImThirdLoginResp> OnLoginResp;

    // The last login reply, null before one came or after Logout.
    public ImThirdLoginResp LoginResp { get; private set; }

    // Result 0 is a successful login.
    public bool IsLoggedIn
    {
        get { return LoginResp != null && LoginResp.result == 0; }
    }

    public void Update()
    {
        InvokeEventClass e;
        while (YunVaImInterface.eventQueue.TryDequeue(out e))
        {
            ImThirdLoginResp resp = e.dataObj as ImThirdLoginResp;
            if (e.eventType == ProtocolEnum.IM_THIRD_LOGIN_RESP && resp != null)
            {
                LoginResp = resp;
                if (OnLoginResp != null)
                    OnLoginResp(resp);
            }
            else
            {
                Debug.Log("YunvaLoginDataManager: no handler for " + e.eventType);
            }
        }
    }

    public void Logout()
    {
        LoginResp = null;
    }
}
