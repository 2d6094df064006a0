/*
 * Keeps a list of inactive clones of one sample object under a shared parent. GetObject hands out
 * the first inactive clone, and when all are active it adds one more clone. Initialize must run
 * before GetObject, and PoolManager activates whatever GetObject returns.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TortaVo
{
    [AddComponentMenu("Pool/ObjectPooling")]
    public class ObjectPooler{
        
        private List<PoolableObject> objects;
        private Transform objectsParent;

        private void AddObject(PoolableObject sample, Transform objects_parent) {

            var clone = GameObject.Instantiate(sample.gameObject);
            clone.name = sample.name;
            clone.transform.SetParent(objects_parent);
            objects.Add(clone.GetComponent<PoolableObject>());
            clone.SetActive(false);
        }

        public void Initialize(int count, PoolableObject sample, Transform objects_parent) {

            objects = new List<PoolableObject>();
            objectsParent = objects_parent;
            for (int i = 0; i < count; i++)
            {
                AddObject(sample, objects_parent);
            }
        }

        public PoolableObject GetObject() {

            for (int i = 0; i < objects.Count; i++)
            {
                if (!objects[i].gameObject.activeInHierarchy)
                    return objects[i];
            }

            // The extra clone copies the first pooled object and goes at the end of the list, so
            // the next line returns it, still inactive.
            AddObject(objects[0], objectsParent);
            return objects[objects.Count-1];
        }

        
    }
}
