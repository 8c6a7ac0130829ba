/*
 * Persistent top-left debug root that creates a child named Log carrying DebugLogLabel.
 */
using UnityEngine;

public class DebugLog : MonoBehaviour
{
	float screen_x = -480.0f;
	float screen_y = 320.0f;

	void Awake()
	{
		DontDestroyOnLoad(this);

		GameObject go = new GameObject("Log");
		go.AddComponent<DebugLogLabel>();
		go.transform.parent = transform;
		
		transform.localPosition = new Vector3(screen_x, screen_y, -989f);
	}
}
