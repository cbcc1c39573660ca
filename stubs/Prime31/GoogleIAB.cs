// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB, GoogleIABManager,
// GoogleIABEventListener): only the members the game calls. There is no store here: billing
// always answers unpaid. Every request is answered, a frame later, by its failure event.
using System;
using UnityEngine;

namespace Prime31
{
    public static class GoogleIAB
    {
        // Google Play's "billing unavailable" response code, given with each purchase failure.
        public const int BillingUnavailable = 3;

        static string s_publicKey;
        static bool s_logging;

        public static void init(string publicKey)
        {
            s_publicKey = publicKey;
            Log("init");
            AbstractManager.sendFromNative(typeof(GoogleIABManager), "billingNotSupported", "Google Play billing is not available on this device");
        }

        public static void enableLogging(bool shouldEnable)
        {
            s_logging = shouldEnable;
        }

        public static void queryInventory(string[] skus)
        {
            Log("queryInventory " + string.Join(",", skus));
            AbstractManager.sendFromNative(typeof(GoogleIABManager), "queryInventoryFailed",
                s_publicKey == null ? "billing is not initialized" : "billing is not available");
        }

        // Never completes: the answer is always purchaseFailedEvent.
        public static void purchaseProduct(string sku, string developerPayload)
        {
            Log("purchaseProduct " + sku);
            AbstractManager.sendFromNative(typeof(GoogleIABManager), "purchaseFailed",
                "purchase of " + sku + " not completed: billing is not available");
        }

        static void Log(string what)
        {
            if (s_logging) Debug.Log("GoogleIAB: " + what);
        }
    }

    // Receives the plug-in's messages and raises them as events.
    public class GoogleIABManager : AbstractManager
    {
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<string> queryInventoryFailedEvent;
        // The error text and Google Play's response code.
        public static event Action<string, int> purchaseFailedEvent;

        static GoogleIABManager()
        {
            initialize(typeof(GoogleIABManager));
        }

        public void billingNotSupported(string error) { billingNotSupportedEvent?.Invoke(error); }
        public void queryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
        public void purchaseFailed(string error) { purchaseFailedEvent?.Invoke(error, GoogleIAB.BillingUnavailable); }
    }

    // Logs the billing events while it is enabled.
    public class GoogleIABEventListener : MonoBehaviour
    {
        void OnEnable()
        {
            GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailed;
            GoogleIABManager.purchaseFailedEvent += purchaseFailed;
        }

        void OnDisable()
        {
            GoogleIABManager.billingNotSupportedEvent -= billingNotSupported;
            GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailed;
            GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
        }

        void billingNotSupported(string error) { Debug.Log("billingNotSupportedEvent: " + error); }
        void queryInventoryFailed(string error) { Debug.Log("queryInventoryFailedEvent: " + error); }
        void purchaseFailed(string error, int response) { Debug.Log("purchaseFailedEvent: " + error + ", response " + response); }
    }
}
