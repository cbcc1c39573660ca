/*
 * Describes the script engine's boolean type with fixed values and joins scene enter and exit
 * notifications without acting on them.
 */
using Game;

namespace ExpressionEngine
{
    public partial class BooleanType : ITypeHandler, Game.ISceneListener
    {
        public void OnEnter(Game.ByteBuffer buffer)
        {
        }

        public void OnExit(Game.ByteBuffer buffer)
        {
        }

        public BooleanType(Game.ByteBuffer buffer)
        {
            // Construction from a buffer goes through OnEnter, so any reading added there runs at
            // both points.
            OnEnter(buffer);
        }

        public BooleanType()
        {
        }

        #region ITypeHandler Members

        public string Name
        {
            get { return "bool"; }
        }

        public string Symbol
        {
            get { return ""; }
        }

        public ScriptParamType ClrType
        {
            get { return typeof(bool); }
        }

        #endregion
        #region Specific class Members

        public class Placeholder
        {
            public Placeholder()
            {
                
            }

            
        }

        #endregion

        #region ITypeHandler Members

        public object DefaultValue
        {
            // The value is boxed on each read, so callers receive an object and must unbox it to
            // bool.
            get { return false; }
        }

        // Constants, conversions, operators and members of bool are the engine's own.
        static readonly ITypeHandler s_bool = ScriptTypes.TypeDescriptorFactory.Create(typeof(bool), "bool");

        public IValueExpression MakeConstant(object value) { return s_bool.MakeConstant(value); }

        public object Convert(ErrorReporter reporter, object value, ScriptParamType targetType) { return s_bool.Convert(reporter, value, targetType); }

        public object ApplyOperator(ErrorReporter reporter, char op, object left, ErrorReporter.Value right, out ScriptParamType resultType) { return s_bool.ApplyOperator(reporter, op, left, right, out resultType); }

        public bool Compare(ErrorReporter reporter, ComparisonOperator op, object left, ErrorReporter.Value right) { return s_bool.Compare(reporter, op, left, right); }

        public IMemberAccessor MemberAccessor { get { return s_bool.MemberAccessor; } }

        #endregion
    }

}
