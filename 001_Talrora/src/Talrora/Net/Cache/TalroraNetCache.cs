/*
 * Keeps the decoded objects of server responses. Update unmasks, inflates and unpacks a response,
 * then stores each recognised object in two places: a table of the latest object per class code
 * and an ordered list per command. Element 0 of a response is always read as the result code and
 * exposed as ResultBase. Get and GetFull read those tables back, and Clear empties all of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Talrora.Net.Cache {
public class TalroraNetCache {
	private static TalroraNetCache _instance;	
	
	public roc_result_code ResultBase { get; private set; }
	
	/// <summary>
	/// Holds the latest object for each class code; any later response with that code overwrites
	/// it, whatever the command.
	/// </summary>
	Dictionary<ServerClassCode, IMsgPack> roCache = new Dictionary<ServerClassCode, IMsgPack>();
	
	/// <summary>
	/// Holds the full ordered list from the most recent response for each command; a new response
	/// for the same command replaces it.
	/// </summary>
	Dictionary<
		TalroraNetCommand, 
		List< KeyValuePair<ServerClassCode, IMsgPack> >
	> roCacheFull = new Dictionary<TalroraNetCommand, List<KeyValuePair<ServerClassCode, IMsgPack> > >();
	

	
	private TalroraNetCache() {
	}

	public static TalroraNetCache SharedInstance {
		get {
			if ( _instance == null ) {
				_instance = new TalroraNetCache();
			}
			return _instance;
		}
	}
	
	public void Update( TalroraNetCommand cmd, byte[] responseData )
	{
		// Rewrites the caller's array in place. Unlike MsgPackHelper.Uncompress, there is no
		// leading flag byte and the data is always inflated.
		for ( int i = 0, max = responseData.Length; i < max; i ++ )
		{
			responseData[i] = (byte)( responseData[i] ^ 154 );
		}
		
		responseData = Ionic.Zlib.ZlibStream.UncompressBuffer( responseData ); 
		
		var up = new MsgPack.BoxingPacker();
		object[] objs = (object[])up.Unpack( responseData );
						
		ResultBase = new roc_result_code();		//Ｆｉｒｓｔはコード情報で固定
		ResultBase.Parse( objs[0] as object[] );
		
		var list = new List< KeyValuePair<ServerClassCode, IMsgPack> >(); 
		
		// Each later element is an array whose first item is the class code, and that whole array
		// is passed to the new instance's Parse.
		for ( int i = 1; i < objs.Length; i ++ ) {
			var o1 = objs[i] as object[];
			var classCode = ServerClassCodeHelper.Parse( (int)o1[0] );
			var inst = ServerClassCodeHelper.CreateInstance( classCode );
			if ( inst == null ) {
				//対応しているオブジェクトが無い
				continue;
			}
			
			inst.Parse( o1 );
			roCache[classCode] = inst;
			
			list.Add( new KeyValuePair<ServerClassCode, IMsgPack>( classCode, inst ) );
		}
		
		roCacheFull[cmd] = list;
	}
	
	public IMsgPack Get( ServerClassCode classCode ) {
		if ( !roCache.ContainsKey( classCode ) ) {
			return null;			
		}
		return roCache[classCode];
	}

	//同じコマンドを複数タブで呼ぶと(特に戦闘リザルトなどリザルトのみ保持するコマンドですり替わり、全て取得できない)
	public Dictionary<ServerClassCode, IMsgPack> Get( TalroraNetCommand cmd ) {
		var list = GetFull( cmd );
		if ( list == null || list.Count <= 0 ) {
			return null;
		}
		
		// When a class code occurs more than once in the list, the first occurrence is kept.
		var dic = new Dictionary<ServerClassCode, IMsgPack>();
		
		foreach( var pair in list ) {
			if ( dic.ContainsKey( pair.Key ) ) {
				continue;
			}
			dic[pair.Key] = pair.Value;
		}
		
		return dic;
	}

	//全部あるので全取得
	public List<KeyValuePair<ServerClassCode, IMsgPack> > GetFull( TalroraNetCommand cmd ) {
		if ( !roCacheFull.ContainsKey( cmd ) ) {
			return null;
		}
		// Returns the stored list itself, so changes made by the caller alter the cache.
		return roCacheFull[cmd];
	}
	
	public void Clear() {
		ResultBase = null;
		roCache.Clear();
		roCacheFull.Clear();
	}
}

}
