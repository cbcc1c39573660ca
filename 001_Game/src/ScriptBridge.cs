/*
 * Builds and drives a script engine for the game. Two lazily created bridges each own one
 * ScriptEngine, which Reset replaces with a fresh engine filled with host types, delegates and
 * generic collections under the names scripts use. Scripts then reach the engine either as a
 * binary package read from the config folder or as .cs sources under the streaming assets folder,
 * parsed and compiled together. The IsLoaded flag lets only the first successful load of either
 * kind take effect until the next Reset. Reset must run before any load or execution, because the
 * private constructor leaves the engine null. Source text can also be compiled and run at any time
 * through ExecuteScript, and raw packages can be loaded or unloaded directly; neither touches the
 * flag.
 */
using Game;
using Game.Common;
using Game.Data;
using Game.Logic;
using Game.LoginPlatforms;
using Game.Network;
using Game.Platform;
using Game.Startup;
using Game.UI;
using Game.UI.UICommon;
using log4net;
using Prime31.TransitionKit;
using ScriptTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Holds one ScriptEngine and a flag telling whether a config package or script project has been
/// loaded into it. Instances exist only through the Instance and Instance2 properties, since the
/// constructor is private.
/// </summary>
public class ScriptBridge
{
    /// <summary>
    /// Backing field for Instance. It is created on first access and never cleared by this class.
    /// </summary>
    private static ScriptBridge instance;
    /// <summary>
    /// Backing field for Instance2, a second bridge with its own engine and load flag, sharing
    /// nothing with the first.
    /// </summary>
    private static ScriptBridge instance2;
    /// <summary>
    /// Stays null until Reset assigns it. Every other member dereferences it without a null check,
    /// so calling anything before Reset fails with a NullReferenceException; the two load methods
    /// catch and log it.
    /// </summary>
    private ScriptEngine engine;
    /// <summary>
    /// Set only after a config package or the script sources finish loading without an exception.
    /// Cleared again only by Reset.
    /// </summary>
    private bool isLoaded;

    /// <summary>
    /// Reads the whole file config/&lt;fileName&gt;, resolved through
    /// AssetBundleManager.GetLocalPath, into a ByteBuffer and hands it to the engine as one
    /// package. It does nothing once IsLoaded is set. A missing file or any exception is logged and
    /// leaves IsLoaded false, so a later call or LoadScriptSources may still load.
    /// </summary>
    public void LoadConfigFile(string fileName)
    {
        // This guard turns repeated calls into no-ops until Reset clears the flag. It does the
        // same after LoadScriptSources has succeeded.
        if (!this.IsLoaded)
        {
            string path = AssetBundleManager.GetLocalPath("config/" + fileName);
            // A missing file is not treated as an error. Only the requested name is logged, and
            // the method returns without touching the engine.
            if (!File.Exists(path))
            {
                XDebug.Log("filename=" + fileName);
            }
            else
            {
                // The file is opened read-only. The BinaryReader wraps the same stream, so closing
                // both below releases the file handle.
                FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(stream);
                try
                {
                    // Start time for the duration log below, in seconds. realtimeSinceStartup
                    // keeps advancing regardless of Time.timeScale, so the measured time is
                    // wall-clock time.
                    float realtimeSinceStartup = Time.realtimeSinceStartup;
                    // The engine consumes this game ByteBuffer, not the file. The file bytes are
                    // copied into the buffer's Stream before LoadPackage runs.
                    Game.ByteBuffer package = new Game.ByteBuffer();
                    // The file length decides how many bytes are read, so the whole file becomes a
                    // single in-memory buffer.
                    int count = (int) stream.Length;
                    byte[] buffer = reader.ReadBytes(count);
                    stream.Read(buffer, 0, count);
                    // The reader and stream are closed as soon as the bytes are in memory, before
                    // the engine sees the package.
                    reader.Close();
                    stream.Close();
                    package.Stream.Write(buffer, 0, count);
                    package.Stream.Seek(0L, SeekOrigin.Begin);
                    // Writing leaves the buffer's stream positioned after the last byte. The Seek
                    // just above rewinds it to 0 so LoadPackage reads from the beginning.
                    this.Engine.LoadPackage(package);
                    // Clearing these locals only drops this method's own references before the
                    // timing log. It does not affect what LoadPackage kept.
                    buffer = null;
                    package = null;
                    // Set only after LoadPackage returns normally. A package that throws while
                    // loading therefore leaves the bridge reloadable.
                    this.IsLoaded = true;
                    // Logs elapsed seconds. For example, a start of 12.0 and an end of 12.35 logs
                    // about 0.35.
                    UnityEngine.Debug.Log("config_dat time " + (Time.realtimeSinceStartup - realtimeSinceStartup));
                }
                catch (Exception exception)
                {
                    // Logs the fixed error text shared with LoadScriptSources, followed by the
                    // full exception text. The exception is not rethrown, so callers can only
                    // check IsLoaded to learn the outcome.
                    UnityEngine.Debug.LogError("编译脚本项目失败，请检查" + exception);
                }
            }
        }
    }

