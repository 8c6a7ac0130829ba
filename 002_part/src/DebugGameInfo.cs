/*
 * Top-left debug label that survives scene loads. It shows the player id, Map's pretty values when
 * Map exists, and the device model, and refreshes on enable and on every 30th frame.
 */
using UnityEngine;

public class DebugGameInfo : MonoBehaviour
{
	private UISysFontLabel label;
	private int count;

	void Awake()
	{
		DontDestroyOnLoad(this);
		
		label = gameObject.AddComponent<UISysFontLabel>();
		label.FontSize = 20;
		label.Alignment = SysFont.Alignment.Left;
		label.pivot = UIWidget.Pivot.TopLeft;
		label.color = Color.black;
		gameObject.transform.localPosition = new Vector3(-480f, 320f, -9f);
	}

	void OnEnable()
	{
		SetInfo();
	}
	
	void Update()
	{
		count++;
		
		// At 60 fps this refreshes about twice a second.
		if (count % 30 == 0)
		{
			SetInfo();
		}
	}
	
	void SetInfo()
	{
		label.Text = "player_id = " + Talrora.Net.ReqApiBase.CurrentPlayerID + "\n\n";

		if ( Map.sharedInstance != null && Map.prettyValue != null ) {
			label.Text += "pritty type;\n";
			// Reads indices 0 to 10, so prettyValue must hold at least 11 entries.
			for ( int i = 0; i < 11; i ++ ) {
				label.Text += "[" + i + " ] = " + Map.prettyValue[i] + "\n" ;
			}
		}

		label.Text += "device:" + UnityEngine.SystemInfo.deviceModel + "\n";

		label.MakePixelPerfect();
	}
}
