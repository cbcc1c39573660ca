// Stand-in for the script engine library (ScriptTypes): the engine. Scripts are C# classes; Roslyn compiles them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text;
using ExpressionEngine;
using ICompiledScript = ExpressionEngine.CompiledScript;
using Value = ErrorReporter.Value;
using Values = System.Collections.Generic.IList<ErrorReporter.Value>;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ScriptTypes;

/// <summary>
/// Holds the host types registered under script names and the script sources, and compiles all sources together
/// with Roslyn into one assembly, referencing the loaded assemblies and the framework's. For the scripts, each
/// registered name that is a plain identifier becomes `global using name = type;`, the namespace of each generic
/// registration (KeyValuePair, DlgBase, Action&lt;int&gt;) is imported, and a dotted name (a657.a1665) is written
/// as its type. Every class of the compiled assembly is a script, found by name (GetTypeByKeyword); a name that
/// is not there gives null, so a program with no scripts runs.
/// Package (SaveProject/LoadProject, LoadPackage): int32 0x4B505343 ("CSPK"), int32 script count, then per script
/// its name (BinaryWriter string) and its tokens (WriteTokens: int32 count, per token a byte kind and its text).
/// </summary>
public class ScriptEngine : IScriptContext, IExpressionCompiler
{
    const int PackageMagic = 0x4B505343;
    const string SnippetAssembly = "ScriptSnippet";
    static readonly CSharpParseOptions s_parse = new CSharpParseOptions(LanguageVersion.Latest);
    static readonly Dictionary<string, MetadataReference> s_references = new Dictionary<string, MetadataReference>();
    static readonly Dictionary<Assembly, HashSet<string>> s_globalNames = new Dictionary<Assembly, HashSet<string>>();
    static int s_serial;

    readonly ILogger m_logger;
    readonly TokenParser m_parser = new TokenParser();
    readonly Dictionary<string, ITypeHandler> m_byName = new Dictionary<string, ITypeHandler>();
    readonly Dictionary<Type, ITypeHandler> m_byType = new Dictionary<Type, ITypeHandler>();
    readonly Dictionary<string, IScriptFunction> m_functions = new Dictionary<string, IScriptFunction>();
    readonly Dictionary<string, string> m_sources = new Dictionary<string, string>();
    readonly Dictionary<string, string> m_dotted = new Dictionary<string, string>();
    Dictionary<string, ScriptClass> m_scripts = new Dictionary<string, ScriptClass>();
    byte[] m_image;
    Assembly m_assembly;

    public ScriptEngine(ILogger logger) { m_logger = logger; }

    public string Name => "ScriptEngine";
    public ExpressionEngine.ILogger Logger => m_logger;
    public ITokenParser Parser => m_parser;

    // ---- types, functions, contexts

    public void RegType(ITypeHandler type)
    {
        if (type == null) return;
        m_byName[type.Name] = type;
        m_byType[type.ClrType.type] = type;
    }

    /// <summary>The registered handler of a type, or a new one (not registered) named after it.</summary>
    public ITypeHandler GetType(ScriptParamType type) =>
        m_byType.TryGetValue(type.type, out ITypeHandler h) ? h : TypeDescriptorFactory.Create(type.type, null);

    /// <summary>A script class, or else a registered type, by name.</summary>
    public ITypeHandler FindType(string typeName) =>
        GetTypeByKeyword(typeName) ?? (typeName != null && m_byName.TryGetValue(typeName, out ITypeHandler h) ? h : null);

    public ITypeHandler LookupType(string typeName) => FindType(typeName);

    /// <summary>A script class by name (or dotted full name); null when there is none.</summary>
    public ITypeHandler GetTypeByKeyword(string scriptName) =>
        scriptName != null && m_scripts.TryGetValue(scriptName, out ScriptClass c) ? c : null;

    public void RegisterFunction(IScriptFunction function) { m_functions[function.Name] = function; }
    public IScriptFunction GetFunction(string name) => m_functions.TryGetValue(name, out IScriptFunction f) ? f : null;

    public ErrorReporter CreateContext() => new ErrorReporter();
    public ErrorReporter CreateContent() => CreateContext();
    public ErrorReporter CreateErrorReporter() => CreateContext();

