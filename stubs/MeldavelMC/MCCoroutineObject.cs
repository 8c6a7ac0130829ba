// Stand-in for the middleware's namespace-less Unity helpers: MCCoroutineObject (coroutines on a kept object), SysDevice (device queries), GameObjectUtil (transform helpers).
using System.Collections;
using System.IO;
using UnityEngine;

public static class MCCoroutineObject
{
	public static void ExecCoroutine(IEnumerator routine)
	{
		MCKeptObject.Instance.StartCoroutine(routine);
	}
}

// The kept object (survives scene loads) that runs MCCoroutineObject's coroutines and delivers MCNetManager's answers in its Update.
internal class MCKeptObject : MonoBehaviour
{
	static MCKeptObject instance;

	public static MCKeptObject Instance
	{
		get
		{
			if (instance == null)
			{
				var go = new GameObject("MCKeptObject");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MCKeptObject>();
			}
			return instance;
		}
	}

	void Update()
	{
		MCNetManager.SharedInstance.Poll();
	}

	// Destroyed only by a host reset: connections in flight go with it.
	void OnDestroy()
	{
		if (instance == this) instance = null;
		MCNetManager.SharedInstance.StopAll();
	}
}

public static class SysDevice
{
	// No other app is installed here, so no URL scheme can be opened.
	public static bool CanOpenURL(string url)
	{
		return false;
	}

	// Free bytes on the drive holding the engine host's data folder.
	public static long GetFreeSize()
	{
		Directory.CreateDirectory(EngineHost.DataFolder);
		return new DriveInfo(Path.GetFullPath(EngineHost.DataFolder)).AvailableFreeSpace;
	}
}

public static class GameObjectUtil
{
	// After MakePixelPerfect: shrink or grow the new scale, keeping its x:y ratio, to fit inside the earlier scale.
	public static void FixScale(Vector3 baseScale, Transform t)
	{
		var s = t.localScale;
		if (s.x <= 0f || s.y <= 0f)
		{
			t.localScale = baseScale;
			return;
		}
		float f = System.Math.Min(baseScale.x / s.x, baseScale.y / s.y);
		t.localScale = new Vector3(s.x * f, s.y * f, baseScale.z);
	}

	public static void SetLayerRecursively(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform child in t)
			SetLayerRecursively(child, layer);
	}
}
