namespace Talrora.Net
{
	/// <summary>
	/// tm_unlock_trigger_info_list.unlock_type; same numbers as ServerDefine.UNLOCK_TYPE_*.
	/// </summary>
	public enum tm_unlock_trigger_info_unlock_type
	{
		HOUSE_RANK = 0,
	}
}
