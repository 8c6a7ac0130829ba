/// <summary>
/// ソーシャル関系
/// </summary>
namespace Talrora.Net
{
    /// <summary>
    /// Unrelated groups share one enum, so a value such as 0 has many names. ToString and
    /// Enum.GetName cannot recover which one was meant, and a switch cannot list two names with the
    /// same value. Compare against the specific member.
    /// </summary>
    public enum ServerDefine
    {
        ADHOC_SESSION_ID = 1614980235,          //AdHoc用のセッションID
        PLAYER_INVALID_ID = 0,                  // プレイヤーID：無効ID
        GAME_CENTER_INVALID_ID = 0,             // GAME_CENTER_ID : 無効ID

        OBJECT_STATUS_NON = 0,                  // オブジェクトのステータス 0:未設定
        OBJECT_STATUS_BUILDING = 1,             // オブジェクトのステータス 1:建設中
        OBJECT_STATUS_SET = 2,                  // オブジェクトのステータス 2:設置終了
        OBJECT_STATUS_GROW = 3,                 // オブジェクトのステータス 3:使用中
        /// <summary>
        /// 255 is the largest byte value and stays well apart from the 0 to 3 run.
        /// </summary>
        OBJECT_STATUS_BACK = 255,               // オブジェクトのステータス 255:バックしているもの

        /// <summary>
        /// UNLOCK_TYPE_PRETTY_n equals n + 2; for example, PRETTY_9 is 11, and QUEST_CLEAR follows
        /// at 12.
        /// </summary>
        UNLOCK_TYPE_TOWN_LV = 0,                // 可愛さによる解放
        UNLOCK_TYPE_TOWN_SIZE = 1,              // 街のサイズによる解放
        UNLOCK_TYPE_PRETTY_0 = 2,               // 可愛さによる解放：0
        UNLOCK_TYPE_PRETTY_1 = 3,               // 可愛さによる解放：1
        UNLOCK_TYPE_PRETTY_2 = 4,               // 可愛さによる解放：2
        UNLOCK_TYPE_PRETTY_3 = 5,               // 可愛さによる解放：3
        UNLOCK_TYPE_PRETTY_4 = 6,               // 可愛さによる解放：4
        UNLOCK_TYPE_PRETTY_5 = 7,               // 可愛さによる解放：5
        UNLOCK_TYPE_PRETTY_6 = 8,               // 可愛さによる解放：6
        UNLOCK_TYPE_PRETTY_7 = 9,               // 可愛さによる解放：7
        UNLOCK_TYPE_PRETTY_8 = 10,              // 可愛さによる解放：8
        UNLOCK_TYPE_PRETTY_9 = 11,              // 可愛さによる解放：9
        UNLOCK_TYPE_QUEST_CLEAR = 12,           // クエストによって解放

        PLANTER_OPTION_NONE = 0,                //プランターのオプション：なし
        PLANTER_OPTION_TIME_CUT = 1,            //プランターのオプション：時間カット
        PLANTER_OPTION_NO_DEAD = 2,             //プランターのオプション：枯れる事なし
        PLANTER_OPTION_EXP_UP = 3,              //プランターのオプション：得られる経験値アップ
        PLANTER_OPTION_MONEY_UP = 4,            //プランターのオプション：得られるお金アップ	
        SHOP_TAG_OBJECT = 0,                    // ショップタグ：装飾オブジェクト
        SHOP_TAG_PLANTER = 1,                   // ショップタグ：プランター
        SHOP_TAG_SHOP = 2,                      // ショップタグ：ショップ
        SHOP_TAG_PAZZLE = 3,                    // ショップタグ：パズル
        SHOP_TAG_HOUSE = 4,                     // ショップタグ：ハウス
        SHOP_TAG_DECORATION = 5,                // ショップタグ：デコレーション（アバター、BASE、BACK、部屋）
        SHOP_TAG_SEED = 6,                      // ショップタグ：花のタネ
        SHOP_TAG_GACHA = 7,                     // ショップタグ：ガチャ
        SHOP_TAG_ICON = 8,                      // ショップタグ：アイコン(コイン、チケット)

