/*
 * A 960×640 collider makes a press anywhere on this object skip the airship sequence.
 */
using UnityEngine;


public class AirshipUI : MonoBehaviour
{
	void Awake()
	{
		BoxCollider col = gameObject.AddComponent<BoxCollider>();
		col.size = new Vector3 (960, 640, 0);
	}

	void OnPress (bool bFlag)
	{
		Airship.OnSkip();
	}
}
