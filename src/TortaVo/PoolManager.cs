/*
 * Builds one ObjectPooler for each configured entry that has a prefab, all under a single new
 * parent object named Pool. It serves pooled objects by entry name, placing and activating each
 * one. The state is static, so a second Initialize replaces the pool list and creates another
 * parent object.
 */
using UnityEngine;
using System;

namespace TortaVo
{
    /// <summary>
    /// This class creates all pools, initializes them, and returns requested objects.
    /// </summary>
    public class PoolManager {

        /// <summary>
        /// One pool's settings; Initialize fills in pooler, which stays null for an entry without a
        /// prefab.
        /// </summary>
        [Serializable]
        public struct PoolPart
        {
            public string name;
            public PoolableObject prefab;
            public int count;
            public ObjectPooler pooler;
        }

        private static PoolPart[] pools;
        private static GameObject objectsParent;

        public static void Initialize(PoolPart[] newPools) {

            // Keeps the caller's array, and because PoolPart is a struct, pooler is written
            // directly into that array's elements.
            pools = newPools;

            objectsParent = new GameObject();
            objectsParent.name = "Pool";

            for (int i = 0; i < pools.Length; i++)
            {
               if (pools[i].prefab != null)
                {
                    pools[i].pooler = new ObjectPooler();
                    pools[i].pooler.Initialize(pools[i].count, pools[i].prefab, objectsParent.transform);
               }
            }
        }

        public static GameObject GetObject(string name, Vector3 position, Quaternion rotation) {

            GameObject returnedObject = null;
            
            if (pools != null)
            {
                for (int i = 0; i < pools.Length; i++)
                {
                    // The first entry whose name matches exactly wins. No match, or a call before
                    // Initialize, returns null.
                    if (string.Compare(pools[i].name, name) == 0)
                    {
                        returnedObject = pools[i].pooler.GetObject().gameObject;
                        returnedObject.transform.position = position;
                        returnedObject.transform.rotation = rotation;
                        returnedObject.SetActive(true);
                        return returnedObject;
                    }
                }
            }

            return returnedObject;
        }
    }
}
