/*
 * Shows the daily reward panel and grants the reward. Disp stores the orb and diamond amounts,
 * writes the message, then compares the UTC date of the last claim with today to pick a mode and
 * bind its two buttons. Before claiming, one button grants the amounts and the other offers
 * doubled amounts through a rewarded video; after claiming, both buttons only close. Each claim
 * adds the amounts, records the claim time and saves through BaseInfoManager before STATE_END
 * starts the shrink. Update animates main.dailyPlate and hides main.blockPlate with it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using KanKikuchi.AudioManager;
using LanreBex;
using UniRx.Async;

namespace LanreBex
{
    public sealed class DailyWindow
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
        /// 報酬受け取りのモード
        /// </summary>
        public const int DAILY_MODE_PRE = 0;
        public const int DAILY_MODE_RESULT = 1;

        /// <summary>
        /// 拡大縮小の速度
        /// </summary>
        public const float SCALE_SPEED = 0.1f;

        /// <summary>
        /// 状態
        /// </summary>
        public static int state = STATE_DELETED;

        /// <summary>
        /// 報酬設定
        /// </summary>
        public static int mode = DAILY_MODE_PRE;

        /// <summary>
        /// Set by Init; Update, Disp and SetState(STATE_START) read it.
        /// </summary>
        public static Main main = null;

        /// <summary>
        /// Set by each of the four handlers and never cleared by them; only Init and Disp reset it.
        /// After one click, the panel ignores further clicks until it is opened again.
        /// </summary>
        public static bool isBtnPushed = false;

        /// <summary>
        /// Amounts captured by Disp and read by the claim handlers. They are doubles but are
        /// truncated to int when granted.
        /// </summary>
        public static double addOrb = 0;
        public static double addDiamond = 0;

        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="main"> メインクラス </param>
        public static void Init(Main main)
        {
            DailyWindow.main = main;

            SetState(STATE_DELETED);
            // Init starts in the pre-claim mode; Disp sets the real mode each time it opens.
            mode = DAILY_MODE_PRE;
            isBtnPushed = false;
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
            GameObject parts = main.dailyPlate;
            RectTransform rtParts = parts.GetComponent<RectTransform>();


            //--------------
            // 拡大処理
            //--------------
            if (state == STATE_START)
            {
                // Grows by a fixed 0.1 per call, ignoring dTime, so full size takes 10 or 11
                // calls.
                rtParts.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

                // 大きすぎる時
                if (rtParts.transform.localScale.x > 1.0f)
                {
                    // Snapping to exactly one lets the == 1 test below match despite float
                    // rounding.
                    rtParts.localScale = Vector3.one;
                }

                // 目的達成時
                if (rtParts.localScale.x == 1)
                {
                    SetState(STATE_STOP);
                    return;
                }
            }

            //--------------
            // 縮小処理
            //--------------
            else if (state == STATE_END)
            {
                rtParts.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

                // 小さすぎる時
                if (rtParts.transform.localScale.x < 0.0f)
                {
                    // A slightly negative sum is snapped to zero so the == 0 test can match.
                    rtParts.localScale = Vector3.zero;
                }

                // 目的達成時
                if (rtParts.localScale.x == 0)
                {
                    SetState(STATE_DELETED);
                    parts.SetActive(false);
                    // The plate hidden with this panel is main.blockPlate, whereas the config and
                    // credit windows use their own block plates.
                    main.blockPlate.SetActive(false);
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
                // Opening always restarts from zero scale and activates main.blockPlate with the
                // panel.
                RectTransform rtParts = main.dailyPlate.GetComponent<RectTransform>();
                rtParts.localScale = Vector3.zero;
                main.dailyPlate.SetActive(true);
                main.blockPlate.SetActive(true);
            }
        }

        /// <summary>
        /// おしらせ処理2
        /// </summary>
        /// <param name="orb"> オーブ </param>
        /// <param name="diamond"> ダイヤモンド </param>
        public static void Disp(
            double orb,
            double diamond
        )
        {
            //--------------
            // パーツ
            //--------------
            addOrb = orb;
            addDiamond = diamond;

            main.dailyPlate.SetActive(true);
            main.dailyText1.text = TextManager.Get(TextManager.INDEX_DAILY_1);
            // For orb 100 and diamond 5, the text is DAILY_2_1 + "100" + DAILY_2_2 + "5" +
            // DAILY_2_3. N0 adds group separators and rounds away any fraction.
            main.dailyText2.text = TextManager.Get(TextManager.INDEX_DAILY_2_1) + addOrb.ToString("N0") + TextManager.Get(TextManager.INDEX_DAILY_2_2) + addDiamond.ToString("N0") + TextManager.Get(TextManager.INDEX_DAILY_2_3);

            // 日付が同じかどうかを判定して処理を変える
            if (BaseInfoManager.lastDailyTime.Date != DateTime.UtcNow.Date)
            {
                // 報酬受け取り前
                mode = DAILY_MODE_PRE;
                // Reached when the calendar date of the last claim differs from today's UTC date.
                // Dates are compared, not elapsed time: a claim recorded at 23:50 UTC allows this
                // mode again at 00:05 UTC.
                main.dailyBtnText.text = TextManager.Get(TextManager.INDEX_DAILY_BTN_1);
                main.dailyBtn.SetActive(true);
                main.newBtn.SetActive(true);
                // In this mode dailyBtn claims the plain amounts through OnClickBtn1, and newBtn
                // claims doubled amounts through OnClickBtn3.
                SetBtnEvent(
                    main.dailyBtn,
                    OnClickBtn1,
                    0
                );
                SetBtnEvent(
                    main.newBtn,
                    OnClickBtn3,
                    0
                );
            }
            else
            {
                // 報酬受け取り後
                mode = DAILY_MODE_RESULT;
                // Both buttons are bound below to handlers that only play the sound and close, so
                // the reward cannot be claimed again from this panel on the same UTC date.
                main.dailyBtnText.text = TextManager.Get(TextManager.INDEX_DAILY_BTN_2);
                main.dailyBtn.SetActive(true);
                main.newBtn.SetActive(true);
                SetBtnEvent(
                    main.dailyBtn,
                    OnClickBtn2,
                    0
                );
                SetBtnEvent(
                    main.newBtn,
                    OnClickBtn4,
                    0
                );
            }

            // Reset after the bindings so the new handlers accept their first click.
            isBtnPushed = false;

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
            // Each Disp rebinds both buttons, so handlers from the previous mode are replaced.
            cAL.func = func;
            cAL.num = num;
        }

        /// <summary>
        /// 確認ボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickBtn1(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickBtn1()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // Left set on purpose of the flow below: the panel closes after the save, and the flag
            // is only reset by the next Disp.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // 受け取り処理＆閉じる処理
            //--------------
            BaseInfoManager.AddOrb((int)addOrb);
            // The (int) cast truncates toward zero, so an amount of 12.9 grants 12.
            BaseInfoManager.AddDiamond((int)addDiamond);
            // The claim time is set before the awaited save so the saved data includes it; the
            // panel starts shrinking only after the save completes.
            BaseInfoManager.SetLastDailyTime(DateTime.UtcNow);
            await BaseInfoManager.CheckAndSave();
            SetState(STATE_END);
        }

        /// <summary>
        /// 広告確認ボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickBtn3(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickBtn3()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // Left set, so a second tap on either button is ignored while the video and save run.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            SEManager.Instance.Play(Main.seKeys[1]);


            // 広告の視聴
            GameAdManager.Instance.ShowVideo(
                async () => {
                    // The cast binds before the multiplication: an addOrb of 12.9 becomes 12, then
                    // 24.
                    BaseInfoManager.AddOrb((int)addOrb * 2);
                    BaseInfoManager.AddDiamond((int)addDiamond * 2);
                    BaseInfoManager.SetLastDailyTime(DateTime.UtcNow);
                    // The video ends after the save below, so the reward is saved here.
                    await BaseInfoManager.CheckAndSave();
                },
                () => {
                }
            );
            // ShowVideo is not awaited, so this save and the shrink start as soon as ShowVideo
            // returns. The second callback passed to it does nothing.
            await BaseInfoManager.CheckAndSave();
            SetState(STATE_END);
        }


        /// <summary>
        /// 受け取り済っぽいボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickBtn2(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickBtn2()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // Post-claim handlers grant nothing: they play the sound and close, leaving the flag
            // set until the next Disp.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // 受け取り処理＆閉じる処理
            //--------------
            SetState(STATE_END);
        }

        /// <summary>
        /// 広告受け取り済っぽいボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickBtn4(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickBtn2()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // Same as the other post-claim handler: sound, then close, with no reward and no save.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // 受け取り処理＆閉じる処理
            //--------------
            SetState(STATE_END);
        }
    }
}
