namespace Talrora.Net
{
	/// <summary>
	/// tm_npc_shop_list_list.draw_flag; also used for the draw_flag of other shop-like tables.
	/// </summary>
	public enum tm_npc_shop_list_draw_flag
	{
		VIEW_OFF = 0,
	}
}
