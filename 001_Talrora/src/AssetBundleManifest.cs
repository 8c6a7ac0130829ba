/*
 * Parses a UTF-8 JSON manifest into a Hashtable and answers key lookups and size totals from it.
 * Before a successful Load, lookups return null and sizes return 0.
 */
using System.Collections;


public class AssetBundleManifest {
  public AssetBundleManifest() {}

  public AssetBundleManifest(byte[] bytes) {
    Load(bytes);
  }

  public Hashtable datas { get; private set; }

  public string this[string key] {
    get {
      if (datas == null) {
        return null;
      }
      return datas[key] as string;
    }
  }

  //-----------------------------------------------------------------

  /// <summary>
  /// データ読み込み
  /// </summary>
  /// <param name="bytes"></param>
  /// <returns></returns>
  public bool Load(byte[] bytes) {
    if (bytes == null) {
      return false;
    }

    string utf8String = System.Text.Encoding.UTF8.GetString(bytes);
    // A failed decode sets datas to null and drops any earlier manifest, whereas null bytes leave
    // it unchanged.
    datas = (Hashtable)MiniJSON.JsonDecode(utf8String);
    if (datas == null) {
      return false;
    }

    return true;
  }

  /// <summary>
  /// 特定のアセットのファイルサイズを取得(uncompressedだと取得できない...)
  /// </summary>
  /// <param name="key">アセットファイル名</param>
  /// <returns></returns>
  public int GetFileSize(string key) {
    if (datas == null) {
      return 0;
    }

    if (!datas.ContainsKey(key)) {
      return 0;
    }

    // The value is parsed from its text form, so a stored 1024 returns 1024; text that is not an
    // integer makes int.Parse throw.
    return int.Parse(datas[key].ToString());
  }

  /// <summary>
  /// マニフェストにリストアップされている全アセットのサイズを合計する
  /// </summary>
  /// <returns></returns>
  public int GetAllFileSize() {
    if (datas == null) {
      return 0;
    }

    int fileSize = 0;
    foreach (DictionaryEntry entry in datas) {
      fileSize += int.Parse(entry.Value.ToString());
    }
    return fileSize;
  }
}
