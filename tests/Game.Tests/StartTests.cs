/*
 * Runs the built player as a separate dotnet process against a temporary copy of the repository's
 * Data folder. Console commands go in on standard input, and what the player printed on standard
 * output and error comes back as one string. Callers can prepare the copy before start and read it
 * after exit, before the copy is deleted. The test drives the player from launch to the login
 * scene and checks both the log and the saved user settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        // Runs the start program as a person does, on a copy of the data folder.
        internal static string RunPlayer(string input, Action<string> prepareRoot = null, Action<string> inspectRoot = null)
        {
            // Five levels up from the test binaries is the repository root.
            string repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
            // The player is looked up under Player with the same build subpath that the test
            // binaries have under tests/Game.Tests.
            string player = Path.Combine(repo, "Player", Path.GetRelativePath(Path.Combine(repo, "tests", "Game.Tests"), AppContext.BaseDirectory), "Player.dll");
            string root = Path.Combine(Path.GetTempPath(), "gameroot" + Guid.NewGuid().ToString("N"));
            CopyDir(Path.Combine(repo, "Data"), Path.Combine(root, "Data"));
            prepareRoot?.Invoke(root);
            var psi = new ProcessStartInfo("dotnet", "\"" + player + "\" --frames 3000 --fps 0")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // GAME_ROOT points the player at the temporary copy rather than the repository's own
            // Data.
            psi.Environment["GAME_ROOT"] = root;
            try
            {
                using (Process p = Process.Start(psi))
                {
                    p.StandardInput.Write(input);
                    // Closing standard input marks the end of the commands.
                    p.StandardInput.Close();
                    // Standard error is read asynchronously while standard output is read to the
                    // end, so neither pipe can fill and stall the child.
                    var err = p.StandardError.ReadToEndAsync();
                    string output = p.StandardOutput.ReadToEnd();
                    // The player gets two minutes to exit; otherwise the assertion fails.
                    Assert.True(p.WaitForExit(120000));
                    // Inspection runs before the finally block deletes the copy.
                    inspectRoot?.Invoke(root);
                    return output + err.Result;
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        internal static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }

        [Fact]
        public void StartRunsFromTheLauncherThroughTheResourcesToTheLoginScene()
        {
            string settings = null;
            // The commands run 300 frames, dump the scene, and quit, which saves the user settings
            // that the callback then reads.
            string output = RunPlayer("frames 300\ndump\nquit\n", null,
                root => settings = File.ReadAllText(Path.Combine(root, "Data/config/user/userconfig.xml")));

            // The login scene finishes loading, and the launcher closes with it.
            Assert.Contains("m_fBeginLoadTime", output);
            // The install dialog no longer appears in the dump once the login scene is up.
            Assert.DoesNotContain("dump: UI Root/Camera/DlgInstall/DlgInstall", output);
            Assert.Contains("Init Settings End.", output);
            Assert.Contains("Init Data End!", output);
            Assert.Contains("MapId 999", output); // the login scene (map 999) is asked for
            Assert.Contains("Player: stopped", output);
            Assert.DoesNotContain("Exception", output);
            // The settings saved at quit take their default texts from the loaded text table.
            Assert.Contains("value=\"Hello!\"", settings);
            Assert.DoesNotContain("null=CustomString", settings);
        }
    }
}
