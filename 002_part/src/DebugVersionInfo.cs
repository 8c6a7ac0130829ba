/*
 * Shows a persistent black, left-aligned text label pinned top-left, created once in Awake and
 * refreshed by SetVersionInfo on every enable.
 */
using UnityEngine;

public partial class DebugVersionInfo : MonoBehaviour
{
	private UISysFontLabel label;

	public DebugVersionInfo()
	{
	}

	private void Awake()
	{
		Object.DontDestroyOnLoad(this);
		label = gameObject.AddComponent<UISysFontLabel>();
		label.FontSize = 20;
		label.Alignment = SysFont.Alignment.Left;
		label.pivot = UIWidget.Pivot.TopLeft;
		label.color = Color.black;
		gameObject.transform.localPosition = new Vector3(-480f, 320f, -9f);
	}

	private void OnEnable()
	{
		SetVersionInfo();
	}
}
