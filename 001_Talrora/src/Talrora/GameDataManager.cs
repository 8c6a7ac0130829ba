/*
 * Holds the player's server data objects, taken from the shared network cache, and applies local
 * changes to town experience, money, tickets and ticket pieces. Each change is clamped and then
 * announced through an event. Init must run before the map object lists load, because they read
 * the list properties set here. Init also prepares the quest, picture book and gacha lists and
 * loads the level-up table that AddTownExp needs.
 */
using System;
using Talrora.Net;
using MeldavelMC.Unity;

namespace Talrora
{
	public static class GameDataManager
	{
		#region Event

		/// <summary>
		/// Each event fires after its value changes, and never when the amount added is 0.
		/// </summary>
		public static event Action LevelupDelegate;
		
		public static event Action ChangeExpDelegate;
		
		public static event Action ChangeMoneyDelegate;
		
		public static event Action ChangeTicketDelegate;
		
		public static event Action ChangeTicketPieceDelegate;

		#endregion
		
		public static roc_login_player LoginPlayer { get; private set; }
		
		public static roc_player_info PlayerInfo { get; private set; }

		public static roc_town_info TownInfo { get; private set; }

		public static roc_decoration_list DecorationList { get; private set; }

		public static roc_house_list HouseList { get; private set; }

		public static roc_object_list ObjectList { get; private set; }

		public static roc_planter_list PlanterList { get; private set; }

		public static roc_puzzle_list PuzzleList { get; private set; }

		public static roc_shop_list ShopList { get; private set; }

		public static roc_quest_list QuestList { get; private set; }

		public static roc_total_info TotalInfo { get; private set; }
		
		public static roc_picture_book_list PictureBookList { get; private set; }

		public static roc_friend_tap_player_list FriendTapPlayerList { get; private set; }

		public static roc_back_object_list BackObjectList { get; private set; }

		public static roc_gacha_list GachaList { get; private set; }

		public static roc_gacha_play_list GachaPlayList { get; private set; }


		/// <summary>
		/// Each cast throws if the cache holds a different type. The four Init calls below throw if
		/// their list is missing. TotalInfo is overwritten here, so a value set earlier through
		/// SetTotalInfo does not survive.
		/// </summary>
		public static void Init()
		{
			PlayerInfo = (roc_player_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_player_info);
			TownInfo = (roc_town_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_town_info);
			DecorationList = (roc_decoration_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_decoration_list);
			HouseList = (roc_house_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_house_list);
			ObjectList = (roc_object_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_object_list);
			PlanterList = (roc_planter_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_planter_list);
			PuzzleList = (roc_puzzle_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_puzzle_list);
			ShopList = (roc_shop_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_shop_list);
			QuestList = (roc_quest_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_quest_list);
			TotalInfo = (roc_total_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_total_info);
			PictureBookList = (roc_picture_book_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_picture_book_list);
			FriendTapPlayerList = (roc_friend_tap_player_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_friend_tap_player_list);
			BackObjectList = (roc_back_object_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_back_object_list);
			GachaList = (roc_gacha_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_gacha_list);
			GachaPlayList = (roc_gacha_play_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_gacha_play_list);

			QuestList.Init();
			PictureBookList.Init();
			GachaList.Init();
			GachaPlayList.Init();

			// AddTownExp needs this table; calling it before Init fails.
			townLevelupInfo = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_town_levelup_info>();
		}

		public static void SetLoginPlayer(roc_login_player ro)
		{
			GameDataManager.LoginPlayer = ro;
		}

        public static void SetTotalInfo(roc_total_info ro)
        {
            GameDataManager.TotalInfo = ro;
        }

        private static tm_town_levelup_info townLevelupInfo;
        
        public static void SetCurrentGameCenterId()
        {
        }

        public static bool IsSameGameCenterId(string g_id)
        {
        	return false;
        }

        /// <summary>
        /// Returns early when add is 0 or when next_exp is not above base_exp. The level rises by
        /// at most one per call: if GetLevel returns 5 while level is 3, the level becomes 4, with
        /// base and next experience read from the table for 4 and 5. LevelupDelegate fires before
        /// ChangeExpDelegate.
        /// </summary>
        public static void AddTownExp(uint add)
        {
            if (add == 0)
            {
                return;
            }
            if (TownInfo.next_exp - TownInfo.base_exp <= 0)
            {
                return;
            }

            TownInfo.experience += add;
            short level = townLevelupInfo.GetLevel(TownInfo.experience);
            if (TownInfo.level < level)
            {
                TownInfo.level += 1;
                TownInfo.base_exp = townLevelupInfo.GetExp((short)(TownInfo.level));
                TownInfo.next_exp = townLevelupInfo.GetExp((short)(TownInfo.level + 1));
                if (LevelupDelegate != null)
                {
                    LevelupDelegate();
                }
            }
            if (ChangeExpDelegate != null)
            {
                ChangeExpDelegate();
            }
        }

        /// <summary>
        /// A result below 0 becomes 0: money 50 plus -80 gives -30, stored as 0. Above the cap,
        /// money 99999990 plus 20 becomes 99999999. The int cast is reliable because the stored
        /// value never exceeds the cap.
        /// </summary>
        public static void AddMoney(int add)
        {
            if (add == 0)
            {
                return;
            }

            if ((int)PlayerInfo.money + add < 0)
            {
                PlayerInfo.money = 0;
            }
            else
            {
                PlayerInfo.money = (uint)(PlayerInfo.money + add);
            }
            //	カンスト値を正す
            if (PlayerInfo.money > 99999999)
            {
            	PlayerInfo.money = 99999999;
            }

            if (ChangeMoneyDelegate != null)
            {
                ChangeMoneyDelegate();
            }
        }

        /// <summary>
        /// Same clamping as AddMoney, with a ceiling of 9999.
        /// </summary>
        public static void AddTicket(int add)
        {
            if (add == 0)
            {
                return;
            }

            if ((int)PlayerInfo.total_ticket + add < 0)
            {
                PlayerInfo.total_ticket = 0;
            }
            else
            {
                PlayerInfo.total_ticket = (uint)(PlayerInfo.total_ticket + add);
            }
            //	カンスト値を正す
            if (PlayerInfo.total_ticket > 9999)
            {
            	PlayerInfo.total_ticket = 9999;
            }

            if (ChangeTicketDelegate != null)
            {
                ChangeTicketDelegate();
            }
        }

        /// <summary>
        /// Same clamping as AddMoney, with a ceiling of 10.
        /// </summary>
        public static void AddTicketPiece(int add)
        {
            if (add == 0)
            {
                return;
            }

            if ((int)PlayerInfo.ticket_piece + add < 0)
            {
                PlayerInfo.ticket_piece = 0;
            }
            else
            {
                PlayerInfo.ticket_piece = (uint)(PlayerInfo.ticket_piece + add);
            }
            //	カンスト値を正す
            if (PlayerInfo.ticket_piece > 10)
            {
            	PlayerInfo.ticket_piece = 10;
            }

            if (ChangeTicketPieceDelegate != null)
            {
                ChangeTicketPieceDelegate();
            }
        }

        /// <summary>
        /// Returns NONE when the quest list has not been loaded; otherwise the list's own update
        /// decides.
        /// </summary>
        public static roc_quest_list.QuestUpdateState UpdateQuest()
        {
            if (QuestList == null)
            {
                return roc_quest_list.QuestUpdateState.NONE;
            }
            return QuestList.Update();
        }
	}
}
