/*
 * Registers game types with a ScriptEngine. RegType wraps each type with
 * TypeDescriptorFactory.Create, together with a name string equal to its class name, and passes it
 * to app.RegType. Most entries come as a manager followed by its row type: chapter, drop, help,
 * bind, clash terrain, card and unit, config, string config, character, item, local string, unit,
 * NewHand, shop item, skill, skill awake, status, task, UI and map info. The remaining entries are
 * single registrations with no manager beside them.
 */
using ScriptTypes;

namespace Game
{
    public class TypeRegistry
    {
		/// <summary>
		/// Makes one call per type, in list order. The name is passed as a literal, so renaming a
		/// class leaves the old name registered until the string is edited as well.
		/// </summary>
		public static void RegType(ScriptEngine app)
		{
            // Registers the chapter, drop, help and bind table pairs defined alongside this
            // registry, each manager before its row class.
            app.RegType(TypeDescriptorFactory.Create(typeof(DataChapterManager), "DataChapterManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataChapter), "DataChapter"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataActDropManager), "DataActDropManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataActDrop), "DataActDrop"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataActHelpManager), "DataActHelpManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataActHelp), "DataActHelp"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataBindManager), "DataBindManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataBind), "DataBind"));
            // Registers the clash tables: the terrain pair, then enumDataClashCardType placed
            // ahead of the card pair, then the unit pair.
            app.RegType(TypeDescriptorFactory.Create(typeof(DataClashTerrainManager), "DataClashTerrainManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataClashTerrain), "DataClashTerrain"));
            app.RegType(TypeDescriptorFactory.Create(typeof(enumDataClashCardType), "enumDataClashCardType"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataClashCardManager), "DataClashCardManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataClashCard), "DataClashCard"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataClashUnitManager), "DataClashUnitManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataClashUnit), "DataClashUnit"));
            // DataConfig is registered as the row type that DataConfigManager stores in its
            // dictionary.
            app.RegType(TypeDescriptorFactory.Create(typeof(DataConfigManager), "DataConfigManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataConfig), "DataConfig"));
            // ElementType and enumFightActionType are standalone entries between the config pair
            // and the string-config pair.
            app.RegType(TypeDescriptorFactory.Create(typeof(ElementType), "ElementType"));
            app.RegType(TypeDescriptorFactory.Create(typeof(enumFightActionType), "enumFightActionType"));
            // Registers the string config pair, then the character, item, local string, unit,
            // NewHand, shop, skill, skill awake, status, task and UI pairs, each with the manager
            // first.
            app.RegType(TypeDescriptorFactory.Create(typeof(DataStringConfigManager), "DataStringConfigManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataStringConfig), "DataStringConfig"));
            app.RegType(TypeDescriptorFactory.Create(typeof(CharacterDataManager), "CharacterDataManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(CharacterData), "CharacterData"));
            app.RegType(TypeDescriptorFactory.Create(typeof(ItemDataManager), "ItemDataManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(ItemData), "ItemData"));
            app.RegType(TypeDescriptorFactory.Create(typeof(LocalStringManager), "LocalStringManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(LocalStringEntry), "LocalStringEntry"));
            app.RegType(TypeDescriptorFactory.Create(typeof(UnitDataManager), "UnitDataManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(UnitData), "UnitData"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataNewHandManager), "DataNewHandManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataNewHand), "DataNewHand"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataShopItemManager), "DataShopItemManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataShopItem), "DataShopItem"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataSkillManager), "DataSkillManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataSkill), "DataSkill"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataSkillAwakeManager), "DataSkillAwakeManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataSkillAwake), "DataSkillAwake"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataStatusManager), "DataStatusManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataStatus), "DataStatus"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataTaskManager), "DataTaskManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataTask), "DataTask"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataUIManager), "DataUIManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(DataUI), "DataUI"));
            // From here through SClashCardData, each type is registered alone, with no manager
            // partner in this list.
            app.RegType(TypeDescriptorFactory.Create(typeof(ActionType), "ActionType"));
            app.RegType(TypeDescriptorFactory.Create(typeof(enumAttackType), "enumAttackType"));
            app.RegType(TypeDescriptorFactory.Create(typeof(enumCastTargetType), "enumCastTargetType"));
            app.RegType(TypeDescriptorFactory.Create(typeof(eClashFighterType), "eClashFighterType"));
            app.RegType(TypeDescriptorFactory.Create(typeof(eClashAttackType), "eClashAttackType"));
            app.RegType(TypeDescriptorFactory.Create(typeof(eClashDamageType), "eClashDamageType"));
            // UIntPair and the types after it follow the action, attack, cast-target and
            // clash-named entries; like those entries, each is registered once.
            app.RegType(TypeDescriptorFactory.Create(typeof(UIntPair), "UIntPair"));
            app.RegType(TypeDescriptorFactory.Create(typeof(SkillTargetData), "SkillTargetData"));
            app.RegType(TypeDescriptorFactory.Create(typeof(SDamageCalc), "SDamageCalc"));
            app.RegType(TypeDescriptorFactory.Create(typeof(SFightLog), "SFightLog"));
            app.RegType(TypeDescriptorFactory.Create(typeof(SListData), "SListData"));
            app.RegType(TypeDescriptorFactory.Create(typeof(SClashCardData), "SClashCardData"));
            // Map info closes the list as the final manager and row pair.
            app.RegType(TypeDescriptorFactory.Create(typeof(MapInfoManager), "MapInfoManager"));
            app.RegType(TypeDescriptorFactory.Create(typeof(MapInfo), "MapInfo"));
		}
    }
}
