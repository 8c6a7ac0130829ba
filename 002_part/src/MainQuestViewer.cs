/*
 * Instantiates mainQuestPrefab under this object when the scene starts.
 */
using UnityEngine;

public class MainQuestViewer : MonoBehaviour
{
	public string mainQuestPath;
	public GameObject mainQuestPrefab;

	void Start ()
	{
		GameObject go = Instantiate (mainQuestPrefab) as GameObject;
		go.transform.parent = transform;
	}
}
