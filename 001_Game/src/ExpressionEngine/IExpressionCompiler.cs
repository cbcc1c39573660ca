/*
 * Contracts for compiling and running scripts. Token lists come from ITokenParser or from
 * LoadProject and go into CompileTokens or CompileProject. CreateContext yields the ErrorReporter
 * that Evaluate needs to run a CompiledScript. A project maps each script name to its tokens and
 * can be written to a stream and read back from one.
 */
using System.Collections.Generic;
using System.IO;

    namespace ExpressionEngine
{
	public interface IExpressionCompiler
	{
		[System.ObsoleteAttribute("use tokenParser.Parse instead.")]
		IList<ScriptSyntax> ParseTokens(string source);

		CompiledScript CompileTokens(IList<ScriptSyntax> tokens, bool optimize);
		[System.ObsoleteAttribute("use Expr_CompileToken instead.")]
		CompiledScript CompileTokensLegacy(IList<ScriptSyntax> tokens, bool optimize);
		CompiledScript Optimize(CompiledScript old);	
		
		ErrorReporter CreateContext();
		ErrorReporter.Value Evaluate(CompiledScript script, ErrorReporter reporter);

		void CompileProject(
			Dictionary<string, IList<ScriptSyntax>> project,
			bool debug);


		void AddScript(string scriptName, IList<ScriptSyntax> tokens);
		void AddScriptWithOptions(string scriptName, IList<ScriptSyntax> tokens, bool debug);
		
		void SaveProject(Dictionary<string, IList<ScriptSyntax>> project, Stream outstream);
		Dictionary<string, IList<ScriptSyntax>> LoadProject(Stream instream);
	}


	public interface CompiledScript : Game.ISceneListener
	{
		/// <summary>
		/// Children make compiled scripts a tree, and each node records the start and end line and
		/// column of its source span.
		/// </summary>
		List<CompiledScript> Children {get;}
		ErrorReporter.Value Evaluate(ErrorReporter reporter);


		int StartLine {get;}
		int StartColumn {get;}
		int EndLine {get;}
		int EndColumn {get;}
	}

	public interface IExpressionBuilder
	{
		CompiledScript BuildExpression(IList<ScriptSyntax> tokens, IScriptContext context);
		CompiledScript BuildTypedExpression(IList<ScriptSyntax> tokens, IScriptContext context);
		CompiledScript Wrap(CompiledScript value, IScriptContext context);
		/// <summary>
		/// FindMatchingTypes takes the same inputs as FindTypes plus a debug flag.
		/// </summary>
		IList<ITypeHandler> FindMatchingTypes(IScriptContext context, string scriptName, IList<ScriptSyntax> tokens, bool debug);
		IList<ITypeHandler> FindTypes(IScriptContext context, string scriptName, IList<ScriptSyntax> tokens);
	}
}
