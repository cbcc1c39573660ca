    /*
     * Six comparison kinds that ITypeHandler.Compare receives along with its operands.
     */
    namespace ExpressionEngine
    {
	/**
	通用的比较运算符标记
	*/
	public enum ComparisonOperator {
		less,
		less_equal,
		more,
		more_equal,
		equal,
		not_equal,
	}
}
