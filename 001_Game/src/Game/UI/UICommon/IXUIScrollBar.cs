using UnityEngine;

namespace Game.UI.UICommon
{
    #region UIScrollBar
    /// <summary>
    /// Scroll bar: value is the position (0..1) and size the share of the content in view (0..1).
    /// </summary>
    public interface IXUIScrollBar : IXUIObject
    {
        #region Property
        float value { get; set; }
        float size { get; set; }
        #endregion Property
    }
    #endregion
}
