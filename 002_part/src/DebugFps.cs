/*
 * Shows the number of frames in each second of frame time, in a top-right label that survives
 * scene loads.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Debug/FPS")]
public class DebugFps : MonoBehaviour
{
	private UISysFontLabel label;

	private float t = 0;
	private int count = 0;

	void Awake()
	{
		DontDestroyOnLoad(this);
		
		label = gameObject.AddComponent<UISysFontLabel>();
		label.FontSize = 20;
		label.Alignment = SysFont.Alignment.Right;
		label.pivot = UIWidget.Pivot.TopRight;
		label.color = Color.black;
		gameObject.transform.localPosition = new Vector3(480f, 320f, -9f);
	}
	
	void Update()
	{
		t += Time.deltaTime;
		count++;
		
		// t is reset to 0 rather than reduced by 1, so a second that ran to 1.02 s still reports
		// its whole frame count.
		if (t >= 1)
		{
			label.Text = "Fps=" + count;
			t = 0;
			count = 0;
		}
	}
}
