/*
 * Builds and sends the game's account and payment HTTP calls to the address held in the server
 * list's APITW entry, and routes each answer back to the UI and the script layer. Helper methods
 * assemble a parameter string, either query text starting with '?' or a form body for payment, and
 * encrypt or hash parts of it with the game key and IV. They then hand it to SendRequest, which
 * picks the endpoint and the callback by request type. Every callback hides the loading dialog
 * that SendRequest showed, and callbacks that read a StatusCode treat "0000" as success. The
 * product id of the latest order is kept in a static field between the order request and its
 * callback.
 */
using System;
using System.Linq;
using System.Net;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using BestHTTP;
using Game;
using Game.Data;
using Game.UI;
using Game.Logic;

public class APIScriptHelper
{
    /// <summary>
    /// Product id of the most recent SendRequestCreateOrder call, read back by
    /// OnRequestFinishedCreateOrder; a second order sent before the first answers replaces it.
    /// </summary>
    public static string m_strGUID = string.Empty;
    private static APIScriptHelper _Instance = null;

    /// <summary>
    /// Created on first access and then reused; the instance holds no fields of its own, so it only
    /// groups the non-static methods.
    /// </summary>
    public static APIScriptHelper Instance
    {
        get
        {
            if (APIScriptHelper._Instance == null)
            {
                APIScriptHelper._Instance = new APIScriptHelper();
            }
            return APIScriptHelper._Instance;
        }
    }

    /// <summary>
    /// Percent-encodes every UTF-8 byte, not only reserved characters, writing lowercase hex via
    /// Convert.ToString(byte, 16): "A" (0x41) gives "%41" and "é" (0xC3 0xA9) gives "%c3%a9".
    /// </summary>
    public static string UrlEncode(String str)
    {
        StringBuilder sb = new StringBuilder();
        byte[] byStr = System.Text.Encoding.UTF8.GetBytes(str);
        for (int i = 0; i < byStr.Length; i++)
        {
            sb.Append(@"%" + Convert.ToString(byStr[i], 16));
        }

        return (sb.ToString());
    }

