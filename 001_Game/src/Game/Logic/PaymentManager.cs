/*
 * A singleton that sends charge requests down one of two paths based on the platform interface,
 * keeps App Store transaction receipts in memory and in an XML file, and turns SDK and platform
 * callbacks into log lines or on-screen messages. The receipt list is the shared state:
 * ReadReceiptFromDisk replaces it from the file, HandleTransactionMessage appends to it and
 * rewrites the whole file, and Reset empties it. Update walks the list every ten minutes of real
 * time and passes each receipt to BackSendReceiptAPPStore. Every file and parse error is caught
 * and logged rather than thrown.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.UI;
using Game.Platform;
using System;
using Game.Startup;
using System.Security;
using Mono.Xml;
using System.IO;

namespace Game.Logic
{
    internal class PaymentManager
    {
        /// <summary>
        /// Relative path, resolved through AssetBundleManager.GetWritePath by both the read and the
        /// save methods, so the two always use the same file.
        /// </summary>
        private const string _receiptsFileName = "config/user/userreceipt.xml";
        /// <summary>
        /// Created eagerly when the type initializes; the private constructor means this is the
        /// only instance.
        /// </summary>
        private static readonly PaymentManager _instance = new PaymentManager();
        private static readonly log4net.ILog _G_LOG = log4net.LogManager.GetLogger(typeof(PaymentManager));
        /// <summary>
        /// Realtime timestamp of Update's last receipt pass; starting at 0 means the first pass can
        /// only happen after 600 seconds of app run time.
        /// </summary>
        private float _lastCheckActivated = 0f;
        /// <summary>
        /// Realtime timestamp of the last charge PaySDKCN accepted, used for its 3-second throttle.
        /// </summary>
        private float _lastTriggerTime = 0f;
        private bool m_bFirstTimes;

        public static PaymentManager Instance
        {
            get { return PaymentManager._instance; }
        }

        /// <summary>
        /// Backed by m_bFirstTimes, which the constructor sets to true; nothing else in this class
        /// reads it.
        /// </summary>
        public bool IsEnabled
        {
            get { return m_bFirstTimes; }
            set { m_bFirstTimes = value; }
        }

        /// <summary>
        /// Receipts waiting to be sent. The read, save, transaction, reset and Update methods all
        /// work on this one list.
        /// </summary>
        private List<PaymentReceipt> m_lEntersGameDatas = new List<PaymentReceipt>();

        private PaymentManager()
        {
            IsEnabled = true;
        }

        public void Charge(uint cash)
        {           
            // Builds that are not App Store builds return right after the SDK path, so CanPay is
            // only checked for App Store builds.
            if (!Game.Platform.Interface.Instance.IsAppStoreVersion())
            {
                Game.Platform.Interface.Instance.GetSDKPlatform();
                PaySDKCN(cash);
                return;
            }

            if (Game.Platform.Interface.Instance.CanPay())
            {
                // The cast from uint wraps in an unchecked context, so a cash above int.MaxValue
                // arrives as a negative number.
                PayAppStore((int)cash);
            }
            else
            {
                DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Pay_DisableWarning"));
            }
        }

        public void Init()
        {
        }

        public void Refresh()
        {
            // Reloading clears the in-memory list first, so any receipt that was never saved is
            // dropped here.
            ReadReceiptFromDisk();
            Game.Platform.Interface.Instance.CanPay();
        }

        public void HandleDebugMessage(string notifyString)
        {
            if (string.IsNullOrEmpty(notifyString))
            {
                _G_LOG.Error("OnMessageDebug: notifyString is NULL");
            }
            else
            {
                _G_LOG.ErrorFormat("OnMessageDebug: {0}!", notifyString);
            }
        }

        public void HandleNotifyMessage(string notifyString)
        {
            if (string.IsNullOrEmpty(notifyString))
            {
                _G_LOG.Error("OnMessageNotify: notifyString is NULL");
            }
            else
            {
                _G_LOG.ErrorFormat("OnMessageNotify: {0}!", notifyString);
                // Unlike HandleDebugMessage, a non-empty notify text is shown to the player as
                // well as logged.
                DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(notifyString);
            }
        }

        public void HandleTransactionMessage(string transactionString)
        {
            _G_LOG.ErrorFormat("OnMessageTransaction: {0}!", transactionString);

            try
            {
                // Expects "productId|||receipt|||transactionId"; for example "p1|||abc|||t9|||x"
                // splits into four parts and only the first three are used. A null argument throws
                // inside the try and is only logged.
                string[] contentParts = transactionString.Split(new string[] { "|||" }, StringSplitOptions.None);
                if (contentParts.Length >= 3)
                {
                    string productId = contentParts[0];
					string receipt = contentParts[1];
                    string transactionId = contentParts[2];

                    // Only the product id is required; an empty receipt or transaction id is still
                    // stored and saved.
                    if (string.IsNullOrEmpty(productId))
                    {
                        _G_LOG.Error("OnMessageTransaction: Failed parse transaction, productId is wrong!");
                        return;
                    }

                    PaymentReceipt enterGameData = new PaymentReceipt();
                    enterGameData.EnterGameAccount = Login.Instance.reservedId;
                    enterGameData.ProductId = productId;
                    enterGameData.TransactionIdentifier = transactionId;
                    enterGameData.Receipt = receipt;
                    m_lEntersGameDatas.Add(enterGameData);

					// The record is written to disk before any send is tried, so it outlasts a
					// restart.
					SaveReceiptToDisk();

                    BackSendReceiptAPPStore(enterGameData);
                }
                else
                {
                    _G_LOG.ErrorFormat("OnMessageTransaction: transactionParts's length is {0}!", contentParts.Length);
                }
            }
            catch (Exception e)
            {
                _G_LOG.ErrorFormat("OnMessageTransaction Exception: {0} / {1}", e.ToString(), e.Message);
            }
        }

        public void HandlePaymentEvent(NetMessage message)
        {
        }

        private void PayAppStore(int cash)
        {
            _G_LOG.Error("OnPayAppStore: Can't get Product ID!");
        }

        public void HandleSdkPayCancel()
        {
            _G_LOG.Info("OnSdkPayCancel");
            DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Pay_Canceled"));
        }

        public void HandleSdkPayFail()
        {
            _G_LOG.Info("OnSdkPayFail");
            DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Pay_Failed"));
        }

        public void HandleSdkPayInvalidOrder()
        {
            _G_LOG.Info("OnSdkPayInvalidOrder");
            DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Pay_InvalidOrder"));
        }

        public void HandleSdkPaySubmit()
        {
            _G_LOG.Info("OnSdkPaySubmit");
        }

        public void HandleSdkPaySuccess()
        {
            _G_LOG.Info("OnSdkPaySuccess");
            DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(TextManager.Instance.GetLocalString("Pay_Succeeded"));
        }

        public void ReadReceiptFromDisk()
        {
            if (Game.Platform.Interface.Instance.IsAppStoreVersion())
            {
                _G_LOG.Error("ReadReceiptFromDisk: Begin read receipt");
                // Cleared before the file is even checked, so a missing or empty file leaves the
                // list empty.
                m_lEntersGameDatas.Clear();

                try
                {
                    string strFullPathFileName = AssetBundleManager.GetWritePath(_receiptsFileName);
                    if (File.Exists(strFullPathFileName))
                    {
                        StreamReader reader = File.OpenText(strFullPathFileName);
                        string strXmlContent = reader.ReadToEnd();
                        reader.Close();
                        // An empty file returns here with the list already cleared.
                        if (strXmlContent.Length == 0)
                            return;

                        SecurityParser xmlTree = new SecurityParser();
                        xmlTree.LoadXml(strXmlContent);

                        SecurityElement rootNode = xmlTree.ToXml();
                        if (null == rootNode)
                            return;

                        // Children with any tag other than "record" are skipped.
                        foreach (SecurityElement eachOneNode in rootNode.Children)
                        {
                            if ("record" == eachOneNode.Tag)
                            {
                                // reading information from child node
                                PaymentReceipt data = new PaymentReceipt();
                                // Convert.ToUInt64 turns a missing attribute (null) into 0 and
                                // throws FormatException on text that is not a number. That jumps
                                // to the catch below and keeps only the records added before the
                                // bad one.
                                data.EnterGameAccount = Convert.ToUInt64(eachOneNode.Attribute("account"));
                                data.ProductId = eachOneNode.Attribute("product");
                                data.TransactionIdentifier = eachOneNode.Attribute("trans");
                                data.Receipt = eachOneNode.Attribute("data");
                                m_lEntersGameDatas.Add(data);
                            }
                        }

                        _G_LOG.ErrorFormat("ReadReceiptFromDisk: account {0}, m_MyReceipts count {1}", Login.Instance.reservedId, m_lEntersGameDatas.Count);
                    }
                }
                catch (Exception e)
                {
                    _G_LOG.ErrorFormat("ReadReceiptFromDisk Exception: {0} / {1}", e.ToString(), e.Message);
                }
            }
        }

        public void Release()
        {
        }

        /// <summary>
        /// Only the memory is cleared. The file stays as it is until the next SaveReceiptToDisk,
        /// which would then write an empty root element.
        /// </summary>
        public void Reset()
        {
            m_lEntersGameDatas.Clear();
        }

		public void SaveReceiptToDisk()
        {
            if (Game.Platform.Interface.Instance.IsAppStoreVersion())
            {
                try
                {
                    // The file is always rewritten in full from the current list, never appended
                    // to.
                    _G_LOG.ErrorFormat("SaveReceiptToDisk: Begin save receipt，count: {0}", m_lEntersGameDatas.Count);
                    string strFullPathFileName = AssetBundleManager.GetWritePath(_receiptsFileName);
                    string strDirectoryName = Path.GetDirectoryName(strFullPathFileName);
                    // The first save creates the "config/user" folders under the write path if
                    // they do not exist.
                    if (!Directory.Exists(strDirectoryName))
                    {
                        Directory.CreateDirectory(strDirectoryName);
                    }

                    StreamWriter writer = new StreamWriter(strFullPathFileName);
                    SecurityElement rootNode = new SecurityElement("root");

                    foreach (PaymentReceipt eachRecord in m_lEntersGameDatas)
                    {
                        SecurityElement eachRecordNode = new SecurityElement("record");
                        // Uses the same attribute names ReadReceiptFromDisk looks for; renaming
                        // one side breaks reading back. SecurityElement.AddAttribute throws on a
                        // null value, which happens if a record read from disk lacked an
                        // attribute, and the catch below then logs it.
                        eachRecordNode.AddAttribute("account", eachRecord.EnterGameAccount.ToString());
                        eachRecordNode.AddAttribute("product", eachRecord.ProductId);
                        eachRecordNode.AddAttribute("trans", eachRecord.TransactionIdentifier);
                        eachRecordNode.AddAttribute("data", eachRecord.Receipt);
                        rootNode.AddChild(eachRecordNode);
                    }

                    writer.Write(rootNode.ToString());
                    writer.Close();
                }
                catch (Exception e)
                {
                    _G_LOG.ErrorFormat("SaveReceiptToDisk Exception: {0} / {1}", e.ToString(), e.Message);
                }
            }
        }

        private void BackSendReceiptAPPStore(PaymentReceipt enterGameData)
        {
            if (!string.IsNullOrEmpty(enterGameData.Receipt) && !string.IsNullOrEmpty(enterGameData.TransactionIdentifier))
            {
            }
        }

        private void PaySDKCN(uint cash)
        {
            // Throttles charge requests to one per 3 seconds of real time. For example, a call at
            // 10.0 is accepted, one at 12.5 is ignored, and one at 13.1 is accepted.
            if (Time.realtimeSinceStartup > this._lastTriggerTime + 3f)
            {
                this._lastTriggerTime = Time.realtimeSinceStartup;

                _G_LOG.ErrorFormat("Send Charge request: cash = {0}", cash);
            }
        }

        public void Update()
        {
            // Time.realtimeSinceStartup ignores Time.timeScale, so pausing the game does not delay
            // this ten-minute pass. An empty list skips the pass without moving the timestamp.
            if (Time.realtimeSinceStartup > this._lastCheckActivated + 600f && m_lEntersGameDatas.Count > 0)
            {
                this._lastCheckActivated = Time.realtimeSinceStartup;
                try
                {
                    // The try is around the whole loop, so an exception on one receipt stops the
                    // rest of this pass until the next ten-minute window.
                    foreach (PaymentReceipt save in m_lEntersGameDatas)
                    {
                        BackSendReceiptAPPStore(save);
                    }
                }
                catch (Exception e)
                {
                    _G_LOG.ErrorFormat("Payment Update Exception: {0}", e.ToString());
                }
            }
        }
    }
}
