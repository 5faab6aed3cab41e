/*
 * Singleton pool of inactive ElementBase objects created from the Earth and Coin templates.
 * GetElement hands out a free instance of the requested type, creating one first if none is free,
 * and removes it from the pool. Callers then activate and position it. ReturnElement parks it at a
 * distant spawn point, deactivates it and adds it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementPool : MonoBehaviour
{
    [SerializeField]
    private GameObject Earth;
    [SerializeField]
    private GameObject Coin;

    private List<ElementBase> pool;
    private Dictionary<ElementType,GameObject> Templates;

    private static ElementPool _instance;
    public static ElementPool Instance { get { return _instance; } }
    /// <summary>
    /// Parking spot for every instance that is created or returned.
    /// </summary>
    private Vector3 spownPosition = new Vector3(0, 100, -2000);

    void OnEnable()
    {
        _instance = this;
        pool = new List<ElementBase>();
        Templates = new Dictionary<ElementType, GameObject>();
        Templates.Add(ElementType.Earth, Earth);
        Templates.Add(ElementType.Coin, Coin);
    }

    void OnDisable()
    {

    }

    public void ReturnElement(ElementBase element)
    {
        element.transform.position = spownPosition;
        element.gameObject.SetActive(false);
        pool.Add(element);
    }

    public ElementBase GetElement(ElementType type)
    {
        // Creating one when none is free means GetElementOfType then finds an entry of that type.
        if (CountFree(type) == 0)
            AddElement(type);

        ElementBase element = GetElementOfType(type);
        pool.Remove(element);
        return element;
    }

    private ElementBase GetElementOfType(ElementType type)
    {
        for (int i = 0; i < pool.Count; i++)
        {
            // Returns the first match, so free elements are reused in list order.
            if (pool[i].Type.Equals(type))
                return pool[i];
        }
        return null;
    }

    public void AddElement(ElementType type)
    {
        // Throws KeyNotFoundException for any type without a template; only Earth and Coin are
        // registered.
        GameObject obj = Instantiate(Templates[type], spownPosition, Quaternion.identity);
        obj.name = type.ToString();
        obj.transform.parent = transform;
        pool.Add(obj.GetComponent<ElementBase>());
        obj.SetActive(false);
    }

    public int CountFree(ElementType type)
    {
        int count = 0;
        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i].Type.Equals(type))
                count++;
        }
        return count;
    }
}
