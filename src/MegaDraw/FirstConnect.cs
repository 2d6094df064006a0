/*
 * Performs the first server handshake and then repeats it as a reconnect poll. Connect starts a
 * coroutine that posts the player ID and parses the JSON reply into FirstConnectJSON. The reply is
 * then converted into the static FirstConnectData, and the player ID, password, image statistics
 * and warnings are pushed onto MainController. Only a first successful connect switches to image
 * selection. Each success arms the countdown in Update, which reconnects every timeUpdate seconds;
 * a failure leaves the countdown off. The server-update window is stored in PlayerPrefs, so its
 * dates persist beyond a single session.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

namespace MegaDraw
{
    [System.Serializable]
    public class FirstConnectJSON
    {
        public int errorCode;
        public int playerID;
       
        [Header("Target Versions")]
        public float androidVer;
        public float iosVer;

        [Header("Images Info")]
        public SimpleImageInfo[] imagesInfo;

        /// <summary>
        /// Received as text in yyyy-MM-dd HH:mm:ss format and converted to dates in
        /// UpdateResponceDataFromJSON.
        /// </summary>
        [Header("Server Update Interval")]
        public string serverUpdateStart;
        public string serverUpdateEnd;

        public string pass = string.Empty;
    }

    [System.Serializable]
    public class SimpleImageInfo
    {
        public int countPlayers;
        public float imageProgress;
    }

    [System.Serializable]
    public class FirstConnectData
    {
        public int errorCode;
        public int playerID;
       
        [Header("Target Versions")]
        public float androidVer;
        public float iosVer;

        [Header("Images Info")]
        public SimpleImageInfo[] imagesInfo;

        public string pass = string.Empty;

        /// <summary>
        /// Backed by PlayerPrefs rather than a field, so every FirstConnectData instance reads the
        /// same value. When the stored string is missing or cannot be parsed, TryParse leaves
        /// DateTime.MinValue.
        /// </summary>
        public DateTime serverUpdateStart
        {
            get
            {
                DateTime valDate;
                DateTime.TryParse(PlayerPrefs.GetString("ServerUpdateStart"), out valDate);
                return valDate;
            }
            set
            {
                PlayerPrefs.SetString("ServerUpdateStart", value.ToString());
            }
        }

        public DateTime serverUpdateEnd
        {
            get
            {
                DateTime valDate;
                DateTime.TryParse(PlayerPrefs.GetString("ServerUpdateEnd"), out valDate);
                return valDate;
            }
            set
            {
                PlayerPrefs.SetString("ServerUpdateEnd", value.ToString());
            }
        }

        /// <summary>
        /// True while the current UTC time lies inside the stored window, including both ends. When
        /// both dates are MinValue, the end check fails and the result is false.
        /// </summary>
        public bool IsTimeUpdateServer()
        {
            DateTime curDate = DateTime.UtcNow;

            if(curDate >= serverUpdateStart &&
               curDate <= serverUpdateEnd)
            {
                return true;
            }

            return false;
        }
    }

	public class FirstConnect : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Server Response")]
        public string serverResponse;

        [Header("Response JSON")]
        public FirstConnectJSON responseJSON;

        [Header("Response DATA")]
        public static FirstConnectData responseData;

		[Header("Update Time")]
		public float timeUpdate = 60f;
		public float curTimerUpdate;
		bool isTimerOn;

        //UI
        [Header("UI")]
        public UILabel countPlayers2;

        void Start()
        {
			curTimerUpdate = timeUpdate;
        }

        void Update()
        {
			UpdateReconnectTimer();
        }

        /// <summary>
        /// Counts down only while isTimerOn is true. Connect_Cor turns the timer off before its
        /// first yield, so a slow reply cannot start a second poll.
        /// </summary>
        void UpdateReconnectTimer()
        {
            if (isTimerOn)
            {
                curTimerUpdate -= Time.deltaTime;

                if (curTimerUpdate <= 0f)
                {
                    Connect(true);
                    curTimerUpdate = timeUpdate;
                }
            }
        }

        public void Connect(bool _isReconnect)
        {
            StartCoroutine(Connect_Cor(_isReconnect));
        }

        IEnumerator Connect_Cor(bool _isReconnect)
        {
            // Polling stays paused for the whole request; only a reply with errorCode 0 turns it
            // back on.
            isTimerOn = false;

            WWWForm form = new WWWForm();
            form.AddField("_playerID", mc.playerID);

            // Posts the form with MainController's extra headers and waits for the response.
            WWW www = new WWW("http://draw-server.example/DrawServer/Connect.php", form.data, mc.headers_fix503);
            yield return www;

            if (www.error != null)
            {
                Connect_Fail_wwwError(www.error);
                yield break;
            }
            else
            {
                serverResponse = www.text;

                // An empty body is handled the same way as an incompatible app version.
                if (string.IsNullOrEmpty(serverResponse))
                {
                    mc.ShowMessage(MessagesController_PreparedMessage.WrongVersionApp);
                    yield break;
                }

                // JsonUtility throws on malformed JSON; that case also shows the wrong-version
                // message.
                try
                {
                    responseJSON = JsonUtility.FromJson<FirstConnectJSON>(serverResponse);
                }
                catch (Exception)
                {
                    mc.ShowMessage(MessagesController_PreparedMessage.WrongVersionApp);
                    yield break;
                }

                #region CheckErrorCode
                // Conversion happens before errorCode is checked. The reply must therefore carry
                // both dates in the expected format and at least one imagesInfo entry, even when
                // errorCode is nonzero.
                UpdateResponceDataFromJSON();

                if (responseData.errorCode == 0)
                {
                    // A reconnect only refreshes the data; only the first connect changes the
                    // state.
                    if (!_isReconnect)
                    {
						Connect_OK();
                    }
                    isTimerOn = true;
                }
                else
                {
                    Connect_Fail_serverError(responseData.errorCode);
                }
                #endregion
            }
        }

        public void Connect_OK()
        {
            mc.ChangeState(MainController_State.ImageSelect, true);
        }

        public void Connect_Fail_wwwError(string error)
        {
            mc.ShowMessage(MessagesController_PreparedMessage.FailConnection);

            Debug.LogError(error);
        }

		public void Connect_Fail_serverError(int _errorCode)
        {
            mc.ShowMessage(MessagesController_PreparedMessage.FailConnection);

            Debug.LogError("Connect_Fail_serverError , ErrorCode = " + _errorCode);
        }

        /// <summary>
        /// Copies the JSON reply field by field into a new static FirstConnectData, parsing both
        /// dates with the invariant culture. It then fills the first image entry's statistics and
        /// copies the credentials to MainController. Finally, it raises any server-update or
        /// version warning and refreshes the player-count label.
        /// </summary>
        public void UpdateResponceDataFromJSON()
        {
            responseData = new FirstConnectData();
            responseData.errorCode = responseJSON.errorCode;

            responseData.playerID = responseJSON.playerID;
            responseData.pass = responseJSON.pass;

            responseData.serverUpdateStart = DateTime.ParseExact(responseJSON.serverUpdateStart, 
                                                "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            responseData.serverUpdateEnd = DateTime.ParseExact(responseJSON.serverUpdateEnd,
                                                "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            responseData.androidVer = responseJSON.androidVer;
            responseData.iosVer = responseJSON.iosVer;
            responseData.imagesInfo = responseJSON.imagesInfo;

            // Covers only the first image: imagesInfo[0] feeds imageSelectItems[0]. The player
            // count shown is offset by 130, and progress is a fraction shown as a percentage, so
            // 0.4567 becomes "45.67 %".
            for (int i = 0; i < 1; i++)
            {
                mc.imageSelectItems[0].SetValues(
                    (responseData.imagesInfo[i].countPlayers + 130) + string.Empty,
                    ((responseData.imagesInfo[i].imageProgress * 100f).ToString("00.00") + " %")
                    );
            }

            // The server-assigned ID and pass replace MainController's values, so the next Connect
            // posts the returned ID.
            mc.playerID = responseData.playerID;
            mc.pass = responseData.pass;

            CheckIsTimeUpdateServer();

            CheckVersionApp();

            UpdateLabels();
        }

        /// <summary>
        /// Leaves the label unchanged when the current image reports zero players; otherwise it
        /// shows the count plus 130, matching the image list. mc.currentImage must be a valid index
        /// into imagesInfo.
        /// </summary>
        public void UpdateLabels()
        {
            if(responseData.imagesInfo[mc.currentImage].countPlayers != 0)
            countPlayers2.text = (responseData.imagesInfo[mc.currentImage].countPlayers + 130) + string.Empty;
        }

        public void CheckIsTimeUpdateServer()
        {
            if (responseData.IsTimeUpdateServer())
            {
                mc.ShowMessage(MessagesController_PreparedMessage.ServerUpdate);
            }
        }

        /// <summary>
        /// Compares the app version string with the platform's target version formatted to one
        /// decimal place. A target of 1.2 matches only an Application.version of exactly "1.2", so
        /// "1.2.0" raises the warning. Only iPhone builds use iosVer; every other platform,
        /// including the editor, uses androidVer.
        /// </summary>
        public void CheckVersionApp()
        {
            if(Application.version != (Application.platform == RuntimePlatform.IPhonePlayer ? responseData.iosVer : responseData.androidVer).ToString("0.0", CultureInfo.InvariantCulture))
            {
                mc.ShowMessage(MessagesController_PreparedMessage.WrongVersionApp);
            }
        }
    }
}
