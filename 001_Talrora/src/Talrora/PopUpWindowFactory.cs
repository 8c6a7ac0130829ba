/*
 * A static factory that builds popup windows from prefabs and keeps a count of the open ones. Each
 * public Create method loads the default Resources prefab unless an override prefab is set. It
 * instantiates the prefab, shifts it along z by the open count, keeps it across scene loads, and
 * fills in the text. Each caller callback is wrapped so the count goes down when the popup closes.
 * The Localize variants look up the text by key first.
 */
using UnityEngine;

namespace Talrora
{
	public static class PopUpWindowFactory
	{
		/// <summary>
		/// Open popups created here, increased on creation and decreased by the wrapped tap
		/// delegates. It sets each new window's z offset.
		/// </summary>
		static int popUpCount = 0;

		/// <summary>
		/// When these are set, they are instantiated instead of the Resources prefab at the default
		/// path.
		/// </summary>
		public static GameObject OverrideOkPrefab { get; set; }
		public static GameObject OverrideYesNoPrefab { get; set; }
		public static GameObject Override2ButtonsPrefab { get; set; }
		
		public static PopUpWindowOk CreateOk(string message, System.Action didTapOkDelegate, bool bForceNormalFont = false)
		{
			return CreateOkEx("PopUp/Popup_Ok", message, didTapOkDelegate, bForceNormalFont);
		}
		
		public static PopUpWindowOk CreateOkLocalize(string key, System.Action didTapOkDelegate, bool bForceNormalFont = false)
		{
			// The key is resolved through Localization.instance at call time, and the result is
			// passed as literal text.
			return CreateOk(Localization.instance.Get(key), didTapOkDelegate, bForceNormalFont);
		}
		
		
		public static PopUpWindowYesNo CreateYesNo(string message, System.Action didTapYesDelegate, System.Action didTapNoDelegate, bool bForceNormalFont = false)
		{
			return CreateYesNoEx("PopUp/Popup_YesNo", message, didTapYesDelegate, didTapNoDelegate, bForceNormalFont);
		}
		
		public static PopUpWindowYesNo CreateYesNoLocalize(string key, System.Action didTapYesDelegate, System.Action didTapNoDelegate, bool bForceNormalFont = false)
		{
			return CreateYesNo(Localization.instance.Get(key), didTapYesDelegate, didTapNoDelegate, bForceNormalFont);
		}
		
		public static PopUpWindow2Buttons Create2Buttons(string message, string no0ButtonText, System.Action didTapNo0Delegate, string no1ButtonText, System.Action didTapNo1Delegate, bool bForceNormalFont = false)
		{
			return Create2ButtonsEx("PopUp/Popup_2Buttons", message, no0ButtonText, didTapNo0Delegate, no1ButtonText, didTapNo1Delegate, bForceNormalFont);
		}
		
		public static PopUpWindow2Buttons Create2ButtonsLocalize(string key, string buttonkey0, System.Action didTapNo0Delegate, string buttonkey1, System.Action didTapNo1Delegate, bool bForceNormalFont = false)
		{
			return Create2Buttons(Localization.instance.Get(key), Localization.instance.Get(buttonkey0), didTapNo0Delegate, Localization.instance.Get(buttonkey1), didTapNo1Delegate, bForceNormalFont);
		}
		
		
		static PopUpWindowOk CreateOkEx(string prefabPath, string message, System.Action didTapOkDelegate, bool bForceNormalFont)
		{	
			// An override prefab wins over the path, and the path is only loaded when no override
			// is set.
			Object original = OverrideOkPrefab != null ? OverrideOkPrefab : Resources.Load(prefabPath);
			GameObject prefab = Object.Instantiate(original) as GameObject;
			// With popUpCount at 2, a prefab at z = 0 is placed at z = 6, so stacked popups sit 3
			// units apart.
			prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, prefab.transform.localPosition.z + popUpCount * 3);
			// The window survives scene loads, so it goes away only through its own tap handlers
			// calling Destroy.
			Object.DontDestroyOnLoad(prefab);
			PopUpWindowOk script = prefab.GetComponent<PopUpWindowOk>();
			// Awake has already run inside Instantiate, but Start has not run yet, so these fields
			// are set in time for Start.
			script.bForceNormalFont = bForceNormalFont;
			script.Message.Text = message;
			// The user callback runs first, and the count goes down afterwards. A popup opened
			// from inside the callback therefore still sees the closing one counted.
			script.DidTapButtonDelegate = delegate(){
				if (didTapOkDelegate != null) didTapOkDelegate();
				popUpCount--;
			};
			// The count goes up only after setup, so this popup used the previous count for its
			// own offset.
			popUpCount++;
			return script;
		}
		
		
		static PopUpWindowYesNo CreateYesNoEx(string prefabPath, string message, System.Action didTapYesDelegate, System.Action didTapNoDelegate, bool bForceNormalFont)
		{	
			Object original = OverrideYesNoPrefab != null ? OverrideYesNoPrefab : Resources.Load(prefabPath);
			GameObject prefab = Object.Instantiate(original) as GameObject;
			prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, prefab.transform.localPosition.z + popUpCount * 3);
			Object.DontDestroyOnLoad(prefab);
			PopUpWindowYesNo script = prefab.GetComponent<PopUpWindowYesNo>();
			script.bForceNormalFont = bForceNormalFont;
			script.Message.Text = message;
			script.DidTapYesButtonDelegate = delegate(){
				if (didTapYesDelegate != null) didTapYesDelegate();
				popUpCount--;
			};
			// Each button has its own wrapper, and both decrement. Only one can fire, because the
			// first tap clears the handler names.
			script.DidTapNoButtonDelegate = delegate(){
				if (didTapNoDelegate != null) didTapNoDelegate();
				popUpCount--;
			};
			popUpCount++;
			return script;
		}
		
		static PopUpWindow2Buttons Create2ButtonsEx(string prefabPath, string message, string no0ButtonText, System.Action didTapNo0Delegate, string no1ButtonText, System.Action didTapNo1Delegate, bool bForceNormalFont)
		{	
			Object original = Override2ButtonsPrefab != null ? Override2ButtonsPrefab : Resources.Load(prefabPath);
			GameObject prefab = Object.Instantiate(original) as GameObject;
			prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, prefab.transform.localPosition.z + popUpCount * 3);
			Object.DontDestroyOnLoad(prefab);
			PopUpWindow2Buttons script = prefab.GetComponent<PopUpWindow2Buttons>();
			script.bForceNormalFont = bForceNormalFont;
			script.Message.Text = message;
			script.No0ButtonLabel.Text = no0ButtonText;
			script.DidTapNo0ButtonDelegate = delegate(){
				if (didTapNo0Delegate != null) didTapNo0Delegate();
				popUpCount--;
			};
			script.No1ButtonLabel.Text = no1ButtonText;
			// No0ButtonLabel and No1ButtonLabel must be assigned in the prefab, as must Message.
			script.DidTapNo1ButtonDelegate = delegate(){
				if (didTapNo1Delegate != null) didTapNo1Delegate();
				popUpCount--;
			};
			popUpCount++;
			return script;
		}
	}
}
