/*
 * Forwards joystick state queries and the enable and press calls to the JoyStickDialog singleton
 * through its IUIPressable panel.
 */
using UnityEngine;

namespace Game.UI
{
    public class JoyStickProxy : SingletonDialogBase<JoyStickProxy, IUIPressable>
    {
        public bool Enable
        {
            get { return Panel.Enable; }
        }

        public bool Pressed
        {
            get { return Panel.Pressed; }
        }

        protected override IUIPressable GetPanel(bool bIsPad)
        {
            // Both branches return the same singleton, so pad and non-pad setups share one
            // joystick.
            if (bIsPad)
            {
                return DlgBase<JoyStickDialog, JoyStickPanel>.singleton;
            }

            return DlgBase<JoyStickDialog, JoyStickPanel>.singleton;
        }

        public void Refresh()
        {
            DlgBase<JoyStickDialog, JoyStickPanel>.singleton.Refresh();
        }

        public void SetEnabled(bool enable)
        {
            Panel.SetEnabled(enable);
        }

        public void SetPressed(bool pressed)
        {
            Panel.SetPressed(pressed);
        }
    }
}
