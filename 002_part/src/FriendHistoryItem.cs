/*
 * Shows one friend-tap history record: the elapsed time and target name, a fixed message, and the
 * ticket pieces gained. It also hides a "new" marker when the record is not newer than the saved
 * last-viewed time. Init must supply the record before Start runs, because Start reads it. Tapping
 * the item fades the screen out and loads the friend data scene for that target player.
 */
using System;
using System.Collections;
using Talrora.Net;
using UnityEngine;

public class FriendHistoryItem : MonoBehaviour
{
    public UISysFontLabel labelTimeName;
    public UISysFontLabel labelMessage;
    public UISysFontLabel labelItemGet;
    public GameObject newGo;

    private friend_tap_player_info info;

    public void Init(friend_tap_player_info _info)
    {
        this.info = _info;
    }

    void Start()
    {
        this.SetLabel();
        this.SetNew();
    }

    private void SetLabel()
    {
        if (this.labelTimeName != null)
        {
            // All labels are cleared first, so a missing record leaves them blank instead of
            // showing the prefab's text.
            this.labelTimeName.Text = string.Empty;
        }
        if (this.labelMessage != null)
        {
            this.labelMessage.Text = string.Empty;
        }
        if (this.labelItemGet != null)
        {
            this.labelItemGet.Text = string.Empty;
        }

        if (this.info == null)
        {
            return;
        }

        if (this.labelTimeName != null)
        {
            string timeString;
            // Elapsed seconds by server clock, cut down to whole minutes. For example, 7,500 s
            // gives 125 minutes, which is at least 60 and under 1440, so it is divided again and
            // shown as 2 hours.
            UInt64 span = MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime() - (UInt64)this.info.send_time;
            span /= 60;

            const UInt64 hours = 60;
            const UInt64 days = 1440;

            if (span < hours)
            {
                timeString = string.Format(Localization.instance.Get("WATER_SUPPLY_005"), span);
            }
            else if (span < days)
            {
                span /= 60;
                timeString = string.Format(Localization.instance.Get("WATER_SUPPLY_006"), span);
            }
            else
            {
                span /= 60;
                span /= 24;
                timeString = string.Format(Localization.instance.Get("WATER_SUPPLY_007"), span);
            }

            string guestInfo = string.Format(Localization.instance.Get("WATER_SUPPLY_001"), this.info.target_name);

            this.labelTimeName.Text = timeString + "  " + guestInfo;

            this.labelTimeName.FontName = string.Empty;
        }
        if (this.labelMessage != null)
        {
            this.labelMessage.Text = Localization.instance.Get("WATER_SUPPLY_002");
        }
        if (this.labelItemGet != null)
        {
            this.labelItemGet.Text = string.Format(Localization.instance.Get("WATER_SUPPLY_003"), this.info.get_ticket_piece);
        }
    }

    private void SetNew()
    {
        // A send time equal to the saved time counts as already seen, so the marker is hidden.
        if (this.info.send_time <= SaveDataManager.SaveData.lastGetFriendHistoryTime)
        {
            this.newGo.SetActiveRecursively(false);
        }
    }


    void OnClickGoFriendTown()
    {
        // Input stays disabled through the fade and the scene change; nothing here turns it back
        // on.
        UICamera.allowInput = false;
        Fade.SharedInstance.Out(
            0.5f,
            () =>
            {
                Hashtable arguments = new Hashtable();
                arguments["target_player_id"] = this.info.target_player_id;
                TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_LoadingFriendGameData", arguments);
            }
        );
    }
}
