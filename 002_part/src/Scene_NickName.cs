/*
 * Instantiates the plain nickname prefab when the login player's invite_flag is 0, or the
 * invite-code prefab otherwise, parented under this object.
 */
using UnityEngine;
using Talrora;

public class Scene_NickName : MonoBehaviour
{
	public GameObject nickNamePrefab;
	public GameObject nickNameCodePrefab;
	
	private void Awake()
	{
		GameObject go = Instantiate(GameDataManager.LoginPlayer.invite_flag == 0 ? nickNamePrefab : nickNameCodePrefab) as GameObject;
		go.transform.parent = transform;
	}
}
