using UnityEngine;

/// <summary>
/// Sits under each child of a 3D character model; layer is the character's drawing layer, set by
/// CharaAnimeManager.InitData so the model's skinned meshes sort with the rest of the map.
/// </summary>
public class SkinnedMeshSorter : MonoBehaviour
{
	public int layer = 0;
}
