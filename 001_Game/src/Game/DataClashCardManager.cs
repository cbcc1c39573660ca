/*
 * Lazily created singleton that loads card rows into a dictionary keyed by CardId and returns them
 * by that key.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    /// <summary>
    /// 对决棋盘牌表管理器
    /// </summary>
    public class DataClashCardManager
    {
        static DataClashCardManager instance;

        //对决棋盘牌表列表
        public Dictionary<uint, DataClashCard> CardsById = new Dictionary<uint, DataClashCard>();

        public static DataClashCardManager GetInstance()
        {
            if (instance == null) instance = new DataClashCardManager();
            return instance;
        }


        public void Deserialize(ByteBuffer ms)
        {
            int num = (int)ms.ReadUInt32();
            for (int i = 0; i < num; i++)
            {
                DataClashCard data = new DataClashCard();
                data.Deserialize(ms);
                // Rows are keyed by CardId, so a repeated CardId makes Add throw.
                this.CardsById.Add(data.CardId, data);
            }
        }

        /// <summary>
        /// Returns null for an unknown card ID instead of throwing, so callers must check the
        /// result before use.
        /// </summary>
        public DataClashCard GetDataByCardID(uint cardid)
        {
            if (CardsById.ContainsKey(cardid))
            {
                return CardsById[cardid];
            }
            return null;
        }
    }
}
