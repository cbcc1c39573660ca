/*
 * One pooled head plate: the list item that draws it, whether it is handed out, and the id of the
 * character it follows. The character is not stored but looked up by id on each read, so a plate
 * whose character has left reads null.
 */
using Game.UI.UICommon;
namespace Game.UI
{
    internal class HeadInfoEntry
    {
        private IXUIListItemHeadInfo headInfo;

        public HeadInfoEntry(IXUIListItemHeadInfo headInfo)
        {
            this.headInfo = headInfo;
            InUse = true;
        }

        public bool InUse { get; set; }

        // 0 when the plate follows no one.
        public uint EntityId { get; set; }

        public IXUIListItemHeadInfo HeadInfo
        {
            get { return headInfo; }
        }

        public CharacterBase Character
        {
            get
            {
                if (EntityId == 0)
                    return null;
                return EntityManager.Instance.FindEntity(EntityId);
            }
        }
    }
}
