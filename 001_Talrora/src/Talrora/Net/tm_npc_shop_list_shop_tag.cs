namespace Talrora.Net
{
	/// <summary>
	/// tm_npc_shop_list_list.shop_tag; same numbers as ServerDefine.SHOP_TAG_*.
	/// </summary>
	public enum tm_npc_shop_list_shop_tag
	{
		OBJECT_TAG = 0,
		HUFURE = 2,
		WALL_TAG = 3,
		HOUSE = 4,
	}
}
