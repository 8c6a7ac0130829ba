/*
 * Classifies template IDs by bit fields. Bits 20–23 give the type, and for OBJECT_OBJECT and
 * QUEST_MAIN the sub-type in bits 16–19 is kept as well.
 */
using Talrora.Net;

namespace Talrora
{
    /// <summary>
    /// ID関連ヘルパ
    /// </summary>
    public static class IdHelper
    {
        static readonly int maskType = 0x00F00000;

        static readonly int maskSubType = 0x000F0000;

        /// <summary>
        /// サーバーのマスターと同じ構成でビットマスクしてる
        /// マスキング情報に格納されているクラスコードが返却される
        /// </summary>
        /// <returns> タイプコード </returns>
        /// <param name="template_id"> Template_id. </param>
        public static ServerDefine Type(int template_id)
        {
            ServerDefine type = (ServerDefine)(template_id & maskType);
            switch (type)
            {
                case ServerDefine.OBJECT_OBJECT:
                case ServerDefine.QUEST_MAIN:
                    // If the type bits match one of these two, the result keeps the sub-type too,
                    // so 0x00A31234 would give 0x00A30000 instead of 0x00A00000.
                    return (ServerDefine)(template_id & (maskType | maskSubType));
                default:
                    return type;
            }
        }
    }

}