    /// <summary>
    /// Compiles every .cs file under Application.streamingAssetsPath, searched recursively, as one
    /// project. Each file is parsed on its own and the syntax lists are collected by path.
    /// CompileProject then receives them all in one call. It is guarded by IsLoaded like
    /// LoadConfigFile, so per Reset only one of the two guarded loads takes effect.
    /// </summary>
    public void LoadScriptSources()
    {
        if (!this.IsLoaded)
        {
            try
            {
                // Each returned path is unique, so the Add below cannot hit a duplicate key. A
                // folder without .cs files still reaches CompileProject, with an empty dictionary.
                string[] files = Directory.GetFiles(Application.streamingAssetsPath, "*.cs", SearchOption.AllDirectories);
                // Keyed by file path, with one parsed syntax list per file.
                Dictionary<string, IList<ScriptSyntax>> sourceFiles = new Dictionary<string, IList<ScriptSyntax>>();
                foreach (string str in files)
                {
                    // File.ReadAllText detects a byte order mark and otherwise reads UTF-8. A
                    // parse error in any file throws, skips compilation of every file, and leaves
                    // IsLoaded false.
                    IList<ScriptSyntax> result = this.Engine.Parser.Parse(File.ReadAllText(str));
                    sourceFiles.Add(str, result);
                }
                // All parsed files go to a single CompileProject call. Nothing is compiled until
                // every file has parsed.
                this.Engine.CompileProject(sourceFiles, true);
                // Reached only if CompileProject returns without throwing.
                this.IsLoaded = true;
            }
            catch (Exception exception)
            {
                // Directory, read, parse and compile failures all land here. The error is logged
                // and swallowed, and the bridge stays unloaded.
                UnityEngine.Debug.LogError("编译脚本项目失败，请检查" + exception);
            }
        }
    }

    /// <summary>
    /// Discards the current engine and builds a new one with the given logger. It then registers
    /// all host types and clears IsLoaded so one of the guarded loads can run again. Packages
    /// loaded through the old engine are not loaded again here, so callers must repeat their loads
    /// after each Reset.
    /// </summary>
    public void Reset(ScriptTypes.ILogger logger)
    {
        // A null logger is allowed; the bridge falls back to a GameLogger.
        if (logger == null)
        {
            logger = new GameLogger();
        }
        // Each Reset creates a new engine, so nothing registered on the previous engine is reused.
        this.Engine = new ScriptEngine(logger);
        // Registration runs on the fresh engine before IsLoaded is cleared and before any load can
        // reach it.
        this.RegisterTypes();
        this.IsLoaded = false;
    }

