/*
 * Holds per-character map state and a static cache that keeps one CharaData per ID. Get returns an
 * existing entry and then ignores initialPos; otherwise it creates and stores a new one.
 * ClearFromId removes the first match found scanning from the end. GetCache returns the live list,
 * so callers see later changes and can modify it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharaData
{
	public uint Id { get; private set; }

	public Vector2 moveVec;
	public enum State
	{
		Idle,			// 停止
		Search,			// 探索
		Move,			// 移動
		InShop,			// お店に入っている
		Touch,			// タッチされた
		Watering,		// 撫でられた
		Max,
	}
	public bool bAvoid;		// 道被ってる
	public bool bFront;		// 手前にいるかどうか
	public Vector2 position;		// マップの座標
	public bool bBalloon;	// 吹き出しが表示されているかどうか

	public CharaData(uint _id, Vector2 pos)
	{
		Id = _id;
		position = pos;
		moveVec = Vector2.zero;
		bAvoid = false;
		bFront = false;
		bBalloon = false;
	}
}

public static class CharaDataCacheManager
{
	static List<CharaData> caches = new List<CharaData>();

	public static CharaData Get(uint id, Vector2 initialPos)
	{
		// 既に無いかチェック
		foreach (CharaData data in caches)
		{
			if (data.Id == id)
				return data;
		}

		CharaData d = new CharaData(id, initialPos);
		caches.Add(d);
		return d;
	}

	public static void Clear()
	{
		caches.Clear();
	}

	public static void ClearFromId(uint id)
	{
		for (int i = caches.Count - 1; i >= 0; i--)
		{
			if (caches[i].Id == id)
			{
				caches.Remove(caches[i]);
				return ;
			}
		}
	}

	public static List<CharaData> GetCache()
	{
		return caches;
	}
}
