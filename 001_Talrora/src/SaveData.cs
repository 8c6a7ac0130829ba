/*
 * Player save state, stored as a UTF-8 JSON object with one key per field. Pack writes scalar
 * fields directly, and nested lists or account info are written through their own Pack. Unpack
 * reads the same keys and overwrites only the fields whose key is present. Missing keys keep their
 * current values, which are the constructor defaults on a fresh instance. SaveData_SnsAccountInfo
 * is the nested account record, packed to a Hashtable.
 */
using System.Collections;
using System.Text;
using System;

public class SaveData
{
	public ulong lastReviewPopupViewedTime;
	public SaveData_SnsAccountInfo snsAccountInfo;
	public SaveData_FriendList friendList;
	public CharaList charaList;
	public QuestList questList;
	public int pictureUploadCount;
	public int lastWorld;
	public PresentLog presentLog;
	public int lastGetFriendHistoryTime;
	public bool bUnuseMagicWateringCan;
	public int lastShowNews = 0;
	public bool bHouseTap;
	public GachaList gachaList;
	
	/// <summary>
	/// The defaults here are what a first launch sees, and they are also what remains for any key
	/// absent from loaded data. bUnuseMagicWateringCan starts true, and every other flag or count
	/// starts at false or zero.
	/// </summary>
	public SaveData()
	{
		this.lastReviewPopupViewedTime = 0;
		this.snsAccountInfo = new SaveData_SnsAccountInfo();
		this.friendList = new SaveData_FriendList();
		this.charaList = new CharaList();
		this.questList = new QuestList();
		this.pictureUploadCount = 0;
		this.lastWorld = 0;
		this.presentLog = new PresentLog();
		this.lastGetFriendHistoryTime = 0;
		this.bUnuseMagicWateringCan = true;
		this.lastShowNews = 0;
		this.bHouseTap = false;
		this.gachaList = new GachaList();
	}
	
	public byte[] Pack()
	{
		Hashtable table = new Hashtable();
		table["lastReviewPopupViewedTime"] = this.lastReviewPopupViewedTime;
		table["snsAccountInfo"] = this.snsAccountInfo.Pack();
		table["friendList"] = this.friendList.Pack();
		table["charaList"] = this.charaList.Pack();
		table["questList"] = this.questList.Pack();
		table["pictureUploadCount"] = this.pictureUploadCount;
		table["lastWorld"] = this.lastWorld;
		table["presentLog"] = this.presentLog.Pack();
		table["lastGetFriendHistoryTime"] = this.lastGetFriendHistoryTime;
		table["bUnuseMagicWateringCan"] = this.bUnuseMagicWateringCan;
		table["lastShowNews"] = this.lastShowNews;
		table["bHouseTap"] = this.bHouseTap;
		table["gachaList"] = this.gachaList.Pack();
		
		// Nested objects are packed to tables or lists first, so MiniJSON encodes the whole tree
		// in one pass.
		return Encoding.UTF8.GetBytes(MiniJSON.JsonEncode(table));
	}
	
