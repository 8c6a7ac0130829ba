/*
 * Keeps one entry per friend found through Twitter, Facebook or Game Center, with name, town level
 * and an id and display name for each SNS. The add methods append an entry and fill it through the
 * matching update method by index. The remove methods clear one SNS's fields for the listed
 * players, then drop every entry left with no SNS id. Pack and Unpack turn the list into
 * Hashtables keyed by field name and back for local saving.
 */
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Friends found through the SNS accounts, one entry per player id. An entry keeps the ids of
/// every SNS it was found through and is dropped once none is left. Pack and Unpack convert it to
/// a list of Hashtables keyed by field name; a null field is left out.
/// </summary>
public class SaveData_FriendList : ILocalSaveData<ArrayList>
{
    /// <summary>
    /// An SNS counts as linked while its id is non-null, whatever its display name holds.
    /// </summary>
    public class Item
    {
        public uint   playerId;                 // フレンドのプレイヤーID
        public string playerName;               // プレイヤー名
        public int    townLevel;                // 街レベル
        public string twitterId;
        public string twitterDisplayName;
        public string facebookId;
        public string facebookDisplayName;
        public string gameCenterId;
        public string gameCenterDisplayName;
    };

    public List<Item> items;

    public SaveData_FriendList()
    {
        this.items = new List<Item>();
    }

    public ArrayList Pack()
    {
        ArrayList result = new ArrayList();

        foreach (var item in items)
        {
            var table = new Hashtable();
            // playerId and townLevel are value types and are always written. The string fields are
            // written only when non-null, so Unpack finds no key for them and leaves them null.
            table["playerId"]  = item.playerId;
            if (item.playerName != null) table["playerName"] = item.playerName;
            table["townLevel"] = item.townLevel;
            if (item.twitterId != null)             table["twitterId"] = item.twitterId;
            if (item.twitterDisplayName != null)    table["twitterDisplayName"] = item.twitterDisplayName;
            if (item.facebookId != null)            table["facebookId"] = item.facebookId;
            if (item.facebookDisplayName != null)   table["facebookDisplayName"] = item.facebookDisplayName;
            if (item.gameCenterId != null)          table["gameCenterId"] = item.gameCenterId;
            if (item.gameCenterDisplayName != null) table["gameCenterDisplayName"] = item.gameCenterDisplayName;

            result.Add(table);
        }

        return result;
    }

    public void Unpack(ArrayList list)
    {
        this.items.Clear();

        // Each element must be a Hashtable or the cast throws. A missing key leaves 0 or null. An
        // entry loaded with no SNS id stays until a remove method runs removeUnlinked.
        foreach (Hashtable table in list)
        {
            var item = new Item();

            if (table.ContainsKey("playerId"))   item.playerId = uint.Parse(table["playerId"].ToString());
            if (table.ContainsKey("playerName")) item.playerName = table["playerName"].ToString();
            if (table.ContainsKey("townLevel"))  item.townLevel = int.Parse(table["townLevel"].ToString());
            if (table.ContainsKey("twitterId"))             item.twitterId = table["twitterId"].ToString();
            if (table.ContainsKey("twitterDisplayName"))    item.twitterDisplayName = table["twitterDisplayName"].ToString();
            if (table.ContainsKey("facebookId"))            item.facebookId = table["facebookId"].ToString();
            if (table.ContainsKey("facebookDisplayName"))   item.facebookDisplayName = table["facebookDisplayName"].ToString();
            if (table.ContainsKey("gameCenterId"))          item.gameCenterId = table["gameCenterId"].ToString();
            if (table.ContainsKey("gameCenterDisplayName")) item.gameCenterDisplayName = table["gameCenterDisplayName"].ToString();

            items.Add(item);
        }
    }

    /// <summary>
    /// Appends without looking for an existing entry with this player id, so calling it twice gives
    /// two entries. To change a friend already listed, get its index from
    /// getFriendInfoIndexByPlayerId and call the update method.
    /// </summary>
    public void addFriendInfoByTwitter(uint playerId, string playerName, int townLevel, string twitterId, string twitterDisplayName)
    {
        var item = new Item();
        item.playerId = playerId;
        items.Add(item);
        // Count - 1 is the entry just appended, so the update fills the new item.
        updateFriendInfoByTwitter(items.Count - 1, playerName, townLevel, twitterId, twitterDisplayName);
    }

