// Stand-in for the NGUI UI library's UICamera: the input-allowed flag, touch data and the per-layer camera lookup; it dispatches no input itself.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public static bool allowInput = true;
	public static Vector2 lastTouchPosition = Vector2.zero;

	public float touchClickThreshold = 40f;

	static readonly List<UICamera> mList = new List<UICamera>();
	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			if (mCam == null) mCam = gameObject.AddComponent<Camera>();
			return mCam;
		}
	}

	void Awake() { mList.Add(this); }

	void OnDestroy() { mList.Remove(this); }

	// The UI camera on the given layer; null when the scene holds none.
	public static UICamera FindCameraForLayer(int layer)
	{
		for (int i = 0; i < mList.Count; ++i)
		{
			UICamera c = mList[i];
			if (c != null && c.gameObject.layer == layer) return c;
		}
		return null;
	}
}