    // AES加密
    public static string AesEncrypt(string str, string Key, string IV)
    {
        // The key is the SHA-256 of the key text as UTF-16, which gives 32 bytes and so AES-256;
        // the IV is the MD5 of the IV text as UTF-16, which gives the 16 bytes AES needs. The
        // plaintext itself is UTF-8, and the provider's default mode and padding apply.
        AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();
        Byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);
        AES.Key = sha256.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Key));
        AES.IV = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(IV));
        string strResult = "";
        MemoryStream mStream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(mStream, AES.CreateEncryptor(), CryptoStreamMode.Write);
        cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
        // FlushFinalBlock writes the padded last block; reading mStream before it would lose the
        // tail of the ciphertext.
        cStream.FlushFinalBlock();
        strResult = System.Convert.ToBase64String(mStream.ToArray());
        // The Base64 output is then percent-encoded byte by byte, so '+', '/' and '=' survive as
        // query text.
        strResult = UrlEncode(strResult);
        return strResult;
    }

    public static string GetMD5(string Original)
    {
        // Returns the 16-byte digest as 32 uppercase hex digits, with BitConverter's dashes
        // removed.
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] a = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Original));
        return BitConverter.ToString(a).Replace("-", string.Empty);
    }        

    public bool IsRegexMatch(string strIn)
    {
        // True only for 6 to 16 ASCII letters or digits: "abc12" fails on length and "abc_123"
        // fails on the underscore.
        return Regex.IsMatch(strIn, @"^[a-zA-Z0-9]{6,16}$");
    }

    public string GetUserIP()
    {
        // Resolves the local host name and returns its first IPv4 address as text, or null when it
        // has none; callers concatenate the result, so null becomes an empty "IP=" value.
        return Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(a => a.AddressFamily.ToString().Equals("InterNetwork"))?.ToString();
    }

    public void SendRequest(eAPIRequestType type, string strParam)
    {
        // Without an address there is no request and nothing to wait for: the loading dialog is
        // shown only for a request that will answer and hide it.
        APITWData pAPITWData = ServerListManager.Instance.APITW;
        if (string.IsNullOrEmpty(pAPITWData.m_UrlName))
        {
            Debug.Log("SendRequest: no apitw address in the server list");
            return;
        }
        DlgBase<LoadingDialog, LoadingDialogData>.singleton.SetVisible(true, "");
        Debug.Log("SendRequest: Url " + pAPITWData.m_UrlName);
        Debug.Log("SendRequest: Param " + strParam);
        HTTPRequest request = null;
        // Each type maps to a path appended directly to m_UrlName, followed by the caller's query
        // string, e.g. base + "CreateMember" + "?GameID=..."; these branches use the library's
        // default method.
        if (type == eAPIRequestType.eRequestType_Random)
        {
            request = HTTPManager.SendRequest(pAPITWData.m_UrlName + "RandomMember" + strParam,
            OnRequestFinishedRandom);
        }
        else if (type == eAPIRequestType.eRequestType_Create)
        {
            request = HTTPManager.SendRequest(pAPITWData.m_UrlName + "CreateMember" + strParam,
            OnRequestFinishedCreate);
        }
        else if (type == eAPIRequestType.eRequestType_Login)
        {
            request = HTTPManager.SendRequest(pAPITWData.m_UrlName + "Login" + strParam,
            OnRequestFinishedLogin);
        }
        else if (type == eAPIRequestType.eRequestType_Edit)
        {
            request = HTTPManager.SendRequest(pAPITWData.m_UrlName + "EditPassword" + strParam,
            OnRequestFinishedEdit);
        }
        else if (type == eAPIRequestType.eRequestType_CreateOrder)
        {
            // The order call is a POST but still carries its parameters in the URL query, with no
            // body.
            request = HTTPManager.SendRequest(pAPITWData.m_UrlName + "CreateOrder" + strParam, HTTPMethods.Post,
            OnRequestFinishedCreateOrder);

        }
        else if (type == eAPIRequestType.eRequestType_GoToPay)
        {
            
            Debug.Log("new");
            // Payment goes as a form POST: the address has no query, and strParam, which has no
            // leading '?', is sent as the UTF-8 body, so its values must already be
            // percent-encoded.
            Uri serverUri = new Uri(pAPITWData.m_UrlName + "GoToPay");
            request = new HTTPRequest(serverUri, HTTPMethods.Post, OnRequestFinishedGoToPay);
            request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
            request.RawData = Encoding.UTF8.GetBytes(strParam);
            request.Send();
        }
    }

    public void SendRequestCreate(string id, string strPW, 
        int platformID)
    {
        // Query order is GameID, then the AES-encrypted account JSON as Data, then the client IP.
        string strParam = "?";
        APITWData pAPITWData = ServerListManager.Instance.APITW;
        strParam += "GameID=" + pAPITWData.m_GameID.ToString() + "&";

        JsonData data = new JsonData();
        JsonData.Script_SetData(data, "Account", id);
        JsonData.Script_SetData(data, "Password", strPW);
        // PlatformID is stored as text, so platform 3 goes into the JSON as "3" rather than 3.
        JsonData.Script_SetData(data, "PlatformID", platformID.ToString());
        string sJson = data.ToJson();

        // AesEncrypt already percent-encodes its Base64, so the value can be placed into the query
        // as is.
        string strContents = AesEncrypt(sJson, pAPITWData.m_GameKey, pAPITWData.m_GameIV);
        strParam += "Data=" + strContents + "&";

        strParam += "IP=" + GetUserIP();

        SendRequest(eAPIRequestType.eRequestType_Create, strParam);
    }

    public void SendRequestEdit(string id, string strPW, string passwordNew,
        int platformID)
    {
        // Same layout as SendRequestCreate with NewPassword added, but no IP parameter is sent and
        // Data ends the query.
        string strParam = "?";
        APITWData pAPITWData = ServerListManager.Instance.APITW;
        strParam += "GameID=" + pAPITWData.m_GameID.ToString() + "&";

        JsonData data = new JsonData();
        JsonData.Script_SetData(data, "Account", id);
        JsonData.Script_SetData(data, "Password", strPW);
        JsonData.Script_SetData(data, "NewPassword", passwordNew);
        JsonData.Script_SetData(data, "PlatformID", platformID.ToString());
        string sJson = data.ToJson();

        string strContents = AesEncrypt(sJson, pAPITWData.m_GameKey, pAPITWData.m_GameIV);
        strParam += "Data=" + strContents;

        SendRequest(eAPIRequestType.eRequestType_Edit, strParam);
    }

    public void SendRequestCreateOrder(string strGUID)
    {
        string strParam = "?";
        APITWData pAPITWData = ServerListManager.Instance.APITW;
        strParam += "Account=" + LJUser.Instance.token_for_business + "&";
        strParam += "PlatformID=" + LJUser.Instance.PlatformID + "&";
        strParam += "Product=" + strGUID + "&";
        strParam += "GameID=" + pAPITWData.m_GameID.ToString() + "&";
        // ServerNo falls back to 0 when the current login server name is not found in the server
        // list.
        ushort nServerID = 0;
        Game.Data.ServerInfo pServerData = Game.Data.ServerListManager.Instance.FindServerByName(Login.Instance.ServerId);
        if (pServerData != null)
        {
            nServerID = pServerData.Id;
        }
        strParam += "ServerNo=" + nServerID.ToString() + "&";
        strParam += "IP=" + GetUserIP() + "&";

        // The Key digest is the MD5 of game key, account token, platform id, product id, game id,
        // server number, APK id and IV, concatenated without separators; reordering any part or
        // formatting a number differently yields a different Key.
        string toMD5String = pAPITWData.m_GameKey;
        toMD5String += LJUser.Instance.token_for_business;
        toMD5String += LJUser.Instance.PlatformID;
        toMD5String += strGUID.ToString();
        toMD5String += pAPITWData.m_GameID.ToString();

        toMD5String += nServerID.ToString();
        toMD5String += pAPITWData.m_APKID;
        toMD5String += pAPITWData.m_GameIV;

        string md5 = GetMD5(toMD5String);
        Debug.Log("SendRequestCreateOrder MD5: " + md5);
        strParam += "Key=" + md5 + "&";
        strParam += "APKID=" + pAPITWData.m_APKID;

        // Stored just before sending, so the callback can hand the product id to the script
        // together with the order number.
        m_strGUID = strGUID;              
        SendRequest(eAPIRequestType.eRequestType_CreateOrder, strParam);
    }

    public void SendRequestGoToPayGoogle(string originalJson)
    {        
        string strParam = "";
        APITWData pAPITWData = ServerListManager.Instance.APITW;
        // Reads fields from the purchase JSON; int.Parse and long.Parse throw when purchaseState
        // or purchaseTime is not numeric text, and nothing is sent then.
        JsonData gJson = JsonMapper.ToObject(originalJson);
        object iGoogleOrderId = gJson["orderId"];
        string orderId = string.Empty;
        if (iGoogleOrderId != null)
        {
            orderId = iGoogleOrderId.ToString();
        }
        else
        {
            // When orderId reads as null, a fixed placeholder order id is sent instead.
            orderId = "sjtest";
        }
        int purchaseState = int.Parse(gJson["purchaseState"].ToString());
        string purchaseToken = gJson["purchaseToken"].ToString();
        string developerPayload = gJson["developerPayload"].ToString();
        string productId = gJson["productId"].ToString();
        string packageName = gJson["packageName"].ToString();
        long purchaseTime = long.Parse(gJson["purchaseTime"].ToString());

        // developerPayload doubles as OrderNo, and PayType 1 marks this Google path (the iOS path
        // sends 2).
        strParam += "OrderNo=" + developerPayload + "&";
        strParam += "PayType=1" + "&";

        JsonData data = new JsonData();
        JsonData.Script_SetData(data, "purchaseState", purchaseState);
        JsonData.Script_SetData(data, "purchaseToken", purchaseToken);
        // orderId is written as text unless that text came out empty, in which case the raw JSON
        // value is written.
        if (!string.IsNullOrEmpty(orderId))
        {
            JsonData.Script_SetData(data, "orderId", orderId);
        }
        else
        {
            JsonData.Script_SetData(data, "orderId", iGoogleOrderId);
        }
        JsonData.Script_SetData(data, "productId", productId);
        JsonData.Script_SetData(data, "packageName", packageName);
        JsonData.Script_SetData(data, "purchaseTime", purchaseTime);
        JsonData.Script_SetData(data, "developerPayload", developerPayload);
        
        string sJson = data.ToJson();
        Debug.Log("SendRequestGoToPayGoogle Json: " + sJson);

        // The rebuilt JSON, not originalJson itself, is percent-encoded into the form body; fields
        // of the purchase not copied above are dropped.
        sJson = UrlEncode(sJson);
        strParam += "Contents=" + sJson + "&";

        strParam += "IP=" + GetUserIP(); ;        

        SendRequest(eAPIRequestType.eRequestType_GoToPay, strParam);
    }

    public string EncodeBase64(string code_type, string code)
    {
        string encode = "";
        // Encoding.GetEncoding runs outside the try, so an unknown encoding name still throws;
        // only a failure inside the conversion returns the input unchanged. Example: ("utf-8",
        // "hi") gives "aGk=".
        byte[] bytes = Encoding.GetEncoding(code_type).GetBytes(code);
        try
        {
            encode = Convert.ToBase64String(bytes);
        }
        catch
        {
            encode = code;
        }
        return encode;
    }

    public void SendRequestGoToPayIOS(string orderID, string transaction)
    {
        string strParam = "";
        APITWData pAPITWData = ServerListManager.Instance.APITW;
        // orderID is placed in the form body without encoding, while the receipt text goes through
        // UrlEncode; PayType 2 marks the iOS path.
        strParam += "OrderNo=" + orderID + "&";
        strParam += "PayType=2" + "&";

        string encodeTransaction = UrlEncode(transaction);
        encodeTransaction = encodeTransaction.Replace("%a%", "%"); //似乎对转义处理有Bug, 需要手动处理
        strParam += "Contents=" + encodeTransaction + "&";
        strParam += "IP=" + GetUserIP(); ;

        SendRequest(eAPIRequestType.eRequestType_GoToPay, strParam);
    }

    public bool IsRequestSuccess(HTTPResponse response)
    {
        // Returns false for a missing response as well as for a non-success status, logging which
        // one; on success the body text is logged.
        if (response != null)
        {
            if (response.IsSuccess)
            {
                Debug.Log("response success:" + response.DataAsText);
                return true;
            }
            else
            {
                Debug.Log(string.Format("response failed!!! statuscode:{0}" ,response.StatusCode));
            }
        }
        else
        {
            Debug.Log("response failed is null!!!");
        }
        return false;
    }

    public void OnRequestFinishedRandom(HTTPRequest originalRequest, HTTPResponse response)
    {
        DlgBase<LoadingDialog, LoadingDialogData>.singleton.SetVisible(false, "");

        // These defaults survive a failed request: the script is still called, with an empty
        // account and password and platform 1, so an empty account is what the script receives on
        // failure.
        string account = string.Empty;
        string passwordMD5 = string.Empty;
        int platformID = 1;
        if (IsRequestSuccess(response))
        {            
            Debug.Log("response success in Random!!!");

            JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
            account = jsonData["Account"].ToString();
            passwordMD5 = jsonData["Password"].ToString();
            platformID = int.Parse(jsonData["PlatformID"].ToString());
        }
        ScriptInstanceState.Instance.CallFunction3("ScriptMain", "OnRequestRandomSuccess", account, passwordMD5,platformID);
    }

    public void OnRequestFinishedCreate(HTTPRequest originalRequest, HTTPResponse response)
    {                
        DlgBase<LoadingDialog, LoadingDialogData>.singleton.SetVisible(false, "");
        // On HTTP failure only the log records it; the script is called only for status "0000",
        // and any other status shows the server's Message as fly text when it is not empty.
        if (IsRequestSuccess(response))
        {
            Debug.Log("response success in Create!!!");

            JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
            string account = jsonData["Account"].ToString();
            string passwordMD5 = jsonData["Password"].ToString();
            int platformID = int.Parse(jsonData["PlatformID"].ToString());
            string statusCode = jsonData["StatusCode"].ToString();
            string message = jsonData["Message"].ToString();
            // Time must parse as an integer even though only the status and message decide what
            // happens; a non-numeric value throws before the status check.
            int time = int.Parse(jsonData["Time"].ToString());

            if (statusCode == "0000") //成功        
            {
                ScriptInstanceState.Instance.CallFunction3("ScriptMain", "OnRequestCreateSuccess", account, passwordMD5, platformID);
            }
            else
            {
                if (!string.IsNullOrEmpty(message))                
                    DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(message);
            }            
        }
    }

    public void OnRequestFinishedLogin(HTTPRequest originalRequest, HTTPResponse response)
    {
        DlgBase<LoadingDialog, LoadingDialogData>.singleton.SetVisible(false, "");
        // Only the loading dialog and the log react to a login answer; its body is not parsed.
        if (IsRequestSuccess(response))
        {
            Debug.Log("response success in Login!!!");

            
        }
    }

    public void OnRequestFinishedEdit(HTTPRequest originalRequest, HTTPResponse response)
    {
        DlgBase<LoadingDialog, LoadingDialogData>.singleton.SetVisible(false, "");
        // Parses the same fields as the create answer, so a non-numeric PlatformID or Time throws;
        // no script call or message follows for any status.
        if (IsRequestSuccess(response))
        {
            Debug.Log("response success in Edit!!!");

            JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
            string account = jsonData["Account"].ToString();
            string passwordMD5 = jsonData["Password"].ToString();
            int platformID = int.Parse(jsonData["PlatformID"].ToString());
            string statusCode = jsonData["StatusCode"].ToString();
            string message = jsonData["Message"].ToString();
            int time = int.Parse(jsonData["Time"].ToString());

            if (statusCode == "0000")//成功        
            {
                
            }
        }
    }

    public void OnRequestFinishedCreateOrder(HTTPRequest originalRequest, HTTPResponse response)
    {
        DlgBase<LoadingDialog, LoadingDialogData>.singleton.SetVisible(false, "");
        if (IsRequestSuccess(response))
        {
            Debug.Log("response success in CreateOrder!!!");

            JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
            string orderID = jsonData["OrderNo"].ToString();
            String statusCode = jsonData["StatusCode"].ToString();
            string message = jsonData["Message"].ToString();

            if (statusCode == "0000")//成功        
            {
                // The script receives the server's OrderNo and the product id saved by
                // SendRequestCreateOrder.
                ScriptInstanceState.Instance.CallFunction2("ScriptMain", "OnRequestCreateOrderSuccess", orderID, m_strGUID);
            }
            else
            {
                if(!string.IsNullOrEmpty(message))
                    DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(message);
            }
        }
    }

    public void OnRequestFinishedGoToPay(HTTPRequest originalRequest, HTTPResponse response)
    {
        DlgBase<LoadingDialog, LoadingDialogData>.singleton.SetVisible(false, "");
        if (IsRequestSuccess(response))
        {
            Debug.Log("response success in GoToPay!!!");

            JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
            string statusCode = jsonData["StatusCode"].ToString();
            string message = jsonData["Message"].ToString();

            // Success passes the server message to the script; any other status shows the message
            // and passes the status code to the failure handler, so both outcomes reach the script
            // whenever the HTTP call itself succeeded.
            if (statusCode == "0000")//成功        
            {
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnRequestFinishedGoToPaySuccess", typeof(string), message);
            }
            else
            {
                if (!string.IsNullOrEmpty(message))
                    DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(message);
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnRequestFinishedGoToPayFailed", typeof(string), statusCode);
            }
        }
    }
    /// <summary>
    /// Builds a fixed sample in the shape of a Google purchase record; fed to
    /// SendRequestGoToPayGoogle, it would send OrderNo=444 with orderId "222", and signature, type
    /// and originalJson would be dropped.
    /// </summary>
    public string GoogleTest(){

        JsonData data = new JsonData();
        data["packageName"]="111";
        data["orderId"]="222";
        data["productId"]="333";
        data["developerPayload"]="444";
        data["purchaseToken"]="555";
        data["purchaseState"]=1;
        data["signature"]="666";
        data["type"]="777";
        data["originalJson"]="888";
        data["purchaseTime"]=1L;
        string str=data.ToJson();
        return str;
    }        
}
