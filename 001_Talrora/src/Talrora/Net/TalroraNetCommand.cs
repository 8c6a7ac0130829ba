/*
 * Lists the network request commands with implicit integer values that start at 0 and rise by one,
 * with no explicit assignments. The numbers in the trailing comments match those implicit values.
 * Adding, removing or reordering a member therefore shifts every later value and makes those
 * comments wrong, so new members are safest appended at the end. Many actions come as a plain or
 * REQ_BUY_ member followed by a REQ_PAYMENT_ member. Several reads exist once for the player's own
 * town and again for a friend's town.
 */
namespace Talrora.Net
{
    public enum TalroraNetCommand
    {
        /// <summary>
        /// The first three members are alternative logins that differ only in the identifier used:
        /// email, GID with UUID, or UDID.
        /// </summary>
        REQ_LOGIN_PLAYER_EMAIL,                    //  0:ログインPlayerでログイン
        REQ_LOGIN_PLAYER_GID_UUID,                 //  1:ログインPlayerでログイン
        REQ_LOGIN_PLAYER_UDID,                   //  2:ログインPlayerでログイン
        REQ_GET_PLAYER_INFO_GID_UUID,             //  3:プレイヤーの情報の取得
        REQ_USE_GID,                               //  4:GIDを使用する
        REQ_USE_UUID,                               //  5:UUIDを使用する
        REQ_GET_MAINTENANCE,                       //  6:メンテナンスの情報を取得
        REQ_GET_SERVER_TIME,                       // 7:サーバー情報取得
        REQ_GET_PLAYER_INFO,                        // 8:プレイヤーの情報の取得
        REQ_GET_INVITE_INFO,                        // 9:紹介系情報の取得
        REQ_CREATE_PLAYER_INFO,                     // 10:プレイヤー情報の作成
        REQ_ADD_TUTORIAL_COUNT,                   // 11:チュートリアルポイントを加算
        /// <summary>
        /// 12 to 14 are three ways to gain a resource: paying, buying without paid coins, or
        /// bartering tickets.
        /// </summary>
        REQ_PAYMENT_CHANGE,                         // 12:支払いが発生する
        REQ_BUY_CHANGE,                             // 13:有料コインを使わず購入が発生する
        REQ_BARTER_CHANGE,                          // 14:チケットとの交換でリソースを獲得する
        REQ_GET_TOWN_INFO,                          // 15:街情報の取得
        REQ_LVUP_TOWN,                              // 16:街のレベルアップに必要な情報をチェック
        /// <summary>
        /// Town size-up is staged: 17 and 18 cover starting the extension and paying for it, and 19
        /// and 20 cover finishing it and paying for that.
        /// </summary>
        REQ_BUY_SIZEUP_TOWN,                        // 17:街の拡張に必要な情報をチェック
        REQ_PAYMENT_SIZEUP_TOWN,                    // 18:拡張の費用を支払う処理
        REQ_END_SIZEUP_TOWN,                        // 19:街のサイズアップに必要な情報を取得
        REQ_PAYMENT_END_SIZEUP_TOWN,                // 20:サイズアップの費用を支払う
        REQ_CHARACTER_TAP_BONUS,                  // 21:ボーナスチェック(キャラクタータップ)
        /// <summary>
        /// 22 to 27 fetch each placed category of the player's own town; 72 to 76 repeat 22 to 26
        /// for a friend's town, with no decoration fetch.
        /// </summary>
        REQ_GET_OBJECT_LIST,                        // 22:配置中のオブジェクトの取得
        REQ_GET_PLANTER_LIST,                       // 23:配置中のプランターの取得
        REQ_GET_SHOP_LIST,                          // 24:配置中のショップの取得
        REQ_GET_PUZZLE_LIST,                        // 25:配置中のパズルの取得
        REQ_GET_HOUSE_LIST,                         // 26:配置中のハウスの取得
        REQ_GET_DECORATION_LIST,                    // 27:配置中のデコレーションの取得
        REQ_GET_BACK_OBJECT_LIST,                   // 28:未設置オブジェクトリストの取得
        /// <summary>
        /// From here on, most actions have a plain member followed by a REQ_PAYMENT_ member at the
        /// next value, as in 29 and 30, 36 and 37, or 38 and 39.
        /// </summary>
        REQ_BUY_OBJECT,                             // 29:オブジェクトの設置(不要かもしれない)
        REQ_PAYMENT_OBJECT,                         // 30:オブジェクトの設置のお金を支払う
        REQ_SET_OBJECT,                             // 31:オブジェクトの設置(支払わなくてもいい場合)
        REQ_END_SET_OBJECT,                         // 32:設置しながら設置完了
        REQ_PAYMENT_END_SET_OBJECT,                 // 33:
        REQ_MOVE_OBJECT,                            // 34:オブジェクトの移動
        REQ_DELETE_OBJECT,                          // 35:オブジェクトの削除	
        REQ_BUY_SEED,                               // 36:花のタネの購入（不要かもしれない）
        REQ_PAYMENT_SEED,                           // 37:花のたねの支払い
        REQ_HARVEST_FLOWER,                         // 38:待機中の花の収穫（不要かもしれない）
        REQ_PAYMENT_HARVEST_FLOWER,                 // 39:収穫の支払い
        REQ_DUMP_DEAD_FLOWER,                       // 40：枯れた花の処分（不要かもしれない）
        REQ_PAYMENT_DUMP_DEAD_FLOWER,               // 41
        REQ_RECEIVE_PROCEEDS,                       // 42：売上げ金回収  
        REQ_PAYMENT_RECEIVE_PROCEEDS,               // 43：売上げ金回収
        REQ_LVUP_SHOP,                              // 44：ショップのレベルアップに必要な情報を取得
        REQ_PAYMENT_LVUP_SHOP,                      // 45：ショップのレベルアップの費用を支払う
        REQ_BUY_DECORATION,                         // 46：デコレーションの購入
        REQ_PAYMENT_DECORATION,                     // 47：デコレーションの支払い
        REQ_CHANGE_DECORATION,                      // 48：デコレーションの設定変更	
        /// <summary>
        /// 49 and 50 are a pair: one stores an object in the inventory, and the other takes it back
        /// out.
        /// </summary>
        REQ_PUSH_OBJECT,                            // 49：オブジェクトインベントリに格納  	
        REQ_POP_OBJECT,                             // 50：オブジェクトインベントリから取り出す	
        REQ_GET_QUEST_LIST,                         // 51:開放されたクエストの一覧とクエスト内容の取得
        REQ_GET_TOTAL_INFO,                         // 52:プレイヤーの累計実績データ取得
        REQ_GET_HARVEST_LIST,                       // 53:花の収穫所持数取得
        REQ_QUEST_CLEAR,                            // 54:クエストをクリアして報酬受け取り
        REQ_GET_FRIEND_PRESENT_PLAYER_LIST,         // 55:フレンドプレゼントPlayer一覧
        REQ_GET_FRIEND_TAP_PLAYER_LIST,             // 56:フレンドリストのタップ状態
        /// <summary>
        /// 57 opens the present list, and 58 to 60 receive a present in general, an object present
        /// or a decoration present.
        /// </summary>
        REQ_GET_PRESENT_LIST,                       // 57:プレゼントを開く
        REQ_RECEIVE_PRESENT,                        // 58:プレゼントの受け取り
        REQ_RECEIVE_PRESENT_OBJECT,                 // 59:プレゼントの受け取りオブジェクト
        REQ_RECEIVE_PRESENT_DECORATION,             // 60:プレゼントの受け取りデコレーション
        REQ_GET_FRIEND_LIST,                        // 61:友達一覧
        /// <summary>
        /// 62 to 66 move a friendship through its states: apply, cancel, accept, reject and remove.
        /// </summary>
        REQ_FRIEND_APPLICATION,                     // 62:友達申請する
        REQ_FRIEND_CANCEL,                          // 63:友達申請キャンセル
        REQ_FRIEND_OK,                              // 64:友達申請許可
        REQ_FRIEND_NG,                              // 65:友達申請拒否
        REQ_FRIEND_KILL,                            // 66:友達削除
        REQ_GET_SEARCH_NAME_PLAYER_LIST,            // 67:名前検索友達一覧
        REQ_GET_RANDOM_PLAYER_LIST,                 // 68:ランダム検索友達一覧
        REQ_GET_RANDOM_PLAYER_ID,                   // 69:IDでプレイヤー検索（リクエスト）
        REQ_GET_FRIEND_PLAYER_INFO,                 // 70:プレイヤーの情報の取得（ID指定）
        REQ_GET_FRIEND_TOWN_INFO,                   // 71:街情報の取得
        REQ_GET_FRIEND_OBJECT_LIST,                 // 72:配置中のオブジェクトの取得
        REQ_GET_FRIEND_PLANTER_LIST,                // 73:配置中のプランターの取得
        REQ_GET_FRIEND_SHOP_LIST,                   // 74:配置中のショップの取得
        REQ_GET_FRIEND_PUZZLE_LIST,                 // 75:配置中のパズルの取得
        REQ_GET_FRIEND_HOUSE_LIST,                  // 76:配置中のハウスの取得
        REQ_FRIEND_TAP_BONUS,                       // 77:ボーナスチェック（友達タップ）
        REQ_BUY_FRIEND_PRESENT,                     // 78:フレンドプレゼントの支払わない
        REQ_PAYMENT_FRIEND_PRESENT,                 // 79:フレンドプレゼントの料金を支払う
        REQ_GET_GACHA_LIST,                         // 80:ガチャオブジェクトの取得
        REQ_GET_GACHA_PLAY_LIST,                    // 81:遊ぶできるガチャの取得
        /// <summary>
        /// 82 and 83 follow the same buy-or-pay split as the object commands.
        /// </summary>
        REQ_BUY_GACHA,                              // 82:ガチャを回す(支払わなくてもいい場合)
        REQ_PAYMENT_GACHA,                          // 83:ガチャを回す(支払わないといけない場合)

