/*
 * Turns an integer class code from the server into its enum value and builds a new, empty object
 * of the matching IMsgPack type. Twenty-nine codes have a class here.
 */
namespace Talrora.Net
{
	public static class ServerClassCodeHelper
	{
		/// <summary>
		/// Paired with CreateInstance, this turns a wire integer into an object in two calls.
		/// </summary>
		public static ServerClassCode Parse( int code )
		{
			// The cast does no range check: any int converts, including values that match no named
			// member, and those end in CreateInstance's null fallthrough.
			return (ServerClassCode)code;
		}

		/// <summary>
		/// Returns null for a code with no class here; TalroraNetCache skips such entries.
		/// </summary>
		public static IMsgPack CreateInstance( ServerClassCode code )
		{
			// Each call returns a fresh instance, so callers never share an object through this
			// method.
			switch ( code )
			{
			case ServerClassCode.roc_player_info:				return new roc_player_info();
			case ServerClassCode.roc_town_info:					return new roc_town_info();
			case ServerClassCode.roc_object_list:				return new roc_object_list();
			case ServerClassCode.roc_planter_list:				return new roc_planter_list();
			case ServerClassCode.roc_shop_list:					return new roc_shop_list();
			case ServerClassCode.roc_puzzle_list:				return new roc_puzzle_list();
			case ServerClassCode.roc_house_list:				return new roc_house_list();
			case ServerClassCode.roc_present_list:				return new roc_present_list();
			case ServerClassCode.roc_friend_player_info:		return new roc_friend_player_info();
			case ServerClassCode.roc_decoration_list:			return new roc_decoration_list();
			case ServerClassCode.roc_maintenance_info:			return new roc_maintenance_info();
			case ServerClassCode.roc_login_player:				return new roc_login_player();
			case ServerClassCode.roc_ticket_info:				return new roc_ticket_info();
			case ServerClassCode.roc_loginbonus_list:			return new roc_loginbonus_list();
			case ServerClassCode.roc_server_time:				return new roc_server_time();
			case ServerClassCode.roc_quest_list:				return new roc_quest_list();
			case ServerClassCode.roc_total_info:				return new roc_total_info();
			case ServerClassCode.roc_picture_book_list:			return new roc_picture_book_list();
			case ServerClassCode.roc_tw_fb_player_list:			return new roc_tw_fb_player_list();
			case ServerClassCode.roc_player_list:				return new roc_player_list();
			case ServerClassCode.roc_friend_tap_player_list:	return new roc_friend_tap_player_list();
			case ServerClassCode.roc_invite_info:				return new roc_invite_info();
			case ServerClassCode.roc_back_object_list:			return new roc_back_object_list();
			case ServerClassCode.roc_gacha_list:				return new roc_gacha_list();
			case ServerClassCode.roc_gacha_play_list:			return new roc_gacha_play_list();
			case ServerClassCode.roc_get_gacha_info:			return new roc_get_gacha_info();
			case ServerClassCode.roc_android_shop_list:			return new roc_android_shop_list();
			case ServerClassCode.roc_tweet_info:				return new roc_tweet_info();
			case ServerClassCode.roc_payment_android_start:		return new roc_payment_android_start();
			}
			// Reached by every code not listed above, including undefined values cast by Parse.
			return null;
		}
	}
}
