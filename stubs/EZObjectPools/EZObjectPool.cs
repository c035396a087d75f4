// Stands in for EZObjectPools (object pool plug-in): inactive copies of a template, parented to the pool,
// handed out activated and placed.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public string PoolName;
        public int StartSize;
        public bool AutoResize;
        public bool InstantiateOnAwake;

        private List<GameObject> _objects = new List<GameObject>();

        public static EZObjectPool CreateObjectPool(GameObject template, string name, int startSize, bool autoResize,
            bool instantiateImmediate)
        {
            EZObjectPool pool = new GameObject(name).AddComponent<EZObjectPool>();
            pool.Template = template;
            pool.PoolName = name;
            pool.StartSize = startSize;
            pool.AutoResize = autoResize;
            pool.InstantiateOnAwake = instantiateImmediate;
            if (instantiateImmediate)
            {
                pool.Fill();
            }
            return pool;
        }

        public bool TryGetNextObject(Vector3 position, Quaternion rotation)
        {
            GameObject obj;
            return TryGetNextObject(position, rotation, out obj);
        }

        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            _objects.RemoveAll(o => o == null);
            obj = _objects.Find(o => !o.activeSelf);
            if (obj == null && (AutoResize || _objects.Count < StartSize))
            {
                obj = AddCopy();
            }
            if (obj == null)
            {
                return false;
            }
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return true;
        }

        public void DeletePool(bool deleteActiveObjects)
        {
            foreach (GameObject obj in _objects)
            {
                if (obj != null && (deleteActiveObjects || !obj.activeSelf))
                {
                    Destroy(obj);
                }
                else if (obj != null)
                {
                    obj.transform.SetParent(null);
                }
            }
            _objects.Clear();
            Destroy(gameObject);
        }

        private void Awake()
        {
            if (InstantiateOnAwake && Template != null)
            {
                Fill();
            }
        }

        private void Fill()
        {
            while (_objects.Count < StartSize)
            {
                AddCopy();
            }
        }

        private GameObject AddCopy()
        {
            GameObject obj = (GameObject)Instantiate(Template);
            obj.SetActive(false);
            obj.transform.SetParent(transform);
            _objects.Add(obj);
            return obj;
        }
    }
}
