/*
 * Deactivating the object through ReturnToPool lets ObjectPooler.GetObject hand it out again.
 */
using UnityEngine;

namespace TortaVo
{
    [AddComponentMenu("Pool/PoolObject")]
    public class PoolableObject : MonoBehaviour {

        public void ReturnToPool(){

            this.gameObject.SetActive(false);
        }
    }
}
