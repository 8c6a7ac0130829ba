/*
 * Parses ten ints by position and then changes them in place; quest_info.Counter reads
 * buy_object_count, send_present_count, receive_proceeds_money, character_tap_money,
 * friend_tap_count and friend_tap_money as live totals.
 */
using System;

namespace Talrora.Net
{
	/// <summary>
	/// The player's running totals. The server sends them with REQ_GET_TOTAL_INFO; requests add to
	/// them locally as they are sent, so quest progress follows without a reload.
	/// </summary>
	public class roc_total_info : IMsgPack
	{
		public int class_code;
		public int buy_object_count;
		public int move_object_count;
		public int receive_proceeds_count;
		public int receive_proceeds_money;
		public int character_tap_money;
		public int dump_dead_count;
		public int friend_tap_count;
		public int friend_tap_money;
		public int send_present_count;

		public void Parse( object[] obj )
		{
			// Parse overwrites all counters, while each quest's baseCount keeps the figure taken
			// by its Init or Fire.
			this.class_code = Convert.ToInt32( obj[0] );
			this.buy_object_count = Convert.ToInt32( obj[1] );
			this.move_object_count = Convert.ToInt32( obj[2] );
			this.receive_proceeds_count = Convert.ToInt32( obj[3] );
			this.receive_proceeds_money = Convert.ToInt32( obj[4] );
			this.character_tap_money = Convert.ToInt32( obj[5] );
			this.dump_dead_count = Convert.ToInt32( obj[6] );
			this.friend_tap_count = Convert.ToInt32( obj[7] );
			this.friend_tap_money = Convert.ToInt32( obj[8] );
			this.send_present_count = Convert.ToInt32( obj[9] );
		}

		/// <summary>
		/// An add shifts quest progress by the same amount: baseCount 4 and AddBuyObjectCount(2)
		/// make Counter 6, so Count becomes value + 2. A negative add lowers the total.
		/// </summary>
		public void AddBuyObjectCount( int add ) { buy_object_count += add; }
		/// <summary>
		/// move_object_count, receive_proceeds_count and dump_dead_count change here too but feed
		/// no clear type in quest_info.Counter.
		/// </summary>
		public void AddMoveObjectCount( int add ) { move_object_count += add; }
		public void AddReceiveProceedsCount( int add ) { receive_proceeds_count += add; }
		public void AddReceiveProceedsMoney( int add ) { receive_proceeds_money += add; }
		public void AddCharacterTapMoney( int add ) { character_tap_money += add; }
		public void AddDumpDeadCount( int add ) { dump_dead_count += add; }
		public void AddFriendTapCount( int add ) { friend_tap_count += add; }
		public void AddFriendTapMoney( int add ) { friend_tap_money += add; }
		public void AddSendPresentCount( int add ) { send_present_count += add; }
	}
}
