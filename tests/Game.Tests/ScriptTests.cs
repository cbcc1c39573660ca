/*
 * Checks that a C# script placed in the streaming assets folder is compiled and run. The test
 * points the data path at a fresh temp folder and writes the script there. The bridge then reloads
 * its sources, the script's OnInit is called, and frames and the timer manager are pumped until
 * the timer's callback creates a marker object. The data path and the bridge are put back in
 * finally.
 */
using System.IO;
using Game;
using Game.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Static data")]
    public class ScriptTests
    {
        /// <summary>
        /// OnInit asks for timer 7 to call ScriptMain.OnTimer after 0.01 s, and OnTimer leaves a
        /// named object that the test can look up.
        /// </summary>
        const string Source = @"
class ScriptMain
{
    void OnInit() { CustomTimerMgr.GetInstance().SetTimer(7, ""ScriptMain"", ""OnTimer"", 0.01f); }
    void OnTimer() { new GameObject(""ScriptTimerFired""); }
}";

        [Fact]
        public void ScriptUnderStreamingAssetsIsCompiledItsOnInitSetsAGameTimerThatCallsItBack()
        {
            string saved = Application.dataPath;
            string root = Path.Combine(Path.GetTempPath(), "scripttest" + System.Guid.NewGuid().ToString("N"));
            // The script is written under Application.streamingAssetsPath, which the test expects
            // to follow this data path into the temp root.
            Application.dataPath = root + "/Game_Data";
            try
            {
                Directory.CreateDirectory(Application.streamingAssetsPath);
                File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ScriptMain.cs"), Source);
                global::ScriptBridge.Instance.Reset(null);
                global::ScriptBridge.Instance.LoadScriptSources();
                ScriptInstanceState.Instance.Init();
                ScriptInstanceState.Instance.OnInit("ScriptMain");

                // The loop runs at most three 20 ms rounds and stops as soon as the marker exists.
                for (int i = 0; i < 3 && GameObject.Find("ScriptTimerFired") == null; i++)
                {
                    System.Threading.Thread.Sleep(20);
                    EngineLoop.RunFrame();
                    CustomTimerMgr.GetInstance().Update();
                }
                Assert.NotNull(GameObject.Find("ScriptTimerFired"));
                // A script name that was never loaded gives false.
                Assert.False(ScriptInstanceState.Instance.CallFunction("NoSuchScript", "OnTimer"));
            }
            finally
            {
                Application.dataPath = saved;
                global::ScriptBridge.Instance.Reset(null);
                Directory.Delete(root, true);
            }
        }
    }
}
