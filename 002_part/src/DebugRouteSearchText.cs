/*
 * Empty component listed in the editor under Scripts/Debug/RouteSearch Text.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Debug/RouteSearch Text")]
public class DebugRouteSearchText : MonoBehaviour
{
}
