/*
 * Shows one world on the selection screen and keeps its appearance in step with shared town data
 * every frame. GetState turns WorldSelect.townInfo and the template into Lock, Unlock, Search or
 * Release, and CreateItem rebuilds the child objects only when that state changes. While a world
 * is in Search, Update fills a progress bar and countdown. Lifecycle notices when time runs out,
 * sends the end request and marks the world's bit in sizeup_flag. Taps either start a purchase
 * through a confirm popup or pick a released world through WorldSelect.OnSelectItem.
 */
using System;
using UnityEngine;
using MeldavelMC.Unity;
using Talrora;
using Talrora.Net;

public class WorldSelectItem : MonoBehaviour
{
    public GameObject effectPrefab;

    public enum State
    {
        None,
        Lock,
        Unlock,
        Search,
        Release,
    }

    public int world;
    public tm_town_sizeup_info_list itemInfo;
    /// <summary>
    /// Bit 0x1 is set on press and 0x2 is added by any drag. A release counts as a tap only if the
    /// value is still exactly 0x1.
    /// </summary>
    int touchFlag = 0;
    UISlider slider;
    UISysFontLabel labelTime;
    /// <summary>
    /// Starts at None, which GetState never returns, so the first Update always builds the visuals.
    /// </summary>
    State state;

    public void Init(tm_town_sizeup_info_list _itemInfo)
    {
        itemInfo = _itemInfo;

        if (itemInfo == null)
        {
            world = 0;
        }
        else
        {
            world = itemInfo.size;
        }

        // Calling Update here builds the item as soon as it is initialised, instead of waiting for
        // the next frame.
        Update();
    }

    void Update()
    {
        // Runs before GetState so a finished sizeup updates townInfo first and the item switches
        // to Release in the same frame. Lifecycle itself checks the previous state.
        Lifecycle();

        State newState = GetState();

        if (state != newState)
        {
            state = newState;
            CreateItem();
        }

        float per = GetTimeRate();

        if (slider != null)
        {
            slider.sliderValue = per;
        }

        if (labelTime != null)
        {
            labelTime.Text = TimeToString(GetTimeLeft());
        }
    }

    void CreateItem()
    {
        // Every child is re-enabled first, because each state only hides what it does not need.
        // Without this, parts hidden by an earlier state would stay hidden.
        gameObject.SetActiveRecursively(true);

		if( Map.world != world )
		{
			transform.Find("Kitty_Face").gameObject.SetActiveRecursively(false);
		}

		UISysFontLabel label;

        UISprite sprite = transform.Find("Base").GetComponent<UISprite>();
        sprite.spriteName = "WorldSelect_Icon_World" + (world + 1).ToString("X2");
        sprite.MakePixelPerfect();

        switch (state)
        {
            case State.Lock:
                transform.Find("Accessory").gameObject.SetActiveRecursively(false);
                label=transform.Find("Unlock/Level").GetComponent<UISysFontLabel>();
                label.Text = string.Format(Localization.instance.Get("MARKET_006"), itemInfo.unlock_lv);
                break;

            case State.Unlock:
                {
                    int price = itemInfo.price;
                    int payment = itemInfo.payment;

                    transform.Find("Unlock").gameObject.SetActiveRecursively(false);
                    transform.Find("Accessory/Progress Bar").gameObject.SetActiveRecursively(false);
                    transform.Find("Accessory/Label_Time").gameObject.SetActiveRecursively(false);

                    label = transform.Find("Accessory/Label_Num").GetComponent<UISysFontLabel>();

                    // With a nonzero payment, the money icon is hidden and payment is shown.
                    // Otherwise the ticket icon is hidden and price is shown.
                    if (payment != 0)
                    {
                        transform.Find("Accessory/Icon_Money").gameObject.SetActiveRecursively(false);
                        label.Text = payment.ToString();
                    }
                    else
                    {
                        transform.Find("Accessory/Icon_Ticket").gameObject.SetActiveRecursively(false);
                        label.Text = price.ToString();
                    }

                    label = transform.Find("Accessory/Label_RequiredTime").GetComponent<UISysFontLabel>();
                    label.Text = TimeToString(itemInfo.set_time);
                }
                break;
            case State.Search:
                transform.Find("Accessory/Label_RequiredTime").gameObject.SetActiveRecursively(false);
                transform.Find("Accessory/Label_Num").gameObject.SetActiveRecursively(false);
                transform.Find("Accessory/Icon_Money").gameObject.SetActiveRecursively(false);
                transform.Find("Accessory/Icon_Ticket").gameObject.SetActiveRecursively(false);
                transform.Find("Unlock").gameObject.SetActiveRecursively(false);
                // The slider and time label are cached here so Update can refresh them each frame.
                slider = transform.Find("Accessory/Progress Bar").GetComponent<UISlider>();
                labelTime = transform.Find("Accessory/Label_Time").GetComponent<UISysFontLabel>();
                break;
            case State.Release:
                transform.Find("Accessory").gameObject.SetActiveRecursively(false);
                transform.Find("Unlock").gameObject.SetActiveRecursively(false);
                break;
        }

        transform.Find("New").gameObject.SetActiveRecursively(false);
    }

