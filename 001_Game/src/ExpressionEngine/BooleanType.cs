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

        #endregion
    }

}
