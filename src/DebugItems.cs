/*
 * Keeps one static list of debug objects and keeps their active state equal to show. AddMe applies
 * the current value at once when an instance exists. Update reapplies only when show differs from
 * the value Apply last used.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug switches. Registered debug objects are active only while show is on.
/// </summary>
public class DebugItems : MonoBehaviour
{
    public bool useDownloadedFiles = false;

    public bool ignoreZeroLives = false;

    public bool show = false;

    private static DebugItems instance;

    /// <summary>
    /// Static, so objects registered before Awake are kept and switched when Apply runs.
    /// </summary>
    private static List<GameObject> items;

    private bool shown;

    void Awake()
    {
        instance = this;
        Apply();
    }

    void Update()
    {
        if (show != shown)
            Apply();
    }

    public static void AddMe(GameObject item)
    {
        if (items == null)
            items = new List<GameObject>();
        if (!items.Contains(item))
            items.Add(item);
        if (instance != null)
            item.SetActive(instance.show);
    }

    private void Apply()
    {
        shown = show;
        if (items == null)
            return;
        foreach (GameObject item in items)
        {
            // Destroyed objects stay in the list and are skipped.
            if (item)
                item.SetActive(show);
        }
    }
}