        /// <summary>
        /// Platform-specific requests come in iOS and Android forms: shop lists at 84 and 90,
        /// purchase start and end at 86 to 87 and 91 to 92, reviews at 100 and 101, and device
        /// tokens at 110 and 111.
        /// </summary>
        REQ_GET_APPLE_SHOP_LIST,                    // 84:テーブルのショップリストのget(iOS用), 	
        REQ_GET_GID_PLAYER_LIST,                    // 85:スマフォのGID情報からアカウント情報を取得

        /// <summary>
        /// The iOS purchase flow has four steps (start, end, receipt ID list and receipt update),
        /// while the Android flow has only start and end.
        /// </summary>
        REQ_IOS_PAYMENT_START,                      // 86:IOSのアプリ課金を始める	
        REQ_IOS_PAYMENT_END,                        // 87:IOSのアプリ課金を終了する	
        REQ_IOS_GET_LAST_RECEIPT_ID,                // 88:IOSのレシートID一覧を取得する	
        REQ_IOS_UPDATE_RECEIPT,                     // 89:IOSのアプリ課金処理完了
        REQ_GET_ANDROID_SHOP_LIST,                  // 90:テーブルのショップリストのget(Android用), 	
        REQ_ANDROID_PAYMENT_START,					// 91:アンドロイドのアプリ課金を始める	
        REQ_ANDROID_PAYMENT_END,					// 92:アンドロイドのアプリ課金を終了する	
        /// <summary>
        /// Twitter and Facebook each have a register and an update request: 93 and 94 create the
        /// entries, and 95 and 96 refresh them.
        /// </summary>
        REQ_REGISTER_TWITTER,                       // 93:TWITTER情報の登録（初期化リクエスト）
        REQ_REGISTER_FACEBOOK,                      // 94:FACEBOOK情報の登録（初期化リクエスト）
        REQ_UPDATE_TWITTER,                         // 95:TWITTER情報の更新
        REQ_UPDATE_FACEBOOK,                        // 96:FACEBOOK情報の更新
        REQ_SELECT_TWITTER_PLAYER_LIST,             // 97：TWITTERのTW_SCRREN_NAMEから情報を呼び出す
        REQ_SELECT_FACEBOOK_PLAYER_LIST,            // 98:FACEBOOKのFB_UIDから情報を呼び出す
        REQ_SELECT_GAME_CENTER_PLAYER_LIST,         // 99：GAME_CENTERの情報を呼び出す

