/*
 * Shows a three-page tutorial that moves on through the user's presses. Each page is cloned from a
 * prefab under "Menus", its button is routed back to this object's OnPress, and the button ignores
 * taps for its first half second. status tracks the current page, and a page moves on only when it
 * reports that it has ended. After the last page the tutorial count request is sent and the game
 * main scene is loaded with isLogin set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora.Net;

public class Tutorial : MonoBehaviour {

	/// <summary>
	/// Index of the page on screen, from 0 to 2; it becomes 3 after the last page, and no switch
	/// case matches that value.
	/// </summary>
	private int status;
	public GameObject cur_scene;
	public GameObject scene0;
	public GameObject scene1;
	public GameObject scene2;
	private GameObject[] scene_list;

	void Awake() {
		UICamera.allowInput = false;
	}

	// Use this for initialization
	void Start () {
		int i = 0;
		// Ten slots are allocated, but only the first three are filled.
		scene_list = new GameObject[10];
		scene_list[i++] = scene0;
		scene_list[i++] = scene1;
		scene_list[i++] = scene2;
		MakeNextScene(0);

		Fade.SharedInstance.In(0.5f,()=>{
			UICamera.allowInput = true;
		});
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnPress()
	{
		TutorialScene scene = cur_scene.GetComponent<TutorialScene>();
		scene.OnPress();
		// The press goes to the page first, and status moves on only once that page reports its
		// end.
		if(scene.IsSceneEnd() == false) return;

		switch(status)
		{
		case 0:
			MakeNextScene(1);
			status++;
		break;
		case 1:
			MakeNextScene(2);
			status++;
		break;
		case 2:
			UICamera.allowInput = false;
			var req = (ReqAddTutorialCount)TalroraNetCommand.REQ_ADD_TUTORIAL_COUNT.ToRequest();
            // For a sync request the scene changes only in the reply callback; otherwise the
            // request is sent and the scene changes right away.
            if(req.IsSync)
            {
                req.Connect((IsError,res)=>{
    				GoNextScene();
            	});
            }
            else {
            	req.Connect();
            	GoNextScene();
            }
			status++;
		break;
		}
	}

	void MakeNextScene(int scene_index)
	{
		// The previous page is destroyed before its replacement is made a child of the "Menus"
		// object.
		GameObject.Destroy(cur_scene);
		GameObject scene_prefab = scene_list[scene_index];
		cur_scene = Instantiate(scene_prefab) as GameObject;
		GameObject menus = GameObject.Find("Menus");
		cur_scene.transform.parent = menus.transform;

		TutorialScene scene = cur_scene.GetComponent<TutorialScene>();
		BoxCollider col_btn = scene.button.GetComponent<BoxCollider>();
		// The new page's button collider is turned off here and turned back on by
		// ProhibitUserInput after 0.5 seconds, so a quick tap cannot skip the page.
		col_btn.enabled = false;

		UIButtonMessage msg = scene.button.GetComponent<UIButtonMessage>();
		// Sends the page button's message to this object, where OnPress handles it.
		msg.target = this.gameObject;

		StartCoroutine(ProhibitUserInput());
    }

    private IEnumerator ProhibitUserInput()
    {
        yield return new WaitForSeconds(0.5f);
		TutorialScene script = cur_scene.GetComponent<TutorialScene>();
		BoxCollider collider = script.button.GetComponent<BoxCollider>();
		collider.enabled = true;
    }

    public static bool IsTutolial(int tutorial_count)
    {
    	// For example, a count of 6 returns true and a count of 7 returns false.
    	return tutorial_count < 7;
    }

    private void GoNextScene()
    {
			Fade.SharedInstance.Out(0.5f,()=>{
				// The table passes isLogin set to true on to Scene_GameMain.
				Hashtable table = new Hashtable();
				table["isLogin"] = true;
				TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_GameMain",table);
			});
    }
}
