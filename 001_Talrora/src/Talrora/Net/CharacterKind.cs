namespace Talrora.Net
{
    /// <summary>
    /// 街のキャラクターの種類
    /// </summary>
    public enum CharacterKind
    {
        /// <summary>
        /// ろっきー
        /// </summary>
        Kitty,
        /// <summary>
        /// ナビーアイ
        /// </summary>
        NaviCat,
        /// <summary>
        /// 客
        /// </summary>
        Guest,
    }

}
