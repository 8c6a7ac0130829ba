/*
 * Plays one-shot map effects. Awake stores the component in the static instance, and Play starts a
 * coroutine that instantiates the coin or open prefab under the map. The coroutine then waits
 * until the prefab's named child animation stops and destroys the prefab.
 */
using System;
using UnityEngine;
using System.Collections;
using MeldavelMC.Unity;

public class Effect : MonoBehaviour
{
    public enum Type
    {
        CoinGet,    // マニー増加
        Open
    }

    public GameObject effectCoinGet;
    public GameObject effectOpen;

    /// <summary>
    /// The most recent Awake sets this; Play and both coroutines read the prefabs through it.
    /// </summary>
    public static Effect instance;

    void Awake()
    {
        instance = this;
    }

    public void Play(Type type, Vector3 pos)
    {
        switch (type)
        {
            case Type.CoinGet:
                StartCoroutine(instance.CoinGet(pos));
                break;
            case Type.Open:
                StartCoroutine(instance.Open(pos));
                break;
        }
    }

    IEnumerator CoinGet(Vector3 pos)
    {
        GameObject prefab = GameObject.Instantiate(instance.effectCoinGet) as GameObject;

        prefab.transform.parent = Map.sharedInstance.transform;
        // The effect goes at the given x and y with z fixed at 10, turned 180 degrees about the Y
        // axis.
        prefab.transform.localPosition = new Vector3(pos.x, pos.y, 10.0f);
        prefab.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

        Animation anm = prefab.transform.Find("coin_get").GetComponent<Animation>();

        // Checked once per frame; the prefab is destroyed as soon as the clip stops.
        while (anm.isPlaying)
        {
            yield return null;
        }

        GameObject.Destroy(prefab);
    }

    IEnumerator Open(Vector3 pos)
    {
        GameObject prefab = GameObject.Instantiate(instance.effectOpen) as GameObject;

        prefab.transform.parent = Map.sharedInstance.transform;
        prefab.transform.localPosition = new Vector3(pos.x, pos.y, 10.0f);
        prefab.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

        // Open moves the whole hierarchy to the game camera layer, while CoinGet keeps the
        // prefab's own layers.
        SetLayerRecursively(prefab, (int)Talrora.ClientDefine.Layer.CameraGame);

        Animation anm = prefab.transform.Find("store_open").GetComponent<Animation>();

        while (anm.isPlaying)
        {
            yield return null;
        }

        GameObject.Destroy(prefab);
    }

    private void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }
}
