/*
 * Pops up a save-message plate by scaling it up from zero and later shrinking it away, with a
 * block plate shown behind it. A state value drives the animation: START grows the plate until
 * STOP, and END shrinks it until DELETED, at which point both plates are hidden. Disp sets the
 * text and starts the plate, and Update must be called every frame to animate it. Init must run
 * first so that main is set.
 */
using UnityEngine;
using UnityEngine.UI;
using KanKikuchi.AudioManager;
using UniRx.Async;

namespace LanreBex
{
    public sealed class SavePlate
    {
        public const int STATE_STOP = 0;
        public const int STATE_DELETED = 1;
        public const int STATE_START = 2;
        public const int STATE_END = 3;

        public const float SCALE_SPEED = 0.1f;
        public static int state = STATE_DELETED;
        public static Main main = null;

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Init(Main main)
        {
            SavePlate.main = main;
            state = STATE_DELETED;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public static void Update(float dTime)
        {
            // In the resting states, no per-frame work is done.
            if (state == STATE_STOP ||  //停止中
                state == STATE_DELETED) //出てない
            {
                return;
            }

            GameObject go = main.savePlate;
            RectTransform rt = go.GetComponent<RectTransform>();

            if (state == STATE_START)   //出現中
            {
                // The scale grows by a fixed 0.1 per call, whatever dTime is, so a full grow takes
                // about ten calls.
                rt.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                if (rt.transform.localScale.x > 1.0f)
                {
                    // The scale is clamped to exactly 1 so that the equality check below can fire
                    // despite float rounding.
                    rt.localScale = Vector3.one;
                }

                if (rt.localScale.x == 1f)  //最大サイズになったら
                {
                    SetState(STATE_STOP);   //停止状態へ
                }
            }
            else if (state == STATE_END) //削除中
            {
                rt.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                if (rt.transform.localScale.x < 0.0f)
                {
                    // The scale is clamped to exactly 0 for the same reason. The plate and the
                    // block plate are hidden only once it reaches zero.
                    rt.localScale = Vector3.zero;
                }

                if (rt.localScale.x == 0f)    //なくなったら
                {
                    SetState(STATE_DELETED);
                    go.SetActive(false);
                    main.blockPlate.SetActive(false);
                }
            }
        }

        public static void SetState(int s)
        {
            state = s;
            // Only START has side effects. END just sets the state, and the shrinking happens in
            // Update.
            if (state == STATE_START)
            {
                GameObject go = main.savePlate;
                RectTransform rt = go.GetComponent<RectTransform>();
                // Starts at zero, so the grow branch scales it in.
                rt.localScale = Vector3.zero;
                go.SetActive(true);
                main.blockPlate.SetActive(true);
            }
        }

        /// <summary>
        /// 画像を表示する
        /// </summary>
        public static void Disp(string msgStr)
        {
            // The text is set before the plate starts growing, so it is in place when the plate
            // appears.
            main.saveText.text = msgStr;
            SetState(STATE_START);
        }
    }
}
