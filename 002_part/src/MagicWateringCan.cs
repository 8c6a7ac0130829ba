/*
 * Plays its animation once on start, then destroys its own game object as soon as playback stops.
 */
using UnityEngine;
using System.Collections;

public class MagicWateringCan : MonoBehaviour
{
	public Animation animationDo;

	void Start()
	{
		animationDo.wrapMode = WrapMode.Once;
		animationDo.Play();

		StartCoroutine( WaitAnimation() );
	}

	IEnumerator WaitAnimation ()
	{
		while ( animationDo.isPlaying )
		{
			yield return null;
		}

		Destroy( this.gameObject );
	}
}
