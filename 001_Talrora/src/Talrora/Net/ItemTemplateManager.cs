namespace Talrora.Net {
    /// <summary>
    /// ItemDataのtemplate情報を保持するマネージャ
    /// </summary>
    public class ItemTemplateManager : TemplateDataManager {
        /// <summary>
        /// Template kind handled by this manager. The constructor copies it into Kind so the base
        /// class sees VersionType.item.
        /// </summary>
        private static readonly VersionType _kind = VersionType.item;
        /// <summary>
        /// Item template tables loaded for VersionType.item. Each entry pairs a table name with the
        /// class of the same name. The string and the type must name the same table, and a new
        /// table needs both an entry here and its class.
        /// </summary>
        private readonly TemplateInfo[] _files = new TemplateInfo[] {
            new TemplateInfo("tm_character_list", typeof(tm_character_list)),
            new TemplateInfo("tm_comment_list", typeof(tm_comment_list)),
            new TemplateInfo("tm_decoration_info", typeof(tm_decoration_info)),
            new TemplateInfo("tm_house_info", typeof(tm_house_info)),
            new TemplateInfo("tm_ng_word_part_text", typeof(tm_ng_word_part_text)),
            new TemplateInfo("tm_ng_word_text", typeof(tm_ng_word_text)),
            new TemplateInfo("tm_npc_shop_list", typeof(tm_npc_shop_list)),
            new TemplateInfo("tm_object_info", typeof(tm_object_info)),
            new TemplateInfo("tm_planter_info", typeof(tm_planter_info)),
            new TemplateInfo("tm_puzzle_info", typeof(tm_puzzle_info)),
            new TemplateInfo("tm_seed_info", typeof(tm_seed_info)),
            new TemplateInfo("tm_shop_info", typeof(tm_shop_info)),
            new TemplateInfo("tm_shop_levelup_info", typeof(tm_shop_levelup_info)),
            new TemplateInfo("tm_town_levelup_info", typeof(tm_town_levelup_info)),
            new TemplateInfo("tm_town_sizeup_info", typeof(tm_town_sizeup_info)),
            new TemplateInfo("tm_unlock_trigger_info", typeof(tm_unlock_trigger_info)),
            new TemplateInfo("tm_quest_list", typeof(tm_quest_list)),
            new TemplateInfo("tm_character_tap_bonus_info", typeof(tm_character_tap_bonus_info)),
            new TemplateInfo("tm_friend_shop_list", typeof(tm_friend_shop_list)),
            new TemplateInfo("tm_friend_tap_bonus_info", typeof(tm_friend_tap_bonus_info)),
            new TemplateInfo("tm_change_money_list", typeof(tm_change_money_list)),
            new TemplateInfo("tm_gacha_list", typeof(tm_gacha_list)),
            new TemplateInfo("tm_gacha_item_list", typeof(tm_gacha_item_list)),
        };

        /// <summary>
        /// Kind is set here, before any caller can use the instance, so every ItemTemplateManager
        /// reports VersionType.item.
        /// </summary>
        public ItemTemplateManager() {
            Kind = _kind;
        }

        /// <summary>
        /// Returns the same array instance on every call, not a copy. Any change a caller makes to
        /// its elements is seen by this manager.
        /// </summary>
        protected override TemplateInfo[] files {
            get { return _files; }
        }
    }
}
