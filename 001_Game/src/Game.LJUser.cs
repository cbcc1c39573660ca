/*
 * Holds two plain data records: SEditorData pairs a numeric ID with a name, and LJUser keeps one
 * shared set of login and channel strings, each of which starts as an empty string until other
 * code assigns it.
 */
using System;
using UnityEngine;

public class SEditorData
{
    public uint nID = 0;       //编辑器显示编号
    public string strName = string.Empty;     //编辑器名称
    public SEditorData()
    {

    }
}

public class LJUser
{
    static private LJUser _instance = null;
    /// <summary>
    /// The object is created on the first read, and every later read returns that same object.
    /// </summary>
    static public LJUser Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LJUser();
            }
            return _instance;
        }
    }

    public string userName = String.Empty;
    public string uid = String.Empty;
    public string channelCode = String.Empty;
    public string productCode = String.Empty;
    public string SessionKey = String.Empty;
    public string channelUid = String.Empty;  //渠道要传的用户标识，后面用来做VIP玩家信息上报
    public string customParams = String.Empty;
    public string channelLabel = string.Empty;
    public string detail = string.Empty;
    public string token_for_business = String.Empty;
    //平台登录返回的id
    public string PlatformID = String.Empty;





    public LJUser()
    {

    }
}
