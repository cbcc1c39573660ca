/*
 * One player list row, holding a head display and a player id; the player is not stored but looked
 * up by id on each read of Player.
 */
using Game.UI.UICommon;
namespace Game.UI
{
    internal class PlayerListItem
    {
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                // With no head display only the flag changes; otherwise both the object's active
                // state and the display's visibility follow the value.
                if (headInfo != null)
                {
                    if (null != headInfo.gameObject)
                        headInfo.gameObject.SetActive(value);
                    headInfo.SetVisible(value);
                }
            }
        }
        public uint PlayerId
        {
            get {return playerId;}
            set { playerId = value; }
        }
        public ActorUnit Player
        {
            get
            {
                // The main entity lookup goes first, and the local lookup's result is returned
                // when it gives null.
                ActorUnit player = EntityManager.Instance.FindEntity(playerId);
                if (player == null)
                {
                    player = EntityManager.Instance.FindLocalEntity(playerId);
                }
                return player;
            }
            set
            {
                // Null resets the id to 0, the constructor's starting value.
                if (value != null)
                {
                    playerId = value.Id;
                }
                else
                    playerId = 0;
            }
        }

        public IXUIListItemHeadInfo HeadInfo
        {
            get { return headInfo; }
        }

        public PlayerListItem(IXUIListItemHeadInfo listItemHeadInfo)
        {
            headInfo = listItemHeadInfo;
            playerId = 0;
        }
        uint playerId;
        /// <summary>
        /// Rows start visible without running the setter, so the head display is untouched until
        /// IsVisible is set.
        /// </summary>
        bool isVisible = true;
        IXUIListItemHeadInfo headInfo = null;
    }
}