    // ---- packages and projects

    /// <summary>Reads the package from the buffer's position on; an empty package loads no script.</summary>
    public void LoadPackage(global::Game.ByteBuffer package) { CompileProject(LoadProject(package.Stream), false); }

    /// <summary>Drops the scripts that the package holds and compiles the rest again.</summary>
    public void UnloadPackage(global::Game.ByteBuffer package)
    {
        foreach (string name in LoadProject(package.Stream).Keys) m_sources.Remove(name);
        Build(false);
    }

    public void SaveProject(Dictionary<string, IList<ScriptSyntax>> project, Stream outstream)
    {
        BinaryWriter w = new BinaryWriter(outstream, Encoding.UTF8, true);
        w.Write(PackageMagic);
        w.Write(project.Count);
        foreach (KeyValuePair<string, IList<ScriptSyntax>> kv in project)
        {
            w.Write(kv.Key);
            w.Flush();
            m_parser.WriteTokens(kv.Value, outstream);
        }
    }

    public Dictionary<string, IList<ScriptSyntax>> LoadProject(Stream instream)
    {
        Dictionary<string, IList<ScriptSyntax>> project = new Dictionary<string, IList<ScriptSyntax>>();
        if (instream.CanSeek && instream.Position >= instream.Length) return project;
        BinaryReader r = new BinaryReader(instream, Encoding.UTF8, true);
        if (r.ReadInt32() != PackageMagic) throw new InvalidDataException("not a script package");
        for (int i = r.ReadInt32(); i > 0; i--)
        {
            string name = r.ReadString();
            project[name] = m_parser.ReadTokens(instream);
        }
        return project;
    }

    // ---- compiling

    [Obsolete("use tokenParser.Parse instead.")]
    public IList<ScriptSyntax> ParseTokens(string source) => m_parser.Parse(source);
    public IList<ScriptSyntax> ParseSource(string source) => m_parser.Parse(source);

    /// <summary>Adds the scripts (replacing those of the same name) and compiles all of them together.</summary>
    public void CompileProject(Dictionary<string, IList<ScriptSyntax>> project, bool debug)
    {
        if (project.Count == 0) return;
        foreach (KeyValuePair<string, IList<ScriptSyntax>> kv in project) m_sources[kv.Key] = TokenParser.Join(kv.Value);
        Build(debug);
    }

    public void AddScript(string scriptName, IList<ScriptSyntax> tokens) { AddScriptWithOptions(scriptName, tokens, false); }

    public void AddScriptWithOptions(string scriptName, IList<ScriptSyntax> tokens, bool debug)
    {
        m_sources[scriptName] = TokenParser.Join(tokens);
        Build(debug);
    }

    /// <summary>A snippet: statements (a last `;` may be left out) run as the body of a method that may return a
    /// value. It sees the scripts' internal classes, and has a load context of its own, freed with it.</summary>
    public CompiledScript Compile(IList<ScriptSyntax> tokens, bool optimize)
    {
        string body = TokenParser.Join(tokens).Trim();
        if (body.Length > 0 && !body.EndsWith(";") && !body.EndsWith("}")) body += ";";
        string cls = "Snippet" + (++s_serial);
        string code = "public static class " + cls + " { public static object Run() {\n#line 1\n" + body + "\n#line default\nreturn null; } }";
        string names = RegisteredNames(m_scripts.Keys);
        List<SyntaxTree> trees = new List<SyntaxTree> { Parse(Rewrite(code), "snippet"), Parse(names, "registered-types.cs") };
        byte[] image = Emit(SnippetAssembly, trees, !optimize, true);
        MethodInfo run = new SnippetLoadContext(m_assembly).LoadFromStream(new MemoryStream(image)).GetType(cls).GetMethod("Run");
        return new CompiledScript(run, body);
    }

    public ICompiledScript CompileTokens(IList<ScriptSyntax> tokens, bool optimize) => Compile(tokens, optimize);
    [Obsolete("use Expr_CompileToken instead.")]
    public ICompiledScript CompileTokensLegacy(IList<ScriptSyntax> tokens, bool optimize) => Compile(tokens, optimize);
    public ICompiledScript Optimize(ICompiledScript old) => old;
    public Value Evaluate(ICompiledScript script, ErrorReporter reporter) => script.Evaluate(reporter);

