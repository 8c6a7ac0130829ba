/*
 * Holds the bundle names ShopAnimePlay chooses from at random.
 */
using UnityEngine;

public class MapObjectParam : MonoBehaviour {
	public string[] animeNames;
}
