using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Ids of the gachas on display at the last visit to the gacha screen; any other id shown later
/// counts as new. Pack and Unpack convert it to a list of ids.
/// </summary>
public class GachaList : ILocalSaveData<ArrayList>
{
    public List<uint> ids;

    public GachaList()
    {
        this.ids = new List<uint>();
    }

    public ArrayList Pack()
    {
        return new ArrayList(ids);
    }

    public void Unpack(ArrayList list)
    {
        // Unpack replaces the current entries rather than appending to them.
        this.ids.Clear();

        foreach (object id in list)
        {
            ids.Add(uint.Parse(id.ToString()));
        }
    }

    /// <summary>
    /// Replaces the saved ids with the ones on display now.
    /// </summary>
    public void SetIds(uint[] gachaIds)
    {
        ids.Clear();
        ids.AddRange(gachaIds);
    }

    public bool IsNewGacha(uint[] gachaIds)
    {
        foreach (uint id in gachaIds)
        {
            if (!ids.Contains(id))
            {
                return true;
            }
        }
        return false;
    }
}
