/*
 * Click target tying a UI icon to a MapObject, forwarding clicks to SelectObject once Init assigns
 * one.
 */
using UnityEngine;

public class MapIcon : MonoBehaviour
{
    public MapObject mapObject;

    void OnClick()
    {
        if (mapObject == null)
        {
            return;
        }
        mapObject.SelectObject();
    }

    public void Init(MapObject _mapObject)
    {
        mapObject = _mapObject;
    }
}
