/*
 * Counts taps per character id and converts the counts to and from an ArrayList of Hashtables
 * keyed "id" and "tapCount" for local saving; Unpack replaces the whole list.
 */
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// How often each character was tapped, by character id. Pack and Unpack convert it to a list of
/// Hashtables keyed by field name.
/// </summary>
public class CharaList : ILocalSaveData<ArrayList>
{
    public class Item
    {
        public int id;                          // キャラクターID
        public int tapCount;                    // タップ回数
    };

    public List<Item> items;

    public CharaList()
    {
        this.items = new List<Item>();
    }

    public ArrayList Pack()
    {
        ArrayList result = new ArrayList();

        foreach (var item in items)
        {
            var table = new Hashtable();
            table["id"]       = item.id;
            table["tapCount"] = item.tapCount;

            result.Add(table);
        }

        return result;
    }

    public void Unpack(ArrayList list)
    {
        this.items.Clear();

        // Every element must be a Hashtable, or the cast throws InvalidCastException.
        foreach (Hashtable table in list)
        {
            var item = new Item();

            // ToString then int.Parse reads a value stored either as a number or as text; a
            // missing key leaves 0.
            if (table.ContainsKey("id"))       item.id = int.Parse(table["id"].ToString());
            if (table.ContainsKey("tapCount")) item.tapCount = int.Parse(table["tapCount"].ToString());

            items.Add(item);
        }
    }

    public void AddTapCount(int id)
    {
        // Only the first entry with this id is matched. An unseen id gets a new entry at 0, so its
        // first tap gives 1.
        var item = items.Find(i => i.id == id);
        if (item == null)
        {
            item = new Item();
            item.id = id;
            items.Add(item);
        }
        item.tapCount++;
    }
}
