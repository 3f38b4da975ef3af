/*
 * Keeps inactive objects in a last-in, first-out list. Get reuses the most recently stored object,
 * or instantiates the prefab loaded from Resources in Awake if the list is empty. Put parks an
 * object under the pool and deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pool : MonoBehaviour
{
    public List<Transform> list;
    public GameObject prefab;
    public string prefabAddress;
    private void Awake()
    {
        list = new List<Transform>();
        prefab = Resources.Load<GameObject>(prefabAddress);
    }
    public Transform Get(Vector3 posi, Quaternion rota, Transform parent)
    {
        if (list.Count > 0)
        {
            Transform go = list[list.Count - 1]; list.RemoveAt(list.Count - 1);
            go.SetParent(parent); go.position = posi; go.rotation = rota;
            // Activation comes after the parent and pose are set, so OnEnable already sees the new
            // placement.
            go.gameObject.SetActive(true);
            return go;
        }
        return Instantiate(prefab, posi, rota, parent).transform;
    }
    public void Put(Transform go)
    {
        go.parent = transform;
        go.gameObject.SetActive(false);
        list.Add(go);
    }
}
