using UnityEngine;

/// <summary>
/// Simple example of a Label that supports typewritter-like effect and supports BBCode.
/// </summary>

[AddComponentMenu("NGUI/Examples/Typewriter EffectSys")]
[RequireComponent(typeof(UISysFontLabel))]
public class TypewriterEffectSys : MonoBehaviour
{
	// Characters per second
	public int charsPerSecond = 40;
	private UISysFontLabel sysLabel;
	private string popText;
	private float nextTimer = 0;
	
	// Whether the text is currently being faded in
	public bool isPlaying { get; private set; }

	void Awake()
	{
		isPlaying = false;
	}

	// Use this for initialization
	void Start ()
	{
		sysLabel = gameObject.GetComponent<UISysFontLabel>();
		if (!isPlaying)
		{
			SetText(sysLabel.Text);
		}
	}
    
	void Update ()
	{
		if (!isPlaying) return;
		
		if (sysLabel.Text.Length >= popText.Length)
		{
			isPlaying = false;
			return;
		}
		
		if (nextTimer > Time.time) return;

		// At the default 40 chars per second, one character every 0.025 seconds.
		var interval = 1.0f / charsPerSecond;
		nextTimer = Time.time + interval;

		// '\'は特殊用途に使ってるので２つ消費する
		if (popText[sysLabel.Text.Length] == '\\') {
			sysLabel.Text += popText[sysLabel.Text.Length];
			sysLabel.Text += popText[sysLabel.Text.Length];
		}else{
			sysLabel.Text += popText[sysLabel.Text.Length];
		}
	}

	/// <summary>
	/// Fade in
	/// </summary>
	public void SetText(string text)
	{
		if (sysLabel == null) {
			sysLabel = gameObject.GetComponent<UISysFontLabel>();
		}
		sysLabel.Text = string.Empty;
		popText = text;
		nextTimer = 0;
		isPlaying = true;
	}

	/// <summary>
	/// テキストを最後まで進める
	/// </summary>
	public void EndText() {
		sysLabel.Text = popText;
		isPlaying = false;
	}
}
