/*
 * Holds the text list of cell indices that Map.BgFlagSetup marks blocked.
 */
using UnityEngine;

[AddComponentMenu("Game/Map/MapBg")]
public class MapBg : MonoBehaviour {
    public TextAsset InvalidCellList;
}