    sealed class SnippetLoadContext : AssemblyLoadContext
    {
        readonly Assembly m_scripts;
        public SnippetLoadContext(Assembly scripts) : base(true) { m_scripts = scripts; }
        protected override Assembly Load(AssemblyName name) => m_scripts != null && name.Name == m_scripts.GetName().Name ? m_scripts : null;
    }

    static SyntaxTree Parse(string source, string path) => CSharpSyntaxTree.ParseText(source, s_parse, path, Encoding.UTF8);

    void Build(bool debug)
    {
        Dictionary<string, ScriptClass> scripts = new Dictionary<string, ScriptClass>();
        if (m_sources.Count > 0)
        {
            HashSet<string> declared = new HashSet<string>(m_sources.Values.SelectMany(s => Parse(s, "").GetCompilationUnitRoot().Members)
                .OfType<BaseTypeDeclarationSyntax>().Select(d => d.Identifier.Text));
            string names = RegisteredNames(declared) + "[assembly: System.Runtime.CompilerServices.InternalsVisibleTo(\"" + SnippetAssembly + "\")]\n";
            List<SyntaxTree> trees = m_sources.Select(kv => Parse(Rewrite(kv.Value), kv.Key)).ToList();
            trees.Add(Parse(names, "registered-types.cs"));
            byte[] image = Emit("Scripts" + (++s_serial), trees, debug, false);
            m_assembly = AssemblyLoadContext.Default.LoadFromStream(new MemoryStream(image));
            m_image = image;
            foreach (Type t in m_assembly.GetTypes())
            {
                if (!t.IsClass || t.IsGenericTypeDefinition || t.Name.Contains("<") || t.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                string full = t.FullName.Replace('+', '.');
                string local = t.Namespace == null ? full : full.Substring(t.Namespace.Length + 1);
                ScriptClass c = new ScriptClass(t, local);
                scripts.TryAdd(local, c);
                scripts.TryAdd(full, c);
            }
        }
        m_scripts = scripts;
        m_logger?.Log("scripts compiled: " + m_sources.Count + " sources, " + scripts.Count + " names");
    }

    byte[] Emit(string assemblyName, List<SyntaxTree> trees, bool debug, bool withScripts)
    {
        List<MetadataReference> references = References();
        if (withScripts && m_image != null) references.Add(MetadataReference.CreateFromImage(m_image));
        CSharpCompilationOptions options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
            optimizationLevel: debug ? OptimizationLevel.Debug : OptimizationLevel.Release, allowUnsafe: true);
        using (MemoryStream ms = new MemoryStream())
        {
            Microsoft.CodeAnalysis.Emit.EmitResult result = CSharpCompilation.Create(assemblyName, trees, references, options).Emit(ms);
            if (!result.Success)
                throw new InvalidOperationException("script compile failed:\n" +
                    string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Take(20)));
            return ms.ToArray();
        }
    }

    /// <summary>The loaded assemblies (the game, the engine stand-in, ...) and the framework's, one per file name.</summary>
    static List<MetadataReference> References()
    {
        List<string> files = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).Select(a => a.Location).ToList();
        if (AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") is string tpa) files.AddRange(tpa.Split(Path.PathSeparator));
        HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        List<MetadataReference> references = new List<MetadataReference>();
        lock (s_references)
        {
            foreach (string file in files)
            {
                if (file.Length == 0 || !seen.Add(Path.GetFileName(file)) || !File.Exists(file)) continue;
                if (!s_references.TryGetValue(file, out MetadataReference r)) s_references[file] = r = MetadataReference.CreateFromFile(file);
                references.Add(r);
            }
        }
        return references;
    }

    /// <summary>The source that makes the registered names reachable (see the class comment). A name that a global
    /// type (of the game or of the scripts) already has gets no alias.</summary>
    string RegisteredNames(ICollection<string> globalTypes)
    {
        SortedSet<string> namespaces = new SortedSet<string>();
        StringBuilder sb = new StringBuilder();
        m_dotted.Clear();
        foreach (KeyValuePair<string, ITypeHandler> kv in m_byName)
        {
            Type t = kv.Value.ClrType.type;
            if (!t.IsVisible) continue;
            if (t.IsGenericType && !string.IsNullOrEmpty(t.Namespace)) namespaces.Add(t.Namespace);
            string target = CsName(t);
            if (target == null || !kv.Key.Split('.').All(IsPlainName)) continue;
            if (kv.Key.Contains(".")) m_dotted[kv.Key] = target;
            else if (!globalTypes.Contains(kv.Key) && !GlobalNames(t.Assembly).Contains(kv.Key))
                sb.Append("global using ").Append(kv.Key).Append(" = ").Append(target).Append(";\n");
            else if (t.Namespace != null || t.IsNested || t.Name != kv.Key)
                m_logger?.Log_Warn("script name " + kv.Key + " is taken by a global type; " + t.FullName + " gets no alias");
        }
        foreach (string ns in namespaces) sb.Append("global using global::").Append(ns).Append(";\n");
        return sb.ToString();
    }

    /// <summary>Writes each dotted registered name (a657.a1665) in the source as the type it stands for.</summary>
    string Rewrite(string source)
    {
        if (m_dotted.Count == 0) return source;
        List<SyntaxToken> tokens = SyntaxFactory.ParseTokens(source).ToList();
        StringBuilder sb = new StringBuilder();
        int copied = 0;
        for (int i = 0; i < tokens.Count; i++)
        {
            if (!tokens[i].IsKind(SyntaxKind.IdentifierToken) || (i > 0 && tokens[i - 1].IsKind(SyntaxKind.DotToken))) continue;
            string path = tokens[i].Text, hit = null;
            int end = i, hitEnd = i;
            while (end + 2 < tokens.Count && tokens[end + 1].IsKind(SyntaxKind.DotToken) && tokens[end + 2].IsKind(SyntaxKind.IdentifierToken))
            {
                end += 2;
                path += "." + tokens[end].Text;
                if (m_dotted.ContainsKey(path)) { hit = path; hitEnd = end; }
            }
            if (hit == null) continue;
            sb.Append(source, copied, tokens[i].SpanStart - copied).Append(m_dotted[hit]);
            copied = tokens[hitEnd].Span.End;
            i = hitEnd;
        }
        return sb.Append(source, copied, source.Length - copied).ToString();
    }

    static bool IsPlainName(string name) => SyntaxFacts.IsValidIdentifier(name) && SyntaxFacts.GetKeywordKind(name) == SyntaxKind.None;

    /// <summary>The names of the global-namespace types of an assembly (an alias of the same name would clash).</summary>
    static HashSet<string> GlobalNames(Assembly assembly)
    {
        lock (s_globalNames)
        {
            if (s_globalNames.TryGetValue(assembly, out HashSet<string> names)) return names;
            names = new HashSet<string>();
            try
            {
                foreach (Type t in assembly.GetExportedTypes())
                    if (t.Namespace == null && !t.IsNested && !t.IsGenericTypeDefinition) names.Add(t.Name);
            }
            catch (Exception)
            {
            }
            return s_globalNames[assembly] = names;
        }
    }

    /// <summary>The type as C# source (global::Ns.Outer.Inner&lt;A, B&gt;[]); null when it cannot be named.</summary>
    static string CsName(Type t)
    {
        if (t.IsArray)
        {
            string element = CsName(t.GetElementType());
            return element == null ? null : element + "[" + new string(',', t.GetArrayRank() - 1) + "]";
        }
        if (t.IsByRef || t.IsPointer || t.ContainsGenericParameters || (t.IsNested && t.DeclaringType.IsGenericType)) return null;
        string name = t.Name.Split('`')[0];
        string outer = t.IsNested ? CsName(t.DeclaringType) : "global::" + t.Namespace;
        if (outer == null) return null;
        outer += outer == "global::" ? "" : ".";
        if (!t.IsGenericType) return outer + name;
        List<string> args = t.GetGenericArguments().Select(CsName).ToList();
        return args.Contains(null) ? null : outer + name + "<" + string.Join(", ", args) + ">";
    }
}

