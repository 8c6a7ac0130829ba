using UnityEngine;

/// <summary>
/// ペーストボードアクセスAPI
/// </summary>
public static class PasteBoardPlugin
{
	
	private static AndroidJavaObject _pbObj;
	private static AndroidJavaObject pbObj
	{
		get
		{
			// Created on first use; every method below reaches static Java members through this
			// one instance.
			if(_pbObj == null)
				_pbObj = new AndroidJavaObject("jp.co.meldavel.pasteboardplugin.PasteBoardPlugin");
			return _pbObj;
		}
	}

	/// <summary>
	/// クリップボードに文字列を設定する
	/// </summary>
	/// <returns>クリップボードへのセット</returns>
	/// <param name="str">セットする文字列</param>
	public static bool Set(string str)
	{
		return pbObj.CallStatic<bool>("Set",str);
	}
	/// <summary>
	/// クリップボードに画像のパスを設定する
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="imagePath">画像パス</param>
	public static string SetImage(string imagePath)
	{
		return string.Empty;
	}
	/// <summary>
	/// クリップボードセット結果の取得
	/// </summary>
	/// <returns>成功もしくは失敗</returns>
	public static bool IsSetFinished()
	{
		// Reads a static Java flag as it stands at call time; nothing here waits for a pending
		// Set.
		return pbObj.GetStatic<bool>("isSetFinished");
	}
	/// <summary>
	/// クリップボード内のデータの取得
	/// </summary>
	public static void Get()
	{
		// Get returns nothing; its result lands in static Java fields, which IsGetFinished and
		// GetClip read as they stand when called.
		pbObj.CallStatic("Get");
	}
	/// <summary>
	/// クリップボード内のデータ取得結果の取得
	/// </summary>
	/// <returns>成功もしくは失敗</returns>
	public static bool IsGetFinished()
	{
		return pbObj.GetStatic<bool>("isGetFinished");
	}
	/// <summary>
	/// クリップボード取得結果の取得
	/// </summary>
	/// <returns>(失敗の場合は空)</returns>
	public static string GetClip()
	{
		return pbObj.GetStatic<string>("strGetClip");
	}

}
