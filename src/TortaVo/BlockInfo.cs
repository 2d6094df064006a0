/*
 * Serializable per-block record pairing a color identifier with whether that block has been
 * painted.
 */
using UnityEngine;

namespace TortaVo
{
    [System.Serializable]
    public class BlockInfo
    {
        public int colorID;
        public bool isPainted;

        public BlockInfo(bool painted, int id)
        {
            isPainted = painted;
            colorID = id;
        }
    }
}
