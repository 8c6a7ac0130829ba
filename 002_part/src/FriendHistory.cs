/*
 * Fills a scroll view with friend-tap history entries, newest send time first, and shows a
 * "Nothing" placeholder when there are none. When the player leaves, the latest send time is
 * stored in save data, and FriendHistoryItem compares each entry against that value to decide
 * whether to mark it as new.
 */
using System.Linq;
using Talrora;
using Talrora.Net;
using UnityEngine;

public class FriendHistory : MonoBehaviour
{
    public GameObject friendHistoryListItemPrefab;
    public ScrollViewController scrollViewController;

    void Start()
    {
        // Any missing prefab, scroll view or player list ends setup early, before the
        // placeholder's visibility is set.
        if (this.friendHistoryListItemPrefab == null)
        {
            return;
        }
        if (this.scrollViewController == null)
        {
            return;
        }

        roc_friend_tap_player_list lst = GameDataManager.FriendTapPlayerList;

        if (lst == null)
        {
            return;
        }
        friend_tap_player_info[] friendHistoryList = lst.roc_friend_tap_player_info.OrderByDescending(p => p.send_time).ToArray();

        int counter = 0;
        foreach (friend_tap_player_info history in friendHistoryList)
        {
            GameObject friendHistoryListItemObject = Instantiate(this.friendHistoryListItemPrefab) as GameObject;
            // Items are named by their sorted position, so the newest entry is named "0".
            friendHistoryListItemObject.name = counter.ToString();
            FriendHistoryItem friendHistoryItem = friendHistoryListItemObject.GetComponent<FriendHistoryItem>();
            friendHistoryItem.Init(history);
            this.scrollViewController.AddItem(friendHistoryListItemObject);
            counter++;
        }

        GameObject nothing = this.transform.Find("Pnl/Rotate_90White/Nothing").gameObject;
        if (counter <= 0)
        {
            nothing.SetActiveRecursively(true);
        }
        else
        {
            nothing.SetActiveRecursively(false);
        }
    }

    void OnDestroy()
    {
        if (GameDataManager.FriendTapPlayerList != null)
        {
            SaveDataManager.SaveData.lastGetFriendHistoryTime = GameDataManager.FriendTapPlayerList.GetLastSendTime();
        }
        SaveDataManager.Save();
    }

    void OnClickBack()
    {
        // Only the time is recorded here, not saved. Destroying the object runs OnDestroy, which
        // performs the save.
        if (GameDataManager.FriendTapPlayerList != null)
        {
            SaveDataManager.SaveData.lastGetFriendHistoryTime = GameDataManager.FriendTapPlayerList.GetLastSendTime();
        }
        MainMenuController.ReturnMainMenu();
        Destroy(this.gameObject);
    }

}