/// <summary>A compiled snippet (ScriptEngine.Compile).</summary>
public class CompiledScript : ICompiledScript
{
    readonly MethodInfo m_run;

    public CompiledScript(MethodInfo run, string source)
    {
        m_run = run;
        string[] lines = source.Split('\n');
        EndLine = lines.Length;
        EndColumn = lines[lines.Length - 1].Length + 1;
    }

    public List<ICompiledScript> Children { get; } = new List<ICompiledScript>();
    public int StartLine => 1;
    public int StartColumn => 1;
    public int EndLine { get; }
    public int EndColumn { get; }
    public Value Evaluate(ErrorReporter reporter) => TypeDescriptor.Run(reporter, "snippet", typeof(object), () => m_run.Invoke(null, null));
    public Value Execute(ErrorReporter reporter) => Evaluate(reporter);
    public void OnEnter(global::Game.ByteBuffer buffer) { }
    public void OnExit(global::Game.ByteBuffer buffer) { }
}

/// <summary>Splits C# source into tokens with Roslyn's lexer, keeping the blanks and comments between them, so the
/// tokens joined give the source back.</summary>
public sealed class TokenParser : ITokenParser
{
    public List<string> Keywords => SyntaxFacts.GetKeywordKinds().Select(SyntaxFacts.GetText).ToList();
    public List<string> Operators => SyntaxFacts.GetPunctuationKinds().Select(SyntaxFacts.GetText).ToList();

