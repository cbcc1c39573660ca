/*
 * Base for dialogs kept as one shared T1. The singleton property returns a T1 created statically,
 * and it has a locked path that creates one if the field is ever null. IsVisible, Refresh and
 * SetVisible forward to the T2 panel that the subclass's GetPanel returns for UIManager's IsPad
 * flag.
 */
using UnityEngine;
using Game;
using Game.UI.UICommon;

namespace Game.UI
{
    public abstract class SingletonDialogBase<T1, T2> : IUIComponent
      where T1 : new()
      where T2 : IUIComponent
    {
        private static T1 s_Dialog= new T1();
        private static object s_objSync = new object();
        public static T1 singleton
        {
            get
            {
                // The cast to object allows a null check on the unconstrained T1. The lock is only
                // taken when the field is null.
                if ((object)s_Dialog != null)
                    return (s_Dialog);
                lock (s_objSync)
                {
                    if ((object)s_Dialog == null)
                    {
                        T1 obj = new T1();
                        s_Dialog = (obj);
                    }
                }
                return s_Dialog;
            }
        }

        protected T2 Panel
        {
            get 
            {
                // The panel is looked up again on every access, so a change in IsPad takes effect
                // on the next call.
                return this.GetPanel(Game.Common.Singleton<UIManager>.singleton.IsPad);
            }
        }

        protected abstract T2 GetPanel(bool bIsPad);

        public bool IsVisible()
        {
            return Panel.IsVisible();
        }

        public void Refresh()
        {
            Panel.Refresh();
        }

        public void SetVisible(bool visible, string option)
        {
            Panel.SetVisible(visible, option);
        }
    }
}
