/*
 * Static switch; when true, Map.Start skips adding item template lists.
 */
using UnityEngine;

public class MapEditor : MonoBehaviour {
    public static bool bFlag = false;
}
