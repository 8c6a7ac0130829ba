/*
 * Turns a character to the game camera's local rotation every frame, once the camera is found.
 */
using UnityEngine;

public class AirshipChara : MonoBehaviour {

	UnityEngine.GameObject cameraGame;

	void Start () {
		cameraGame = UnityEngine.GameObject.Find( "Camera (Game)" );
	}
	
	void Update () {
		if( !cameraGame ) {
			return;
		}
		transform.localRotation = cameraGame.transform.localRotation;
	}
}
