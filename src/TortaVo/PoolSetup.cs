/*
 * Inspector component that copies each prefab's name into its pool entry whenever it is edited. In
 * Awake it hands the array to PoolManager, so the pools exist before gameplay asks for objects by
 * name.
 */
using UnityEngine;

namespace TortaVo
{
    [AddComponentMenu("Pool/PoolSetup")]
    public class PoolSetup : MonoBehaviour {

        [SerializeField]private PoolManager.PoolPart[] pools;

        void OnValidate()
        {
            for (int i = 0; i < pools.Length; i++)
            {
                if (pools[i].prefab != null)
                    pools[i].name = pools[i].prefab.name;
            }
        }

        void Awake() {

            Initialize();
        }

        private void Initialize() {

            PoolManager.Initialize(pools);       
        }
        
    }
}
