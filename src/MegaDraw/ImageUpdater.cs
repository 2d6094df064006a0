/*
 * Keeps the canvas tiles in sync with the server and sends queued pixel paints. While a game is
 * open, Update counts down and requests either the tiles around the current one or all 1024 in
 * full-image view, sending each tile's last-update string. The reply is a date, a '|' separator,
 * and then 1028-character blocks, each a four-digit tile index followed by 1024 characters passed
 * to that tile's SetPixelsInfo. The timer stays off from the request until every block is applied,
 * so the timed polls do not overlap. In number view, taps are raycast to a SpritePart. Queued
 * paint requests are sent one per frame while GlobalIsBusySendSetPixel is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

namespace MegaDraw
{
    public class ImageUpdater : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;
        Ray ray;
        RaycastHit hit;

        [Header("Update Time")]
        public float timeUpdate = 1f;
        public float curTimerUpdate;
        bool isTimerOn;

        [Header("Settings")]
        public float basicTimeUpdate;
        public float fullTimeUpdate;
        public bool isGradualyPainting = true;

        [HideInInspector]
        public string serverResponse;

        [Header("Set Pixel Order")]
        public List<SetPixelOrderItem> setPixelOrder = new List<SetPixelOrderItem>();

        /// <summary>
        /// Server time taken from the head of the last GetDraw reply.
        /// </summary>
        public DateTime lastDateTimeFromServer;

        //Preview
        [Header("Preview Settings")]
        public Camera previewCam;
        public RenderTexture[] imagesRenderTextures;

        //Global is busy
        [Header("Global Set Pixel Is Busy")]
        public bool GlobalIsBusySendSetPixel;

        #region Updaters
        /// <summary>
        /// Picks the poll interval for the current camera state. It also clamps a running countdown
        /// so that switching to a shorter interval takes effect at once: 5 s left with a new
        /// interval of 2 s drops to 2 s.
        /// </summary>
        public void CheckTimeUpdate()
        {
            if (mc.cameraState != MainController_CameraState.ShowImage)
            {
                timeUpdate = basicTimeUpdate;
            }
            else
            {
                timeUpdate = fullTimeUpdate;
            }

            if (curTimerUpdate >= timeUpdate)
            {
                curTimerUpdate = timeUpdate;
            }
        }

        void Start()
        {
            // The first poll fires about 0.1 s after start instead of waiting a full interval.
            curTimerUpdate = 0.1f;
            isTimerOn = true;
        }

        void Update()
        {
            if (mc.isGame)
            {
                UpdatePixelsInfo();

                if (mc.cameraState == MainController_CameraState.ShowNumbers)
                {
                    UpdateRayCast();
                }
            }

            // The paint queue keeps draining even when no game is open.
            UpdateOrder();
        }

        public void AddInOrder(SpritePart _spritePart, int x, int y)
        {
            SetPixelOrderItem p = new SetPixelOrderItem();
            p.spritePart = _spritePart;
            p.x = x;
            p.y = y;

            setPixelOrder.Add(p);
        }

        public void UpdateOrder()
        {
            if (!GlobalIsBusySendSetPixel &&
                setPixelOrder.Count != 0)
            {
                SetPixelOrderItem item = setPixelOrder[0];
                // The item is removed before it is sent, so this code attempts each request once
                // and does not retry it.
                setPixelOrder.RemoveAt(0);

                item.spritePart.PaintPixelInServer(item.x, item.y);
            }
        }

        void UpdatePixelsInfo()
        {
            if (isTimerOn)
            {
                curTimerUpdate -= Time.deltaTime;

                if (curTimerUpdate <= 0f)
                {
                    GetPixelInfos();
                    curTimerUpdate = timeUpdate;
                }
            }
        }
        #endregion

        #region Tap
        /// <summary>
        /// A press counts as a tap only if it is held for at most tapTimeMax (0.5 s) of unscaled
        /// time; longer presses are ignored.
        /// </summary>
        float tapTimeClick;
        float tapTimeMax = 0.5f;
        void UpdateRayCast()
        {
            if(Input.GetMouseButtonDown(0))
            {
                tapTimeClick = 0f;
            }

            if (Input.GetMouseButton(0))
            {
                tapTimeClick += Time.unscaledDeltaTime;
            }

            if (Input.GetMouseButtonUp(0))
            {
                if(tapTimeClick <= tapTimeMax)
                {
                    // Casts a ray from the sprite camera through the release point, up to 1000
                    // units; the hit point is passed to the tile's Tap.
                    ray = mc.cam_sprites.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(ray, out hit, 1000f))
                    {
                        SpritePart sp = hit.collider.gameObject.GetComponent<SpritePart>();
                        if (sp != null)
                        {
                            sp.Tap(hit.point);
                        }
                    }
                }
            }
        }
        #endregion

        void GetPixelInfos()
        {
            isTimerOn = false;
            StartCoroutine(GetPixelInfos_Cor(mc.currentImage));
        }

        [Header("DEBUG Settings")]
        public bool isIgnorePaletteColor;

        public IEnumerator GetPixelInfos_Cor(int _imageIndex)
        {
            WWWForm form = new WWWForm();
            form.AddField("_imageIndex", _imageIndex);
            // sprites carries the tile indices padded to four digits; times carries the matching
            // lastUpdateStr values joined by '|', in the same order.
            form.AddField("sprites", ArrayIntToString( GetNearestSpritesIndexes(mc.currentSpritePartIndex)));
            form.AddField("times", GetTimes(GetNearestSpritesIndexes(mc.currentSpritePartIndex)));

            WWW www = new WWW("http://draw-server.example/DrawServer/GetDraw.php", form.data, mc.headers_fix503);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
                isTimerOn = true;
            }
            else
            {
                serverResponse = www.text;

                // Reply layout: the date comes before the first '|', and the tile blocks come
                // after it.
                int separatorIndex = serverResponse.IndexOf('|');
                string dateStr = serverResponse.Substring(0, separatorIndex);
                serverResponse = serverResponse.Substring(separatorIndex + 1);

                // This date uses month/day order, unlike the connect reply's format.
                lastDateTimeFromServer = DateTime.ParseExact(dateStr,
                                                "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                // A remainder is only logged; the integer division in UpdateSprites_Cor ignores
                // the leftover tail.
                if(serverResponse.Length %1028 != 0)
                {
                    Debug.LogError(serverResponse.Length);
                }

                StartCor_UpdateSprites_Cor();
            }
        }

        public void StartCor_UpdateSprites_Cor()
        {
            StartCoroutine(this.UpdateSprites_Cor());
        }

        /// <summary>
        /// Prepared text sent as the sprites field in full-image view, in place of 1024 padded
        /// indices.
        /// </summary>
        public string prepareString_fieldSprite_Full;

        /// <summary>
        /// Fetches image 0 without pauses, renders it once through previewCam into its render
        /// texture, and then opens image selection. Yielding GetPixelInfos_Cor waits only for the
        /// request. The blocks are applied by a separately started coroutine, which, with gradual
        /// painting off, never yields and so finishes before WaitForEndOfFrame.
        /// </summary>
        public IEnumerator LoadAllImages()
        {
            isGradualyPainting = false;

            for(int i=0; i<1; i++)
            {
                yield return GetPixelInfos_Cor(i);

                previewCam.targetTexture = imagesRenderTextures[i];
                previewCam.enabled = true;
                yield return new WaitForEndOfFrame();
                previewCam.enabled = false;
            }

            mc.OpenWindow(mc.window_imageSelect);

            isGradualyPainting = true;
        }

        public IEnumerator UpdateSprites_Cor()
        {
            // A reply of 2056 characters holds 2 blocks: the first has its index at 0..3 and data
            // at 4..1027, the second its index at 1028..1031 and data at 1032..2055.
            int countUpdatedSprites = serverResponse.Length / 1028;

            for(int i=0; i<countUpdatedSprites; i++)
            {
                string tempString = serverResponse.Substring(1028 * i, 4);
                int index;
                // When the index cannot be parsed, it is logged and index stays 0, so that block
                // is applied to tile 0.
                if (!int.TryParse(tempString, out index))
                {
                    Debug.LogError("Can't Parse To Int : " + tempString);
                }

                tempString = serverResponse.Substring(1028 * i + 4, 1024);
                mc.sprites[index].SetPixelsInfo(tempString);

                if (isGradualyPainting)
                {
                    // With gradual painting on, waits 0.2 s after applying blocks 0, 16, 32 and so
                    // on, so a full 1024-tile reply takes 64 pauses, about 12.8 s.
                    if (i % 16 == 0)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }
            // Polling resumes only after every block has been applied.
            isTimerOn = true;
        }

        /// <summary>
        /// Full-image view or image selection requests all 1024 tiles. Otherwise it returns the 3
        /// by 3 neighbourhood of _centerSprite, clipped at the grid edge and listed column by
        /// column: corner tile 0 yields 0, 32, 1, 33.
        /// </summary>
        public int[] GetNearestSpritesIndexes(int _centerSprite)
        {
            Vector2 offset;
            int spriteIndex;
            List<int> tempList = new List<int>();

            if (mc.cameraState == MainController_CameraState.ShowImage ||
                mc.state == MainController_State.ImageSelect)
            {
                for (int i = 0; i < 1024; i++)
                {
                    tempList.Add(i);
                }
            }
            else
            {
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        offset.x = x;
                        offset.y = y;

                        spriteIndex = GetSpriteIndex(_centerSprite, offset);
                        if (spriteIndex != -1)
                        {
                            tempList.Add(spriteIndex);
                        }
                    }
                }
            }

            return tempList.ToArray();
        }

        /// <summary>
        /// The grid is 32 tiles wide and stored row by row, so index 33 is (1, 1).
        /// </summary>
        public Vector2 SpriteIndexToVec2(int _index)
        {
            Vector2 ret;
            ret.x = _index % 32;
            ret.y = _index / 32;
            return ret;
        }

        public int Vec2ToSpriteIndex(Vector2 _vec)
        {
            return (int)(_vec.y * 32f + _vec.x);
        }

        /// <summary>
        /// Returns -1 for offsets that leave the 32 by 32 grid, instead of wrapping to the next
        /// row.
        /// </summary>
        int GetSpriteIndex(int center, Vector2 dir)
        {
            Vector2 position = this.SpriteIndexToVec2(center) + dir;
            if (position.x >= 0 && position.x <= 31 &&
               position.y >= 0 && position.y <= 31)
            {
                return this.Vec2ToSpriteIndex(position);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Joins each tile's lastUpdateStr with '|' between entries and none at the end, so three
        /// tiles give "a|b|c". At least one index is required.
        /// </summary>
        public string GetTimes(int[] spriteIndexes)
        {
            string[] strings = new string[spriteIndexes.Length * 2 - 1];
            for (int i = 0; i < spriteIndexes.Length; i++)
            {
                strings[i * 2] = mc.sprites[spriteIndexes[i]].lastUpdateStr;
                if (i != spriteIndexes.Length - 1)
                    strings[i * 2 + 1] = "|";
            }

            return string.Concat(strings);
        }

        /// <summary>
        /// Pads each index to four digits, so 7 becomes "0007", letting the reader split the string
        /// in fixed steps. In full-image view it ignores the array and returns the prepared string.
        /// </summary>
        public string ArrayIntToString(int[] spriteIndexes)
        {
            if(mc.cameraState == MainController_CameraState.ShowImage)
            {
                return prepareString_fieldSprite_Full;
            }

            string str = string.Empty;
            int curCountDigits;
            for (int i = 0; i < spriteIndexes.Length; i++)
            {
                //0000 1000
                curCountDigits = GetCountsOfDigits(spriteIndexes[i]);
                for (int p = 0; p < 4 - curCountDigits; p++)
                {
                    str += "0";
                }

                str += spriteIndexes[i];
            }
            return str;
        }

        /// <summary>
        /// Counts decimal digits, with zero counted as one digit.
        /// </summary>
        private int GetCountsOfDigits(int number)
        {
            int count = number == 0 ? 1 : 0;
            while (number != 0)
            {
                count++;
                number /= 10;
            }
            return count;
        }
    }
}
