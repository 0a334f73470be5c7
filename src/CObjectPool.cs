/*
 * Recycles instances of a prefab carrying component T so objects are reused instead of created and
 * destroyed. Setup order matters: SetInitialData supplies the prefab and sizes, SetDeadFunctions
 * the callbacks, then APIInit builds the lists and preloads objects. GetObject hands an object
 * out, and APIUpdate, called regularly, takes back any that the IsDead callback reports finished.
 * Every created object stays in _objectList, while _availableList and _activeList split it into
 * waiting objects, parented under an "Available" child of the root, and handed-out ones, parented
 * under the root itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CObjectPool<T> where T : MonoBehaviour {
    public int _initialSize = 10;
    public int _increaseSize = 20;

    public delegate bool IsDead(T aObj);

    private GameObject _objectPrefab;

    private List<T> _objectList;
    private List<T> _availableList;
    private List<T> _activeList;

    private Transform _availableRoot;
    private Transform _poolRoot;

    private Action<T, bool> _setDead;
    private IsDead _isDead;

    /// <summary>
    /// aPurge true destroys every existing object and empties the lists; false keeps the objects
    /// and moves all of them into the available list and out of the active list.
    /// </summary>
    public virtual void APIInit(Transform aRoot, bool aPurge = true) {
        _poolRoot = aRoot;
        _availableRoot = new GameObject("Available").transform;
        _availableRoot.SetParent(_poolRoot);

        if (aPurge == true) {
            Purge();
        } else {
            if(_availableList != null) {
                _availableList.Clear();
            } else {
                _availableList = new List<T>();
            }

            if(_activeList != null) {
                _activeList.Clear();
            } else {
                _activeList = new List<T>();
            }

            if(_objectList == null) {
                _objectList = new List<T>();
            } else {
                T obj;
                for(int i = 0; i < _objectList.Count; i++) {
                    obj = _objectList[i];
                    obj.gameObject.SetActive(false);
                    obj.transform.SetParent(_availableRoot);
                    _availableList.Add(obj);
                }
            }
        }

        // Preloads only the shortfall, so with _initialSize 10 and 4 kept objects, 6 are created.
        if(_availableList.Count < _initialSize) {
            AddNewObjects(_initialSize - _availableList.Count);
        }
    }

    public void SetInitialData(GameObject aPrefab, int aInitialSize = 10, int aIncreaseSize = 10) {
        _objectPrefab = aPrefab;
        _initialSize = aInitialSize;
        _increaseSize = aIncreaseSize;
    }

    private void AddNewObjects(int amount) {
        for (int i = 0; i < amount; i++) {
            GameObject obj = GameObject.Instantiate(_objectPrefab);
            // The suffix is the object count before this one is added, so names run prefab_0,
            // prefab_1 and so on.
            obj.name = _objectPrefab.name + "_" + _objectList.Count;
            obj.SetActive(false);

            T cObj = obj.GetComponent<T>();
            cObj.transform.SetParent(_availableRoot);

            _objectList.Add(cObj);
            _availableList.Add(cObj);
        }
    }

    public virtual void APIUpdate() {
        // Walks backwards so removing index i does not shift entries still to be checked.
        for (int i = _activeList.Count - 1; i >= 0; i--) {
            T obj = _activeList[i];

            if (_isDead(obj)) {
                RemoveByIndex(i);
            }
        }
    }

    public T GetObject() {
        // An empty pool grows by _increaseSize at once rather than one object at a time.
        if (_availableList.Count == 0) {
            AddNewObjects(_increaseSize);
        }

        T obj = _availableList[0];
        _availableList.RemoveAt(0);
        _activeList.Add(obj);
        obj.gameObject.SetActive(true);
        // Invokes the callback given to SetDeadFunctions, so that must be set before the first
        // call.
        _setDead(obj, false);
        obj.transform.SetParent(_poolRoot);
        return obj;
    }

    private void RemoveByIndex(int aIndex) {
        T obj = _activeList[aIndex];
        obj.gameObject.SetActive(false);
        _activeList.RemoveAt(aIndex);
        _availableList.Add(obj);
        obj.transform.SetParent(_availableRoot);
    }

    private void Purge() {
        if(_objectList != null) {
            for (int i = 0; i < _objectList.Count; i++) {
                GameObject.Destroy(_objectList[i].gameObject);
            }
            _objectList.Clear();
        } else {
            _objectList = new List<T>();
        }

        if(_availableList != null) {
            _availableList.Clear();
        } else {
            _availableList = new List<T>();
        }

        if(_activeList != null) {
            _activeList.Clear();
        } else {
            _activeList = new List<T>();
        }
        
    }

    public void Clear() {
        for (int i = _activeList.Count - 1; i >= 0; i--) {
            RemoveByIndex(i);
        }
    }

    public int NumberOfActives() {
        return _activeList.Count;
    }

    public GameObject GetPrefab() {
        return _objectPrefab;
    }

    public void SetDeadFunctions(Action<T,bool> aSetDead, IsDead aIsDead){
        _setDead = aSetDead;
        _isDead = aIsDead;
    }
}
