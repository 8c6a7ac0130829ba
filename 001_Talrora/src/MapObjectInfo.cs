/*
 * Builds an in-memory catalogue of placeable map object templates from six server template lists:
 * shop, house, object, puzzle, planter and decoration. Init must run before any Add method,
 * because the list stays null until then. Each Add method turns every entry of its list into an
 * Item tagged with its category, unpacks the packed footprint into a grid size, and appends it.
 * Lookups then scan the one shared list in insertion order. MapObjectPutList.GetItemBuildCount
 * reads templates through GetItemFromID to follow upgrade chains.
 */
using System.Collections.Generic;
using System.Linq;
using MeldavelMC.Unity;

public static class MapObjectInfo
{
    /// <summary>
    /// Category tag, set by whichever Add method created the entry.
    /// </summary>
    public enum Type
    {
        Shop,
        House,
        Object,
        Puzzle,
        Planter,
        Decoration,
    }
    
    /// <summary>
    /// Flattened template record shared by all six categories. A field that a given list does not
    /// supply stays 0: get_money and get_exp come only from shop lists, and character_id only from
    /// house and decoration lists.
    /// </summary>
    public class Item
    {
        public Type		Type;

        public int		ID;
        public string   Name;
        public string   Info;
        public int		GridWidth;
        public int		GridHeight;
        public int		UnlockRank;
        public int		CoinPrice;
        public int		PayPrice;
        public int		BuildTime;
        public int		BuildXP;
        public int		BuildCount;
        public int        next_item_template_id;
        public int        set_max;
        public int        way_type;
        public int        map_type;
        public int        sell_flag;
        public int        back_flag;
		public int		  pretty_type;
		public int		  pretty_value;
		public int    get_time;
		public int    get_now_payment;
		public int    end_payment;
		public int    get_money;
		public int    get_exp;
		public int character_id;

        public Item()
        {
        }

        /// <summary>
        /// The ID as eight zero-padded uppercase hex digits, e.g. ID 6699 gives "00001A2B". A
        /// negative ID prints its two's-complement bits, so -1 gives "FFFFFFFF".
        /// </summary>
        public string File
        {
            get { return ID.ToString("X8"); }
        }

        /// <summary>
        /// Member-wise copy. Every field is a value type or an immutable string, so changing the
        /// copy never affects the original.
        /// </summary>
        public Item Copy()
        {
            return new Item()
            {
                Type		= this.Type,
                ID			= ID,
                Name		= Name,
                Info		= Info,
                GridWidth	= GridWidth,
                GridHeight	= GridHeight,
                UnlockRank	= UnlockRank,
                CoinPrice	= CoinPrice,
                PayPrice	= PayPrice,
                BuildTime	= BuildTime,
                BuildXP		= BuildXP,
                BuildCount	= BuildCount,
                next_item_template_id = next_item_template_id,
                set_max = set_max,
                way_type = way_type,
                map_type = map_type,
                sell_flag = sell_flag,
                back_flag = back_flag,
				pretty_type = pretty_type,
				pretty_value = pretty_value,
				get_time = get_time,
				get_now_payment = get_now_payment,
				end_payment = end_payment,
				get_money = get_money,
				get_exp = get_exp,
				character_id = character_id,
            };
        }
    }
    
    /// <summary>
    /// Null until Init runs. Duplicate IDs are allowed, and lookups return the first one added.
    /// </summary>
    private static List<Item> items;
    
    /// <summary>
    /// Replaces the list rather than clearing it, so every previously added template is dropped.
    /// Call this before the Add methods.
    /// </summary>
    public static void Init()
    {
        items = new List<Item>();
    }

