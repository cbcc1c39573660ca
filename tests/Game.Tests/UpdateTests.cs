/*
 * Runs the game's update check against python's http.server serving a per-test copy of stubs/www,
 * which make_patch.py rebuilds for a free loopback port. Each test writes a local info file with
 * version 1 and a site URL, resets the AutoPath singleton's fields, and starts CheckVersion. It
 * then pumps frames as the client does until a final state or 20 s. The constructor and Dispose
 * move Application.dataPath to the test folder and back, recreating Interface each time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Game.Data;
using Game.Platform;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The update check against stubs/www served by python's http.server on a free loopback port.
    // Each test has its own data folder and server (on a copy of stubs/www, rebuilt for the port).
    [Collection("Static data")]
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Backslashes become slashes so the root joins cleanly with the "/" paths used below.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "UpdateTests_" + Guid.NewGuid()).Replace('\\', '/');
        /// <summary>
        /// Captured before the constructor moves the data path, so Dispose can put it back.
        /// </summary>
        readonly string oldDataPath = Application.dataPath;
        readonly Process server;
        readonly int port;

        public UpdateTests()
        {
            string www = Path.Combine(root, "www");
            StartTests.CopyDir(Path.Combine(RepoRoot(), "stubs", "www"), www);
            port = FreePort();
            // make_patch.py gets the chosen port and must exit with code 0 within 20 s.
            using (Process make = Python(Path.Combine(www, "make_patch.py") + " --port " + port))
                Assert.True(make.WaitForExit(20000) && make.ExitCode == 0, "make_patch.py failed");
            // The server is bound to the loopback address on the same port and serves the rebuilt
            // copy.
            server = Python("-m http.server --bind 127.0.0.1 " + port + " --directory \"" + www + "\"");
            // Tests start only after the server accepts connections.
            WaitForPort();
            Application.dataPath = root + "/Game_Data";
            Interface.Create();
            // Interface is recreated and initialised after the data path change, so it works from
            // the test folder.
            Interface.Instance.Init();
        }

        public void Dispose()
        {
            // The server is killed and awaited before the folder it serves is deleted.
            server.Kill();
            server.WaitForExit();
            server.Dispose();
            Application.dataPath = oldDataPath;
            Interface.Create();
            Directory.Delete(root, true);
        }

        // Starts the check from a local info with CheckVersion 1 and runs frames as the game does
        // until the start (24), the launcher's retry state (25) or a failed patch (20).
        int RunUpdate(string site)
        {
            Directory.CreateDirectory(root + "/Data");
            // The URL's site part selects a stub subfolder, such as "badmd5/" or "nolist/".
            File.WriteAllText(root + "/Data/localinfo.xml", "<root><localwin><version>1</version><UpdateInfoURL1>http://127.0.0.1:"
                + port + "/" + site + "</UpdateInfoURL1><CheckVersion>1</CheckVersion></localwin></root>");
            AutoPath ap = AutoPath.Instance;
            // A fresh start: the singleton keeps what an earlier test learnt.
            ap.m_bServerListFinish = false;
            ap.m_bFastStart = true;
            ap.m_DownLoadFailedCnt = 0;
            ap.mClientVer = ap.mServerVer = "";
            // CheckVersion starts the check, and the frame loop carries it through to an end
            // state.
            ap.CheckVersion();
            return RunFrames();
        }

        int RunFrames()
        {
            AutoPath ap = AutoPath.Instance;
            var clock = Stopwatch.StartNew();
            int state = ap.GetCurrentState();
            // The loop ends on 24, 25 or 20, or after 20 s with whatever state was last seen.
            while (state != 24 && state != 25 && state != 20 && clock.ElapsedMilliseconds < 20000)
            {
                EngineLoop.RunFrame();
                // What Client.Update (State_Update, RefreshLauncherInfo) and DlgInstall do each frame.
                if (ap.IsUpdateState())
                {
                    state = ap.GetCurrentState();
                    // States 11 to 13 drive the update info download, and state 14 drives the
                    // server list download.
                    if (state >= 11 && state <= 13) ap.ProcessDownLoadUpdateInfo();
                    else if (state == 14) ap.ProcessDownLoadServerList();
                }
                // The finish state hands over to OnDowloadPath, which moves the check on.
                if (ap.GetCurrentState() == AutoPath.PathState.PathState_Finish) ap.OnDowloadPath();
                state = ap.GetCurrentState();
                // The short sleep gives the download and the server's process time between frames.
                Thread.Sleep(5);
            }
            return state;
        }

        [Fact]
        public void NewerServerVersionIsPatchedUnzippedAndCheckedAgainThenTheGameStarts()
        {
            // The root site serves a newer version, so the check goes through patching to the
            // all-ready state.
            Assert.Equal(AutoPath.PathState.PathState_AllReady, RunUpdate(""));

            Assert.Contains("<version>2</version>", File.ReadAllText(root + "/Data/localinfo.xml"));
            Assert.True(File.Exists(root + "/Data/patchnote.txt"));
            // The patch archive is removed after unzipping, while its patchnote.txt stays.
            Assert.False(File.Exists(root + "/Data/patch2.zip"));
            Assert.Equal("2", AutoPath.Instance.mClientVer);
            Assert.NotNull(ServerListManager.Instance.FindServerByName("Local Test"));
        }

        [Fact]
        public void PatchWithWrongMd5EndsInPatchFailedAndIsNotUnzipped()
        {
            // A patch whose MD5 does not match ends in the client's patch failed state, compared
            // as its integer value.
            Assert.Equal((int)Client.DownloadState.DOWNLOAD_PATCH_FAILED, RunUpdate("badmd5/"));

            Assert.False(File.Exists(root + "/Data/patchnote.txt"));
            Assert.Contains("<version>1</version>", File.ReadAllText(root + "/Data/localinfo.xml"));
        }

        [Theory]
        [InlineData("badlist/")]  // root tag is not "table"
        [InlineData("nolist/")]   // 404
        public void BadServerListIsTriedThreeTimesThenTheLauncherOffersTheRetry(string site)
        {
            Assert.Equal(AutoPath.PathState.PathState_Error, RunUpdate(site));
            // Three failed attempts are counted before the error state is reached.
            Assert.Equal(3, AutoPath.Instance.m_DownLoadFailedCnt);
        }

        [Fact]
        public void MissingUpdateInfoIsTriedThreeTimesThenTheLauncherOffersTheRetry()
        {
            Assert.Equal(AutoPath.PathState.PathState_Error, RunUpdate("missing/")); // 404
            Assert.Equal(3, AutoPath.Instance.m_DownLoadFailedCnt);
        }

        [Fact]
        public void RetryAfterAFailedServerListAsksForTheListAgain()
        {
            Assert.Equal(AutoPath.PathState.PathState_Error, RunUpdate("nolist/"));
            // What the launcher's Retry does (DlgInstall.__OnButton_OKClick, MessageType_NetError).
            AutoPath.Instance.m_DownLoadFailedCnt = 0;
            AutoPath.Instance.CheckVersion();
            Assert.Equal(AutoPath.PathState.PathState_Error, RunFrames());
            Assert.Equal(3, AutoPath.Instance.m_DownLoadFailedCnt);
        }

        internal static string RepoRoot()
        {
            // Walks up from the test binaries until a folder holding stubs/www is found.
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "stubs", "www"))) return d.FullName;
            throw new DirectoryNotFoundException("stubs/www");
        }


        static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, which is read and then released
            // for the server to use.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        static Process Python(string args)
        {
            var p = Process.Start(new ProcessStartInfo("python3", args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Empty handlers with asynchronous reads keep draining python's output, so a full pipe
            // cannot block the process.
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        void WaitForPort()
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 10000)
            {
                try
                {
                    // A successful connect means the server is listening; a refused connection is
                    // retried every 50 ms for up to 10 s.
                    using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return; }
                }
                catch (SocketException) { Thread.Sleep(50); }
            }
            throw new TimeoutException("http.server did not start on port " + port);
        }
    }
}
