/// <summary>
/// ソーシャル関系
/// </summary>
namespace Talrora.Net
{
    /// <summary>
    /// Being enum members, these limits must be cast to int before arithmetic; the largest,
    /// 99999999, fits in an int.
    /// </summary>
    public enum LevelDefine
    {
        MAX_MONEY_COUNT = 99999999,                 // お金の最大保有数
        MAX_TICKET_COUNT = 9999,                    // チケットの最大保有数
        MAX_TICKET_PIECE_COUNT = 10,                // チケットかけらの保有数

        TUTORIAL_COUNT_MAX = 7,                     // チュートリアルを7（８）回じゃないとタップ報酬が上がさない

        FIRST_MONEY = 110,                           // 初期お金
        FIRST_TICKET = 3,                           // 初期チケットの数
        FIRST_NEXT_EXP = 50,                        // 次のレベルになるまでの経験値（初期値）
        FIRST_PRETTY = 19,							//初期状態の可愛さ

        /// <summary>
        /// Both size-up values are 2; enum members that share a value compare equal, and converting
        /// such a value to text may give either name.
        /// </summary>
        SIZEUP_PRETTY_1 = 2,                        // サイズアップ毎の可愛さアップ値１
        SIZEUP_PRETTY_2 = 2,                        // サイズアップ毎の可愛さアップ値2

        FRIEND_TAP_COUNT = 3,                       // 1日の最大友達タップ数

        /// <summary>
        /// The invite-success and invite-code rewards use identical numbers, 0 money, 10 tickets
        /// and 0 experience, so matching members of the two groups are equal as enum values.
        /// </summary>
        INVITE_SUCCESS_MONEY = 0,                   // 招待の成功報酬
        INVITE_SUCCESS_TICKET = 10,
        INVITE_SUCCESS_EXP = 0,

        INVITE_CODE_MONEY = 0,                      // プロモーションコードの報酬
        INVITE_CODE_TICKET = 10,
        INVITE_CODE_EXP = 0,

        REVIEW_TICKET = 1,                          // レビューの報酬

        TWEET_MONEYT = 500,                         // ツイートの報酬

        RANDOM_FRIEND_COUNT = 10,                   // ランダム表示の友達アカウント数

    }
}
