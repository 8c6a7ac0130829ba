/*
 * Keeps a per-template count of the objects the player holds in storage. The counts are loaded
 * from GameDataManager.BackObjectList or bumped one at a time by AddWarehouse.
 * MapObjectPutList.GetItemBuildCount reads them.
 */
using System.Collections.Generic;
using System.Linq;

public static class MapObjectWarehouseList
{
    public class Item
	{
		public int item_template_id;
		public int item_count;
	}

	private static List<Item> items;

	static MapObjectWarehouseList()
	{
		items = new List<Item>();
	}

	public static void Init()
	{
		items = new List<Item>();
	}
	
	/// <summary>
	/// The first add of a template creates its entry with count 1; later adds increase that count.
	/// </summary>
	public static void AddWarehouse(int itemID)
	{
		Item item = GetItemFromID(itemID);
		if (item == null)
		{
			Item newItem = new Item();
			newItem.item_template_id = itemID;
			newItem.item_count = 1;
			items.Add(newItem);
		}
		else
		{
			item.item_count++;
		}
	}

	public static Item GetItemFromID(int itemID)
	{
		foreach (var item in items)
		{
			if (item.item_template_id == itemID)
			{
				return item;
			}
		}
		return null;
	}
	
	public static Item[] ToArray()
	{
		return items.ToArray();
	}

	public static void Load()
	{
		LoadWarehouseList();
	}

	public static void LoadWarehouseList()
	{
		// Resetting first makes a reload replace the data rather than append to it. Duplicate
		// server entries become separate items, and GetItemFromID returns the first.
		Init();
		
		Talrora.Net.roc_back_object_list roc = Talrora.GameDataManager.BackObjectList;
		Talrora.Net.back_object_info[] info = roc.roc_back_object_info;
		for (int i = 0; i < info.Length; ++i)
		{
			Item item = new Item();
			item.item_template_id = (int)info[i].item_template_id;
            item.item_count = info[i].count;
			items.Add(item);
		}
	}

	/// <summary>
	/// Drops the whole entry, whatever its count.
	/// </summary>
	public static void RemoveItem(Item item)
	{
		items.Remove(item);
	}
}
