/*
 * Keeps pending Google Play purchase records in PlayerPrefs, each under a key made of the store
 * key, the current server ID and a slot index from 0 to 19. After a restart,
 * ContinuePendingTranscation hands every non-empty slot back to the script layer along with its
 * key, and the removal methods blank or delete that key. PurchaseProduct uses a shared processing
 * flag and a timestamp to drop repeated requests, and RequestProductData queries inventory only
 * for a fixed set of channel labels.
 */
using UnityEngine;
using System;
using Prime31;
using System.Text;
using Game.Platform;
using Game.UI;

public class IAP_Binding
{
    static public string iapStoreKey ="Key";
    static public string currentServerID = "";//当前服

    /// <summary>
    /// This is the slot the next SaveTranscation writes to. It always stays within 0 to 19.
    /// </summary>
    static public int nCurrentIndex = 0;


    private static float lastTranscationTime = 0;

    public static void InitIAP()
    {

    }

    /// <summary>
    /// Writes to the current slot, replacing whatever it held, then advances the slot and wraps
    /// from 19 to 0. It returns the key used, so the caller can remove that record later.
    /// </summary>
    public static string SaveTranscation(string transcationStr)
    {
        Debug.Log("SaveTranscation:" + transcationStr);

        string key = GetPendingTranscationKey( nCurrentIndex );
        if( PlayerPrefs.HasKey ( key ) )
        {
        }

        PlayerPrefs.SetString(key, transcationStr);
        nCurrentIndex++;

        if( nCurrentIndex > 19 )
            nCurrentIndex = 0;

        return key;
    }

    /// <summary>
    /// Takes back the record SaveTranscation wrote last: steps the index back by one (from 0 back
    /// to 19, the slot written before the wrap) and clears that slot, which the next save reuses.
    /// </summary>
    public static void PopTranscationKey()
    {
        nCurrentIndex = (nCurrentIndex + 19) % 20;
        RemoveStoreIAPTransaction(GetPendingTranscationKey(nCurrentIndex));
    }

    public static string GetPendingTranscationKey(int index)
    {
        // For example, "Key" plus server "s1" plus index 3 gives "Keys13". Set currentServerID
        // before saving or resuming, because a different server ID sees a different set of slots.
        return iapStoreKey + currentServerID + index;
    }

    public static void ContinuePendingTranscation()
    {
        Debug.Log("ContinuePendingTranscation");

        // The bound of 20 matches the wrap after slot 19 in SaveTranscation.
        for( int i = 0; i < 20; i++ )
        {
            string key = GetPendingTranscationKey( i );
            if( PlayerPrefs.HasKey ( key ) )
            {
                string transcationStr = PlayerPrefs.GetString(key);
                // This skips slots that RemoveStoreIAPTransaction has blanked.
                if (transcationStr != null && transcationStr != "")
                {
                    ScriptInstanceState.Instance.CallFunction2("ScriptMain", "GooglePlayPurchaseSucceededEvent", typeof(string), transcationStr, typeof(string), key);
                }
            }
        }
    }

    public static void RemoveGooglePlayTransaction(string storeKey, string purchaseToken)
    {
        RemoveStoreIAPTransaction(storeKey);
    }

    public static void RemoveStoreIAPTransaction(string storeKey)
    {
        Debug.Log("RemoveStoreIAPTransaction " + storeKey);
        // The key is blanked before it is deleted, so a key that is still present reads as empty
        // and ContinuePendingTranscation skips it.
        PlayerPrefs.SetString(storeKey, "");
        if (PlayerPrefs.HasKey(storeKey))
        {
            PlayerPrefs.DeleteKey(storeKey);
        }
    }

    private static bool hasTranscationProcessing = false;
    public static bool HasTranscationProcessing
    {
        get { return hasTranscationProcessing; }
        set { hasTranscationProcessing = value; }
    }

    public static void PurchaseProduct(string productIdentifier, string developerPayload)
    {
        // A repeat request within 10 seconds is dropped while the flag is set. For example, with
        // the flag set at t=100, a request at t=105 returns here, but one at t=111 goes through.
        // Only the setter clears the flag.
        if (hasTranscationProcessing && (Time.time - lastTranscationTime) < 10)
        {
            return;
        }
        else
        {
            hasTranscationProcessing = true;
            lastTranscationTime = Time.time;
            GoogleIAB.purchaseProduct(productIdentifier, developerPayload);
        }

    }

    public static void RestoreCompletedTransactions()
    {
    }

    public static bool CanMakePayments()
    {
        return true;
    }

    public static void RequestProductData(string[] productIdentifiers)
    {
        try
        {
            // Any other channel label makes no query at all.
            if (Interface.Instance.GetChannelLabel() == "Ini3" ||
                Interface.Instance.GetChannelLabel() == "KOREAN1" ||
                Interface.Instance.GetChannelLabel() == "KOREAN2" ||
                Interface.Instance.GetChannelLabel() == "taiwan" ||
                Interface.Instance.GetChannelLabel() == "taiwan1" ||
                Interface.Instance.GetChannelLabel() == "taiwan11" ||
                Interface.Instance.GetChannelLabel() == "taiwan21" ||
                Interface.Instance.GetChannelLabel() == "taiwan2" ||
                Interface.Instance.GetChannelLabel() == "taiwan3")
            {
                if (productIdentifiers.Length > 0)
                {
                    GoogleIAB.queryInventory(productIdentifiers);
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions, such as one from a null array, are logged and not rethrown.
            Debug.Log(e.ToString());
        }
    }

    public static void TestCrashInCode()
    {
        // Always throws a plain Exception.
        throw new System.Exception();
    }
}

namespace Prime31
{
    /// <summary>
    /// Holds a numeric status, the raw receipt data and a parsed StoreKitReceipt.
    /// </summary>
    public class StoreKitAppReceipt
    {
        public int status;
        public string ReceiptData;
        public StoreKitReceipt Receipt;
    }
}
