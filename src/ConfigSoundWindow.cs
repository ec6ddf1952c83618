/*
 * Runs the sound settings window with the same grow and shrink state machine as ConfigEtcWindow.
 * Disp shows the current levels, binds the four plus and minus buttons and enters STATE_START.
 * FlagManager stores each volume inverted, as MAX_VOLUME minus the displayed level, so every read
 * and write here subtracts from MAX_VOLUME. Each click clamps the new level to 0..MAX_VOLUME,
 * saves it, and applies it as a fraction to BGMManager or SEManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using KanKikuchi.AudioManager;
using UniRx.Async;

namespace LanreBex 
{
    /// <summary>
    /// コンフィグウィンドウ
    /// </summary>
    public sealed class ConfigSoundWindow
    {
        //規定供物を受け取る段階
        public const int PRESENT_STEP = 1;
        //ウィンドウ表示変数
        public const int STATE_STOP = 0;
        public const int STATE_DELETED = 1;
        public const int STATE_START = 2;
        public const int STATE_END = 3;

        public const float SCALE_SPEED = 0.1f;

        /// <summary>
        /// Starts hidden; Update only animates in STATE_START and STATE_END.
        /// </summary>
        public static int state = STATE_DELETED;

        public static Main main = null;

        public static bool isBtnPushed = false;

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Init(Main main)
        {
            ConfigSoundWindow.main = main;
            state = STATE_DELETED;
            isBtnPushed = false;

            main.configBgmText.text = TextManager.Get(TextManager.INDEX_CONFIG_SOUND_BGM);
            main.configSeText.text = TextManager.Get(TextManager.INDEX_CONFIG_SOUND_SE);

            ConfigSoundBlockListener.Init(main);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public static void Update(float dTime)
        {
            // 非表時は早期リターン
            if(state == STATE_STOP || state == STATE_DELETED) return;

            GameObject go = main.configSoundPlate;
            RectTransform rt = go.GetComponent<RectTransform>();

            // ウィンドウ表示
            if(state == STATE_START)
            {
                rt.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                // Clamping lets the exact test against 1 succeed despite float error in the
                // accumulated 0.1 steps.
                if(rt.transform.localScale.x > 1) rt.localScale = Vector3.one;
                
                if(rt.localScale.x == 1f) 
                {
                    SetState(STATE_STOP);
                }
            }
            // ウィンドウ削除
            else if(state == STATE_END)
            {
                rt.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                // Same clamp when shrinking; at 0 the window and its block plate are deactivated.
                if(rt.transform.localScale.x < 0) rt.localScale = Vector3.zero;

                if(rt.localScale.x == 0f) 
                {
                    SetState(STATE_DELETED);
                    go.SetActive(false);
                    main.configSoundBlockPlate.SetActive(false);
                }
            }
        }

        /// <summary>
        /// ステータスをセット
        /// </summary>
        public static void SetState(int s)
        {
            state = s;

            // STATE_STARTに初期設定部を集約
            if(state == STATE_START)
            {
                RectTransform rt = main.configSoundPlate.GetComponent<RectTransform>();
                // Starting from scale 0 makes every opening play the full grow animation.
                rt.localScale = Vector3.zero;

                main.configSoundPlate.SetActive(true);
                main.configSoundBlockPlate.SetActive(true);
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public static void Disp()
        {
            // サウンド表示
            main.configSoundPlate.SetActive(true);

            isBtnPushed = false;

            // ステータス値表示
            main.configBgmNumText.text = "" + (FlagManager.MAX_VOLUME - FlagManager.GetBgmVol());
            main.configSeNumText.text = "" + (FlagManager.MAX_VOLUME - FlagManager.GetSeVol());

            // BGM-
            main.configBgmDecBtn.SetActive(true);
            // The listener number is the step: -1 to decrease and 1 to increase, for both BGM and
            // SE.
            SetBtnEvent(main.configBgmDecBtn, OnClickBgmBtn, -1);

            // BGM+
            main.configBgmIncBtn.SetActive(true);
            SetBtnEvent(main.configBgmIncBtn, OnClickBgmBtn, 1);

            // SE-
            main.configSeDecBtn.SetActive(true);
            SetBtnEvent(main.configSeDecBtn, OnClickSeBtn, -1);

            // SE+
            main.configSeIncBtn.SetActive(true);
            SetBtnEvent(main.configSeIncBtn, OnClickSeBtn, 1);
            
            SetState(STATE_START);
        }

        /// <summary>
        /// ボタンイベントセット
        /// </summary>
        private static void SetBtnEvent(GameObject go, Func<double, UniTask> func, double num = 0)
        {
            CmnAsyncListener cl = go.GetComponent<CmnAsyncListener>();
            cl.func = func;
            cl.num = num;
        }

        /// <summary>
        /// BGM
        /// </summary>
        public static async UniTask OnClickBgmBtn(double num)
        {
            Debug.Log("OnClickBgmBtn");
            if (isBtnPushed) return;
            isBtnPushed = true;
            SEManager.Instance.Play(Main.seKeys[1]);
            
            // Worked case, if MAX_VOLUME were 10: a stored 3 gives level 7, plus makes 8, which is
            // stored as 2, and the base volume becomes 0.8; at level 10, another plus stays
            // clamped at 10.
            int tmpVol = FlagManager.MAX_VOLUME - FlagManager.GetBgmVol();
            tmpVol += (int)num;

            // ステータスの制御
            if(tmpVol < 0) 
            {
                tmpVol = 0;
            }
            else if(tmpVol > FlagManager.MAX_VOLUME) 
            {
                tmpVol = FlagManager.MAX_VOLUME;
            }
            
            FlagManager.SetBgmVol((FlagManager.MAX_VOLUME - tmpVol));
            main.configBgmNumText.text = "" + tmpVol;

            // Saved before the new base volume is applied; 1f * forces float division, so the
            // level maps into 0..1 instead of truncating to 0 or 1.
            FlagManager.CheckAndSaveSync();

            // 音量変更
            BGMManager.Instance.ChangeBaseVolume(1f * tmpVol / FlagManager.MAX_VOLUME);

            isBtnPushed = false;
        }

        /// <summary>
        /// SE
        /// </summary>
        public static async UniTask OnClickSeBtn(double num)
        {
            Debug.Log("OnClickSeBtn");
            if (isBtnPushed) return;
            isBtnPushed = true;
            SEManager.Instance.Play(Main.seKeys[1]);
            
            // Same inverted storage, clamping, saving and applying as OnClickBgmBtn, but for sound
            // effects through SEManager.
            int tmpVol = FlagManager.MAX_VOLUME - FlagManager.GetSeVol();
            tmpVol += (int)num;

            // ステータスの制御
            if(tmpVol < 0) 
            {
                tmpVol = 0;
            }
            else if(tmpVol > FlagManager.MAX_VOLUME) 
            {
                tmpVol = FlagManager.MAX_VOLUME;
            }
            
            FlagManager.SetSeVol((FlagManager.MAX_VOLUME - tmpVol));
            main.configSeNumText.text = "" + tmpVol;

            FlagManager.CheckAndSaveSync();

            // 音量変更
            SEManager.Instance.ChangeBaseVolume(1f * tmpVol / FlagManager.MAX_VOLUME);

            isBtnPushed = false;
        }
    }
}
