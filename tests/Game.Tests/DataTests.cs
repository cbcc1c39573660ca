/*
 * Each test writes table rows into a ByteBuffer in the order a loader reads them, hands the bytes
 * to a manager's Deserialize or Read, then checks what that manager's lookups return. Text fields
 * hold indexes into StringDataStore, so LoadStrings runs before any table whose rows carry such
 * indexes. The later tests go through real files instead: a camera path saved to a temp file and
 * loaded back, the shipped texts and server list, and settings and login history written under a
 * temporary Application.dataPath. Every manager here is a singleton kept between tests, so the
 * class joins the non-parallel collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Game.Common;
using Game.Data;
using Game.Platform;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The tables, the string store and the platform paths are process-wide: these tests run alone.
    [CollectionDefinition("Static data", DisableParallelization = true)]
    public class StaticDataCollection { }

    /// <summary>
    /// Joining the "Static data" collection keeps these tests from running at the same time as any
    /// other class in it, such as EffectTests, which touch the same singletons.
    /// </summary>
    [Collection("Static data")]
    public class DataTests
    {
        // Rows written with ByteBuffer, then read back from the bytes as a data file would be.
        static ByteBuffer DataFile(Action<ByteBuffer> write)
        {
            // The rows are first written into an empty buffer; the test's lambda decides their
            // layout.
            ByteBuffer buffer = new ByteBuffer();
            write(buffer);
            // The written bytes go into a fresh buffer, so the tables read them the way they would
            // read a loaded file.
            return new ByteBuffer(buffer.ReadBytes());
        }

        static void LoadStrings(string[] language, string[] baseStrings)
        {
            // The store takes two lists, each written as its count followed by its strings: first
            // the language strings, then the base strings. Later tests replace the whole store
            // with their own.
            StringDataStore.GetInstance().OnEnter(DataFile(b =>
            {
                b.Write(language.Length); foreach (string s in language) b.Write(s);
                b.Write(baseStrings.Length); foreach (string s in baseStrings) b.Write(s);
            }));
        }

        [Fact]
        public void ConfigTablesLoadKeyValueRowsForTheTypedGetters()
        {
            // Index 0 is filler, so the local string row below can point at index 1, "Welcome
            // back".
            LoadStrings(new[] { "zero", "Welcome back" }, new string[0]);
            DataConfigManager.GetInstance().Deserialize(DataFile(b =>
            {
                // The row count comes first as a uint, then each row as a key and a value, both
                // strings. The value "2.5" is parsed only when GetFloat asks for it.
                b.Write(2u);
                b.Write("DataTests.Speed"); b.Write("2.5");
                b.Write("DataTests.Count"); b.Write("7");
            }));
            DataStringConfigManager.GetInstance().Deserialize(DataFile(b => { b.Write(1u); b.Write("DataTests.Tip"); b.Write("hello"); }));
            // The 1 here is the language index of the text, not a count.
            LocalStringManager.GetInstance().Read(DataFile(b => { b.Write(1u); b.Write("DataTests.Welcome"); b.Write(1); }));

            Assert.Equal(2.5f, GameConfig.Instance.GetFloat("DataTests.Speed"));
            Assert.Equal(7, GameConfig.Instance.GetInt("DataTests.Count"));
            // A key that no table holds reads as 0 rather than failing.
            Assert.Equal(0, GameConfig.Instance.GetInt("DataTests.Missing"));
            Assert.Equal("hello", DataStringConfigManager.GetInstance().GetDataByIndex("DataTests.Tip").Value);
            Assert.Equal("Welcome back", LocalStringManager.GetInstance().GetDataByIndex("DataTests.Welcome").GetLocalString());
            // A key already loaded makes the table reject the file.
            Assert.Throws<ArgumentException>(() => DataStringConfigManager.GetInstance().Deserialize(DataFile(b => { b.Write(1u); b.Write("DataTests.Tip"); b.Write("again"); })));
        }

        [Fact]
        public void IndexedRowsResolveTheirTextsThroughTheStringStore()
        {
            // Index 0 is unused filler. Name index 1 gives "Fire Bond" and info index 2 gives
            // "Burns the foe". The base strings are indexed separately: 0 is "Attack" and 1 is
            // "+10".
            LoadStrings(new[] { "", "Fire Bond", "Burns the foe" }, new[] { "Attack", "+10" });
            DataBindManager.GetInstance().Deserialize(DataFile(b =>
            {
                b.Write(1u);
                // The row's fields are written in the order the table reads them: id 9001, name
                // index 1, info index 2, bind type 3 as a byte, then 40.
                b.Write(9001); b.Write(1); b.Write(2); b.Write((byte)3); b.Write(40u);
                b.Write(new List<uint> { 11, 12 }); b.Write((sbyte)1);
                // The attribute list {0} and value list {1} point into the base strings, so
                // GetBindAttr(0) + " " + GetBindValue(0) gives "Attack +10".
                b.Write(new List<int> { 0 }); b.Write(new List<int> { 1 });
            }));

            DataBind bind = DataBindManager.GetInstance().FindById(9001);
            Assert.Equal("Fire Bond", bind.GetName());
            Assert.Equal("Burns the foe", bind.GetInfo());
            Assert.Equal(3, bind.BindType);
            Assert.Equal(new List<uint> { 11, 12 }, bind.BindID);
            Assert.Equal("Attack +10", bind.GetBindAttr(0) + " " + bind.GetBindValue(0));
            // An id with no row gives null.
            Assert.Null(DataBindManager.GetInstance().FindById(9002));
        }

        [Fact]
        public void UiAndMapTablesFindTheirRows()
        {
            DataUIManager.GetInstance().Deserialize(DataFile(b =>
            {
                b.Write(1u);
                // The fields follow the table's read order. The asserts below check the three true
                // flags (modal, topmost, popup) and the false full-screen flag, the path, the
                // depth 40 and the trailing string list.
                b.Write("DlgDataTests"); b.Write("Data tests"); b.Write(2);
                b.Write(true); b.Write(false); b.Write(true);
                b.Write("DlgParent"); b.Write("ui/dlgdatatests.ui"); b.Write(3); b.Write(40);
                b.Write(false); b.Write(true); b.Write(false);
                b.Write(new List<string> { "a", "b" });
            }));
            MapInfoManager.GetInstance().Read(DataFile(b =>
            {
                b.Write(1u);
                // The id is followed by name, scene, music, description and type; the test checks
                // scene "harbour", music "sea.ogg" and type 2.
                b.Write(9001u); b.Write("Harbour"); b.Write("harbour"); b.Write("sea.ogg"); b.Write("A port"); b.Write(2);
            }));

            DataUI ui = DataUIManager.GetInstance().FindUIByCodeName("DlgDataTests");
            Assert.Same(ui, DataUIManager.GetInstance().FindUIByName("Data tests"));
            Assert.True(ui.IsModal && ui.IsTopMost && ui.IsPopup && !ui.IsFullScreen);
            Assert.Equal(("ui/dlgdatatests.ui", 40), (ui.UIPath, ui.Depth));
            Assert.Equal(new List<string> { "a", "b" }, ui.ExtraParams);
            MapInfo map = MapInfoManager.GetInstance().GetMapInfo(9001);
            Assert.Equal(("harbour", "sea.ogg", 2), (map.Scene, map.Music, map.Type));
        }

        [Fact]
        public void FightTablesKeepEachLevelOfASkill()
        {
            LoadStrings(new[] { "", "Level one", "Level two" }, new string[0]);
            DataSkillAwakeManager.GetInstance().Read(DataFile(b =>
            {
                b.Write(2u);
                // Two rows share skill id 9001 and differ in their level byte, so the table must
                // keep both rather than one per skill.
                for (int level = 1; level <= 2; level++)
                {
                    // For level 2, the description index is 2, which gives "Level two", and the
                    // cost is 100 * level, which gives 200 (level 1 has 100).
                    b.Write(9001); b.Write((sbyte)level); b.Write((sbyte)2); b.Write(level); b.Write(100 * level);
                    // This item entry maps item 501 to level * 3, which gives NeedItem[501] == 6
                    // for level 2.
                    b.Write(1); b.Write(501); b.Write(level * 3);
                    b.Write(0); b.Write(1); b.Write(0.5f); b.Write(2); b.Write(3); b.Write(4);
                    // The flag level == 2 sets TriggerAOE only on the second row.
                    b.Write(1.5f); b.Write(2.5f); b.Write(level == 2); b.Write(5);
                }
            }));

            DataSkillAwake second = DataSkillAwakeManager.GetInstance().GetDataBySkillID(9001, 2);
            Assert.Equal("Level two", second.GetDesc());
            Assert.Equal(6, second.NeedItem[501]);
            Assert.True(second.TriggerAOE);
            Assert.Equal(100, DataSkillAwakeManager.GetInstance().GetDataBySkillID(9001, 1).AwakeCost);
            // There is no level 3 row, so the lookup gives null.
            Assert.Null(DataSkillAwakeManager.GetInstance().GetDataBySkillID(9001, 3));
        }

        [Fact]
        public void CameraPathsSavedToADataFileLoadBack()
        {
            // A GUID in the temp file name keeps runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "DataTests_camera_" + Guid.NewGuid() + ".dat");
            var camera = CameraMovement.Instance;
            camera.EffectDatas.Clear();
            // nLoopType -1 checks that a negative loop type survives the binary round trip as an
            // sbyte.
            var data = new MovementData { name = "intro", nodeCount = 2, fTime = 3f, nLoopType = -1, strNext = "outro" };
            data.nodes.Add(new Vector3(1, 2, 3));
            data.nodes.Add(new Vector3(4, 5, 6));
            camera.EffectDatas.Add("intro", data);
            try
            {
                Assert.True(camera.SaveBinary(path));
                // The save is checked only by clearing the table and loading the file back.
                camera.EffectDatas.Clear();
                Assert.True(camera.LoadBinary(path));
            }
            finally { File.Delete(path); }

            MovementData loaded = camera.EffectDatas["intro"];
            Assert.Equal(new Vector3(4, 5, 6), loaded.nodes[1]);
            Assert.Equal((sbyte)-1, loaded.nLoopType);
            Assert.Equal(("outro", 3f), (loaded.strNext, loaded.fTime));
            // By now the file has been deleted, so the load fails and leaves the table empty; it
            // does not keep the path loaded before.
            Assert.False(camera.LoadBinary(path));
            Assert.Empty(camera.EffectDatas);
        }

        [Fact]
        public void TheStartReadsTheShippedTextsAndServerList()
        {
            Interface.Create();
            TextManager.Instance.Init();
            ServerListManager.Instance.Init();

            // The test checks one known entry from each shipped file: a login text and the local
            // test server with its host, first port and test flag.
            Assert.Equal("Please enter a user name.", TextManager.Instance.GetLocalString("Login_NotUserName"));
            ServerInfo server = ServerListManager.Instance.FindServerByName("Local Test");
            Assert.Equal(("127.0.0.1", 30000, true), (server.Host, server.Ports[0], server.IsTest));
        }

        [Fact]
        public void SettingsAndLoginHistoryRoundTripThroughTheirFiles()
        {
            string oldDataPath = Application.dataPath;
            string root = Path.Combine(Path.GetTempPath(), "DataTests_" + Guid.NewGuid());
            Application.dataPath = root + "/Game_Data";
            Interface.Create();
            try
            {
                // A UI root with an XUITool is registered in UIManager before
                // UserSettings.Instance is used.
                var uiRoot = new GameObject("UI Root");
                uiRoot.AddComponent<UIRoot>();
                var tool = new GameObject("Tool");
                tool.transform.parent = uiRoot.transform;
                Singleton<UIManager>.singleton.uiTool = tool.AddComponent<XUITool>();

                UserSettings settings = UserSettings.Instance;
                settings.MaxPlayerNumber = 33;
                settings.MuteMusic = true;
                settings.SetCustomString(1, "See you");
                settings.MaxPlayerNumber = 5;
                settings.MuteMusic = false;
                // LoadUserConfig must bring back 33, true and "See you", which are the values in
                // place when SetCustomString ran, not the later 5 and false.
                settings.LoadUserConfig();
                Assert.Equal((33, true, "See you"), (settings.MaxPlayerNumber, settings.MuteMusic, settings.CustomStrings[1]));

                UserHistory history = UserHistory.Instance;
                history.AddUserLogin("alice", "pw1", 0);
                // Bob is added last, so he becomes the current user, with password "pw2" and fast
                // login 1.
                history.AddUserLogin("bob", "pw2", 1);
                history.AddRoleData("42", "role-data");
                // Clearing both lists in memory means only Read can restore them, from the file.
                history.UserLogins.Clear();
                history.RoleDatas.Clear();
                history.Read();
                Assert.Equal(("bob", "pw2", 1), (history.GetCurUserName(), history.GetCurUserPassword(), history.CurUserIsFastLogin()));
                Assert.Equal(2, history.UserLogins.Count);
                Assert.Equal("role-data", history.GetRoleData("42"));
                Assert.True(File.Exists(root + "/Data/config/user/userhistory.xml"));

                // A fast login is saved without a password, and the others stay.
                history.AddUserLogin("carol", null, 1);
                // Only the file can refill the list here, and it lists logins newest first: carol,
                // bob, alice.
                history.UserLogins.Clear();
                history.Read();
                Assert.Equal(("carol", 1), (history.GetCurUserName(), history.CurUserIsFastLogin()));
                Assert.Equal(new[] { "carol", "bob", "alice" }, history.UserLogins.ConvertAll(l => l.UserName));
            }
            finally
            {
                // Restoring dataPath and calling Interface.Create again points later tests back at
                // the real data before the temp tree is deleted.
                Application.dataPath = oldDataPath;
                Interface.Create();
                Directory.Delete(root, true);
            }
        }
    }
}