        REQ_REVIEW_IOS,                                 // 100:iOSレビュー報酬
        REQ_REVIEW_ANDROID,                             // 101:ANDROIDレビュー報酬
        REQ_GET_TWEET_TIME_TEXT,                          // 102:ツイート定型文生成
        /// <summary>
        /// 103 to 108 claim sharing rewards, both time-based and level-based, each for Twitter,
        /// Facebook and LINE.
        /// </summary>
        REQ_TWEET_TIME_BONUS,                       // 103:TWEET時間報酬
        REQ_FEED_TIME_BONUS,                        // 104:FEED時間報酬
        REQ_LINE_TIME_BONUS,                        // 105:LINE時間報酬
        REQ_TWEET_LV_BONUS,                         // 106:TWEETレベル報酬
        REQ_FEED_LV_BONUS,                          // 107:FEEDレベル報酬
        REQ_LINE_LV_BONUS,                          // 108:LINEレベル報酬
        REQ_START_UP_PRESENT,                       // 109:起動時ボーナス

        REQ_UPDATE_DEVICE_TOKEN_IOS,                // 110:push通知用device_token
        /// <summary>
        /// The last value is 111, so the next member added here takes 112.
        /// </summary>
        REQ_UPDATE_DEVICE_TOKEN_ANDROID,            // 111:push通知用registration_id

    }

}
