// Stand-in for the NGUI UI library's input controls (UIButtonMessage, UICheckbox, UIImageButton, UISlider); OnClick() is the host's tap.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	// A tap: delivered like UICamera would, so it is ignored while input is blocked or the button is disabled.
	public void OnClick()
	{
		if (!enabled || !UICamera.allowInput || string.IsNullOrEmpty(functionName)) return;
		GameObject t = target != null ? target : gameObject;
		t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted;

	// Before Start a write only sets the starting state; afterwards a change is reported.
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (!mStarted) { startsChecked = mChecked = value; return; }
			if (mChecked == value) return;
			mChecked = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Start()
	{
		mChecked = startsChecked;
		mStarted = true;
	}

	// A tap toggles the box.
	public void OnClick()
	{
		if (enabled && UICamera.allowInput) isChecked = !isChecked;
	}
}

public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
}

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