    /// <summary>
    /// Registers the host types scripts can use. Most entries wrap a type with
    /// TypeDescriptorFactory.Create and a script-visible name. Closed generic collections are taken
    /// from Engine.GetType instead. Composite names repeat names given elsewhere in the list:
    /// MessageBox is "a657" and its nested ButtonResult "a657.a1665"; NetMessage is "a2099" and
    /// Action&lt;NetMessage&gt; "Action&lt;a2099&gt;". Keep these in step when renaming.
    /// </summary>
    private void RegisterTypes()
    {
        // Entries with a null second argument leave the choice of name to the factory rather than
        // to this list.
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(System.Random), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Math), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Mathf), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Vector2), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Vector3), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Vector4), null));
        // Array types are registered separately from their element types. In these registration
        // methods every array gets an explicit name in C# array syntax.
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Vector2[]), "Vector2[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Vector3[]), "Vector3[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Vector4[]), "Vector4[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Time), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Debug), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Physics), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(GameObject), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Component), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Object), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(object), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Transform), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Activator), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Monitor), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Animator), null));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Convert), "Convert"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(BoxCollider), "BoxCollider"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(int[]), "int[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(string[]), "string[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(char[]), "char[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(sbyte[]), "sbyte[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(uint[]), "uint[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(float[]), "float[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ushort[]), "ushort[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(short[]), "short[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(bool[]), "bool[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(string[]), "string[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Color[]), "Color[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Int2), "Int2"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(byte[]), "byte[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Transform[]), "Transform[]"));
        // The open generic definitions, KeyValuePair<,> here and DlgBase<,> in
        // RegisterDialogTypes, are registered under the bare name without type arguments.
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(KeyValuePair<, >), "KeyValuePair"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(HashSet<object>), "HashSet<object>"));
        // From here down to List<int>, closed generic dictionaries, pairs and lists are described
        // by Engine.GetType(Type) instead of the factory. Dictionaries sit next to or near
        // KeyValuePair entries with matching key and value types.
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, ulong>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, ulong>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, ulong>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, ulong>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, int>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, int>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, ushort>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, ushort>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, bool>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, bool>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<ulong, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<ulong, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<sbyte, ulong>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<sbyte, ulong>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<sbyte, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<sbyte, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<sbyte, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<sbyte, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, List<object>>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, List<object>>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, List<object>>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, List<object>>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, ListIntStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, ListIntStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, ListULongStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, ListULongStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, ListIntStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, ListIntStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, ListULongStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, ListULongStruct>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<sbyte, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<sbyte, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<ushort, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<ushort, sbyte>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<ushort, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<ushort, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<ulong, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<ulong, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<ulong, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<ulong, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<sbyte, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<string, int>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<string, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<string, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<string, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<string, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<byte, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<sbyte, int>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<sbyte, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<sbyte, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<int, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<ulong, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<ulong, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(Dictionary<uint, bool>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, bool>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<sbyte, int>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<uint, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<ulong, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<ulong, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<sbyte, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<string, int>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<string, string>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<string, object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<string, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<byte, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, float>)));
        this.Engine.RegType(this.Engine.GetType(typeof(KeyValuePair<int, uint>)));
        this.Engine.RegType(this.Engine.GetType(typeof(HashSet<object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(List<object>)));
        this.Engine.RegType(this.Engine.GetType(typeof(List<int>)));
        // Game types from here on are registered under the short names scripts use, which often
        // differ from the C# type names. For example, MoveEvent is registered as "a1696".
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(MoveEvent), "a1696"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(GStateEvent), "a2414"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Rect), "Rect"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ScriptInstanceState), "ScriptInstanceState"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(PrimitiveType), "PrimitiveType"));
        // The two helper groups run here, between the engine-level types above and the game types
        // registered below.
        this.RegisterUIComponentTypes();
        this.RegisterDialogTypes();
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ISceneListener), "a1413"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.CityBuilderMode), "a685"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.Common.GameDefine), "a149"));
        // Two external registrars add further types to the same engine. They receive the engine
        // itself rather than going through this class.
        TypeRegistry.RegType(this.Engine);
        Game.Startup.StartupRegistrar.RegisterTypes(this.Engine);
        // Delegates need their own registration objects. ButtonClickEventHandler is described with
        // DelegateRegistration<bool, IXUIButton>. The Action types below use ActionRegistration,
        // whose type arguments match each Action's parameters.
        this.Engine.RegType(new DelegateRegistration<bool, IXUIButton>(typeof(ButtonClickEventHandler), "ButtonClickEventHandler"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.GameConfig), "a303"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Login), "Login"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Client), "Client"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(NetworkManager), "a2241"));
        this.Engine.RegType(new ActionRegistration(typeof(Action), "Action"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(NetMessage), "a2099"));
        this.Engine.RegType(new ActionRegistration<NetMessage>(typeof(Action<NetMessage>), "Action<a2099>"));
        this.Engine.RegType(new ActionRegistration<int>(typeof(Action<int>), "Action<int>"));
        this.Engine.RegType(new ActionRegistration<object>(typeof(Action<object>), "Action<object>"));
        this.Engine.RegType(new ActionRegistration<object, int>(typeof(Action<object, int>), "Action<object,int>"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.NetMessageDispatcher), "a1713"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(GameUtility), "a2212"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.ByteBuffer), "a682"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(GameUtils), "a473"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LoginType), "a2994"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(EventArgs), "EventArgs"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ServerArea), "a76"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ServerInfo), "a2239"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.MessageBox.ButtonResult), "a657.a1665"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UserHistory), "a2576"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LoginAccount), "a2579"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ServerListManager), "a2238"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(WanderingCharacter), "a2007"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(BuildingEntity), "a125"));
        // Arrays of game types reuse the element's short name with [] appended: BuildingEntity is
        // "a125" and its array "a125[]".
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(BuildingEntity[]), "a125[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Fighter), "a773"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Fighter[]), "a773[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FightFlags), "a689"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(EFighterFlyState), "EFighterFlyState"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FightState), "FightState"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SStatus), "SStatus"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(List<SStatus>), "List<SStatus>"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SFightActionRecord), "SFightActionRecord"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(List<SFightActionRecord>), "List<SFightActionRecord>"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(PlayerMover), "a2014"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.SceneManager), "SceneManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FightManager), "a771"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.ClashFighter), "ClashFighter"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.CrashManager), "CrashManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(eClashFighterType), "eClashFighterType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(eClashAttackType), "eClashAttackType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(eClashDamageType), "eClashDamageType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(CameraTestDataMgr), "CameraTestDataMgr"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.CharacterBase), "a278"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.EntityManager), "a279"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Input), "Input"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.InputManager), "a1457"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.FighterType), "a684"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(RaycastHit), "RaycastHit"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Ray), "Ray"));
        // This delegate nested in CharacterBase uses the parameterless ActionRegistration. Its
        // name is CharacterBase's registered name "a278" plus a dotted suffix.
        this.Engine.RegType(new ActionRegistration(typeof(Game.CharacterBase.ArrivalCallback), "a278.a1852"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UIType), "a2999"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Screen), "Screen"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(PacketPayload), "a2234"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SentPacket), "a1705"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(EffectManager), "EffectManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Color), "Color"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Animation), "Animation"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(AnimationState), "AnimationState"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ESkillType), "ESkillType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ColliderData), "ColliderData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SkillColliderData), "SkillColliderData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SkillColliderManager), "SkillColliderManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SEditorData), "SEditorData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SkinnedMeshRenderer), "SkinnedMeshRenderer"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ParticleSystem), "ParticleSystem"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(MeshRenderer), "MeshRenderer"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Renderer), "Renderer"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(MeshFilter), "MeshFilter"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ShakeData), "ShakeData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SkinnedMeshRenderer[]), "SkinnedMeshRenderer[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ParticleSystem[]), "ParticleSystem[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(MeshRenderer[]), "MeshRenderer[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SphereCollider[]), "SphereCollider[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SphereCollider), "SphereCollider"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.ColliderBase), "ColliderBase"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.ColliderType), "ColliderType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.ColliderSphere), "ColliderSphere"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.ColliderBox), "ColliderBox"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LogManager), "LogManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UserSettings), "a2573"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(XDebug), "XDebug"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(StringBuilder), "StringBuilder"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Color32), "Color32"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Application), "Application"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TimeSpan), "TimeSpan"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DateTime), "DateTime"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DateTimeKind), "DateTimeKind"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TimeZone), "TimeZone"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.ActionState), "a2607"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(MoveType), "a1703"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(GamePortal), "GamePortal"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LayerMask), "LayerMask"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ColliderOffsetType), "ColliderOffsetType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Camera), "Camera"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(CameraManager), "CameraManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(QualitySettings), "QualitySettings"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(AnisotropicFiltering), "AnisotropicFiltering"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(CameraWayPoint), "CameraWayPoint"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(StringBuilder), "StringBuilder"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.AttackAction), "a86"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(BattleState), "a85"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(enumAttackType), "enumAttackType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.StateAction), "a2604"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.IdleState), "a1433"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.MoveAction), "a1704"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.Platform.Interface), "Interface"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Texture2D), "Texture2D"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Texture), "Texture"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(File), "File"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Directory), "Directory"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(AssetBundleManager), "a2162"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Encoding), "Encoding"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FightSceneType), "FightSceneType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FightFlyRecord), "FightFlyRecord"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FileStream), "FileStream"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(BinaryWriter), "BinaryWriter"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FileMode), "FileMode"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SortByNumber), "SortByNumber"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SortByNumber2), "SortByNumber2"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SortByEquip), "SortByEquip"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SortByCard), "SortByCard"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SortByEquipEnchant), "SortByEquipEnchant"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SortByChines), "SortByChines"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ActionType), "a3049"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IntonateInfo), "a2025"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DataSkillManager), "DataSkillManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DataSkill), "DataSkill"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DataStatusManager), "DataStatusManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DataStatus), "DataStatus"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(EStatusAttr), "EStatusAttr"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(org.in2bits.MyXls.XlsDocument), "XlsDocument"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(org.in2bits.MyXls.Worksheet), "Worksheet"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(org.in2bits.MyXls.Cells), "Cells"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(org.in2bits.MyXls.ColumnInfo), "ColumnInfo"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(CustomTimerMgr), "CustomTimerMgr"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(CustomTimer), "CustomTimer"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.TextManager), "a1595"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(StringDataStore), "a456"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(NetworkReachability), "NetworkReachability"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UIScriptHelper), "UIScriptHelper"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(APIScriptHelper), "APIScriptHelper"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TalkingDataGA), "TalkingDataGA"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TDGAAccount), "TDGAAccount"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TDGAItem), "TDGAItem"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TDGAMission), "TDGAMission"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TDGAVirtualCurrency), "TDGAVirtualCurrency"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(AccountType), "AccountType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(WrapMode), "WrapMode"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IAP_Binding), "IAP_Binding"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(MicroPhoneInput), "MicroPhoneInput"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(iOSLocalNotification), "iOSLocalNotification"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ListIntStruct), "ListIntStruct"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ListULongStruct), "ListULongStruct"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ItemCountStruct), "ItemCountStruct"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(AnimatorStateInfo), "AnimatorStateInfo"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LoginPlatformsManager), "LoginPlatformsManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ILoginPlatforms), "ILoginPlatforms"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LoginPlatformConst), "LoginPlatformConst"));
        // This entry is named with its full namespace path instead of the bare type name used by
        // its neighbours.
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LoginCallback), "Game.LoginPlatforms.LoginCallback"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(AutoPath), "AutoPath"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DataTalkingAdTrackingManager), "DataTalkingAdTrackingManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(enumFastLevelType), "enumFastLevelType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TypeDefineValue), "TypeDefineValue"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TimeSystem), "TimeSystem"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(CameraShaker), "a233"));
        // The callback Action is registered just before its parameter type. Its name is the plain
        // C# form.
        this.Engine.RegType(new ActionRegistration<ImThirdLoginResp>(typeof(Action<ImThirdLoginResp>), "Action<ImThirdLoginResp>"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ImThirdLoginResp), "ImThirdLoginResp"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(YunvaLoginDataManager), "YunvaLoginDataManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(JsonMapper), "JsonMapper"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(JsonData), "JsonData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LJUser), "LJUser"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(NoticeData), "NoticeData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.NoticeManager), "a1600"));
        // Singleton<NoticeManager> gets its own registration, named from NoticeManager's "a1600".
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Singleton<Game.NoticeManager>), "Singleton<a1600>"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SystemInfo), "SystemInfo"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(RuntimePlatform), "RuntimePlatform"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TransitionKit), "TransitionKit"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FadeTransition), "FadeTransition"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Rigidbody), "Rigidbody"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(UnityEngine.Rigidbody2D), "Rigidbody2D"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(PlayerHeadManager), "PlayerHeadManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ForceMode), "ForceMode"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(GStateMachine), "a2413"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(GState), "GState"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SortByCardList), "SortByCardList"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(SendMessageOptions), "SendMessageOptions"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Material), "Material"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(eAPIRequestType), "eAPIRequestType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(enumFightType), "enumFightType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DlgFightData), "DlgFightData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(TimeActionDefine), "TimeActionDefine"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(NewHandMgr), "NewHandMgr"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ActHelperMgr), "ActHelperMgr"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DlgNewHand_ScriptData), "DlgNewHand_ScriptData"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(ListIXUIObjectStruct), "ListIXUIObjectStruct"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(CAnimName), "CAnimName"));
    }

    /// <summary>
    /// Registers the UI control types and the array forms of eight of them. Each is registered
    /// under its C# name, except IXUIDlg2, which scripts see as "IXUIDlg".
    /// </summary>
    private void RegisterUIComponentTypes()
    {
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXMouseOrTouch), "IXMouseOrTouch"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIButton), "IXUIButton"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUICheckBox), "IXUICheckBox"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIDlg2), "IXUIDlg"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIDynamicLabel), "IXUIDynamicLabel"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIDynamicList), "IXUIDynamicList"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIEventHandler), "IXUIEventHandler"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIGroup), "IXUIGroup"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIInput), "IXUIInput"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUILabel), "IXUILabel"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIList), "IXUIList"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIListItem), "IXUIListItem"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIListItemHeadInfo), "IXUIListItemHeadInfo"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIListTaskItem), "IXUIListTaskItem"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIListTeamItem), "IXUIListTeamItem"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIObject), "IXUIObject"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIPanel), "IXUIPanel"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIPicture), "IXUIPicture"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIPopupList), "IXUIPopupList"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIProgress), "IXUIProgress"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIScrollBar), "IXUIScrollBar"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUISlider), "IXUISlider"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUISprite), "IXUISprite"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUITextList), "IXUITextList"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUITimerLabel), "IXUITimerLabel"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUITool), "IXUITool"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIHtml), "IXUIHtml"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(XUIPanel), "XUIPanel"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIButton[]), "IXUIButton[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIGroup[]), "IXUIGroup[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIPicture[]), "IXUIPicture[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUISprite[]), "IXUISprite[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIProgress[]), "IXUIProgress[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUILabel[]), "IXUILabel[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUIList[]), "IXUIList[]"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(IXUICheckBox[]), "IXUICheckBox[]"));
    }

    /// <summary>
    /// Registers the UI and tip managers, the dialog classes with their panel, data or behaviour
    /// companions, and RenderSettings. Like RegisterTypes, it mixes C# names with short script
    /// names.
    /// </summary>
    private void RegisterDialogTypes()
    {
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UIManager), "UIManager"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UIState), "UIState"));
        // Singleton<T> wrappers are registered as their own closed types next to the managers they
        // wrap.
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Singleton<Game.UIManager>), "Singleton<UIManager>"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Singleton<Game.TipManager>), "Singleton<a2492>"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.TipManager), "a2492"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(enumDataType), "enumDataType"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.LinkType), "a3057"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.FlyTextType), "a3050"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.FlyTextDialog), "a640"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(FlyTextPanel), "a641"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.HeadInfoDialog), "a642"));
        // global:: names the CharacterInfo in the global namespace, not UnityEngine.CharacterInfo.
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(global::CharacterInfo), "a643"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.DlgInstall), "DlgInstall"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(StartupPanel), "a644"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.MapLoadingDialog), "a651"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LoadingPanel), "a652"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.LoadingDialog), "a636"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(LoadingDialogData), "a637"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.MessageBox), "a657"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(MessageBoxDialog), "a658"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.MessageBox.MessageType), "a657.a1666"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.MessageBox.ButtonResult), "a657.a1665"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.JoyStickDialog), "a646"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(JoyStickPanel), "a647"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.DlgFight), "DlgFight"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DlgFightBehaviour), "DlgFightBehaviour"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.DlgNewHand), "DlgNewHand"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(DlgNewHandBehaviour), "DlgNewHandBehaviour"));
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(RenderSettings), "RenderSettings"));
        // The open generic is registered under its bare name, as KeyValuePair<,> is in
        // RegisterTypes.
        this.Engine.RegType(TypeDescriptorFactory.Create(typeof(Game.UI.DlgBase<, >), "DlgBase"));
    }

    /// <summary>
    /// Creates the first bridge on first access. The getter only constructs and does not call
    /// Reset, so Engine stays null until a caller does.
    /// </summary>
    public static ScriptBridge Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ScriptBridge();
            }
            return instance;
        }
    }

    /// <summary>
    /// A second bridge built the same way. It shares no engine, flag or registrations with
    /// Instance, so it needs its own Reset and its own load.
    /// </summary>
    public static ScriptBridge Instance2
    {
        get
        {
            if (instance2 == null)
            {
                instance2 = new ScriptBridge();
            }
            return instance2;
        }
    }

    /// <summary>
    /// Read by both guarded load methods to skip reloading. Only those methods set it, and only
    /// Reset clears it.
    /// </summary>
    public bool IsLoaded
    {
        get
        {
            return this.isLoaded;
        }
        // Private setter: outside code cannot mark the bridge loaded or unloaded except through
        // Reset and the load methods.
        private set
        {
            this.isLoaded = value;
        }
    }

    /// <summary>
    /// The current engine, replaced wholesale by each Reset. A reference obtained before a Reset
    /// keeps pointing at the old engine.
    /// </summary>
    public ScriptEngine Engine
    {
        get
        {
            return this.engine;
        }
        // Private setter, and Reset is its only caller, so an engine cannot be injected from
        // outside.
        private set
        {
            this.engine = value;
        }
    }

    /// <summary>
    /// Being private, it limits the bridges to the two created by Instance and Instance2. It leaves
    /// engine null and isLoaded false.
    /// </summary>
    private ScriptBridge()
    {
    }

    /// <summary>
    /// Forwards to the engine without touching IsLoaded. Unloading the config package therefore
    /// does not let LoadConfigFile run again.
    /// </summary>
    public void UnloadPackage(Game.ByteBuffer package)
    {
        this.Engine.UnloadPackage(package);
    }

    /// <summary>
    /// Loads an extra package directly. Unlike LoadConfigFile, it neither checks nor sets IsLoaded,
    /// so it can add packages before or after a guarded load.
    /// </summary>
    public void LoadPackage(Game.ByteBuffer package)
    {
        this.Engine.LoadPackage(package);
    }

    /// <summary>
    /// Parses, compiles and runs one piece of source text on the current engine, whatever the state
    /// of IsLoaded. A fresh compile happens on every call. Any failure in these steps is logged and
    /// not rethrown, so the caller cannot tell success from failure.
    /// </summary>
    public void ExecuteScript(string source)
    {
        // Created outside the try so the catch can read what the reporter collected. If Engine is
        // null, this line throws before the try and the exception reaches the caller.
        ErrorReporter reporter = this.Engine.CreateErrorReporter();
        try
        {
            // ParseSource is used here, where LoadScriptSources uses Parser.Parse. The resulting
            // syntax list is then compiled on its own by Compile.
            IList<ScriptSyntax> sourceFile = this.Engine.ParseSource(source);
            CompiledScript func = this.Engine.Compile(sourceFile, false);
            // The reporter is passed into execution, and the catch below reads its message and
            // stack trace.
            func.Execute(reporter);
        }
        catch (Exception exception)
        {
            string str = reporter.GetErrorMessage();
            string str2 = reporter.GetStackTrace(null);
            string str3 = exception.ToString();
            // The three parts are joined without separators into one log entry: the reporter
            // message, then the script stack trace, then the exception text.
            UnityEngine.Debug.LogError(str + str2 + str3);
        }
    }
}
