/*
 * Captures the screen in two ways: one hands a texture to GameManager and raises OnPictureTaken,
 * the other saves a PNG into a pictures folder on external storage and shows a toast. Both run as
 * coroutines that hide switchoffObjects, wait for the end of the frame, read the screen and then
 * show the objects again. A shared isProcessing flag stops a second capture from starting while
 * one is running, and Init must have set pathStart before anything is saved.
 */
using System.Collections;
using UnityEngine;
using System;
using System.IO;

namespace TortaVo
{
	
	public class GameScript_Photo : MonoBehaviour
	{

		//Event
		public delegate void CameraAction();
		public static event CameraAction OnPictureTaken;

		/// <summary>
		/// Set in Awake, so it refers to the last instance that awoke.
		/// </summary>
		public static GameScript_Photo Instance;
		public AudioClip captureSound;
		public GameObject toastPrefab;
		public GameObject[] switchoffObjects;
		public GameObject btnTakePicture;
		public Texture2D camTexture;

		public string productName = string.Empty;

		[HideInInspector]
		public bool canCapture = true;

		private string pathStart;

		private bool isProcessing = false;

		void Awake()
		{
			Instance = this;
			Init();
		}

		void OnEnable()
		{
			// Paired with the removal in OnDisable, so the button event never calls an object that
			// is disabled or destroyed.
			UIController.OnTakePictureButtonClicked += CapturePicture;
		}

		void OnDisable()
		{
			UIController.OnTakePictureButtonClicked -= CapturePicture;
		}

		// Use this for initialization
		void Start()
		{

		}

		private void Init()
		{
			pathStart = "/mnt/sdcard/Pictures";
			if (!Directory.Exists(pathStart))
			{
				Directory.CreateDirectory(pathStart);
			}
		}
		
		//Stop camera
		public void StopCamera()
		{

		}

		public void StartCamera()
		{
		   
		}


		private void SwitchOffObjects(bool active)
		{
			foreach (GameObject go in switchoffObjects)
			{
				go.SetActive(active);
			}
		}

		//Capture image
		public void CapturePicture()
		{
			// Extra clicks while a capture is running are ignored.
			if (!isProcessing)
			{
				isProcessing = true;
				StartCoroutine(TakeScreen());
			}
		}
		
		public IEnumerator TakeScreen()
		{
			//Hide objects
			SwitchOffObjects(false);

			// ReadPixels needs the frame to be fully rendered, and the hidden objects are already
			// gone from it by then.
			yield return new WaitForEndOfFrame();

			// The texture matches the screen size, has no alpha channel and has mipmaps.
			Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
			screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			screenTexture.Apply();
			
			//Assign screen texture to the SourceImage in GameManager
			GameManager.instance.SourceImage = screenTexture;

			//Event
			if (OnPictureTaken != null)
			{
				OnPictureTaken();
			}

			SwitchOffObjects(true);

			//Turn off capture button function
			btnTakePicture.GetComponent<BoxCollider>().enabled = false;
			// Keeps the button's collider off for six frames after the capture, so a quick double
			// tap cannot start another one.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			btnTakePicture.GetComponent<BoxCollider>().enabled = true;

			isProcessing = false;
		}


		public void CaptureDonePicture()
		{
			// The flag is set inside the coroutine before its first yield.
			if (!isProcessing)
			{
				StartCoroutine(TakeScreenDoneCapture());
			}
		}

		public IEnumerator TakeScreenDoneCapture()
		{
			//Hide objects
			SwitchOffObjects(false);

			isProcessing = true;
			yield return new WaitForEndOfFrame();
			Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
			screenTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
			screenTexture.Apply();
			byte[] dataToSave = screenTexture.EncodeToPNG();
			// The pixels are already held in dataToSave, so the texture can be freed here.
			Destroy(screenTexture);
			// Names only go down to the second, so a later save in the same second gets a number,
			// as File.Move throws if the target already exists.
			string stamp = productName + "_" + DateTime.Now.ToString("yyyy-MM-dd-HHmmss");
			string fileName = stamp + ".png";
			// If stamp.png is taken, the loop tries stamp_2.png, then stamp_3.png and so on, until
			// it finds a name that is free in pathStart.
			for (int n = 2; File.Exists(pathStart + "/" + fileName); n++)
			{
				fileName = stamp + "_" + n + ".png";
			}

			// The PNG is written under persistentDataPath first and then moved into pathStart
			// under the same name.
			string path = Application.persistentDataPath;
			string writeDestination = path + "/" + fileName;

			File.WriteAllBytes(writeDestination, dataToSave);

			string moveDestination = pathStart + "/" + fileName;

			//Move file
			if (File.Exists(writeDestination))
			{
				File.Move(writeDestination, moveDestination);
			}
			MakeToast("Capture image at " + moveDestination);
			
			isProcessing = false;

			SwitchOffObjects(true);
			
		}

		private void MakeToast(string message)
		{
			// The toast appears at the prefab's own position, and its Toast component shows the
			// message.
			GameObject go = Instantiate(toastPrefab, toastPrefab.transform.position, Quaternion.identity);
			go.GetComponent<Toast>().SetText(message);
		}
	}
}
