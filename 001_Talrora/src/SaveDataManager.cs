using System;
using System.IO;
using UnityEngine;
using MeldavelMC.Unity;
using MeldavelMC.Unity.IO;

/// <summary>
/// Holds the current player's SaveData and keeps it in one file per player id under the caches
/// folder, named like the other local files by MD5Hash, as SaveData.Pack's JSON encrypted with
/// ClientDefine.SaveDataTDesKey.
/// </summary>
public static class SaveDataManager
{
	// Always set, so code that reads it before the first Init or Load gets the defaults.
	public static SaveData SaveData = new SaveData();

	// null until Init or Load names the player; Save does nothing before that.
	private static string savePath = null;

	private static string GetSavePath(int playerId)
	{
		return MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash("savedata" + playerId);
	}

	/// <summary>
	/// 新規プレイヤー: starts from fresh data and writes it over any old file of that id.
	/// </summary>
	public static void Init(int playerId)
	{
		savePath = GetSavePath(playerId);
		SaveData = new SaveData();
		Save();
	}

	/// <summary>
	/// A missing or unreadable file leaves fresh data.
	/// </summary>
	public static void Load(int playerId)
	{
		savePath = GetSavePath(playerId);
		SaveData = new SaveData();
		if (!File.Exists(savePath))
		{
			return;
		}
		try
		{
			byte[] data = File.ReadAllBytes(savePath);
			data = MCEncryptHelper.DecryptData(Talrora.ClientDefine.SaveDataTDesKey, data);
			SaveData.Unpack(data);
		}
		catch (Exception e)
		{
			Debug.Log(e);
			SaveData = new SaveData();
		}
	}

	/// <summary>
	/// false when no player is loaded yet or the file could not be written.
	/// </summary>
	public static bool Save()
	{
		if (savePath == null)
		{
			return false;
		}
		try
		{
			byte[] data = MCEncryptHelper.EncryptData(Talrora.ClientDefine.SaveDataTDesKey, SaveData.Pack());
			File.WriteAllBytes(savePath, data);
		}
		catch (Exception e)
		{
			Debug.Log(e);
			return false;
		}
		return true;
	}
}
