using UnityEngine;

namespace Game.UI.UICommon
{
    #region UITextList
    /// <summary>
    /// Scrolling list of text lines, the newest last.
    /// </summary>
    public interface IXUITextList : IXUIObject
    {
        #region Method
        void Add(string text);
        void Clear();
        #endregion Method
    }
    #endregion
}