    public void addFriendInfoByFacebook(uint playerId, string playerName, int townLevel, string facebookId, string facebookDisplayName)
    {
        var item = new Item();
        item.playerId = playerId;
        items.Add(item);
        updateFriendInfoByFacebook(items.Count - 1, playerName, townLevel, facebookId, facebookDisplayName);
    }

    public void addFriendInfoByGameCenter(uint playerId, string playerName, int townLevel, string gameCenterId, string gameCenterDisplayName)
    {
        var item = new Item();
        item.playerId = playerId;
        items.Add(item);
        updateFriendInfoByGameCenter(items.Count - 1, playerName, townLevel, gameCenterId, gameCenterDisplayName);
    }

    /// <summary>
    /// Name and town level are shared by all SNS and are overwritten here; the Facebook and Game
    /// Center fields stay as they were. An index outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void updateFriendInfoByTwitter(int index, string playerName, int townLevel, string twitterId, string twitterDisplayName)
    {
        var item = items[index];
        item.playerName = playerName;
        item.townLevel = townLevel;
        item.twitterId = twitterId;
        item.twitterDisplayName = twitterDisplayName;
    }

    public void updateFriendInfoByFacebook(int index, string playerName, int townLevel, string facebookId, string facebookDisplayName)
    {
        var item = items[index];
        item.playerName = playerName;
        item.townLevel = townLevel;
        item.facebookId = facebookId;
        item.facebookDisplayName = facebookDisplayName;
    }

    public void updateFriendInfoByGameCenter(int index, string playerName, int townLevel, string gameCenterId, string gameCenterDisplayName)
    {
        var item = items[index];
        item.playerName = playerName;
        item.townLevel = townLevel;
        item.gameCenterId = gameCenterId;
        item.gameCenterDisplayName = gameCenterDisplayName;
    }

    // The listed players lose their Twitter link; an entry found through no other SNS is removed.
    public void removeFriendInfoByTwitter(List<uint> playerIds)
    {
        // Example: A is linked by Twitter and Facebook, B by Twitter only. Removing [A, B] clears
        // both Twitter fields, then removeUnlinked drops B and keeps A.
        foreach (var item in items)
        {
            if (playerIds.Contains(item.playerId)) { item.twitterId = null; item.twitterDisplayName = null; }
        }
        // removeUnlinked scans the whole list, so it also drops any entry with no SNS id that was
        // not among the listed players.
        removeUnlinked();
    }

    public void removeFriendInfoByFacebook(List<uint> playerIds)
    {
        foreach (var item in items)
        {
            if (playerIds.Contains(item.playerId)) { item.facebookId = null; item.facebookDisplayName = null; }
        }
        removeUnlinked();
    }

    public void removeFriendInfoByGameCenter(List<uint> playerIds)
    {
        foreach (var item in items)
        {
            if (playerIds.Contains(item.playerId)) { item.gameCenterId = null; item.gameCenterDisplayName = null; }
        }
        removeUnlinked();
    }

    private void removeUnlinked()
    {
        // Only the three ids decide here; display names that are still set do not keep an entry.
        items.RemoveAll(item => item.twitterId == null && item.facebookId == null && item.gameCenterId == null);
    }

    public int getFriendCount()
    {
        return items.Count;
    }

    /// <summary>
    /// Ids come in list order, so position i matches getFriendInfoByIndex(i).
    /// </summary>
    public List<uint> getFriendIdList()
    {
        List<uint> result = new List<uint>();
        foreach (var item in items)
        {
            result.Add(item.playerId);
        }
        return result;
    }

    /// <summary>
    /// Returns null past the last entry, so callers can walk the list from 0 until null.
    /// </summary>
    public Item getFriendInfo(int index)
    {
        if (index < 0 || index >= items.Count)
        {
            return null;
        }
        return items[index];
    }

    /// <summary>
    /// Unlike getFriendInfo, an index outside the list throws ArgumentOutOfRangeException instead
    /// of returning null.
    /// </summary>
    public Item getFriendInfoByIndex(int index)
    {
        return items[index];
    }

    /// <summary>
    /// -1 when no entry has that player id.
    /// </summary>
    public int getFriendInfoIndexByPlayerId(uint playerId)
    {
        // When player ids repeat, the first matching entry's index is returned.
        return items.FindIndex(item => item.playerId == playerId);
    }
}
