/*
 * Fills the login bonus window from static counters that are set outside this file. Start writes
 * the three message labels and hides the window. One frame later Create shows the window and lays
 * out the money icon and label side by side. OnDecide returns to the main menu and removes the
 * window.
 */
using UnityEngine;
using System.Collections;

public class LoginBonus : MonoBehaviour {
	public static int loginCount = 0;
	public static int getMoney = 0;
	public static int getTicket = 0;
	
	void Start(){
		// day is the position in a ten-login cycle. For example, loginCount 23 gives day 3, and
		// LOGIN_001 then shows 7.
		int day = loginCount % 10;
		
		UISysFontLabel message = (transform.Find("Wnd/Sprite_Message/Message001")).GetComponent<UISysFontLabel>();
		if(getTicket != 0){
			message.Text = string.Format((Localization.instance.Get("LOGIN_004")));
		}
		else{
			message.Text = string.Format((Localization.instance.Get("LOGIN_001")), (day == 10 ? 10 : 10 - day));
		}
		message = (transform.Find("Wnd/Sprite_Message/Message002")).GetComponent<UISysFontLabel>();
		message.Text = string.Format((Localization.instance.Get("LOGIN_002")), loginCount);
		message = (transform.Find("Wnd/Sprite_Message/Message003")).GetComponent<UISysFontLabel>();
		message.Text = string.Format((Localization.instance.Get("LOGIN_003")), getMoney);
		// The window is hidden at scale zero until Create runs one frame later.
		transform.Find("Wnd").localScale = Vector3.zero;
		StartCoroutine(Create());
		
	}
	
	IEnumerator Create(){
		yield return null;
		transform.Find("Wnd").localScale = Vector3.one;
		
		var icon000 = (transform.Find("Wnd/Sprite_Message/Sprite (icon000)")).gameObject;
		var login000 = (transform.Find("Wnd/Sprite_Message/Message003")).gameObject;
		
		// This centres the icon and label as a pair, using each x scale as its width. With widths
		// 40 and 100, the offset starts at -70, the icon is centred at -50 and the label at 20.
		float offsetX = -(icon000.transform.localScale.x + login000.transform.localScale.x) * 0.5f;
		offsetX += icon000.transform.localScale.x * 0.5f;
		icon000.transform.localPosition = new Vector3(offsetX, -48, 0);
		offsetX += icon000.transform.localScale.x * 0.5f;
		offsetX += login000.transform.localScale.x * 0.5f;
		login000.transform.localPosition = new Vector3(offsetX, -48, 0);
		offsetX += login000.transform.localScale.x * 0.5f;
	}
	
	/// <summary>
	/// Returns to the main menu before the bonus window destroys itself.
	/// </summary>
	void OnDecide(){
		MainMenuController.ReturnMainMenu();
		Destroy(gameObject);
	}
}
