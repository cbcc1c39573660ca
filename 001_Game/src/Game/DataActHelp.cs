/*
 * Holds one guide-table row: battle trigger conditions (act, round, monster wave), highlight and
 * lock settings for a control point, note, voice and portrait display values, and battle side
 * effects such as adding heroes, monsters or power. Deserialize fills the fields from a ByteBuffer
 * in a fixed order, and the Get methods turn stored integer indexes into strings through
 * StringDataStore.
 */
using Game.Data;

namespace Game
{
    //引导表
    public class DataActHelp
    {
        //基础索引
        public int ID;
        //战斗中怪物波初始化时追加怪物
        public int ActIDTigger;

        //战斗中第几回合触发
        public int RoundCntTigger;

        //战斗中第几回合触发
        public float AutoPressTime;

        //指定怪物回合数
        public sbyte MonsterRound;

        //战斗中指定怪物波
        public int MonsterWave;

        //下一步ID(连续操作的目标ID )
        public int NextID;

        //主控点路径(unit为0时必填）
        public string[] ControlPath;

        //唯一操作次数（完成NextIDS进度）
        public int SkillComplete;

        //锁屏,主控点被遮白(主控点ID为0时前端报错，针对主控点为动态对象）
        public sbyte forcedark;

        //锁屏，主控点被遮白(主控点ID为0时前端报错，针对主控点为动态对象）
        public sbyte Dir;

        //指引界面显示的内容对象
        public int DlgShow;

        //备注
        public int NoteIndex;

        //语音路径
        public int SoundPathIndex;

        //延迟播放，播放声音（表示开始播放）
        public float SoundDelayTime;

        //延迟播放，X偏移坐标
        public float NoteOffsetX;

        //延迟播放，Y偏移坐标
        public float NoteOffsetY;

        //发起单次接触式免疫
        public sbyte TimeStop;

        //-1可点击后续步骤，1表示必须匹配点击触发，0表示不做点击操作修改(针对自定义的序号进行点击)
        public byte ClickNext;

        //显示前等待时间
        public float DelayTime;

        //对话内容（多条）
        public int ShowDlgIndex;

        //姓名
        public int NameIndex;

        //人物图片
        public int PicPathIndex;

        //偏移 X
        public float PicOffsetX;

        //偏移 Y
        public float PicOffsetY;

        //隐藏对话框，单条
        public int CloseDlgIndex;
        //当对应战斗结束添加英雄，SkillRoundEnd执行添加英雄
        public uint[] TriggerAddHero;
        //当对应战斗结束添加怪物，SkillRoundEnd执行添加怪物
        public uint[] TriggerAddMonster;
        //当对应战斗结束添加法力，SkillRoundEnd执行添加英雄
        public uint[] TriggerAddPower;
        //当对应战斗结束添时是否触发战斗结束，SkillRoundEnd执行添加英雄
        public bool TriggerEndFight;

        //当引导拖拽召唤英雄时，继续战斗
        public bool DragFight;

        //触发开启手动技能
        public bool TriggerOpenManualSkill;

        /// <summary>
        /// Reads all 32 fields in declaration order. The stream must hold them in exactly this
        /// sequence and width, because one misread shifts every later field and the rest of the
        /// table.
        /// </summary>
        public void Deserialize(ByteBuffer ms)
        {
            ID = ms.ReadInt32();
            ActIDTigger = ms.ReadInt32();
            RoundCntTigger = ms.ReadInt32();
            AutoPressTime = ms.ReadSingle();
            // MonsterRound, forcedark, Dir and TimeStop are read as signed bytes and ClickNext as
            // an unsigned byte; changing the width of any of these in the table needs the matching
            // Read call changed here.
            MonsterRound = ms.ReadSByte();
            MonsterWave = ms.ReadInt32();
            NextID = ms.ReadInt32();
            // ControlPath and the three TriggerAdd lists use the Pack readers, which return
            // arrays, while the other tables here use ReadStrings or ReadInt32s and store lists.
            ControlPath = ms.PackReadStrings();
            SkillComplete = ms.ReadInt32();
            forcedark = ms.ReadSByte();
            Dir = ms.ReadSByte();
            DlgShow = ms.ReadInt32();
            NoteIndex = ms.ReadInt32();
            SoundPathIndex = ms.ReadInt32();
            SoundDelayTime = ms.ReadSingle();
            NoteOffsetX = ms.ReadSingle();
            NoteOffsetY = ms.ReadSingle();
            TimeStop = ms.ReadSByte();
            ClickNext = ms.ReadByte();
            DelayTime = ms.ReadSingle();
            ShowDlgIndex = ms.ReadInt32();
            NameIndex = ms.ReadInt32();
            PicPathIndex = ms.ReadInt32();
            PicOffsetX = ms.ReadSingle();
            PicOffsetY = ms.ReadSingle();
            CloseDlgIndex = ms.ReadInt32();
            TriggerAddHero = ms.PackReadUInt32s();
            TriggerAddMonster = ms.PackReadUInt32s();
            TriggerAddPower = ms.PackReadUInt32s();
            // The three flags close the row, and the next row's ID follows directly in the stream
            // that DataActHelpManager keeps reading.
            TriggerEndFight = ms.ReadBoolean();
            DragFight = ms.ReadBoolean();
            TriggerOpenManualSkill = ms.ReadBoolean();
        }

        /// <summary>
        /// NameIndex and NoteIndex go through GetLanguageString, while the dialog, sound and
        /// picture indexes go through GetBaseString; swapping the lookup would read from a
        /// different table. DlgShow is not resolved here.
        /// </summary>
        public string GetName()
        {
            return StringDataStore.GetInstance().GetLanguageString(NameIndex);
        }

        /// <summary>
        /// ShowDlgIndex and CloseDlgIndex are both plain base-table lookups; an index missing from
        /// the table gives whatever StringDataStore returns for it.
        /// </summary>
        public string GetShowDlg()
        {
            return StringDataStore.GetInstance().GetBaseString(ShowDlgIndex);
        }

        public string GetCloseDlg()
        {
            return StringDataStore.GetInstance().GetBaseString(CloseDlgIndex);
        }

        public string GetNote()
        {
            return StringDataStore.GetInstance().GetLanguageString(NoteIndex);
        }
        public string GetSoundPath()
        {
            return StringDataStore.GetInstance().GetBaseString(SoundPathIndex);
        }
        public string GetPicPath()
        {
            return StringDataStore.GetInstance().GetBaseString(PicPathIndex);
        }
    }
}
