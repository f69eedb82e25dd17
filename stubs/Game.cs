// Stand-in for the game's own types that the plugin reads and patches: ItemDrop, Piece and ZNetScene.
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
}

public class Piece : MonoBehaviour
{
    public Requirement[] m_resources;

    private void Awake()
    {
    }

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public int m_amountPerLevel;
        public bool m_recover;
    }
}

public class ZNetScene : MonoBehaviour
{
    public List<GameObject> m_prefabs = new List<GameObject>();

    public GameObject GetPrefab(string name)
    {
        return m_prefabs.Find(prefab => prefab.name == name);
    }

    private void Awake()
    {
    }

    private void OnDestroy()
    {
    }
}