    public IList<ScriptSyntax> Parse(string source)
    {
        List<ScriptSyntax> list = new List<ScriptSyntax>();
        foreach (SyntaxToken token in SyntaxFactory.ParseTokens(source, options: new CSharpParseOptions(LanguageVersion.Latest)))
        {
            AddTrivia(list, token.LeadingTrivia);
            if (token.Span.Length > 0) list.Add(new ScriptSyntax(KindOf(token.Kind()), token.Text));
            AddTrivia(list, token.TrailingTrivia);
        }
        return list;
    }

    public static string Join(IList<ScriptSyntax> tokens) => string.Concat(tokens.Select(t => t.text));

    public void WriteTokens(IList<ScriptSyntax> tokenlist, Stream outstream)
    {
        BinaryWriter w = new BinaryWriter(outstream, Encoding.UTF8, true);
        w.Write(tokenlist.Count);
        foreach (ScriptSyntax t in tokenlist)
        {
            w.Write((byte)t.kind);
            w.Write(t.text ?? "");
        }
        w.Flush();
    }

    public IList<ScriptSyntax> ReadTokens(Stream instream)
    {
        BinaryReader r = new BinaryReader(instream, Encoding.UTF8, true);
        List<ScriptSyntax> list = new List<ScriptSyntax>();
        for (int i = r.ReadInt32(); i > 0; i--)
        {
            TokenKind kind = (TokenKind)r.ReadByte();
            list.Add(new ScriptSyntax(kind, r.ReadString()));
        }
        return list;
    }

    static void AddTrivia(List<ScriptSyntax> list, SyntaxTriviaList trivia)
    {
        foreach (SyntaxTrivia t in trivia)
        {
            bool comment = t.IsKind(SyntaxKind.SingleLineCommentTrivia) || t.IsKind(SyntaxKind.MultiLineCommentTrivia)
                || t.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia) || t.IsKind(SyntaxKind.MultiLineDocumentationCommentTrivia);
            list.Add(new ScriptSyntax(comment ? TokenKind.COMMENT : TokenKind.UNKNOWN, t.ToFullString()));
        }
    }

    static TokenKind KindOf(SyntaxKind k)
    {
        if (SyntaxFacts.IsPredefinedType(k)) return TokenKind.TYPE;
        if (SyntaxFacts.IsKeywordKind(k)) return TokenKind.KEYWORD;
        if (k == SyntaxKind.IdentifierToken) return TokenKind.IDENTIFIER;
        if (k == SyntaxKind.NumericLiteralToken) return TokenKind.VALUE;
        if (k == SyntaxKind.CharacterLiteralToken || k.ToString().Contains("String")) return TokenKind.STRING;
        return SyntaxFacts.IsPunctuation(k) ? TokenKind.PUNCTUATION : TokenKind.UNKNOWN;
    }
}
