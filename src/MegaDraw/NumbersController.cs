/*
 * Places colour-number labels over the unpainted pixels of sprite parts near the view.
 * UpdateNumbers only stores the requested part indexes and raises a flag, and Update rebuilds at
 * most once per timeUpdate seconds, so many camera events in a row collapse into one pass. Labels
 * come from a fixed pool of TextMeshes that is reused in ring order, and indexes records which
 * pixel key each label currently shows.
 */
using UnityEngine;

namespace MegaDraw
{
    public class NumbersController : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Text Meshes")]
        public TextMesh[] textMeshes;

        [Header("Update Time")]
        public float timeUpdate = 0.1f;

        [Header("Indexes Index")]
        public int lastIndex;
        /// <summary>
        /// Pixel key per label, spriteIndex * 4096 plus the cell index; -1 marks a label that has
        /// never been used.
        /// </summary>
        public int[] indexes;

        [Header("Grids")]
        public Transform[] pixelsGridSprites;

        public float curTimerUpdate;
        public bool isNeedUpdate;
        int[] spriteIndexes;

        Vector2 sizeBorder;

        Vector3 labelPos;

        void Start()
        {
            indexes = new int[textMeshes.Length];
            for (int i = 0; i < textMeshes.Length; i++)
            {
                indexes[i] = -1;
            }

            curTimerUpdate = timeUpdate;
        }

        /// <summary>
        /// Linear search over the pool; returns the slot showing that key, or -1.
        /// </summary>
        public int FindTextMeshIndex(int _index)
        {
            for (int i = 0; i < indexes.Length; i++)
            {
                if (indexes[i] == _index)
                {
                    return i;
                }
            }

            return -1;
        }

        void Update()
        {
            curTimerUpdate -= Time.deltaTime;
            // The timer keeps counting down with no request pending, so the first request after a
            // quiet spell is handled on the next frame.
            if (curTimerUpdate <= 0 && isNeedUpdate)
            {
                UpdateNumbersNow();
                curTimerUpdate = timeUpdate;
            }
        }

        void UpdateNumbersNow()
        {
            for (int i = 0; i < spriteIndexes.Length; i++)
            {
                SetNumbers(spriteIndexes[i]);

                // Grid markers are moved only for as many parts as there are grid transforms;
                // extra parts get labels but no grid.
                if (pixelsGridSprites.Length > i)
                {
                    pixelsGridSprites[i].transform.position = mc.sprites[spriteIndexes[i]].transform.position;
                }
            }

            isNeedUpdate = false;
        }

        public void UpdateNumbers(int[] _spriteIndexes)
        {
            isNeedUpdate = true;
            spriteIndexes = _spriteIndexes;
        }

        void SetNumbers(int _spriteIndex)
        {
            // A label at or beyond orthographicSize + 0.01 from the camera centre on either axis
            // is skipped; both axes use the same bound.
            sizeBorder.x = sizeBorder.y = mc.cam_sprites.orthographicSize + 0.01f;
            Vector3 _cameraPos = mc.cam_sprites.transform.position;
            _cameraPos.z = 0;

            int[] _colors = mc.colorsController.images[mc.currentImage].spritesColors[_spriteIndex].colors;
            bool[] _isPaint = mc.colorsController.images[mc.currentImage].spritesColors[_spriteIndex].isPaint;

            int _keyBase = _spriteIndex * 4096;
            // Cells are 0.01 apart in a 64-wide grid whose corner sits at -0.315, +0.315 from the
            // part centre. Cell i goes to column i % 64 and y = top - (63 - i / 64) * 0.01; for
            // example, i = 130 lands at x + 0.02 and 0.61 below the top.
            Vector3 _beginPos = mc.sprites[_spriteIndex].transform.position + new Vector3(-0.315f, 0.315f, 0);

            for (int i = 0; i < _colors.Length; i++)
            {
                labelPos.x = _beginPos.x + i % 64 * 0.01f;
                labelPos.y = _beginPos.y - (((64 - 1) - i / 64)) * 0.01f;
                labelPos.z = 0;

                if (Mathf.Abs(labelPos.x - _cameraPos.x) >= sizeBorder.x)
                {
                    continue;
                }
                if (Mathf.Abs(labelPos.y - _cameraPos.y) >= sizeBorder.y)
                {
                    continue;
                }

                // Pixels that already have a label are skipped so a refresh adds no duplicates;
                // painted pixels never get one.
                if (FindTextMeshIndex(_keyBase + i) != -1)
                {
                    continue;
                }

                if (_isPaint[i])
                {
                    continue;
                }

                // Shows the colour index plus one, so colour 0 reads as 1.
                textMeshes[lastIndex].text = (_colors[i] + 1) + string.Empty;
                textMeshes[lastIndex].transform.position = labelPos;

                indexes[lastIndex] = _keyBase + i;
                lastIndex++;
                if (lastIndex >= indexes.Length)
                {
                    lastIndex = 0;
                }

            }
        }

        /// <summary>
        /// The key uses the same layout as SetNumbers, with y * 64 + x as the cell index. The label
        /// is moved to z = -10 but keeps its slot and key in indexes, so SetNumbers will not label
        /// that pixel again until the ring reuses the slot.
        /// </summary>
        public void OffCertainNumber(int _spriteIndex, int x, int y)
        {
            int _textMeshIndex = FindTextMeshIndex((_spriteIndex * 4096) + (y * 64) + x);

            if (_textMeshIndex != -1)
            {
                labelPos = textMeshes[_textMeshIndex].transform.position;
                labelPos.z = -10;
                textMeshes[_textMeshIndex].transform.position = labelPos;
            }
        }
    }
}
