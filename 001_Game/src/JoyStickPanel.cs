/*
 * Binds the joystick panel's background and knob sprites. Init finds each one by its direct child
 * name with transform.FindChild, takes its "XUISprite" component and logs if either is missing.
 * Once the UIManager singleton is initialized, EnsureUiReferences replaces any still-null sprite
 * with a component fetched from UIManager by type name, and logs a warning.
 */
using UnityEngine;
using Game;
using Game.Common;
using Game.UI.UICommon;

public class JoyStickPanel : XUIPanel
{
    #region COM
    public IXUISprite SpriteJoy;
    public IXUISprite SpriteBg;
    #endregion

    #region Component
    public void EnsureUiReferences()
    {
        if (null == SpriteBg)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgJoyStick1 : Sprite_BG------ is null. ");
            SpriteBg = Singleton<UIManager>.singleton.GetComponent("XUISprite") as IXUISprite;
        }

        if (null == SpriteJoy)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgJoyStick1 : Sprite_Joy------ is null. ");
            SpriteJoy = Singleton<UIManager>.singleton.GetComponent("XUISprite") as IXUISprite;
        }
    }
    #endregion

    #region Overrides
    public override void Init()
    {
        base.Init();

        // FindChild gives null for a missing child, so GetComponent is skipped and the field keeps
        // whatever value it already held.
        Transform find_sprite_bg = transform.FindChild("Sprite_BG");
        if (null != find_sprite_bg)
        {
            SpriteBg = find_sprite_bg.GetComponent("XUISprite") as IXUISprite;
        }
        if (null == SpriteBg) {
            XDebug.Log("Sprite_BG is null!");
        }

        Transform find_sprite_joy = transform.FindChild("Sprite_Joy");
        if (null != find_sprite_joy)
        {
            SpriteJoy = find_sprite_joy.GetComponent("XUISprite") as IXUISprite;
        }
        if (null == SpriteJoy) {
            XDebug.Log("Sprite_Joy is null!");
        }

        // 防止UI资源和代码不匹配，导致产生NULL的COM
        if (Singleton<UIManager>.singleton.IsInitialized)
        {
            EnsureUiReferences();
        }
    }
    #endregion
}
