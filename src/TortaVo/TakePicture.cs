/*
 * Captures the screen to a PNG named after productName and the local time, and writes it to the
 * app's persistent data folder. It then moves the file into a productName subfolder of a fixed
 * Pictures directory and shows a toast. The listed objects are hidden during the capture and shown
 * again one real-time second later. isProcessing keeps a second capture from starting in the
 * meantime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

namespace TortaVo
{
    public class TakePicture : MonoBehaviour {
        public GameObject[] switchoffObjects;
        public GameObject toastPrefab;
        public GameObject toastContainer;
        public bool isProcessing;
        private string pathStart;
        public string productName = string.Empty;
        void Start()
        {
            pathStart = "/mnt/sdcard/Pictures";
            if (!System.IO.Directory.Exists(pathStart)){
                Directory.CreateDirectory(pathStart);
            }
        }

        public void CapturePicture()
        {
            if(!isProcessing)
            {
                // StartCoroutine runs TakeScreen up to its first yield at once, so isProcessing is
                // already true when this returns.
                StartCoroutine(TakeScreen());
            }            
        }

        public IEnumerator TakeScreen()
        {
            SwitchOffObjects(false);
            isProcessing = true;
            // Waiting for the end of the frame lets the frame render with the objects hidden
            // before ReadPixels copies the screen.
            yield return new WaitForEndOfFrame();

            Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
            screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenTexture.Apply();

            var dataToSave = screenTexture.EncodeToPNG();       
            Destroy(screenTexture);
            // The timestamp has the form yyyy-MM-dd-HHmmss, so two captures within the same second
            // get the same name, and File.Move throws if that name already exists in the target
            // folder.
            var fileName = productName + "_" + System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss")+ ".png";

            var path = Application.persistentDataPath;           
            var writeDestination = Path.Combine(path, fileName);
            File.WriteAllBytes(writeDestination, dataToSave);

            string moveDestination = pathStart + "/" + productName;

            if (!Directory.Exists(moveDestination)){
                Directory.CreateDirectory(moveDestination);
            }        

            File.Move(writeDestination, moveDestination + "/" + fileName);       

            MakeToast("Capture image at " + moveDestination);
           
            // WaitForSecondsRealtime ignores Time.timeScale, so the pause still ends while the
            // game is paused.
            yield return new WaitForSecondsRealtime(1);

            isProcessing = false;
            SwitchOffObjects(true);
        }

        private void SwitchOffObjects(bool active)
        {
            foreach(var obj in switchoffObjects)
            {
                obj.SetActive(active);
            }
        }

        private void MakeToast(string message)
        {
            var toast = NGUITools.AddChild(toastContainer, toastPrefab);
            toast.GetComponent<Toast>().SetText(message);
        }
    }
}