    /// <summary>
    /// Name and Info both get the decimal ID string, and UnlockRank is always 0. BuildCount and
    /// set_max are both taken from set_max.
    /// </summary>
    public static void AddShopList(Talrora.Net.tm_shop_info list)
    {
        for(int i=0;i< list.items.Length; ++i)
        {
            Talrora.Net.tm_shop_info_list data = list.items[i];
            Item item = new Item();
            item.Type = Type.Shop;
            item.ID = data.item_template_id;
            item.Name = data.item_template_id.ToString();
            item.Info = data.item_template_id.ToString();
            int frame_check = data.area_type;
            // area_type packs width into bits 4–7 and height into bits 0–3. For example, 0x23 (35)
            // gives width 2 and height 3. Each side is limited to 0–15.
            item.GridWidth = (frame_check >> 4) & 15;
            item.GridHeight = (frame_check & 15);
            item.UnlockRank = 0;
            item.CoinPrice = data.price;
            item.PayPrice = data.payment;
            item.BuildTime = data.set_time;
            item.BuildXP = data.set_exp;
            item.BuildCount = data.set_max;
            item.next_item_template_id = data.next_item_template_id;
			item.set_max = data.set_max;
			item.sell_flag = data.sell_flag;
			item.back_flag = data.back_flag;
			item.way_type = data.way_type;
            item.map_type = data.map_type;
            item.pretty_type = data.pretty_type;
            item.pretty_value = data.pretty_value;
            item.get_time = data.get_time;
            item.get_now_payment = data.get_now_payment;
            item.end_payment = data.end_payment;
            item.get_money = data.get_money;
            item.get_exp = data.get_exp;
            items.Add(item);
        }
    }

    /// <summary>
    /// Same mapping as AddShopList, but it also takes character_id and skips the get_* and payment
    /// timing fields.
    /// </summary>
    public static void AddHouseList(Talrora.Net.tm_house_info list)
    {
        for(int i=0;i< list.items.Length; ++i)
        {
            Talrora.Net.tm_house_info_list data = list.items[i];
            Item item = new Item();
            item.Type = Type.House;
            item.ID = data.item_template_id;
            item.Name = data.item_template_id.ToString();
            item.Info = data.item_template_id.ToString();
            int frame_check = data.area_type;
            item.GridWidth = (frame_check >> 4) & 15;
            item.GridHeight = (frame_check & 15);
            item.UnlockRank = 0;
            item.CoinPrice = data.price;
            item.PayPrice = data.payment;
            item.BuildTime = data.set_time;
            item.BuildXP = data.set_exp;
            item.BuildCount = data.set_max;
            item.next_item_template_id = data.next_item_template_id;
            item.set_max = data.set_max;
            item.sell_flag = data.sell_flag;
            item.back_flag = data.back_flag;
            item.way_type = data.way_type;
            item.map_type = data.map_type;
            item.pretty_type = data.pretty_type;
            item.pretty_value = data.pretty_value;
            item.character_id = data.character_id;
            items.Add(item);
        }
    }

    /// <summary>
    /// Same mapping as AddShopList plus end_payment. It takes no get_* fields and no character_id.
    /// </summary>
    public static void AddObjectList(Talrora.Net.tm_object_info list)
    {
        for(int i=0;i< list.items.Length; ++i)
        {
            Talrora.Net.tm_object_info_list data = list.items[i];
            Item item = new Item();
            item.Type = Type.Object;
            item.ID = data.item_template_id;
            item.Name = data.item_template_id.ToString();
            item.Info = data.item_template_id.ToString();
            int frame_check = data.area_type;
            item.GridWidth = (frame_check >> 4) & 15;
            item.GridHeight = (frame_check & 15);
            item.UnlockRank = 0;
            item.CoinPrice = data.price;
            item.PayPrice = data.payment;
            item.BuildTime = data.set_time;
            item.BuildXP = data.set_exp;
            item.BuildCount = data.set_max;
            item.next_item_template_id = data.next_item_template_id;
            item.end_payment = data.end_payment;
			item.set_max = data.set_max;
			item.sell_flag = data.sell_flag;
			item.back_flag = data.back_flag;
			item.way_type = data.way_type;
            item.map_type = data.map_type;
            item.pretty_type = data.pretty_type;
            item.pretty_value = data.pretty_value;
            items.Add(item);
        }
    }

