/*
 * Tests the client's platform-facing code. This covers SDK pay results shown as fly text, the IAP
 * binding's pending-transaction slots in PlayerPrefs, and App Store receipts round-tripped through
 * the user config. It also covers a head portrait loaded from a PNG file, and order requests sent
 * over HTTP to the apitw address from the server list. Each test runs under a fresh temporary root
 * whose Game_Data folder becomes Application.dataPath, with a copy of the UI views and cleared
 * preferences. Interface.Create is run again whenever the platform or data path changes. Dispose
 * clears the preferences under that root before it restores the platform and data path and deletes
 * the folder.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using Game;
using Game.Common;
using Game.Data;
using Game.Logic;
using Game.Platform;
using Game.UI;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // These tests switch the platform, the data folder and the saved preferences: they run alone.
    [CollectionDefinition("Platform", DisableParallelization = true)]
    public class PlatformCollection { }

    /// <summary>
    /// The non-parallel collection stops these tests from overlapping others that also read
    /// Application.dataPath, the platform or PlayerPrefs.
    /// </summary>
    [Collection("Platform")]
    public class PlatformTests : IDisposable
    {
        /// <summary>
        /// The data path and platform in force before the test, which Dispose puts back.
        /// </summary>
        readonly string m_dataPath = Application.dataPath;
        readonly RuntimePlatform m_platform = Application.platform;
        readonly string m_root = Path.Combine(Path.GetTempPath(), "platformtests-" + Guid.NewGuid().ToString("N"));

        // Each test gets its own data folder (<root>/Data) and preferences.
        public PlatformTests()
        {
            Directory.CreateDirectory(Path.Combine(m_root, "Data", "config"));
            Directory.CreateDirectory(Path.Combine(m_root, "Game_Data"));
            // The dialogs' views, so a dialog shown here loads as it does in the game.
            StartTests.CopyDir(Path.GetFullPath(Path.Combine(m_dataPath, "../Data/ui")), Path.Combine(m_root, "Data", "ui"));
            Application.dataPath = Path.Combine(m_root, "Game_Data");
            // Preferences are cleared only after the data path points at the new root.
            PlayerPrefs.DeleteAll();
            Interface.Create();
        }

        public void Dispose()
        {
            Application.dataPath = Path.Combine(m_root, "Game_Data"); // the preferences left are this test's
            PlayerPrefs.DeleteAll();
            Application.platform = m_platform;
            Application.dataPath = m_dataPath;
            Interface.Create();
            Directory.Delete(m_root, true);
        }

        [Fact]
        public void SdkPayResultsShowTheirTexts()
        {
            Application.dataPath = m_dataPath; // the game's own texts (Data/config/local.ini)
            Interface.Create();
            TextManager.Instance.Init();
            UITests.EnsureStartScene(); // the start scene's UI
            FlyTextDialog fly = DlgBase<FlyTextDialog, FlyTextPanel>.singleton;
            // The pay results are shown as fly text, so the dialog must be prepared before the
            // messages are sent.
            fly.SetVisible(true);
            for (int i = 0; i < 100 && !fly.Prepared; i++) { EngineLoop.RunFrame(); Singleton<UIManager>.singleton.Update(); }

            // Both results are sent first; the loop then pumps frames for up to 8 s until both
            // texts are on screen.
            Client.Instance.OnMessage("payCancel");
            Client.Instance.OnMessage("payInvalidOrder");
            var clock = Stopwatch.StartNew();
            while (!(Shows("Payment canceled.") && Shows("Invalid order.")) && clock.ElapsedMilliseconds < 8000)
            {
                EngineLoop.RunFrame();
                Singleton<UIManager>.singleton.Update();
                Thread.Sleep(10);
            }

            Assert.True(Shows("Payment canceled."));
            Assert.True(Shows("Invalid order."));
        }

        [Fact]
        public void PurchaseThroughIAPBindingEndsUnpaid()
        {
            GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY_TAIWAN");
            IAP_Binding.HasTranscationProcessing = false;
            // With no transaction marked in progress, a purchase starts; one frame later, none of
            // pending slots 0 to 19 may hold a record.
            IAP_Binding.PurchaseProduct("gem_60", "order-1");
            EngineLoop.RunFrame();

            // No success reaches the game: no transaction is kept for the server.
            for (int i = 0; i < 20; i++)
                Assert.False(PlayerPrefs.HasKey(IAP_Binding.GetPendingTranscationKey(i)));
        }

        [Fact]
        public void PopTranscationKeyRemovesTheRecordJustSaved()
        {
            IAP_Binding.currentServerID = "s1";
            // Starting at slot 0 puts the two saves in consecutive slots, so the pop must drop the
            // second and keep the first.
            IAP_Binding.nCurrentIndex = 0;
            string first = IAP_Binding.SaveTranscation("{\"orderId\":\"A\"}");
            string second = IAP_Binding.SaveTranscation("{\"orderId\":\"B\"}");

            IAP_Binding.PopTranscationKey();

            Assert.False(PlayerPrefs.HasKey(second));
            Assert.Equal("{\"orderId\":\"A\"}", PlayerPrefs.GetString(first));
            // The next save reuses the key that the pop freed.
            Assert.Equal(second, IAP_Binding.SaveTranscation("{\"orderId\":\"C\"}"));

            // After the wrap from slot 19 to 0, the record just saved is in slot 19.
            IAP_Binding.nCurrentIndex = 19;
            // With the index at 19, this save fills the last slot before the index wraps to 0.
            string last = IAP_Binding.SaveTranscation("{\"orderId\":\"D\"}");
            IAP_Binding.PopTranscationKey();
            Assert.Equal("Keys119", last);
            Assert.False(PlayerPrefs.HasKey(last));
            Assert.Equal("{\"orderId\":\"A\"}", PlayerPrefs.GetString(first));
        }

        [Fact]
        public void AppStoreReceiptsAreSavedAndReadBack()
        {
            Application.platform = RuntimePlatform.IPhonePlayer;
            Interface.Create();
            PaymentManager payment = PaymentManager.Instance;
            // Reset empties the receipts held in memory so only the messages below add records.
            payment.Reset();

            // A message with three "|||"-separated parts (product, data, transaction) is expected
            // to give one record; the two-part message below must add none.
            payment.HandleTransactionMessage("com.game.gem60|||UmVjZWlwdA==|||1000000123");
            payment.HandleTransactionMessage("only|||two parts");
            payment.Reset();
            // Clearing memory and then reading means the record can only come from the file
            // written while handling.
            payment.ReadReceiptFromDisk();

            // What was read back is what is written again.
            string file = Path.Combine(m_root, "Data", "config", "user", "userreceipt.xml");
            // Deleting the file first means the text checked below is only what SaveReceiptToDisk
            // writes from the records read back.
            File.Delete(file);
            payment.SaveReceiptToDisk();
            string saved = File.ReadAllText(file);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(saved, "<record"));
            Assert.Contains("product=\"com.game.gem60\"", saved);
            Assert.Contains("trans=\"1000000123\"", saved);
            Assert.Contains("data=\"UmVjZWlwdA==\"", saved);
            payment.Reset();
        }

        [Fact]
        public void HeadImageWrittenIsReadBackAsThePortrait()
        {
            // A PNG's signature and header: 64 x 48.
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 64, 0, 0, 0, 48, 8, 6, 0, 0, 0 };
            string path = Path.Combine(m_root, "Data", "head.png");
            // The file holds only the bytes above; the test expects a 64 × 48 texture and the same
            // bytes kept in m_Texture2Ds.
            File.WriteAllBytes(path, png);

            IEnumerator load = PlayerHeadManager.Instance.LoadTextureWin(path);
            // LoadTextureWin is an enumerator; stepping it to the end here runs the whole load
            // without Unity's scheduler.
            while (load.MoveNext()) { }

            Texture head = PlayerHeadManager.Instance.GetRoleHead(1u);
            Assert.Equal(64, head.width);
            Assert.Equal(48, head.height);
            Assert.Equal(png, PlayerHeadManager.Instance.m_Texture2Ds.ToArray());
            // Role id 0 must give no portrait.
            Assert.Null(PlayerHeadManager.Instance.GetRoleHead(0u));
        }

        [Fact]
        public void OrderRequestGoesToTheApitwAddressAndItsAnswerHidesTheLoadingDialog()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The port is chosen as in FreePort, then handed to HttpListener.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
            server.Start();
            string seen = null;
            // The listener answers a single request: it records the method plus path and query,
            // then replies with a JSON order whose StatusCode is "0000".
            Task.Run(async () =>
            {
                HttpListenerContext ctx = await server.GetContextAsync();
                seen = ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery;
                byte[] body = Encoding.UTF8.GetBytes("{\"OrderNo\":\"A100\",\"StatusCode\":\"0000\",\"Message\":\"\"}");
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            try
            {
                // The apitw entry points at the local listener; its gameid and apkid are expected
                // in the request's query string.
                File.WriteAllText(Path.Combine(m_root, "Data", "config", "serverlist.xml"),
                    "<table><area name=\"Local\"><server id=\"1\" name=\"Local Test\" host=\"127.0.0.1\" port=\"30000\"/></area>" +
                    "<apitw name=\"http://127.0.0.1:" + port + "/api/\" gameid=\"7\" gamekey=\"key\" gameiv=\"iv\" apkid=\"3\"/></table>");
                ServerListManager.Instance.Init();
                LoadingDialog loading = DlgBase<LoadingDialog, LoadingDialogData>.singleton;

                APIScriptHelper.Instance.SendRequestCreateOrder("gem_60");
                Assert.True(loading.IsVisible());
                var clock = Stopwatch.StartNew();
                // HTTPManager.OnUpdate is pumped by hand so the response is handled on this
                // thread; the loading dialog must hide within 10 s.
                while (loading.IsVisible() && clock.Elapsed < TimeSpan.FromSeconds(10))
                {
                    HTTPManager.OnUpdate();
                    Thread.Sleep(10);
                }

                Assert.False(loading.IsVisible());
                Assert.StartsWith("POST /api/CreateOrder?Account=", seen);
                Assert.Contains("&Product=gem_60&GameID=7&", seen);
                Assert.EndsWith("&APKID=3", seen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void RequestWithoutApitwAddressLeavesNoLoadingDialog()
        {
            // An empty apitw name gives no address to send to, and the request must leave no
            // loading dialog on screen.
            File.WriteAllText(Path.Combine(m_root, "Data", "config", "serverlist.xml"),
                "<table><area name=\"Local\"><server id=\"1\" name=\"Local Test\" host=\"127.0.0.1\" port=\"30000\"/></area><apitw name=\"\" gameid=\"7\"/></table>");
            ServerListManager.Instance.Init();

            APIScriptHelper.Instance.SendRequest(eAPIRequestType.eRequestType_Random, "?GameID=7");

            Assert.False(DlgBase<LoadingDialog, LoadingDialogData>.singleton.IsVisible());
        }

        /// <summary>
        /// True when any UILabel's text or NGUIHTML's html in the scene contains the text, so plain
        /// and HTML fly texts both count.
        /// </summary>
        static bool Shows(string text)
        {
            return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.text.Contains(text))
                || UnityEngine.Object.FindObjectsOfType<NGUIHTML>().Any(h => h.html.Contains(text));
        }
    }
}
