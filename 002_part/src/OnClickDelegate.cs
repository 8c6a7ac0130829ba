using UnityEngine;

/// <summary>
/// Keep track of an object's navigation. On click it will send a notification through.
/// </summary>

[AddComponentMenu("Scripts/UI/OnClickDelegate")]
public class OnClickDelegate : MonoBehaviour
{
	public delegate void Delegate(int index, GameObject obj);
	public Delegate delegateFunction;
	public int Tag;

	/// <summary>
	/// The Tag passes the index assigned by ScrollViewController to the delegate.
	/// </summary>
	void OnClick()
	{
		if (delegateFunction != null) {
			delegateFunction(Tag, gameObject);
		}
	}
}