        PRESENT_MANAGER = 0,                    // プレゼント元：マネージャー
        PRESENT_REVIEW = 1,                     // プレゼント元：レビュー
        PRESENT_TOWN_LVUP = 2,                  // 街のレベルアップ報酬
        PRESENT_LOGIN_BONUS = 3,                // ログインボーナス報酬
        PRESENT_QUEST_CLEAR = 4,                // プレイヤークエストクリア報酬
        PRESENT_OTHER_PLAYER = 5,               // 他プレイヤーからプレゼント
        PRESENT_CHARACTER_TAP = 6,              // キャラクタータップボーナス	
        PRESENT_PRESENT_CODE = 7,               // プレゼントコード報酬
        PRESENT_FRIEND_TAP = 8,                 // フレンドタップ報酬
        PRESENT_INVITE_SUCCESS = 9,             // 招待した人が招待に成功した時の報酬
        PRESENT_INVITE_CODE = 10,               // 招待された人が招待コードを入力した時の報酬
        PRESENT_GACHA = 11,                     // ガチャプレゼント
        PRESENT_TWEET_TIME = 12,                // ツイート時間報酬
        PRESENT_TWEET_LV = 13,                  // ツイートレベル報酬
        PRESENT_FEED_TIME = 14,                 // フェイス時間報酬
        PRESENT_FEED_LV = 15,                   // フェイスレベル報酬
        PRESENT_LINE_TIME = 16,                 // LINE時間報酬
        PRESENT_LINE_LV = 17,                   // LINEレベル報酬

        MAP_TYPE_BUILDING = 0,                  // マップタイプ：建物
        MAP_TYPE_PLAIN = 1,                     // マップタイプ：平地
        MAP_TYPE_ROAD = 2,                      // マップタイプ：道路

        /// <summary>
        /// These values step by 0x10000 (65536); for example, OBJECT_PLANTER is 0x110000, or
        /// 1114112. OBJECT_AIRSHIP_ID at 0x108000 lies between OBJECT_OBJECT and OBJECT_PLANTER.
        /// </summary>
        OBJECT_OBJECT = 0x100000,               // オブジェクトオブジェクト
        OBJECT_PLANTER = 0x110000,              // オブジェクトプランター
        OBJECT_SHOP = 0x120000,                 // オブジェクトショップ
        OBJECT_PUZZLE = 0x130000,               // オブジェクトパズル
        OBJECT_HOUSE = 0x140000,                // オブジェクトハウス
        OBJECT_DECORATION = 0x150000,           // オブジェクトデコレーション
        /// <summary>
        /// Larger steps follow: 0x200000, then 0x300000 and 0x320000, then 0x600000 to 0x800000.
        /// </summary>
        ITEM_SEED = 0x200000,                   // アイテム：たね
        QUEST_MAIN = 0x300000,                  // クエスト：メイン
        QUEST_NORMAL = 0x320000,                // クエスト：ノーマル
        CHARACTER_CHARACTER = 0x600000,         // Character：CHARACTER
        CHARACTER_TEXT = 0x700000,              // Character：TEXT
        PRESENT_TEXT = 0x800000,                // Present：TEXT
        OBJECT_AIRSHIP_ID = 0x108000,           // オブジェクト飛行船ID

        PAYMENT_IOS_START = 0,					// IOS課金ステータス：課金が始まった
        PAYMENT_IOS_END = 1,					// IOS課金ステータス：課金が終了	
        PAYMENT_IOS_CANCEL = 2,					// IOS課金ステータス：課金が失敗

        /// <summary>
        /// The DLG_ values run from 0 to 6, and NO_DLG_CONTINUE continues the run at 7.
        /// </summary>
        DLG_APP_UPDATE = 0,                     // バージョンアップ：アップデート
        DLG_API_UPDATE = 1,                     // バージョンアップ：アップデート
        DLG_CONTINUE = 2,                       // バージョンアップ：続ける
        DLG_TITLE = 3,                      // バージョンアップ：終了
        DLG_BOOT = 4,                      // バージョンアップ：終了
        DLG_STOP = 5,                           // バージョンアップ：終了
        DLG_MAINTENANCE = 6,                    // メンテナンス中
        NO_DLG_CONTINUE = 7,                    // デバイスのデータを引き継いだのチェック

        PLANTER_STEP_GROW = 0,                  // プランターのステップ：準備中
        PLANTER_STEP_END_GROW = 1,              // プランターのステップ：成長中
        PLANTER_STEP_DEAD_FLOWER = 2,           // プランターのステップ：枯れている状態


        /// <summary>
        /// These continue at 3 and 4 after the planter steps 0 to 2, so the two groups never share
        /// a number.
        /// </summary>
        OBJECT_STEP_SET_NOW = 3,					// 設置の確認：設置中のステップ
        OBJECT_STEP_SET_END = 4,					// 設置の確認：設置が終わったステップ


        QUEST_TYPE_MAIN = 0,                    // お題のタイプ：メイン
        QUEST_TYPE_NORMAL = 1,                  // お題のタイプ：通常

