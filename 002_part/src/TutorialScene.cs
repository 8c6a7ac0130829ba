/*
 * Shows localized messages from msg_list one at a time in label, moving to the next on each
 * OnPress. Subclasses override SetupParams to fill msg_list before the first one is shown, and
 * IsSceneEnd turns true once the index passes the last entry.
 */
using UnityEngine;
using Talrora;

public class TutorialScene : MonoBehaviour {
	public GameObject button;
	public UISysFontLabel label;
	public string[] msg_list;
	public int cur_msg_index = 0;

	public virtual void SetupParams() 
	{
	}

	// Use this for initialization
	void Start () {
		SetupParams();
		cur_msg_index = 0;
		SetMessageText(cur_msg_index);
	}

	public void OnPress()
	{
		if(IsSceneEnd())
			return;
		cur_msg_index++;
		SetMessageText(cur_msg_index);
	}
	
	public void SetMessageText(int msg_index)
	{
		if(IsSceneEnd())
			return;
		label.Text=Localization.instance.Get(msg_list[msg_index]);
	}

	public bool IsSceneEnd()
	{
		return cur_msg_index>=msg_list.Length;
	}
}
