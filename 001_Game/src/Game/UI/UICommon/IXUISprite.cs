using UnityEngine;

namespace Game.UI.UICommon
{
    #region UISprite
    /// <summary>
    /// Sprite from an atlas: its image, tint, frame animation and input. Handlers come as
    /// delegates or as script function names.
    /// </summary>
    public interface IXUISprite : IXUIObject
    {
        #region Property
        float Alpha { get; set; }

        Color Color { get; set; }

        string spriteName { get; }

        /// <summary>
        /// Atlas the sprite is drawn from, or null.
        /// </summary>
        IXUIAtlas uiAtlas { get; }
        #endregion Property

        #region Method
        bool SetSprite(string strSprite);
        /// <summary>
        /// Loads the atlas first; the sprite name is applied when the atlas arrives.
        /// </summary>
        bool SetSprite(string strSprite, string strAtlas);
        bool SetColor(Color color);
        bool PlayFlash(bool bLoop);
        bool StopFlash();
        // 帧动画前缀, 空字符串表示停止并隐藏
        bool SetSpriteAnimName(string name);
        void SetEnable(bool bEnable);
        int GetAtlasSpriteWidth();
        void SetFillAmount(float value);

        /// <summary>
        /// 用于给UI赋值宽高 fX, fY
        /// </summary>
        void MakeWidget(float fX, float fY);

        void RegisterSpriteClickEventHandler(SpriteClickEventHandler eventHandler);
        void RegisterSpritePressEventHandler(SpritePressEventHandler eventHandler);
        void RegisterSpriteDragEventHandler(SpriteDragEventHandler eventHandler);
        void RegisterSpriteClickEventHandler(string eventHandler);
        void RegisterSpritePressEventHandler(string eventHandler);
        void RegisterSpriteDragEventHandler(string eventHandler);
        #endregion Method
    }
    #endregion
}
