/*
 * Maps names to Unity assets, pairing names[i] with items[i]. GetItem builds the dictionary on
 * first use and again after SetCacheDirty. Entries past the end of the shorter array are ignored,
 * a missing name returns null, and a duplicate name makes Cache throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class CacheDatabase<T> : ScriptableObject where T : Object {
    public string[] names;
    public T[] items;

    public Dictionary<string, T> cache;

    private bool _cached = false;

    public void Cache() {
        int min = Mathf.Min(names.Length, items.Length);
        cache = new Dictionary<string, T>();
        for (int i = 0; i < min; i++) {
            cache.Add(names[i], items[i]);
        }

        _cached = true;
    }

    public void SetCacheDirty() {
        _cached = false;
    }

    public bool IsCached() {
        return _cached;
    }

    public T GetItem(string aName) {
        if (cache == null || _cached == false) {
            Cache();
        }

        if (cache.ContainsKey(aName)) {
            return cache[aName];
        }

        return null;
    }
}
