/*
 * One gacha row with its cost and open window. IsOpen and LeftDay compare the int start_time and
 * end_time with MCSystem's server time in Unix seconds.
 */
using UnityEngine;
using MeldavelMC.Unity;
using MsgPack;
namespace Talrora.Net
{
	public class tm_gacha_list_list : IMsgPack {
		public uint Id;
		public int draw_flag;
		public int view_priority;
		public int payment;
		public int first_payment;
		public int price;
		/// <summary>
		/// start_time and end_time are parsed as int seconds, so times past the int range throw
		/// OverflowException in Parse.
		/// </summary>
		public int start_time;
		public int end_time;

		public void Parse( object[] obj ){
			Id = System.Convert.ToUInt32( obj[ 0 ] );
			draw_flag = System.Convert.ToInt32( obj[ 1 ] );
			view_priority = System.Convert.ToInt32( obj[ 2 ] );
			payment = System.Convert.ToInt32( obj[ 3 ] );
			first_payment = System.Convert.ToInt32( obj[ 4 ] );
			price = System.Convert.ToInt32( obj[ 5 ] );
			start_time = System.Convert.ToInt32( obj[ 6 ] );
			end_time = System.Convert.ToInt32( obj[ 7 ] );
		}

		/// <summary>
		/// start_time &lt;= server time &lt; end_time (unix seconds)
		/// </summary>
		public bool IsOpen(){
			long now = MCSystem.GetUnixTimeServerTime();
			return start_time <= now && now < end_time;
		}

		/// <summary>
		/// Days left until end_time, a started day counting as one.
		/// </summary>
		public int LeftDay(){
			// A negative difference means the gacha has already ended.
			long left = end_time - (long)MCSystem.GetUnixTimeServerTime();
			// A gacha that has ended reports 0, never a negative count.
			if ( left <= 0 ) return 0;
			// This rounds up by whole days. For example, 90000 s left gives (90000+86399)/86400 =
			// 2, while exactly 86400 s gives 1 and a single second gives 1.
			return (int)( ( left + 86399 ) / 86400 );
		}
	}
}