        /// <summary>
        /// Quest clear types run from 0 to 25 without gaps; a new type takes 26.
        /// </summary>
        QUEST_CLEAR_TYPE_TOTAL_OBJECT_SET = 0,      // クエストゴール： オブジェクト設置数（総数）
        QUEST_CLEAR_TYPE_TOTAL_OBJECT_LV = 1,       // クエストゴール： オブジェクト合計レベル（総数）
        QUEST_CLEAR_TYPE_TOTAL_DECORATION_SET = 2,  // クエストゴール： デコレーション設置数（総数）
        QUEST_CLEAR_TYPE_TOTAL_SEND_PRESENT = 3,    // クエストゴール： プレゼント贈った回数（総数）
        QUEST_CLEAR_TYPE_TOTAL_TOWN_SIZE = 4,       // クエストゴール： 街のサイズ
        QUEST_CLEAR_TYPE_TOTAL_LOGIN_COUNT = 5,     // クエストゴール： ログイン回数
        QUEST_CLEAR_TYPE_TOTAL_GROW_COUNT = 6,      // クエストゴール： 花を育てた収穫した回数
        QUEST_CLEAR_TYPE_TOTAL_FRIEND_NUM = 7,      // クエストゴール： 友達の数
        QUEST_CLEAR_TYPE_SEND_PRESENT = 8,          // クエストゴール： プレゼント送る回数
        QUEST_CLEAR_TYPE_SHOP_MONEY = 9,            // クエストゴール： ショップでお金をゲット
        QUEST_CLEAR_TYPE_PLANTER_MONEY = 10,        // クエストゴール： プランターでお金をゲット
        QUEST_CLEAR_TYPE_CHARACTER_MONEY = 11,      // クエストゴール： キャラクターでお金をゲット
        QUEST_CLEAR_TYPE_CHARACTER_COMMENT = 12,    // クエストゴール： キャラクターのフキダシ指定メッセージを見る
        QUEST_CLEAR_TYPE_CHARACTER_ALL_COMMENT = 13, // クエストゴール： キャラクターのフキダシ全部見る
        QUEST_CLEAR_TYPE_PICTURE_UP = 14,           // クエストゴール： 図鑑数
        QUEST_CLEAR_TYPE_GROW_COUNT = 15,           // クエストゴール： 花を育てた収穫した回数→ 固定指定で覚えてる　
        QUEST_CLEAR_TYPE_TOTAL_FRIEND_TAP_COUNT = 16,           // クエストゴール： 累計の友達タップご褒美報酬の個数
        QUEST_CLEAR_TYPE_TOTAL_FRIEND_TAP_MONEY = 17,           // クエストゴール： 累計の友達タップご褒美のお金
        QUEST_CLEAR_TYPE_FRIEND_TAP_COUNT = 18,           // クエストゴール： 友達タップご褒美報酬の個数
        QUEST_CLEAR_TYPE_FRIEND_TAP_MONEY = 19,           // クエストゴール： 友達タップご褒美のお金

        QUEST_CLEAR_TYPE_TOTAL_TWEET_TIME = 20,           // クエストゴール： ツイートした累計
        QUEST_CLEAR_TYPE_TOTAL_FEED_TIME = 21,           // クエストゴール： フェイスブックした累計
        QUEST_CLEAR_TYPE_TWEET_TIME = 22,           // クエストゴール： ツイートした回数
        QUEST_CLEAR_TYPE_FEED_TIME = 23,           // クエストゴール： フェイスブックした回数

        QUEST_CLEAR_TYPE_TOTAL_LINE_TIME = 24,           // クエストゴール： LINEした累計
        QUEST_CLEAR_TYPE_LINE_TIME = 25,           // クエストゴール： LINEした回数

        QUEST_STATUS_NON = 0,                   // クエスト チェック状態なし		
        QUEST_STATUS_OPEN = 1,                  // クエスト オープン状態
        QUEST_STATUS_CLOSE = 2,                 // クエスト クローズ状態

        BACK_FLAG_NORMAL = 0,                   // 常時置くやつ
        BACK_FLAG_STATIC = 1,                   // ノーマルガチャで出てくるあまりもの用
        BACK_FLAG_SPECIAL = 2,                  // ガチャで出てくるあまりもの用	

        OS_VERSION_IOS = 0,                     // DBのOSバージョン IOS
        OS_VERSION_ANDROID = 1,                 // DBのOSバージョン Android

        /// <summary>
        /// Friend states run from 0 to 3. FRIEND_STATUS_INVALID shares 0 with PLAYER_INVALID_ID and
        /// every other zero-valued member.
        /// </summary>
        FRIEND_STATUS_INVALID = 0,              // フレンド状態：無効(リクエストされていない)
        FRIEND_STATUS_SEND_APPLIED = 1,         // フレンド状態：申請して欲しい
        FRIEND_STATUS_RECV_APPLIED = 2,         // フレンド状態：申請されている状態
        FRIEND_STATUS_FRIEND = 3,               // フレンド状態：フレンド
    }

}
