/*
 * キャラクターウィンドウ
 */

using UnityEngine;
using System.Collections.Generic;
using System;

using Talrora;
using Net = Talrora.Net;


/// <summary>
/// Window for a character on the map: its name, a comment line chosen by pretty points, and a model
/// loaded as a thumbnail. The character comes through the static Init, which must run before Start.
/// </summary>
public class SubWindowCharacter : SubWindow
{
	static CharacterObject characterObject;
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	void Start () 
	{
		UISysFontLabel labelCharaName = transform.Find("Root/label/label_chara_name").GetComponent<UISysFontLabel>();
		// The name key uses uppercase hex, while the bundle name below uses lowercase. For ID 171,
		// the key is "CHARA_NAME_000000AB" and the bundle is "000000ab" plus the extension.
		labelCharaName.Text = Localization.instance.Get ("CHARA_NAME_" + characterObject.Item.Id.ToString("X8"));
		
		// Returns 0 when no comment matches, which gives the key "CHARA_TEXT_00000000".
		int TextID = GetCharacterComment(characterObject.Item.Id);
		
		UISysFontLabel labelCharaText = transform.Find("Root/label/label_chara_text").GetComponent<UISysFontLabel>();
		labelCharaText.Text = Localization.instance.Get ("CHARA_TEXT_" + TextID.ToString("X8"));
		
		TalroraApp.SharedInstance.CharaAssetManager.Load(characterObject.Item.Id.ToString("x8") + ClientDefine.AssetBundleExtension, (UnityEngine.Object bundle, bool IsError) => {
			// On a failed load the window simply shows no model. Input is not blocked during this
			// load.
			if (IsError == true || bundle == null) return;
			
			GameObject go = UnityEngine.Object.Instantiate(bundle) as GameObject;
			go.transform.parent = transform.Find("Root/thumbnail");
			go.transform.localPosition = new Vector3(0, 0, 0);
			// The model root is put on layer 0; each child is set to layer 0 in the loop below.
			go.layer = 0;
			
			// アニメが含まれてしまっている場合、アニメを無理やり流す必要がある
			foreach(Transform gKids in go.transform) {
				// Only the child named "f_idle00_r" stays active, with its animation set to loop.
				// Every other child is hidden.
				if(gKids.gameObject.name == "f_idle00_r") {
					gKids.gameObject.SetActiveRecursively(true);
					Animation anime = gKids.gameObject.GetComponent<Animation>();
	                if (anime != null) {
	                    anime.wrapMode = WrapMode.Loop;
	                }
				}
				else gKids.gameObject.SetActiveRecursively(false);
				gKids.gameObject.layer = 0;
			}
		});
	    
	
	}
	
	// ----------------------------------------------------------------------
	// 更新
	// ----------------------------------------------------------------------
	void Update()
	{
		// Stops camera focusing once the character object is destroyed or unset.
		if ((bool)!characterObject) return;
		
		// カメラのフォーカスを設定
		Vector3 focusPos = CameraController.CameraClipingClamp(GetWorldOffsetScreenPoint(characterObject.transform.localPosition, new Vector3(-160, -48 ,0))); 
		CameraFocus(focusPos);
	}
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	public static void Init(CharacterObject _characterObject)
	{
		characterObject = _characterObject;
	}
	
	// ----------------------------------------------------------------------
	// キャラクター会話取得（プリティ条件抽選付き）
	// ----------------------------------------------------------------------
	int GetCharacterComment(int characterID)
	{
		// Gathers the comment IDs of every row for this character whose pretty range contains the
		// current points, then picks one at random.
		List<int> conditionList = new List<int>();
		
		// キャラクターテーブル取得
		Net.tm_comment_list tmCharacter = TalroraApp.SharedInstance.ItemTemplateManager.Get<Net.tm_comment_list>();
		
		// キャラクターIDでテーブルから全リストの参照
		for (int i = 0; i < tmCharacter.items.Length; i++)
		{
			Net.tm_comment_list_list item = tmCharacter.items[i];
			
			// キャラクター一致しているか
			if (item.character_id != characterID) continue;
			
			// プリティポイントはOKか
			int point = Map.prettyValue[item.pretty_type];
			
			// Both bounds are inclusive. With point 30, the ranges [0,50] and [20,40] qualify, but
			// [40,99] does not.
			if (item.pretty_min > point) continue;
			if (item.pretty_max < point) continue;
			
			conditionList.Add(item.comment_id);
		}
		
		if (conditionList.Count == 0) return 0;
		
		// The integer Range excludes its maximum, so the index runs from 0 to Count-1 and every
		// candidate is equally likely.
		int ret = UnityEngine.Random.Range(0, conditionList.Count);
		return conditionList[ret];
	}
	
}
