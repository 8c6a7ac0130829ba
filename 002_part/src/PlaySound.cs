/*
 * Plays the assigned clip at full volume and normal pitch, and does nothing when no clip is set.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
	public AudioClip se;

	public PlaySound()
	{
	}

	private void PlaySE()
	{
		if (se == null)
		{
			return;
		}

		NGUITools.PlaySound(this.se, 1f, 1f);
	}
}