	public void Unpack(byte[] datas)
	{
		// The decoded root is cast to Hashtable, so the data must hold a JSON object at the top
		// level.
		Hashtable table = (Hashtable)MiniJSON.JsonDecode(Encoding.UTF8.GetString(datas));
		// Convert.ToUInt64 accepts whatever numeric type the decoder produced for this value.
		if (table.ContainsKey("lastReviewPopupViewedTime")) this.lastReviewPopupViewedTime = System.Convert.ToUInt64(table["lastReviewPopupViewedTime"]);
		if (table.ContainsKey("snsAccountInfo")) this.snsAccountInfo.Unpack((Hashtable)table["snsAccountInfo"]);
		if (table.ContainsKey("friendList")) this.friendList.Unpack((ArrayList)table["friendList"]);
		if (table.ContainsKey("charaList")) this.charaList.Unpack((ArrayList)table["charaList"]);
		if (table.ContainsKey("questList")) this.questList.Unpack((ArrayList)table["questList"]);
		// The value is turned to text and parsed, so a stored 5 becomes "5" and then 5, while text
		// like "5.5" would make int.Parse throw.
		if (table.ContainsKey("pictureUploadCount")) this.pictureUploadCount = int.Parse(table["pictureUploadCount"].ToString());
		if (table.ContainsKey("lastWorld")) this.lastWorld = int.Parse(table["lastWorld"].ToString());
		if (table.ContainsKey("presentLog")) this.presentLog.Unpack((ArrayList)table["presentLog"]);
		if (table.ContainsKey("lastGetFriendHistoryTime")) this.lastGetFriendHistoryTime = int.Parse(table["lastGetFriendHistoryTime"].ToString());
		// Boolean.Parse accepts the "True" or "False" text that a decoded bool gives from
		// ToString.
		if (table.ContainsKey("bUnuseMagicWateringCan")) this.bUnuseMagicWateringCan = Boolean.Parse(table["bUnuseMagicWateringCan"].ToString());
		if (table.ContainsKey("lastShowNews")) this.lastShowNews = int.Parse(table["lastShowNews"].ToString());
		if (table.ContainsKey("bHouseTap")) this.bHouseTap = Boolean.Parse(table["bHouseTap"].ToString());
		// Key names here must match those in Pack, because a renamed key would be skipped silently
		// and keep its default.
		if (table.ContainsKey("gachaList")) this.gachaList.Unpack((ArrayList)table["gachaList"]);
	}
}

/// <summary>
/// Linked social account IDs and display names. A null value means the account is not linked.
/// </summary>
public class SaveData_SnsAccountInfo : ILocalSaveData<Hashtable>
{
	public string twitterId;
	public string twitterDisplayName;
	public string facebookId;
	public string facebookDisplayName;
	
	public SaveData_SnsAccountInfo()
	{
		this.twitterId = null;
		this.twitterDisplayName = null;
		this.facebookId = null;
		this.facebookDisplayName = null;
	}
	
	public Hashtable Pack()
	{
		Hashtable table = new Hashtable();
		// Null fields are left out of the table rather than written as null values.
		if (this.twitterId != null) table["twitterId"] = this.twitterId;
		if (this.twitterDisplayName != null) table["twitterDisplayName"] = this.twitterDisplayName;
		if (this.facebookId != null) table["facebookId"] = this.facebookId;
		if (this.facebookDisplayName != null) table["facebookDisplayName"] = this.facebookDisplayName;
		return table;
	}
	public void Unpack(Hashtable table)
	{
		// Unlike SaveData.Unpack, a missing key resets the field to null here, so a Pack then
		// Unpack round trip keeps unlinked accounts unlinked.
		if (table.ContainsKey("twitterId")) this.twitterId = table["twitterId"].ToString(); else this.twitterId = null;
		if (table.ContainsKey("twitterDisplayName")) this.twitterDisplayName = table["twitterDisplayName"].ToString(); else this.twitterDisplayName = null;
		if (table.ContainsKey("facebookId")) this.facebookId = table["facebookId"].ToString(); else this.facebookId = null;
		if (table.ContainsKey("facebookDisplayName")) this.facebookDisplayName = table["facebookDisplayName"].ToString(); else this.facebookDisplayName = null;
	}
	
	/// <summary>
	/// The ID and the display name are always set together, and so are the two values in each clear
	/// method.
	/// </summary>
	public void setTwitterAccountInfo(string _twitterId, string _twitterDisplayName)
	{
		this.twitterId = _twitterId;
		this.twitterDisplayName = _twitterDisplayName;
		return;
	}
	public void setFacebookAccountInfo(string _facebookId, string _facebookDisplayName)
	{
		this.facebookId = _facebookId;
		this.facebookDisplayName = _facebookDisplayName;
		return;
	}
	public void clearTwitterAccountInfo()
	{
		this.twitterId = null;
		this.twitterDisplayName = null;
		return;
	}
	public void clearFacebookAccountInfo()
	{
		this.facebookId = null;
		this.facebookDisplayName = null;
		return;
	}
}