    /// <summary>
    /// Uses only the common fields shared with AddShopList; no payment timing or character data is
    /// copied.
    /// </summary>
    public static void AddPuzzleList(Talrora.Net.tm_puzzle_info list)
    {
        for(int i=0;i< list.items.Length; ++i)
        {
            Talrora.Net.tm_puzzle_info_list data = list.items[i];
            Item item = new Item();
            item.Type = Type.Puzzle;
            item.ID = data.item_template_id;
            item.Name = data.item_template_id.ToString();
            item.Info = data.item_template_id.ToString();
            int frame_check = data.area_type;
            item.GridWidth = (frame_check >> 4) & 15;
            item.GridHeight = (frame_check & 15);
            item.UnlockRank = 0;
            item.CoinPrice = data.price;
            item.PayPrice = data.payment;
            item.BuildTime = data.set_time;
            item.BuildXP = data.set_exp;
            item.BuildCount = data.set_max;
            item.next_item_template_id = data.next_item_template_id;
            item.set_max = data.set_max;
            item.sell_flag = data.sell_flag;
            item.back_flag = data.back_flag;
            item.way_type = data.way_type;
            item.map_type = data.map_type;
            item.pretty_type = data.pretty_type;
            item.pretty_value = data.pretty_value;
            items.Add(item);
        }
    }

    /// <summary>
    /// Same common mapping as AddPuzzleList. Planter growth timings come from the placed-object
    /// data in MapObjectPutList, not from here.
    /// </summary>
    public static void AddPlanterList(Talrora.Net.tm_planter_info list)
    {
        for(int i=0;i< list.items.Length; ++i)
        {
            Talrora.Net.tm_planter_info_list data = list.items[i];
            Item item = new Item();
            item.Type = Type.Planter;
            item.ID = data.item_template_id;
            item.Name = data.item_template_id.ToString();
            item.Info = data.item_template_id.ToString();
            int frame_check = data.area_type;
            item.GridWidth = (frame_check >> 4) & 15;
            item.GridHeight = (frame_check & 15);
            item.UnlockRank = 0;
            item.CoinPrice = data.price;
            item.PayPrice = data.payment;
            item.BuildTime = data.set_time;
            item.BuildXP = data.set_exp;
            item.BuildCount = data.set_max;
            item.next_item_template_id = data.next_item_template_id;
			item.set_max = data.set_max;
			item.sell_flag = data.sell_flag;
			item.back_flag = data.back_flag;
			item.way_type = data.way_type;
            item.map_type = data.map_type;
            item.pretty_type = data.pretty_type;
            item.pretty_value = data.pretty_value;
            items.Add(item);
        }
    }

    /// <summary>
    /// Decorations carry no footprint, build or flag data. GridWidth, GridHeight, BuildTime,
    /// BuildCount, set_max and the flags all stay 0.
    /// </summary>
    public static void AddDecorationList(Talrora.Net.tm_decoration_info list)
    {
        for(int i=0;i< list.items.Length; ++i)
        {
            Talrora.Net.tm_decoration_info_list data = list.items[i];
            Item item = new Item();
            item.Type = Type.Decoration;
            item.ID = data.item_template_id;
            item.Name = data.item_template_id.ToString();
            item.Info = data.item_template_id.ToString();
            item.CoinPrice = data.price;
            item.PayPrice = data.payment;
            item.next_item_template_id = data.next_item_template_id;
            item.pretty_type = data.pretty_type;
            item.pretty_value = data.pretty_value;
            item.character_id = data.character_id;
            items.Add(item);
        }
    }

    /// <summary>
    /// Linear scan; returns the first entry with a matching ID, or null when none matches.
    /// Enumerable.Where throws if Init has never run, because the list is still null.
    /// </summary>
    public static Item GetItemFromID(int ID)
    {
        var ret = items.Where(p =>p.ID == ID).ToArray();
        if(ret.Length == 0)
        {
            return null;
        }
        return ret[0];
    }
    
    /// <summary>
    /// Returns a new array holding every catalogued item in insertion order. The Item objects
    /// themselves are shared, not copied.
    /// </summary>
    public static Item[] GetItemFromTypes(int typeMask)
    {
        return items.ToArray();
    }
}
