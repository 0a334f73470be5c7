/*
 * Creates one item from the prefab under this object, on Start and on every Spawn call. Each item
 * gets this spawner's sprite and id and is set to block raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDNDSpawner : MonoBehaviour
{
    [SerializeField]
    GameObject _itemPref;
    public Sprite sprite;
    [SerializeField]
    private int _id;

    private void Start()
    {
        Spawn();
    }

    public void Spawn()
    {
        // With false, the copy keeps its prefab transform as local values under this parent.
        GameObject otItem = Instantiate(_itemPref, transform, false);
        otItem.GetComponent<CanvasGroup>().blocksRaycasts = true;
        otItem.GetComponentInChildren<Image>().sprite = sprite;
        otItem.GetComponent<CSpawnedItem>().SetId(_id);
    }

    public void SetId(int pId)
    {
        _id = pId;
    }

    public int GetId()
    {
        return _id;
    }
}
