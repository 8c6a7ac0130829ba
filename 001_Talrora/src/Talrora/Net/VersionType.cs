/*
 * Declares ten enum values, numbered zero to nine in declaration order.
 */
namespace Talrora.Net
{
	public enum VersionType
	{
		item,
		player,
		chara,
		localize,
		sound,
		map,
		api,
		gacha,
		ios,
		android
	}
}
