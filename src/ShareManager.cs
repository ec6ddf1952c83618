/*
 * Captures the screen to a PNG under Application.persistentDataPath and hands it, with the share
 * text, to SocialConnector for sharing. MakeScreenshot deletes any old file, requests a capture,
 * and then polls until the file appears. isWorking keeps a second capture or share from starting
 * while one is in progress.
 */
using UnityEngine;
using System;
using System.IO;
using UniRx.Async;

namespace LanreBex
{
    public sealed class ShareManager
    {
        /// <summary>
        /// 画像のファイル名
        /// </summary>
        private const string IMG_FILENAME = "screenshot.png";

        private static bool isWorking = false;

        public static async UniTask MakeScreenshot(string imgPath = null)
        {
            // A call made while a capture is running returns at once and does not wait for that
            // capture.
            if (isWorking) { return; } // スクショ撮影中は何もしない

            isWorking = true;

            Debug.Log("MakeScreenshot() 0 -------");
            if (imgPath == null)
            {
                imgPath = Path.Combine(Application.persistentDataPath, IMG_FILENAME);
            }
            Debug.Log("imgPath = " + imgPath);

            // The old file is removed so that the polling loop below waits for the new capture
            // rather than finding a stale one.
            if (File.Exists(imgPath))
            {
                File.Delete(imgPath);
            }

            Debug.Log("MakeScreenshot() 1 -------");
            // 画像を使って独自のTwitter投稿画面を開きたいので画像を保存してからツイートする
            ScreenCapture.CaptureScreenshot(IMG_FILENAME);

            Debug.Log("MakeScreenshot() 2 -------");
            //保存されるまで待ち
            while (true)
            {
                // The loop checks every two frames and has no timeout, so it ends only once the
                // file exists.
                if (File.Exists(imgPath))
                {
                    Debug.Log("MakeScreenshot() loop break");
                    break;
                }
                await UniTask.DelayFrame(2);
            }

            Debug.Log("MakeScreenshot() 3 -------");

            // Clearing the flag lets the next capture or share go ahead.
            isWorking = false;
        }

        public static async UniTask Share()
        {
            Debug.Log("Share() 0 -------");

            // A share that arrives mid-capture is dropped. Otherwise the capture is awaited fully
            // before the path is passed to the share call.
            if (isWorking) { return; } // 撮影中は何もしない
            string imgPath = Path.Combine(Application.persistentDataPath, IMG_FILENAME);
            await MakeScreenshot(imgPath);
            Debug.Log("Share() 1 -------");
            SocialConnector.SocialConnector.Share(TextManager.Get(TextManager.INDEX_SNS_SHARE), "", imgPath);
            Debug.Log("Share() 2 -------");
        }
    }
}