    void Lifecycle()
    {
        if (state != State.Search) return;

        // Fires once: it clears now_sizeup_pos and sets the world's bit, so the next GetState
        // returns Release and the state is no longer Search.
        if (GetTimeLeft() > 0) return;

        GameObject obj = GameObject.Instantiate(effectPrefab) as GameObject;
        obj.transform.parent = transform;
        obj.transform.localPosition = new Vector3(0, 0, -10);
        obj.transform.localRotation = Quaternion.Euler(0, 180, 0);

        ReqEndSizeupTown req = TalroraNetCommand.REQ_END_SIZEUP_TOWN.ToRequest() as ReqEndSizeupTown;
        req.size_flag = (uint)world;
        req.time = (uint)MCSystem.GetUnixTimeServerTime();
        req.Connect(null, 1000);

        WorldSelect.townInfo.now_sizeup_pos = 0;
        // The bit matches WorldReleseCheck. World 2 sets bit 1, the mask 2.
        WorldSelect.townInfo.sizeup_flag |= ((uint)1 << (world - 1));
        SoundPlayer.PlaySE(SoundPlayer.SE.COMPLETION);
    }

    void OnDrag()
    {
        touchFlag |= 0x2;
    }

    void OnPress(bool bFlag)
    {
        if (bFlag)
        {
            touchFlag = 0x01;
            return;
        }

        // Released touches that included a drag, or lacked a matching press, are ignored.
        if (touchFlag != 0x1) return;

        if (state == State.Lock) return;

        if (state == State.Unlock)
        {
            // 拡張中ほかの世界は拡張出来ない
            if (WorldSelect.townInfo.now_sizeup_pos != 0)
            {
                SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);

                PopUpWindowFactory.CreateOkLocalize("WORLD_SELECT_001", null, false);
                return;
            }

            SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
            PopUpWindowFactory.CreateYesNoLocalize(string.Format(Localization.instance.Get("WORLD_SELECT_000"), Localization.instance.Get("WORLD_NAME_" + world.ToString("D3"))), () =>
            {
                SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
                ReqBuySizeupTown req = TalroraNetCommand.REQ_BUY_SIZEUP_TOWN.ToRequest() as ReqBuySizeupTown;
                req.size_flag = (uint)world;
                req.time = (uint)MCSystem.GetUnixTimeServerTime();
                req.Connect(null, 1000);

                // townInfo is updated locally right after sending the request, so the item shows
                // Search with the template's set_time as its duration. The end time is start plus
                // set_time, for example 1000 + 600 = 1600.
                WorldSelect.isLoading = true;

                WorldSelect.townInfo.now_sizeup_pos = (short)world;
                WorldSelect.townInfo.sizeup_start_time = (int)MCSystem.GetUnixTimeServerTime();
                WorldSelect.townInfo.sizeup_end_time = WorldSelect.townInfo.sizeup_start_time + itemInfo.set_time;
                
            },
            () =>
            {
                SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
                return;
            }, false);

            return;
        }

        // 解除済であれば転移先変更
        if (state == State.Search) return;

        // In PutObject mode the airship is skipped and the put menu flag is raised for the
        // destination.
        MainMenuController.goPutMenu = WorldSelect.mode == WorldSelect.Mode.PutObject;
        WorldSelect.OnSelectItem(world, MainMenuController.goPutMenu);
    }

    /// <summary>
    /// Checks run in priority order: the friend town shows every world as released, then the
    /// released bit, then an active sizeup, then level against unlock_lv.
    /// </summary>
    State GetState()
    {
        if (Application.loadedLevelName == "Scene_FriendTown")
        {
            return State.Release;
        }
        if (WorldSelect.WorldReleseCheck(world) == true)
        {
            return State.Release;
        }
        if (WorldSelect.townInfo.now_sizeup_pos == world)
        {
            return State.Search;
        }
        if (WorldSelect.townInfo.level >= itemInfo.unlock_lv)
        {
            return State.Unlock;
        }
        return State.Lock;
    }

    public float GetTimeRate()
    {
        float page_time = (float)(WorldSelect.townInfo.sizeup_end_time - WorldSelect.townInfo.sizeup_start_time);
        float now_time = (long)MCSystem.GetUnixTimeServerTime() - WorldSelect.townInfo.sizeup_start_time;
        // Fraction of the sizeup elapsed, clamped to 0..1. With start 1000, end 1600 and now 1300,
        // it returns 300 / 600 = 0.5.
        float num = now_time / page_time;

        if (num > 1f)
        {
            num = 1f;
        }
        else if (num < 0f)
        {
            num = 0f;
        }

        return num;
    }

    public int GetTimeLeft()
    {
        int num = WorldSelect.townInfo.sizeup_end_time - (int)MCSystem.GetUnixTimeServerTime();

        if (num < 0)
        {
            num = 0;
        }

        return num;
    }

    public String TimeToString(int time)
    {
        // Zero parts are left out. For example, 3725 gives "01H02M05S", 3600 gives "01H", and 0
        // gives an empty string.
        int hour = time / 3600;
        int minute = (time % 3600) / 60;
        int second = time % 60;

        string str = string.Empty;

        if (hour != 0)
        {
            str += hour.ToString("D2") + "H";
        }
        if (minute != 0)
        {
            str += minute.ToString("D2") + "M";
        }
        if (second != 0)
        {
            str += second.ToString("D2") + "S";
        }
        return str;
    }
}
