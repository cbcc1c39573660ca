/*
 * Pairs a script's type handler with the object created from it.
 */
using UnityEngine;
using ExpressionEngine;

public class InstanceRecord
{
    public ITypeHandler type;
    public ScriptObject inst;
}
