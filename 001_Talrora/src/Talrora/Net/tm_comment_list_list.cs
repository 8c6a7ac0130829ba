/*
 * One row of the comment table, filled by Parse from a positional array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_comment_list_list : IMsgPack {
		public int comment_id;
		public int character_id;
		public int pretty_type;
		public int pretty_min;
		public int pretty_max;

		/// <summary>
		/// The order is fixed: comment_id, character_id, pretty_type, pretty_min, pretty_max.
		/// Reordering the assignments shifts every value into the wrong field.
		/// </summary>
		public void Parse( object[] obj ){
			comment_id = System.Convert.ToInt32( obj[ 0 ] );
			character_id = System.Convert.ToInt32( obj[ 1 ] );
			pretty_type = System.Convert.ToInt32( obj[ 2 ] );
			pretty_min = System.Convert.ToInt32( obj[ 3 ] );
			pretty_max = System.Convert.ToInt32( obj[ 4 ] );
		}
	}
}
