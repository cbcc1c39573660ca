    /*
     * The categories a parser assigns to tokens; UNKNOWN, the first member, is the default value
     * 0.
     */
    namespace ExpressionEngine
    {
	/**
	识别的表达式文法类型.
	*/
	public enum TokenKind {
		UNKNOWN,
		KEYWORD,
		PUNCTUATION, //标点 例如 ( )
		IDENTIFIER, // [ _ | 字母] [_|字母|数字]*
		TYPE, //类型 例如：int i;
		COMMENT, //注释 // 行注释 /* 块注释 */
		VALUE,
		STRING, // 除了普通的字符串还包括 '' "" ``
	}
}
