using UnityEngine;

namespace Game.UI.UICommon
{
    #region UIProgress
    /// <summary>
    /// Progress bar; value runs from 0 (empty) to 1 (full).
    /// </summary>
    public interface IXUIProgress : IXUIObject
    {
        #region Property
        float value { get; set; }
        #endregion Property
    }
    #endregion
}
