/*
 * Drives a login against a local GameServer. The test copies the data folder to a temporary root
 * and points its server list at a free loopback port. It then checks that an empty user name is
 * refused with its localized fly text, and that a remembered user auto-logs in and connects to the
 * listed host and port. The finally block closes the connection, the loading dialog and the
 * server, then restores the data path so later tests in the shared collection read the game's own
 * data again.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Game.Common;
using Game.Data;
using Game.Logic;
using Game.Network;
using Game.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Static data")]
    public class LoginTests
    {
        [Fact]
        public void LoginConnectsToTheListedServerAndAnEmptyNameShowsItsText()
        {
            UITests.EnsureStartScene();
            string saved = Application.dataPath;
            // A fresh folder name per run keeps copies from clashing; it is deleted in the finally
            // block.
            string root = Path.Combine(Path.GetTempPath(), "logintest" + System.Guid.NewGuid().ToString("N"));
            int port = 0;
            TcpListener server = null;
            try
            {
                StartTests.CopyDir(Path.GetFullPath(Path.Combine(saved, "../Data")), Path.Combine(root, "Data"));
                var probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
                // Binding port 0 lets the system pick a free port; the probe is stopped so
                // GameServer can take it.
                probe.Start(); port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
                string list = Path.Combine(root, "Data/config/serverlist.xml");
                // The copied list's port 30000 is replaced, so the server named "Local Test"
                // resolves to the test server.
                File.WriteAllText(list, File.ReadAllText(list).Replace("port=\"30000\"", "port=\"" + port + "\""));
                Application.dataPath = root + "/Game_Data";
                Game.Platform.Interface.Instance.Init();
                server = GameServer.Start(port);
                TextManager.Instance.Init();
                ServerListManager.Instance.Init();
                FlyTextDialog fly = DlgBase<FlyTextDialog, FlyTextPanel>.singleton;
                fly.SetVisible(true, "");
                // The fly text dialog loads over frames, so up to 100 frames run until it is
                // prepared.
                for (int i = 0; i < 100 && !fly.Prepared; i++) { EngineLoop.RunFrame(); Singleton<UIManager>.singleton.Update(); }

                // With an empty name the call returns false at once; its text shows only after
                // more frames, hence the polling loop that follows.
                Assert.False(Login.Instance.ConnectAndLogin("Local Test", ""));
                string text = TextManager.Instance.GetLocalString("Login_NotUserName");
                for (int i = 0; i < 400 && !fly.Panel.GetComponentsInChildren<UILabel>().Any(l => l.text == text); i++)
                {
                    System.Threading.Thread.Sleep(10);
                    EngineLoop.RunFrame();
                    Singleton<UIManager>.singleton.Update();
                }
                Assert.Contains(fly.Panel.GetComponentsInChildren<UILabel>(), l => l.text == text);

                UserHistory.Instance.AddUserLogin("tester", "", 0);
                // A user saved in the history lets TryAutoLogin connect without asking for a name.
                Assert.True(Login.Instance.TryAutoLogin("Local Test", "tester", true));
                Assert.True(NetworkManager.Instance.IsConnected);
                Assert.Equal("127.0.0.1", Login.Instance.Host);
                Assert.Equal(port, Login.Instance.Port);
            }
            finally
            {
                NetworkManager.Instance.Reset();
                // The loading dialog shown by the connect is let finish loading, then closed.
                LoadingDialog connect = DlgBase<LoadingDialog, LoadingDialogData>.singleton;
                for (int i = 0; i < 200 && connect.IsVisible() && !connect.Prepared; i++) { EngineLoop.RunFrame(); Singleton<UIManager>.singleton.Update(); }
                connect.SetVisible(false, "");
                for (int i = 0; i < 5; i++) { EngineLoop.RunFrame(); Singleton<UIManager>.singleton.Update(); }
                server?.Stop();
                Application.dataPath = saved;
                Game.Platform.Interface.Instance.Init();
                ServerListManager.Instance.Init();
                Directory.Delete(root, true);
            }
        }
    }
}
