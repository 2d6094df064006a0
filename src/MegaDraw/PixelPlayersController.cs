/*
 * Polls the server for players near the current view and shows them as PixelPlayerItem markers.
 * Update runs the countdown only in Game with ShowPlayers active; when it expires, GetPPInfos
 * stops the timer and starts a coroutine that posts the image index and nearby part indexes,
 * parses the JSON reply into all and calls Apply. Every exit of the coroutine turns the timer back
 * on, so only one request is in flight at a time. Apply grows a reusable pool of items as needed,
 * parks all of them, then initialises one per reported player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MegaDraw
{
    public class PixelPlayersController : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Data Form JSON")]
        public PPDatas all;

        [Header("Info")]
        public string serverResponse;

        [Header("Prefabs")]
        public GameObject ppPrefab;

        [Header("Update Time")]
        public float timeUpdate = 1f;

        [Header("Settings")]
        public int maxItemPerSprite = 50;

        public float curTimerUpdate;
        bool isTimerOn;
        public List<PixelPlayerItem> ppItems = new List<PixelPlayerItem>();

        void Start()
        {
            // The first poll waits 2 seconds; later ones wait timeUpdate.
            curTimerUpdate = 2;
            isTimerOn = true;
        }

        void Update()
        {
            if (mc.isGame && mc.cameraState == MainController_CameraState.ShowPlayers)
            {
                UpdateTimer();
            }
        }
        void UpdateTimer()
        {
            if (isTimerOn)
            {
                curTimerUpdate -= Time.deltaTime;
                if (curTimerUpdate <= 0)
                {
                    GetPPInfos();
                    curTimerUpdate = timeUpdate;
                }
            }
        }

        public void GetPPInfos()
        {
            isTimerOn = false;
            StartCoroutine(GetPPInfos_Cor());
        }
        public IEnumerator GetPPInfos_Cor()
        {
            WWWForm form = new WWWForm();
            form.AddField("_imageIndex", mc.currentImage);
            // Sent as a single string that imageUpdater builds from the indexes around
            // currentSpritePartIndex.
            form.AddField("sprites", mc.imageUpdater.ArrayIntToString(mc.imageUpdater.GetNearestSpritesIndexes(mc.currentSpritePartIndex)));

            // mc.headers_fix503 supplies the User-Agent header for this request.
            WWW www = new WWW("http://pixel-server.example/MegaDrawServer/GetPlayers.php", form.data, mc.headers_fix503);
            yield return www;

            // A network error is logged and polling resumes; the markers from the last round stay
            // where they are.
            if (www.error != null)
            {
                Debug.LogError(www.error);
                isTimerOn = true;
                yield break;
            }

            serverResponse = www.text;

            if (string.IsNullOrEmpty(serverResponse))
            {
                isTimerOn = true;
                yield break;
            }
            else
            {
                try
                {
                    // JsonUtility needs an object with a pp_datas array; a parse failure resumes
                    // polling with nothing logged.
                    all = JsonUtility.FromJson<PPDatas>(serverResponse);
                }
                catch (System.Exception)
                {
                    isTimerOn = true;
                    yield break;
                }

                // A reply that parses but has no pp_datas leaves the markers unchanged.
                if (all != null && all.pp_datas != null)
                {
                    Apply();
                }
            }

            isTimerOn = true;
        }

        /// <summary>
        /// Relies on InstantiatePrefabs using the same skip rules and per-part cap, so
        /// _indexForInit never reaches past ppItems.Count.
        /// </summary>
        void Apply()
        {
            InstantiatePrefabs();
            // Every pooled item is first moved to (0, 0, -100); items left over when fewer players
            // are reported stay there.
            ResetPrefabs();

            int _pdLength = all.pp_datas.Length;

            int _indexForInit = 0;
            for (int i = 0; i < _pdLength; i++)
            {
                if (all.pp_datas[i] == null || all.pp_datas[i].pp_infos == null || !IsSpriteIndexInRange(all.pp_datas[i].SI))
                {
                    continue;
                }

                // At most maxItemPerSprite players are shown per part; 80 reported with the
                // default 50 shows the first 50.
                int _max = Mathf.Min(all.pp_datas[i].pp_infos.Length, maxItemPerSprite);

                for (int j = 0; j < _max; j++)
                {
                    ppItems[_indexForInit].Init(all.pp_datas[i].SI, all.pp_datas[i].pp_infos[j]);
                    _indexForInit++;
                }
            }
        }

        void ResetPrefabs()
        {
            for (int i = 0; i < ppItems.Count; i++)
            {
                ppItems[i].transform.position = Vector3.back * 100;
            }
        }

        /// <summary>
        /// Protects the mc.sprites lookup in PixelPlayerItem.Init from part indexes that fall
        /// outside the array.
        /// </summary>
        bool IsSpriteIndexInRange(int _spriteIndex)
        {
            return mc.sprites != null && _spriteIndex >= 0 && _spriteIndex < mc.sprites.Length;
        }

        void InstantiatePrefabs()
        {
            int _neededPlayers = 0;
            for (int i = 0; i < all.pp_datas.Length; i++)
            {
                if (all.pp_datas[i] == null || all.pp_datas[i].pp_infos == null || !IsSpriteIndexInRange(all.pp_datas[i].SI))
                {
                    continue;
                }

                _neededPlayers += Mathf.Max(0, Mathf.Min(all.pp_datas[i].pp_infos.Length, maxItemPerSprite));
            }

            // The pool only grows: a negative count creates nothing, and surplus items are kept
            // for later rounds.
            int _countToCreate = _neededPlayers - ppItems.Count;

            for (int i = 0; i < _countToCreate; i++)
            {
                // New items are parented to this controller until Init reparents them to a sprite
                // part.
                GameObject pf = Instantiate(ppPrefab, transform);
                ppItems.Add(pf.GetComponent<PixelPlayerItem>());
            }
        }
    }

    [System.Serializable]
    public class PPDatas
    {
        public PixelsPlayers[] pp_datas;

        /// <summary>
        /// Counts every entry, skipping parts with null pp_infos, without the cap or range check
        /// that Apply uses.
        /// </summary>
        public int GetCountPlayers()
        {
            int _result = 0;
            for (int i = 0; i < pp_datas.Length; i++)
            {
                if (pp_datas[i].pp_infos != null)
                {
                    _result += pp_datas[i].pp_infos.Length;
                }
            }

            return _result;
        }
    }

    [System.Serializable]
    public class PixelsPlayers
    {
        /// <summary>
        /// Field names must match the JSON keys for JsonUtility; SI is used as the index into
        /// mc.sprites.
        /// </summary>
        public int SI;
        public PPInfo[] pp_infos;

    }

    [System.Serializable]
    public class PPInfo
    {
        /// <summary>
        /// Init uses PI as the cell index, NN as the label text, C for the flag and S for the skin.
        /// </summary>
        public int PI;
        public string NN;
        public int C;
        public int S;
    }
}
