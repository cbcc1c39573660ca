using UnityEngine;

namespace Game.UI.UICommon
{
    #region UISlider
    /// <summary>
    /// Slider the player drags; value runs from 0 to 1.
    /// </summary>
    public interface IXUISlider : IXUIObject
    {
        #region Property
        float value { get; set; }
        #endregion Property
    }
    #endregion
}
