/*
 * Tracks the map objects the player has placed, plus the decorations they own, built from the
 * server lists held in GameDataManager. Init must come first, because the static constructor
 * creates only the items list, not decorations. Load then reads decorations, houses, planters,
 * puzzles, shops and objects in that order. Each Set method decodes a packed world/x/y position
 * and turns relative server timings into absolute times and a State. The list can be written to
 * and read back from a binary stream in one fixed field order. Build counts combine placed copies,
 * the upgrade chain from MapObjectInfo and the warehouse stock from MapObjectWarehouseList.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MeldavelMC.Unity;

public static class MapObjectPutList
{
	/// <summary>
	/// One placed object. Its position is stored both as separate fields and, through itemIndex, as
	/// one packed int.
	/// </summary>
	[Serializable]
	public class Item
	{
		public int index;
		public int type;
		public int templateId;
		public int rotate;
		public int world;
		public int gridX;
		public int gridY;

		public int state;
		public long startTime;
		public long endTime;
        public long deadTime;

		public int flowerId;

		public uint decorationId;

		/// <summary>
		/// Only Deserialize sets this, on every item of the list it replaces. Freshly loaded items
		/// start false.
		/// </summary>
		[NonSerialized]
		public bool bDirty = false;
		
		/// <summary>
		/// Packs world into bits 24 and up, gridX into bits 12–23 and gridY into bits 0–11, the
		/// reverse of the Set method decoding. For example, world 1, x 5, y 7 gives 0x01005007
		/// (16797703). Nothing is masked, so the packing stays unambiguous only while gridX and
		/// gridY are in 0–4095.
		/// </summary>
		public int itemIndex
		{
			get { return world << 24 | gridX << 12 | gridY; }
		}
	}

	public class Decoration
	{
		public int item_template_id;
	}

	public enum Type
	{
		Object = 0,
	}

	/// <summary>
	/// Stored as an int in Item.state. None (0) is the default for anything a Set method does not
	/// classify.
	/// </summary>
	public enum State
	{
		None = 0,

		Building,           // 建築中
		BuildCompletion,    // 建築完了
		ShopSale,           // 店販売中(開始)
		ShopSales,          // 店販売中(終了)
		WaitFlower,         // フラワー待機
		GrowFlower,         // フラワー育成
        BlowFlower,         // フラワー咲いた
        DeadFlower,         // フラワー枯れた
		rebuild,            // 再建築
		repair,             // 修理
		hiduke_repair,      // 日付修理
	}

	/// <summary>
	/// Init and Deserialize replace this list with a new instance, so a caller that kept the old
	/// reference will not see later changes.
	/// </summary>
	public static List<Item> items { get; private set; }
	private static List<Decoration> decorations;
	
	/// <summary>
	/// Creates only items. Decorations stays null until Init, so the decoration methods need Init
	/// first.
	/// </summary>
	static MapObjectPutList()
	{
		items = new List<Item>();
    }

	public static void Init()
	{
		items = new List<Item>();
		decorations = new List<Decoration>();
	}

	/// <summary>
	/// Appends to the existing lists without clearing them, so a second call without Init
	/// duplicates every entry. Needs GameDataManager.Init to have filled the server lists first.
	/// </summary>
	public static void Load()
	{
		LoadDecorationList();
		LoadHouseList();
		LoadPlanterList();
		LoadPuzzleList();
		LoadShopList();
		LoadObjectList();
	}

	public static void LoadShopList()
	{
		Talrora.Net.roc_shop_list roc = Talrora.GameDataManager.ShopList;
		Talrora.Net.shop_info[] info = roc.roc_shop_info;
		for (int k = 0; k < info.Length; ++k)
		{
			MapObjectPutList.AddShopInfo(info[k]);
		}
	}
	public static void LoadHouseList()
	{
		Talrora.Net.roc_house_list roc = Talrora.GameDataManager.HouseList;
		Talrora.Net.house_info[] info = roc.roc_house_info;
		for (int k = 0; k < info.Length; ++k)
		{
			MapObjectPutList.AddHouseInfo(info[k]);
		}
	}

	public static void LoadObjectList()
	{
		Talrora.Net.roc_object_list roc = Talrora.GameDataManager.ObjectList;
		Talrora.Net.object_info[] info = roc.roc_object_info;
		for (int k = 0; k < info.Length; ++k)
		{
			MapObjectPutList.AddObjectInfo(info[k]);
		}
	}

	public static void LoadPlanterList()
	{
		Talrora.Net.roc_planter_list roc = Talrora.GameDataManager.PlanterList;
		Talrora.Net.planter_info[] info = roc.roc_planter_info;
		for (int k = 0; k < info.Length; ++k)
		{
			MapObjectPutList.AddPlanterInfo(info[k]);
		}
	}

	public static void LoadPuzzleList()
	{
		Talrora.Net.roc_puzzle_list roc = Talrora.GameDataManager.PuzzleList;
		Talrora.Net.puzzle_info[] info = roc.roc_puzzle_info;
		for (int k = 0; k < info.Length; ++k)
		{
			MapObjectPutList.AddPuzzleInfo(info[k]);
		}
	}

	public static MapObjectPutList.Item[] ToArray()
	{
		return items.ToArray();
	}
	
	public static Decoration[] DecorationToArray()
	{
		return decorations.ToArray();
	}

	public static void AddItem(MapObjectPutList.Item item)
	{
		items.Add(item);
	}

	public static void AddShopInfo(Talrora.Net.shop_info info)
	{
		items.Add(SetShopInfo(info));
	}
	/// <summary>
	/// item_index_x_y packs world in bits 24–31, gridX in bits 12–23 and gridY in bits 0–11; e.g.
	/// 0x01005007 decodes to world 1, x 5, y 7. end_time is a duration added to start_time. Status
	/// 1 means Building. Otherwise the state depends on the server clock: start 1000 and end_time
	/// 600 give endTime 1600, which is ShopSale at server time 1500 and ShopSales from 1600 on.
	/// </summary>
	public static MapObjectPutList.Item SetShopInfo(Talrora.Net.shop_info info)
	{
		Item item = new Item();
		item.templateId = (int) info.item_template_id;
		item.world      = (int) ((info.item_index_x_y >> 24) & 0xff);
		item.gridX      = (int) ((info.item_index_x_y >> 12) & 0xfff);
		item.gridY      = (int) ((info.item_index_x_y>>0) & 0xfff);
		item.rotate = (int)info.way_type;
		item.startTime = info.start_time;
		item.endTime = info.start_time + info.end_time;
		if( info.status == 1 )
		{
			item.state = (int) State.Building;
		}
		else
		{
			// The comparison is strict, so at exactly endTime the state is already ShopSales.
			item.state = (item.endTime > (long)(uint)MCSystem.GetUnixTimeServerTime())?(int)State.ShopSale:(int)State.ShopSales;
		}
		return item;
	}

	public static void AddHouseInfo(Talrora.Net.house_info info)
	{
		items.Add( SetHouseInfo(info) );
	}

    /// <summary>
    /// Houses get no times and no state, so state stays None. Only the position, rotation and
    /// attached decoration ID are kept.
    /// </summary>
    public static MapObjectPutList.Item SetHouseInfo(Talrora.Net.house_info info)
    {
        Item item = new Item();
        item.templateId = (int) info.item_template_id;
        item.world      = (int) ((info.item_index_x_y >> 24) & 0xff);
        item.gridX      = (int) ((info.item_index_x_y >> 12) & 0xfff);
        item.gridY      = (int) ((info.item_index_x_y>>0) & 0xfff);
		item.rotate = (int)info.way_type;
		item.decorationId = (uint) info.decoration_id;
		return item;
	}
	public static void AddObjectInfo(Talrora.Net.object_info info)
	{
		items.Add(SetObjectInfo(info));
	}
	/// <summary>
	/// The state is Building when status is 1 and stays None otherwise. Unlike shops, objects get
	/// no sale states.
	/// </summary>
	public static MapObjectPutList.Item SetObjectInfo(Talrora.Net.object_info info)
	{
		Item item = new Item();
		item.templateId = (int) info.item_template_id;
		item.world      = (int) ((info.item_index_x_y >> 24) & 0xff);
		item.gridX      = (int) ((info.item_index_x_y >> 12) & 0xfff);
		item.gridY      = (int) ((info.item_index_x_y>>0) & 0xfff);
		item.rotate = (int)info.way_type;
		item.startTime = info.start_time;
		item.endTime = info.start_time+info.end_time;
		if( info.status == 1 )
		{
			item.state = (int) State.Building;
		}
		return item;
	}
	public static void AddPlanterInfo(Talrora.Net.planter_info info)
	{
		items.Add(SetPlanterInfo(info));
	}
	/// <summary>
	/// Status 3 means GrowFlower, and any other status means WaitFlower. The times chain from one
	/// to the next: start 100, end_time 50 and dead_time 30 give endTime 150 and deadTime 180. The
	/// endTime step reads item.startTime, so it must run after that field is assigned.
	/// </summary>
	public static MapObjectPutList.Item SetPlanterInfo(Talrora.Net.planter_info info)
	{
		Item item = new Item();
		item.templateId = (int) info.item_template_id;
		item.world      = (int) ((info.item_index_x_y >> 24) & 0xff);
		item.gridX      = (int) ((info.item_index_x_y >> 12) & 0xfff);
		item.gridY      = (int) ((info.item_index_x_y >> 0) & 0xfff);
		if( info.status == 3 )
		{
			item.state = (int) State.GrowFlower;
		}
		else
		{
			item.state = (int) State.WaitFlower;
		}
		item.flowerId = (int) info.seed_id;
		item.startTime = info.start_time;
		item.endTime = item.startTime+info.end_time;		
        item.deadTime = item.endTime + info.dead_time;
		item.rotate = (int)info.way_type;
		return item;
	}
	public static void AddPuzzleInfo(Talrora.Net.puzzle_info info)
	{
		items.Add( SetPuzzleInfo(info) );
	}
	/// <summary>
	/// Puzzles keep only their template, position and rotation; state stays None.
	/// </summary>
	public static MapObjectPutList.Item SetPuzzleInfo(Talrora.Net.puzzle_info info)
	{
		Item item = new Item();
		item.templateId = (int) info.item_template_id;
		item.world      = (int) ((info.item_index_x_y >> 24) & 0xff);
		item.gridX      = (int) ((info.item_index_x_y >> 12) & 0xfff);
		item.gridY      = (int) ((info.item_index_x_y>>0) & 0xfff);
		item.rotate = (int)info.way_type;
		return item;
	}

	/// <summary>
	/// Item does not override Equals, so this removes the exact instance by reference, and only its
	/// first occurrence.
	/// </summary>
	public static void RemoveItem(Item item)
	{
		items.Remove(item);
	}

	/// <summary>
	/// Matches on the packed position, not the list position. Returns the first hit, or null when
	/// nothing sits there.
	/// </summary>
	public static MapObjectPutList.Item GetItemFromIndex(int itemIndex)
	{
		var ret = items.Where(p => p.itemIndex == itemIndex).ToArray();
		if (ret.Length <= 0)
		{
			return null;
		}
		return ret[0];
	}

	/// <summary>
	/// Counts how many copies of itemID and of every template in its upgrade chain the player
	/// holds, placed or in the warehouse. Recursion stops at ID 0 or at an ID unknown to
	/// MapObjectInfo. For example, with a chain A to B to 0, B placed once with 2 in the warehouse,
	/// and A placed twice, count(B) is 3 and count(A) is 3 + 2 = 5.
	/// </summary>
	public static int GetItemBuildCount(int itemID)
	{
		if (itemID == 0)
		{
			return 0;
		}
		
		MapObjectInfo.Item item = MapObjectInfo.GetItemFromID(itemID);
		if (item == null)
		{
			return 0;
		}

		int count = GetItemBuildCount(item.next_item_template_id);
		foreach(var mapItem in items)
		{
			if( itemID != mapItem.templateId)
			{
				continue;
			}
			++count;
		}
		MapObjectWarehouseList.Item warehouseItem = MapObjectWarehouseList.GetItemFromID(itemID);
		if( warehouseItem != null )
		{
			count += warehouseItem.item_count;
		}
		return count;
	}
	#region DECORATION

	/// <summary>
	/// Appends without clearing; it relies on Init having created the decorations list.
	/// </summary>
	public static void LoadDecorationList()
	{
		Talrora.Net.roc_decoration_list roc = Talrora.GameDataManager.DecorationList;
		Talrora.Net.decoration_info[] info = roc.roc_decoration_info;
		for (int i = 0; i < info.Length; ++i)
		{
			Decoration deco = new Decoration();
			deco.item_template_id = (int)info[i].item_template_id;
			decorations.Add(deco);
		}
	}

	public static void AddDecoration(Decoration deco)
	{
		decorations.Add(deco);
	}

	/// <summary>
	/// DECORATIONリストにあるかを確認する
	/// </summary>
	/// <param name="decoID">DecoID.</param>
	public static bool GetDecoration(int decoID)
	{
		if( decoID == 0 )
			return true;		// 装飾なしの場合は、常にあるものとして処理する 
		foreach (var deco in decorations)
		{
			if (deco.item_template_id == decoID)
			{
				return true;
			}
		}
		return false;
	}


	#endregion
	
	/// <summary>
	/// Writes the item count as an int32, then for each item 8 int32s, 3 int64s, flowerId as an
	/// int32 and decorationId as a uint32, which is 64 bytes per item. bDirty is not written. Any
	/// change here must be mirrored in Deserialize. The writer is flushed but not disposed, so the
	/// stream stays open for the caller.
	/// </summary>
	public static void  Serialize(System.IO.FileStream fs)
	{
		System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);
		writer.Write(items.Count);
		foreach (Item item in items)
		{
			writer.Write(item.index);
			writer.Write(item.type);
			writer.Write(item.templateId);
			writer.Write(item.rotate);
			writer.Write(item.world);
			writer.Write(item.gridX);
			writer.Write(item.gridY);
			writer.Write(item.state);
			writer.Write(item.startTime);
			writer.Write(item.endTime);
			writer.Write(item.deadTime);
			writer.Write(item.flowerId);
			writer.Write(item.decorationId);
		}
		writer.Flush();
	}

    /// <summary>
    /// Reads the layout back in exactly the order Serialize wrote it. Items are collected into a
    /// separate list and swapped in only at the end. If the stream is short and a read throws,
    /// items keeps the old list, but those old items have already been marked dirty.
    /// </summary>
    public static void Deserialize(System.IO.FileStream fs)
    {
		foreach( MapObjectPutList.Item item in items )
		{
			item.bDirty = true;
		}
		
		System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
		int count = reader.ReadInt32();
		List<Item> loaded = new List<Item>();
		for (int i = 0; i < count; ++i)
		{
			Item item = new Item();
			item.index = reader.ReadInt32();
			item.type = reader.ReadInt32();
			item.templateId = reader.ReadInt32();
			item.rotate = reader.ReadInt32();
			item.world = reader.ReadInt32();
			item.gridX = reader.ReadInt32();
			item.gridY = reader.ReadInt32();
			item.state = reader.ReadInt32();
			item.startTime = reader.ReadInt64();
			item.endTime = reader.ReadInt64();
			item.deadTime = reader.ReadInt64();
			item.flowerId = reader.ReadInt32();
			item.decorationId = reader.ReadUInt32();
			loaded.Add(item);
		}
		items = loaded;
    }
    
    /// <summary>
    /// Exact template match, so other levels of the same building are not included.
    /// </summary>
    public static Item[] GetItemsWithId(int template_id)
    {
    	return items.Where(p => p.templateId == template_id).ToArray();
    }
    
    /// <summary>
    /// For shop and house IDs, the low 4 bits are cleared on both sides before comparing, so every
    /// level of the same base matches. For example, 0x…A3 and 0x…A1 both compare as 0x…A0. IDs of
    /// other types must match exactly.
    /// </summary>
    public static Item[] GetItemsWithIdIncludeLvup(int template_id)
    {
		switch(Talrora.IdHelper.Type(template_id))
		{
			case Talrora.Net.ServerDefine.OBJECT_SHOP:
			case Talrora.Net.ServerDefine.OBJECT_HOUSE:
				template_id = (int) (template_id & 0xfffffff0);
				break;
		}
    	return items.Where(p =>
    	{
			int id = p.templateId;
			switch(Talrora.IdHelper.Type(id))
			{
				case Talrora.Net.ServerDefine.OBJECT_SHOP:
				case Talrora.Net.ServerDefine.OBJECT_HOUSE:
					id = (int) (id & 0xfffffff0);
					break;
			}
    		return id == template_id;
		}).ToArray();
    }

    /// <summary>
    /// True as soon as any item in the given world needs attention.
    /// </summary>
    public static bool IsNotify(int world)
    {
    	for (int i = 0; i < items.Count; ++i)
    	{
			if (IsNotifyByIndex(world, i))
    		{
    			return true; 
    		}
    	}
    	return false;
    }

	/// <summary>
	/// itemIndex here is a position in the list, not the packed itemIndex property. Attention is
	/// needed for BlowFlower or BuildCompletion, or for GrowFlower or Building once endTime has
	/// been reached; the time checks include the end moment itself.
	/// </summary>
	public static bool IsNotifyByIndex(int world, int itemIndex)
	{
		if (itemIndex >= items.Count)
		{
			return false;
		}

		Item item = items[itemIndex];
		if (item.world != world)
		{
			return false;
		}
		
		if( item.state == (int)MapObjectPutList.State.BlowFlower)
		{
			// フラワー咲いた
			return true;
		}
		if (item.state == (int)MapObjectPutList.State.GrowFlower && item.endTime <= (long)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime())
		{
			return true;
		}
		if( item.state == (int)MapObjectPutList.State.BuildCompletion )
		{
			return true;
		}
		if( item.state == (int)MapObjectPutList.State.Building && item.endTime <= (long)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime())
		{
			return true;
		}

		return false;
    }
}
