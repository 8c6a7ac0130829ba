using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Ids of the main quests whose production (story scene) has been shown. Pack and Unpack convert
/// it to a list of ids.
/// </summary>
public class QuestList : ILocalSaveData<ArrayList>
{
    public List<int> showProductionIds;

    public QuestList()
    {
        this.showProductionIds = new List<int>();
    }

    public ArrayList Pack()
    {
        return new ArrayList(showProductionIds);
    }

    public void Unpack(ArrayList list)
    {
        // Unpack replaces the current entries rather than appending to them.
        this.showProductionIds.Clear();

        foreach (object id in list)
        {
            showProductionIds.Add(int.Parse(id.ToString()));
        }
    }

    public bool IsShowProduction(int questId)
    {
        return showProductionIds.Contains(questId);
    }

    public void SetShowProduction(int questId)
    {
        if (!showProductionIds.Contains(questId))
        {
            showProductionIds.Add(questId);
        }
    }
}
