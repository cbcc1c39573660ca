/*
 * Base for interface wrappers: it measures its widgets, links itself to the nearest wrapper above
 * it when awoken, and reports direct pointer hover.
 */
using UnityEngine;
using Game.UI.UICommon;

public abstract class XUIObject : XUIObjectBase
{
    protected XUIObject( )
        : base( )
    {
    }
    public override Vector2 RelativeSize
    {
        get
        {
            Vector2 size = Vector2.zero;
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( this.transform );
            // Extents are half-sizes, so doubling gives the full size: extents (50, 20) give (100,
            // 40).
            size.x = bounds.extents.x * 2;
            size.y = bounds.extents.y * 2;
            return size;
        }
    }
    public override void Init( )
    {
        base.Init( );
    }
    protected override void OnAwake( )
    {
        base.OnAwake( );
        if ( null == this.transform.parent )
        {
            parent = null;
            return;
        }
        // The search starts at the parent's GameObject, so this object never becomes its own
        // parent; if nothing is found, parent keeps its prior value.
        XUIObjectBase obj = NGUITools.FindInParents<XUIObjectBase>( this.transform.parent.gameObject );
        if ( null != obj )
        {
            parent = obj;
        }
    }
    public override bool IsMouseIn( )
    {
        if ( UICamera.hoveredObject == this.gameObject )
        {
            return true;
        }
        return false;
    }
}
