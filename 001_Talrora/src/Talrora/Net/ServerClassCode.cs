/*
 * Numbers the kinds of data the server returns, each with the roc_ prefix and an explicit value
 * from 1 to 34, with no gaps and no zero. Because every value is written out, members can be
 * reordered without changing any number, but each value must stay unique.
 */
namespace Talrora.Net
{
    public enum ServerClassCode
    {
        /// <summary>
        /// No member has the value 0, so a default ServerClassCode matches none of these names.
        /// </summary>
        roc_player_info = 1,                        // プレイヤー情報
        roc_town_info = 2,                          // 街情報
        roc_object_list = 3,                        // オブジェクトリスト
        roc_planter_list = 4,                       // プランターリスト
        roc_shop_list = 5,                          // ショップリスト
        roc_puzzle_list = 6,                        // パズルリスト
        roc_house_list = 7,                         // ハウスリスト
        roc_present_list = 8,                       // プレゼントリスト
        roc_friend_player_info = 9,                 // フレンドプレイヤー情報
        roc_decoration_list = 10,                   // デコレーションリスト
        roc_maintenance_info = 11,                  // メンテナンス情報
        roc_login_player = 12,                      // プレイヤーのログイン、新規作成用
        roc_ticket_info = 13,                       // チケット情報
        /// <summary>
        /// Store data is split by platform: 14 and 31 are the shop lists, and 15 and 33 are the
        /// purchase starts.
        /// </summary>
        roc_apple_shop_list = 14,                   // AppleShopリスト
        roc_payment_ios_start = 15,					// IOSのアプリ課金開始
        roc_loginbonus_list = 16,                   // ログインボーナスリスト
        roc_ios_receipt_info = 17,                  // IOSの未消化レシートIDリスト
        roc_server_time = 18,                       // サーバー時間
        roc_quest_list = 19,                        // クエストリスト
        roc_total_info = 20,                        // 総合情報
        roc_picture_book_list = 21,                 // 図鑑リスト
        roc_tw_fb_player_list = 22,                 // Player情報(他SNS情報)
        roc_player_list = 23,                       // Player情報(ゲーム基本情報)
        roc_present_player_list = 24,               // プレゼントに関するPlayer情報
        roc_friend_tap_player_list = 25,            // フレンドPlayer情報（タップ）
        roc_invite_info = 26,                       // 紹介情報
        roc_back_object_list = 27,                  // 未設置オブジェクト
        roc_gacha_list = 28,                        // ガチャ情報(遊べる用)
        roc_gacha_play_list = 29,                   // ガチャ情報(所持数や出るアイテムなど)
        /// <summary>
        /// 29 describes what a gacha holds, and 30 describes what a single play returned.
        /// </summary>
        roc_get_gacha_info = 30,                    // ガチャを回して得たオブジェクトの情報
        roc_android_shop_list = 31,					// Googleショップリスト
        roc_tweet_info = 32,                        // 定型文生成
        roc_payment_android_start = 33,				// Androidのアプリ課金開始
        /// <summary>
        /// The highest value is 34, so a new member needs 35 or another unused number.
        /// </summary>
        roc_friend_list = 34,                       // フレンドリスト
    }

}
