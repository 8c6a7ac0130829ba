using System;
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// The player's quests. Init links each to its tm_quest_list row; Fire and Done change them
	/// locally as the server does on lvup_town and quest_clear.
	/// </summary>
	public class roc_quest_list : IMsgPack
	{
		public enum QuestUpdateState { NONE, MAIN, SUB }

		public int class_code;
		public quest_info[] roc_quest_info;

		List<quest_info> items;
		tm_quest_list templates;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_quest_info = MsgPackHelper.ParseArrayList<quest_info>( obj[1] as object[] );
		}

		public void Init()
		{
			templates = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_quest_list>();
			items = new List<quest_info>();
			foreach ( quest_info info in roc_quest_info )
			{
				Add( info );
			}
		}

		void Add( quest_info info )
		{
			info.TemplateData = ( templates != null ) ? templates.Get( (int)info.quest_id ) : null;
			info.baseCount = info.Counter();
			items.Add( info );
		}

		/// <summary>
		/// Open quests that have a template row, in list order.
		/// </summary>
		public quest_info[] Displays()
		{
			return items.FindAll( p => p.status == (int)ServerDefine.QUEST_STATUS_OPEN && p.TemplateData != null ).ToArray();
		}

		public void Done( int quest_id )
		{
			quest_info info = items.Find( p => p.quest_id == (uint)quest_id );
			if ( info != null )
			{
				info.status = (int)ServerDefine.QUEST_STATUS_CLOSE;
			}
		}

		/// <summary>
		/// Opens a quest unlocked by a level-up; a quest already open or closed stays as it is.
		/// </summary>
		public void Fire( int quest_id )
		{
			quest_info info = items.Find( p => p.quest_id == (uint)quest_id );
			if ( info == null )
			{
				Add( new quest_info { quest_id = (uint)quest_id, status = (int)ServerDefine.QUEST_STATUS_OPEN } );
			}
			else if ( info.status == (int)ServerDefine.QUEST_STATUS_NON )
			{
				info.status = (int)ServerDefine.QUEST_STATUS_OPEN;
			}
		}

		/// <summary>
		/// The open main quest's id, 0 when there is none.
		/// </summary>
		public int GetMainQuestId()
		{
			foreach ( quest_info info in Displays() )
			{
				if ( info.TemplateData.IsType( ServerDefine.QUEST_TYPE_MAIN ) )
				{
					return (int)info.quest_id;
				}
			}
			return 0;
		}

		/// <summary>
		/// MAIN when the open main quest is complete, else SUB when another open quest is, else NONE.
		/// </summary>
		public QuestUpdateState Update()
		{
			QuestUpdateState state = QuestUpdateState.NONE;
			foreach ( quest_info info in Displays() )
			{
				if ( info.GetProgress() < 100 )
				{
					continue;
				}
				if ( info.TemplateData.IsType( ServerDefine.QUEST_TYPE_MAIN ) )
				{
					return QuestUpdateState.MAIN;
				}
				state = QuestUpdateState.SUB;
			}
			return state;
		}
	}

	public class quest_info : IMsgPack
	{
		public uint quest_id;
		public int status;
		public int value;

		public tm_quest_list_list TemplateData;

		// Counter() when Init or Fire took the quest; what it gains since then adds to value.
		internal int baseCount;

		public void Parse( object[] obj )
		{
			this.quest_id = Convert.ToUInt32( obj[0] );
			// ServerDefine.QUEST_STATUS_*
			this.status = Convert.ToInt32( obj[1] );
			// Progress the server has counted so far.
			this.value = Convert.ToInt32( obj[2] );
		}

		/// <summary>
		/// The local total that feeds this quest's clear type, 0 for types counted by the server only.
		/// </summary>
		internal int Counter()
		{
			roc_total_info total = GameDataManager.TotalInfo;
			if ( TemplateData == null || total == null )
			{
				return 0;
			}
			switch ( (ServerDefine)TemplateData.clear_type )
			{
			case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_OBJECT_SET:		return total.buy_object_count;
			case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_SEND_PRESENT:
			case ServerDefine.QUEST_CLEAR_TYPE_SEND_PRESENT:			return total.send_present_count;
			case ServerDefine.QUEST_CLEAR_TYPE_SHOP_MONEY:				return total.receive_proceeds_money;
			case ServerDefine.QUEST_CLEAR_TYPE_CHARACTER_MONEY:			return total.character_tap_money;
			case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_FRIEND_TAP_COUNT:
			case ServerDefine.QUEST_CLEAR_TYPE_FRIEND_TAP_COUNT:		return total.friend_tap_count;
			case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_FRIEND_TAP_MONEY:
			case ServerDefine.QUEST_CLEAR_TYPE_FRIEND_TAP_MONEY:		return total.friend_tap_money;
			}
			return 0;
		}

		int Count()
		{
			return value + Counter() - baseCount;
		}

		/// <summary>
		/// The count asked for, as QuestListItem.SetText reads the fields: value_1 where value_0 names an
		/// item or character (value_1 - value_2 for GROW_COUNT), 1 where both name items (a decoration
		/// on an object), else value_0.
		/// </summary>
		int Goal()
		{
			switch ( (ServerDefine)TemplateData.clear_type )
			{
			case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_OBJECT_SET:
			case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_OBJECT_LV:
			case ServerDefine.QUEST_CLEAR_TYPE_CHARACTER_COMMENT:		return TemplateData.value_1;
			case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_DECORATION_SET:	return 1;
			case ServerDefine.QUEST_CLEAR_TYPE_GROW_COUNT:				return TemplateData.value_1 - TemplateData.value_2;
			}
			return TemplateData.value_0;
		}

		/// <summary>
		/// Percent of the goal reached; may exceed 100.
		/// </summary>
		public int GetProgress()
		{
			if ( TemplateData == null )
			{
				return 0;
			}
			if ( Goal() <= 0 )
			{
				return 100;
			}
			return Count() * 100 / Goal();
		}

		/// <summary>
		/// How much is still missing to the goal.
		/// </summary>
		public int Left()
		{
			if ( TemplateData == null )
			{
				return 0;
			}
			return Math.Max( 0, Goal() - Count() );
		}
	}
}
