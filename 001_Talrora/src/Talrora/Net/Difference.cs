using System.Collections;
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// check(old, now): delete gets the ids only in old, add the ids only in now.
	/// </summary>
	public class Difference
	{
		public ArrayList add = new ArrayList();
		public ArrayList delete = new ArrayList();

		public void check( uint[] oldIds, uint[] newIds )
		{
			foreach ( uint id in oldIds ) {
				if ( System.Array.IndexOf( newIds, id ) < 0 ) delete.Add( id );
			}
			foreach ( uint id in newIds ) {
				if ( System.Array.IndexOf( oldIds, id ) < 0 ) add.Add( id );
			}
		}

		public static List<uint> toUIntList( ArrayList ids )
		{
			List<uint> list = new List<uint>();
			foreach ( object id in ids ) {
				list.Add( (uint)id );
			}
			return list;
		}
	}
}
