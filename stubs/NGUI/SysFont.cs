// Stand-in for the SysFont plugin (system-font text for NGUI: SysFont, UISysFontLabel, UISysFontInput, UISysFontLocalize): holds the text and settings, draws nothing.
using UnityEngine;

public class SysFont
{
	public enum Alignment { Left, Center, Right }
}

public class UISysFontLabel : UIWidget
{
	public string Text { get; set; } = string.Empty;
	public string FontName { get; set; } = string.Empty;
	public int FontSize { get; set; } = 16;
	public SysFont.Alignment Alignment { get; set; }
	public bool IsMultiLine { get; set; }
	public int MaxWidthPixels { get; set; }
	public int MaxHeightPixels { get; set; }
}

// An input field; the host types by setting text, which is mirrored into the label.
public class UISysFontInput : MonoBehaviour
{
	public UISysFontLabel label;

	string mText = string.Empty;

	// A scene's input has its label beside it.
	void Awake()
	{
		if (label == null) label = GetComponent<UISysFontLabel>() ?? gameObject.AddComponent<UISysFontLabel>();
	}

	public string text
	{
		get { return mText; }
		set
		{
			mText = value;
			if (label != null) label.Text = value;
		}
	}
}

// Puts the localized text for key into the label on the same object (again whenever key changes).
public class UISysFontLocalize : MonoBehaviour
{
	public string key;

	string mApplied;

	void Update()
	{
		if (string.IsNullOrEmpty(key) || key == mApplied) return;
		UISysFontLabel lbl = GetComponent<UISysFontLabel>();
		if (lbl == null) return;
		lbl.Text = Localization.instance.Get(key);
		mApplied = key;
	}
}
