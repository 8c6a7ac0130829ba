/*
 * Pans and zooms an orthographic game camera from touch input: one finger drags the view and two
 * fingers pinch to change its orthographic size. Each LateUpdate runs TouchProc while bFlag is
 * set, then lets the last drag step coast with decaying inertia. Every position or zoom change
 * goes through AddCameraPosition. That method clamps distance to nearDistance..farDistance and the
 * position to the clip bounds, then records both per Map.world in a static dictionary. Start
 * restores that entry when the same world loads again, and ResetCamInfo forgets it. Awake must run
 * before GetCameraScale, which reads sharedInstance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// When false, LateUpdate skips touch handling and also cancels inertia and any gesture in
	/// progress.
	/// </summary>
	public static bool bFlag = true;
	public	float distance;
	public	float nearDistance;
	public	float farDistance;
	/// <summary>
	/// LateUpdate scales this by 0.8 each frame and keeps panning with it after the finger lifts.
	/// </summary>
	Vector2 lastDelta = Vector2.zero;												// 前回移動距離

	UICamera cam;
	UICamera cam2D;
	/// <summary>
	/// Screen positions of up to two tracked fingers, paired with touchIds by fingerId; they are
	/// moved forward only after a step is applied, so each delta is measured from the last applied
	/// position.
	/// </summary>
	UICamera.MouseOrTouch[] touches;
	int[] touchIds;
	/// <summary>
	/// Finger count of the current gesture (1 or 2), separate from the local touchCount in
	/// TouchProc.
	/// </summary>
	int touchCount;
	TouchState touchState;
	/// <summary>
	/// Movement measured since the gesture began; a drag or pinch only takes effect once this
	/// reaches its threshold.
	/// </summary>
	float dragThreshold;
	Vector3 vGizmoPos;
	/// <summary>
	/// World-space pan bounds as (xMin, yMin, xMax, yMax), shared by every instance.
	/// </summary>
	public static Vector4 clip = new Vector4(-700, -700, 700, 700);

	// ワールド切り替えの時に引き継ぐ情報
	static Dictionary<int, SavedCamInfo> lastCam = new Dictionary<int, SavedCamInfo>();

	/// <summary>
	/// A struct, so AddCameraPosition must copy it, change it and write it back into lastCam.
	/// </summary>
	struct SavedCamInfo
	{
		public float lastDistance;
		public Vector3 lastPosition;
	}

	enum TouchState
	{
		Off,
		On,
	}

	public static CameraController sharedInstance { get; private set; }

	public bool isChangedRotate { get; private set; }

	// Use this for initialization
	void Awake()
	{
		sharedInstance = this;
	}

	void Start()
	{
		// If no camera is found on this layer, LateUpdate returns at once and no input is handled.
		cam = UICamera.FindCameraForLayer((int)Talrora.ClientDefine.Layer.CameraGame);

		touches = new UICamera.MouseOrTouch[2];
		touches[0] = new UICamera.MouseOrTouch();
		touches[1] = new UICamera.MouseOrTouch();
		touchIds = new int[2];
		touchIds[0] = touchIds[1] = 0;

		// Only the saved values are restored here; the next call applies the clamps and sets the
		// orthographic size.
		if (lastCam.ContainsKey(Map.world))
		{
			SavedCamInfo savedCamInfo = lastCam[Map.world];
			this.distance = savedCamInfo.lastDistance;
			if (cam.cachedCamera != null)
			{
				cam.cachedCamera.transform.localPosition = savedCamInfo.lastPosition;
			}
		}
		// Called even without saved info, so the initial distance is clamped and this world gets
		// its first saved entry.
		AddCameraPosition(Vector3.zero);
		lastDelta = Vector2.zero;
	}

	void LateUpdate()
	{
		if (cam == null)
			return;

		isChangedRotate = false;

		if(bFlag){
			TouchProc();
		}else{
			lastDelta.x = lastDelta.y = 0;
			touchState = TouchState.Off;
		}

		// 慣性
		lastDelta *= 0.8f;
		if (touchState == TouchState.Off)
		{
			if (lastDelta.x != 0 || lastDelta.y != 0)
			{
				Move(lastDelta);
				if (Mathf.Abs(lastDelta.x) < 0.0001f)
					lastDelta.x = 0;
				if (Mathf.Abs(lastDelta.y) < 0.0001f)
					lastDelta.y = 0;
			}
		}
	}

	void TouchProc()
	{
		int touchCount = UnityEngine.Input.touchCount;
		Touch touch;

		// With three or more touches at gesture start, only the first two are tracked.
		if (touchState == TouchState.Off)
		{
			if (touchCount <= 0)
				return;
			if (touchCount == 1)
			{
				touch = UnityEngine.Input.GetTouch(0);
				touches[0].pos = touch.position;
				touchIds[0] = touch.fingerId;
				this.touchCount = 1;
			}
			else
			{
				for (int i = 0; i < 2; i++)
				{
					touch = UnityEngine.Input.GetTouch(i);
					touches[i].pos = touch.position;
					touchIds[i] = touch.fingerId;
				}
				this.touchCount = 2;
			}
			touchState = TouchState.On;
			dragThreshold = 0.0f;
		}
		else if (touchState == TouchState.On)
		{
			if (this.touchCount == 1)
			{
				// 一本指複数回タッチ検出対策
				if (touchCount != 1)
				{
					touchState = TouchState.Off;
					return;
				}
				touch = UnityEngine.Input.GetTouch(0);
				if (touch.fingerId != touchIds[0])
				{
					touchState = TouchState.Off;
					return;
				}
				Vector2 touchPos = touch.position;
				// Old point minus new point: the camera moves opposite the finger, so the map
				// follows it.
				Vector2 delta = (Vector2)(cam.cachedCamera.ScreenToWorldPoint(new Vector3(touches[0].pos.x, touches[0].pos.y, 10))
					- cam.cachedCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, 10)));
				// The threshold grows with zoom: at distance 640 the scale is 2, so the finger
				// must move twice as far in world units. touches[0].pos is not updated here, so
				// the measured distance is cumulative from the touch start.
				if (dragThreshold < cam.touchClickThreshold * GetCameraScale())
				{
					dragThreshold = delta.magnitude;
					return;
				}
				if (delta.x != 0 || delta.y != 0)
				{
					Move(delta);
					lastDelta = delta;
					touches[0].pos = touchPos;
				}
			}
			else
			{
				if (touchCount < 2)
				{
					touchState = TouchState.Off;
					return;
				}
				touch = UnityEngine.Input.GetTouch(0);
				Vector2 touchPos1 = touch.position;
				// Fingers are matched to stored slots by ID, not by index, so a swapped touch
				// order still pairs correctly; an unknown finger ends the pinch.
				UICamera.MouseOrTouch t1 = Touch(touch.fingerId);
				touch = UnityEngine.Input.GetTouch(1);
				Vector2 touchPos2 = touch.position;
				UICamera.MouseOrTouch t2 = Touch(touch.fingerId);
				if (t1 == null || t2 == null)
				{
					touchState = TouchState.Off;
					return;
				}
				Vector2 a = touchPos1 - touchPos2;
				Vector2 b = t1.pos - t2.pos;
				// Positive when the fingers spread apart. Spreading by 10 pixels gives distance -=
				// 20, a smaller orthographic size, which zooms in.
				float lens = a.magnitude - b.magnitude;
				if (dragThreshold < 1.0f)
				{
					dragThreshold = Mathf.Abs(lens);
				} else if (Mathf.Abs(lens) > 0.5f)
				{
					distance += lens * -2f;
					AddCameraPosition(Vector3.zero);
					t1.pos = touchPos1;
					t2.pos = touchPos2;
				}
			}
		}
	}

	/// <summary>
	/// Returns the stored slot whose ID matches, or null if neither slot does.
	/// </summary>
	UICamera.MouseOrTouch Touch(int fingerId)
	{
		for (int i = 0; i < 2; i++)
		{
			if (touchIds[i] == fingerId)
			{
				return touches[i];
			}
		}
		return null;
	}

	void Move(Vector2 delta)
	{
		Vector3 camPos = new Vector3(delta.x, delta.y, 0);
		AddCameraPosition(camPos);
	}

	/// <summary>
	/// The single path for pan and zoom changes; a zero vector just reapplies the clamps and saves
	/// state.
	/// </summary>
	void AddCameraPosition(Vector3 v)
	{
		if (cam == null)
			return;
		Camera camObj = cam.cachedCamera;
		if (camObj == null)
			return;
		distance = Mathf.Clamp(distance, nearDistance, farDistance);
		camObj.orthographicSize = distance;
		camObj.transform.localPosition = CameraClipingClamp(camObj.transform.localPosition + v);

		SavedCamInfo savedCamInfo;
		if (lastCam.ContainsKey(Map.world))
		{
			savedCamInfo = lastCam[Map.world];
		} else
		{
			savedCamInfo = new SavedCamInfo();
		}
		savedCamInfo.lastDistance = distance;
		savedCamInfo.lastPosition = camObj.transform.localPosition;
		lastCam[Map.world] = savedCamInfo;
	}

	/// <summary>
	/// At scale 1 the x range is -700+480..700-480, which is -220..220, and the y range is
	/// -380..380. When the margins cross at large scales, the bounds are swapped so Mathf.Clamp
	/// still gets min ≤ max.
	/// </summary>
	public static Vector3 CameraClipingClamp(Vector3 camPos)
	{
		float camScale = GetCameraScale();
		float cx = clip.x + 480 * camScale;
		float cz = clip.z - 480 * camScale;
		float cy = clip.y + 320 * camScale;
		float cw = clip.w - 320 * camScale;
		float tmp;

		if (cx > cz)
		{
			tmp = cx;
			cx = cz;
			cz = tmp;
		}
		if (cy > cw)
		{
			tmp = cy;
			cy = cw;
			cw = tmp;
		}

		camPos.x = Mathf.Clamp(camPos.x, cx, cz);
		camPos.y = Mathf.Clamp(camPos.y, cy, cw);
		return camPos;
	}

	/// <summary>
	/// Rotates about the Y axis and raises isChangedRotate, which LateUpdate clears at the start of
	/// each frame.
	/// </summary>
	void AddCameraRotate(float degreeY)
	{
		Camera camObj = cam.cachedCamera;
		if (camObj == null)
			return;
		Vector3 pos = camObj.transform.eulerAngles;
		pos.y += degreeY;
		camObj.transform.eulerAngles = pos;
		isChangedRotate = true;
	}

	void OnDrop(GameObject obj)
	{
	}

	/// <summary>
	/// Distance 320 gives 1.0 and distance 640 gives 2.0.
	/// </summary>
	public static float GetCameraScale()
	{
		return CameraController.sharedInstance.distance / 320f;
	}

	/// <summary>
	/// Forgets the saved camera for every world, so the next Start uses the serialized distance and
	/// the current position.
	/// </summary>
	public static void ResetCamInfo()
	{
		lastCam.Clear();
	}
}
