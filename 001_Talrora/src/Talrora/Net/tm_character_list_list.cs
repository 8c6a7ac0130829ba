/*
 * One character row of four ints; Kind is cast from an int, so values with no CharacterKind member
 * pass through unchanged.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_character_list_list : IMsgPack {
		public int character_id;
		public CharacterKind Kind;
		public int pretty_type;
		public int pretty_value;

		/// <summary>
		/// character_id
		/// </summary>
		public int Id
		{
			// Id always equals character_id, which GetFromID compares against.
			get{
				return character_id;
			}
		}

		public void Parse( object[] obj ){
			character_id = System.Convert.ToInt32( obj[ 0 ] );
			Kind = (CharacterKind)System.Convert.ToInt32( obj[ 1 ] );
			pretty_type = System.Convert.ToInt32( obj[ 2 ] );
			pretty_value = System.Convert.ToInt32( obj[ 3 ] );
		}
	}
}
