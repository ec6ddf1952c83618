/*
 * Shows a panel of four battle-speed buttons that pops in by growing from zero scale, applies the
 * chosen speed, and then shrinks away. Disp binds each button's CmnAsyncListener to
 * OnClickSpeedBtn with an index from 0 to 3, then calls SetState(STATE_START), which resets the
 * scale and activates the plate and configSpeedBlockPlate. Update, called each frame, steps the
 * scale by SCALE_SPEED until the panel is full size (STATE_STOP) or gone (STATE_DELETED). A valid
 * click sets the battle speed and moves to STATE_END, so the next Update calls shrink and
 * deactivate the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx.Async;
using LanreBex;

namespace LanreBex
{
    /// <summary>
    /// Static controller for the battle-speed picker. It shares the grow and shrink state machine
    /// used by the other windows and must be given Main through Init before Update or
    /// Disp runs.
    /// </summary>
    public sealed class ConfigSpeedWindow
    {
        /// <summary>
        /// 状態(変化なし)
        /// </summary>
        public const int STATE_STOP = 0;

        /// <summary>
        /// 状態(非表示)
        /// </summary>
        public const int STATE_DELETED = 1;

        /// <summary>
        /// 状態(表示)
        /// </summary>
        public const int STATE_START = 2;

        /// <summary>
        /// 状態(終了)
        /// </summary>
        public const int STATE_END = 3;

        /// <summary>
        /// 拡大縮小の速度
        /// </summary>
        public const float SCALE_SPEED = 0.1f;

        /// <summary>
        /// 表示数の変化
        /// </summary>
        public const int PRESENT_STEP = 1;

        /// <summary>
        /// 状態
        /// </summary>
        public static int state = STATE_DELETED;

        /// <summary>
        /// Set by Init, then read on every Update and by SetState(STATE_START); SetState with any
        /// other state does not touch it.
        /// </summary>
        public static Main main = null;

        /// <summary>
        /// Click guard for the speed buttons: OnClickSpeedBtn returns at once while it is true, and
        /// Init and Disp reset it to false.
        /// </summary>
        public static bool isBtnPushed = false;


        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="main"> メインクラス </param>
        public static void Init(Main main)
        {
            ConfigSpeedWindow.main = main;

            // SetState acts only on STATE_START, so here it only records the hidden state; the
            // plate's scale and active flag are left as they are.
            SetState(STATE_DELETED);
            isBtnPushed = false;


            // Button captions are written once here; Disp changes only the buttons' active state
            // and handlers, not their text.
            main.configSpeedSubBtn1Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SPEED_SUB_BTN_1);
            main.configSpeedSubBtn2Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SPEED_SUB_BTN_2);
            main.configSpeedSubBtn3Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SPEED_SUB_BTN_3);
            ConfigSpeedBlockPlateListener.Init(main);
        }

        /// <summary>
        /// フレーム更新
        /// </summary>
        /// <param name="dTime"> 前フレームとの時間差 </param>
        public static void Update(float dTime)
        {
            //--------------
            // 文字遷移
            //--------------
            LabelManager.Update(dTime, main);


            //--------------
            // stateによって更新処理
            //--------------
            if (state == STATE_STOP || state == STATE_DELETED)
            {
                // なにもしない
                return;
            }

            //--------------
            // パーツとProgressの設定
            //--------------
            GameObject parts = main.configSpeedPlate;
            RectTransform rtParts = parts.GetComponent<RectTransform>();


            //--------------
            // 拡大処理
            //--------------
            if (state == STATE_START)
            {
                // Each call adds a fixed 0.1 to every axis and ignores dTime, so the pop-in lasts
                // a set number of calls, not a set time.
                rtParts.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

                // 大きすぎる時
                if (rtParts.transform.localScale.x > 1.0f)
                {
                    // Float sums of 0.1 need not land exactly on 1. A value just above 1 is
                    // snapped to Vector3.one here, and a value just below gets one more step and
                    // is snapped then, so the grow ends after 10 or 11 calls and the == 1 test
                    // below can match.
                    rtParts.localScale = Vector3.one;
                }

                // 目的達成時
                if (rtParts.localScale.x == 1)
                {
                    // Only x is tested because this class changes all three axes together.
                    SetState(STATE_STOP);
                    return;
                }
            }

            //--------------
            // 縮小処理
            //--------------
            else if (state == STATE_END)
            {
                // Mirror of the grow: a result slightly below zero is snapped to Vector3.zero
                // below, so the == 0 test matches 10 or 11 calls after STATE_END.
                rtParts.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

                // 小さすぎる時
                if (rtParts.transform.localScale.x < 0.0f)
                {
                    rtParts.localScale = Vector3.zero;
                }

                // 目的達成時
                if (rtParts.localScale.x == 0)
                {
                    // At zero the state returns to STATE_DELETED, so later Update calls return
                    // early, and both plates stay inactive until the next Disp.
                    SetState(STATE_DELETED);
                    parts.SetActive(false);
                    main.configSpeedBlockPlate.SetActive(false);
                }
            }
        }


        /// <summary>
        /// 状態を変更
        /// </summary>
        /// <param name="s"> 状態 </param>
        public static void SetState(int s)
        {
            state = s;

            // start時の処理
            if (state == STATE_START)
            {
                // Entering STATE_START always restarts from zero scale, even if the panel was
                // partway through shrinking.
                RectTransform rtParts = main.configSpeedPlate.GetComponent<RectTransform>();
                rtParts.localScale = Vector3.zero;
                main.configSpeedPlate.SetActive(true);
                main.configSpeedBlockPlate.SetActive(true);
            }
        }

        /// <summary>
        /// おしらせ処理2
        /// </summary>
        public static void Disp()
        {
            //--------------
            // パーツ
            //--------------
            main.configSpeedPlate.SetActive(true);

            // Reset on every opening so the four buttons start enabled.
            isBtnPushed = false;

            main.configSpeedSubBtn1.SetActive(true);
            // The number given here reaches OnClickSpeedBtn as num. The four buttons carry 0 to 3,
            // and 3 is the speed gated by FlagManager.isSpeed10.
            SetBtnEvent(
                main.configSpeedSubBtn1,
                OnClickSpeedBtn,
                0
            );
            main.configSpeedSubBtn2.SetActive(true);
            SetBtnEvent(
                main.configSpeedSubBtn2,
                OnClickSpeedBtn,
                1
            );
            main.configSpeedSubBtn3.SetActive(true);
            SetBtnEvent(
                main.configSpeedSubBtn3,
                OnClickSpeedBtn,
                2
            );
            main.configSpeedSubBtn4.SetActive(true);
            SetBtnEvent(
                main.configSpeedSubBtn4,
                OnClickSpeedBtn,
                3
            );

            // Called last, after the handlers are bound; it also activates configSpeedBlockPlate.
            SetState(STATE_START);
        }

        /// <summary>
        /// クリック時のイベントを設定
        /// </summary>
        private static void SetBtnEvent(
            GameObject go,
            Func<double, UniTask> func,
            double num = 0
        )
        {
            //--------------
            // CmnAsyncListenerのイベントを設定
            //--------------
            CmnAsyncListener cAL = go.GetComponent<CmnAsyncListener>();
            // Assignment replaces whatever handler and number the listener held, so reopening the
            // panel rebinds the buttons rather than stacking handlers.
            cAL.func = func;
            cAL.num = num;
        }

        /// <summary>
        /// 速度ボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickSpeedBtn(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickSpeedBtn");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // Set before the sound and the speed change. Each exit below clears it again, and the
            // body has no await, so it stays set only for the length of this call.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            // 高速モード未解禁ならメッセージを出して終了する
            if (num == 3 && !FlagManager.isSpeed10())
            {
                // When num is 3 and isSpeed10 is false, the panel stays open: a message is shown,
                // no speed is set, and the flag is cleared so another speed can be picked.
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_UNLOCK_SPEED_10), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                isBtnPushed = false;
                return;
            }

            //--------------
            // ウィンドウを閉じる
            //--------------
            BattleManager.SetBattleSpeed((int)num);
            // The double was truncated to int for SetBattleSpeed, so the second button (num 1.0)
            // sets speed 1. STATE_END then lets Update shrink the panel.
            SetState(STATE_END);
            isBtnPushed = false;
        }
    }
}
