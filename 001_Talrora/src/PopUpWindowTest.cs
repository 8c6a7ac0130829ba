/*
 * Test hooks that open each popup type through PopUpWindowFactory with fixed text. Their delegates
 * only log which button was tapped, and passing false leaves the label font unchanged.
 */
using UnityEngine;
using Talrora;

public class PopUpWindowTest : MonoBehaviour {

	public void OnPressOk()
	{
		PopUpWindowFactory.CreateOk(
			"popup ok window test.", 
			delegate() { 
				Debug.Log("tapped ok button.");
			}, false
		);
	}
	
	public void OnPressYesNo()
	{
		PopUpWindowFactory.CreateYesNo(
			"popup yes/no window test.", 
			delegate() { 
				Debug.Log("tapped yes button.");
			}, delegate() { 
				Debug.Log("tapped no button.");
			}, false
		);
	}
	
	public void OnPress2Buttons()
	{
		PopUpWindowFactory.Create2Buttons(
			"popup 2 buttons window test.", 
			"hoge0", delegate() { 
				Debug.Log("tapped no0 button.");
			}, 
			"hoge1", delegate() { 
				Debug.Log("tapped no1 button.");
			}, false
		);
	}
}
