using UnityEngine;

namespace Game.UI.UICommon
{
    /// <summary>
    /// Sprite atlas, as handed out by IXUISprite.uiAtlas. It carries no members of its own: the
    /// atlas asset is loaded and assigned by the sprite.
    /// </summary>
    public interface IXUIAtlas
    {
    }
}
