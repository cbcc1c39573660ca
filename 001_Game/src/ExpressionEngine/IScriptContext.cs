    /*
     * A registry used while compiling and running scripts. It stores type handlers, looked up by
     * ScriptParamType or by name, and external functions, looked up by name. It also exposes the
     * logger and the token parser the engine uses.
     */
    namespace ExpressionEngine
    {
		public interface IScriptContext  {
			string Name { get; }

            /**
			将此类类型注册到编译器，并一个编号
			*/
            void RegType(ITypeHandler type);


            /**
			获取指定类型的注册类型信息
			*/
            ITypeHandler GetType(ScriptParamType type);
            ITypeHandler FindType(string typeName);
            ITypeHandler LookupType(string typeName);

            /**
			注册外部.NET函数调用
			*/
			void RegisterFunction(IScriptFunction function);
			IScriptFunction GetFunction(string name);
            ILogger Logger { get; }
			ITokenParser Parser { get; }
		}
	}
