/*
 * Fetches the leaderboard from the server and shows it in a fixed set of prebuilt rows.
 * OpenLeaderBoard pauses the main controller, shows the leaderboard window and starts the request.
 * A non-empty reply that parses as JSON fills leaderBoardData. Apply then writes one player per
 * row in order and marks any row beyond the returned players as empty. A network error, an empty
 * reply or a JSON failure leaves the rows unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MegaDraw
{
    [System.Serializable]
    public class LeaderBoardData
    {
        /// <summary>
        /// Apply passes R, NN and C to LeaderBoardItem.SetData as the rank, nickname and flag
        /// index.
        /// </summary>
        public LB_PlayerInfo[] players_info;
    }

    [System.Serializable]
    public class LB_PlayerInfo
    {
        public int ID;
        public string NN;
        public int C;
        public int S;
        public int R;
    }

    public class LeaderBoardController : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Data Form JSON")]
        public LeaderBoardData leaderBoardData;

        [Header("Info")]
        public bool isLoadDataNow;
        public string serverResponse;

        [Header("Prefabs")]
        public List<LeaderBoardItem> ppItems = new List<LeaderBoardItem>();

        public void OpenLeaderBoard()
        {
            mc.ChangeState(MainController_State.Pause, false);
            mc.OpenWindow(mc.window_leaderBoard);

            LoadLeaderBoard();
        }

        public void CloseLeaderBoard()
        {
            mc.OpenWindow(mc.window_imageSelect);
        }

        void LoadLeaderBoard()
        {
            StartCoroutine(LoadLeaderBoard_Cor());
        }

        public IEnumerator LoadLeaderBoard_Cor()
        {
            WWWForm form = new WWWForm();

            WWW www = new WWW("http://draw-server.example/DrawServer/GetLeaderBoard.php", form.data, mc.headers_fix503);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
            }
            else
            {
                serverResponse = www.text;

                if (string.IsNullOrEmpty(serverResponse))
                {
                    yield break;
                }

                try
                {
                    leaderBoardData = JsonUtility.FromJson<LeaderBoardData>(serverResponse);
                }
                catch (System.Exception)
                {
                    yield break;
                }

                if(leaderBoardData != null)
                {
                    Apply();
                }
            }
        }

        void Apply()
        {
            for (int i = 0; i < ppItems.Count; i++)
            {
                // Rows past the end of players_info, or every row when players_info is null,
                // switch to the empty-space look.
                LB_PlayerInfo p = leaderBoardData.players_info != null && i < leaderBoardData.players_info.Length ? leaderBoardData.players_info[i] : null;
                if (p != null) ppItems[i].SetData(p.R, p.NN, p.C);
                else ppItems[i].SetType(LeaderBoardItem_Type.EmptySpace);
            }
        }
    }
}
