/*
 * A parser that lists its keywords and operators, turns source text into tokens, and writes token
 * lists to streams or reads them back.
 */
using System.Collections.Generic;
using System.IO;

    namespace ExpressionEngine
{
	public interface ITokenParser
	{
		List<string> Keywords {get;}
		List<string> Operators {get;}
        IList<ScriptSyntax> Parse(string source);
		/**
		从流中保存指令
		*/
		void WriteTokens(IList<ScriptSyntax> tokenlist, Stream outstream);
		/**
		从流中读取指令
		*/
		IList<ScriptSyntax> ReadTokens(Stream instream);
	}
}
