using UnityEngine;

namespace Game.UI.UICommon
{
    /// <summary>
    /// Kind of the data a tip shows. 0 hides the tip; the other kinds come from list items and
    /// scripts as plain numbers (TipManager.OnShowTips: 2, 9, 11 items, 4, 10 skills, 8 gems).
    /// </summary>
    public enum enumDataType
    {
        None = 0,
    }
}
