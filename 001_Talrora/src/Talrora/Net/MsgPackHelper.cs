/*
 * Turns received bytes into IMsgPack objects. Uncompress removes the XOR mask and any zlib
 * compression, and the Parse methods unpack MessagePack data into a top-level array that the
 * target type's Parse reads by position.
 */
using System;

namespace Talrora.Net
{
	public static class MsgPackHelper
	{
		public static byte[] Uncompress( byte[] data ) {
			// After unmasking, the first byte is a flag: nonzero means the rest is
			// zlib-compressed. A 5-byte input gives a 4-byte buffer, and empty input throws here.
			var isCompress = ( data[0] ^ 154 ) != 0;
			var buf = new byte[data.Length - 1];
			
			for( var i = 1; i < data.Length ; i ++ ) {
				buf[i - 1] = (byte)( data[i] ^ 154 );
			}
			
			if ( isCompress ) {
				buf = Ionic.Zlib.ZlibStream.UncompressBuffer( buf );
			}
			
			return buf;
		}

		public static T Parse<T>( byte[] data ) where T : IMsgPack, new() {
			var t = new T();
			var pack = new MsgPack.BoxingPacker();
			t.Parse( (object[])pack.Unpack( data ) );
			return t;
		}
		
		public static IMsgPack Parse( byte[] data, Type t ) {
			// t must have a public parameterless constructor and must implement IMsgPack.
			var c = (IMsgPack)Activator.CreateInstance( t );
			var pack = new MsgPack.BoxingPacker();
			var objs = (object[])pack.Unpack( data );
			c.Parse( objs );
			return c;
		} 

		public static T UncompressAndParse<T>( byte[] data ) where T : IMsgPack, new() {
			data = Uncompress( data );
			return Parse<T>( data );
		}

		public static IMsgPack UncompressAndParse( byte[] data, Type t ) {
			data = Uncompress( data );
			return Parse( data, t );
		}
		
		public static T[] ParseArrayList<T>( object[] objs ) where T : IMsgPack, new() {
			T[] tObjs = new T[objs.Length];
			for( int i = 0, max = objs.Length; i < max; i ++ ) {
				tObjs[i] = new T();
				// An element that is not itself an array reaches Parse as null.
				tObjs[i].Parse( objs[i] as object[] );
			}
			return tObjs;
		}
	}
}
