/*
 * Keeps a history of presents given to other players and converts it to and from an ArrayList of
 * Hashtables for local saving. AddPresentLog appends entries and drops the oldest once sixteen are
 * held. Pack writes each entry as a Hashtable keyed by its field names, and Unpack rebuilds the
 * list from that form, replacing whatever it held before.
 */
using System.Collections;
using System.Collections.Generic;
public class PresentLog : ILocalSaveData<ArrayList>
{
    public class Item
    {
        public uint   target_player_id;         // あげた相手のプレイヤーID
        public string target_name;              // あげた相手の名前
        public short  get_ticket;               // あげたプレゼントのチケット数
        public short  get_money;                // あげたプレゼントの金数
        public short  get_exp;                  // あげたプレゼントの経験値
        public uint   get_item_template_id;     // あげたプレゼントのアイテム
        public short  get_item_count;           // あげたプレゼントのアイテム数
        public int    get_time;                 // もらった時間
    };

    public List<Item> items;

    public PresentLog()
    {
        this.items = new List<Item>();
    }

    public ArrayList Pack()
    {
        ArrayList result = new ArrayList();

        foreach (var item in items)
        {
            // One Hashtable per entry, keyed by the exact names Unpack looks for, so a key renamed
            // here stops saved data from loading that field.
            var table = new Hashtable();
            table["target_player_id"] = item.target_player_id;
            table["target_name"]      = item.target_name;
            table["get_ticket"]       = item.get_ticket;
            table["get_money"]        = item.get_money;
            table["get_exp"]          = item.get_exp;
            table["get_item_template_id"] = item.get_item_template_id;
            table["get_item_count"]   = item.get_item_count;
            table["get_time"]         = item.get_time;

            result.Add(table);
        }

        return result;
    }

    public void Unpack(ArrayList list)
    {
        // Clearing first makes Unpack a replacement, not a merge, and the sixteen-entry cap is not
        // applied, so a longer saved list is kept whole.
        this.items.Clear();

        foreach (Hashtable  table in list)
        {
            var item = new Item();

            // Each value goes through ToString and Parse, so any stored numeric type is accepted
            // if its text fits the field. A missing key leaves the default, zero or null, and text
            // out of range, such as 40000 for a short, makes Parse throw.
            if (table.ContainsKey("target_player_id")) item.target_player_id = uint.Parse(table["target_player_id"].ToString());
            if (table.ContainsKey("target_name"))      item.target_name = table["target_name"].ToString();
            if (table.ContainsKey("get_ticket"))       item.get_ticket = short.Parse(table["get_ticket"].ToString());
            if (table.ContainsKey("get_money"))        item.get_money  = short.Parse(table["get_money"].ToString());
            if (table.ContainsKey("get_exp"))          item.get_exp = short.Parse(table["get_exp"].ToString());
            if (table.ContainsKey("get_item_template_id")) item.get_item_template_id = uint.Parse(table["get_item_template_id"].ToString());
            if (table.ContainsKey("get_item_count"))   item.get_item_count = short.Parse(table["get_item_count"].ToString());
            if (table.ContainsKey("get_time"))         item.get_time = int.Parse(table["get_time"].ToString());

            items.Add(item);
        }
    }


    public void AddPresentLog(uint target_player_id, int get_time, string target_name, short get_ticket, short get_money, short get_exp, uint get_item_template_id, short get_item_count)
    {
        // With 16 entries held, the first and oldest is removed before the new one is appended, so
        // the count stays 16.
        if (items.Count >= 16)
        {
            items.Remove(items[0]);
        }
        var item = new Item();
        item.target_player_id = target_player_id;
        item.target_name = target_name;
        item.get_ticket = get_ticket;
        item.get_money = get_money;
        item.get_exp = get_exp;
        item.get_item_template_id = get_item_template_id;
        item.get_item_count = get_item_count;
        item.get_time = get_time;

        items.Add(item);
    }

    public List<Item> GetList()
    {
        // Returns the live list, so changes made by the caller alter the log itself.
        return items;
    }

    public Item GetItem(int index)
    {
        return items[index];
    }

    public int GetItemCount()
    {
        return items.Count;
    }

}
