/*
 * Sizes and animates the scrolling credits panel. Init stores main, fits creditParts and
 * creditViewBack to the screen in UI units minus the UiManager margins, leaves creditParts at zero
 * scale and lays out the scroll view through InitCreditView. Disp only enters STATE_START. Update
 * then grows creditParts each frame to full size and, after STATE_END, shrinks it and deactivates
 * it together with creditBlockPlate. STATE_END comes from OnClickCloseBtn or from any caller of
 * SetState, such as CreditCloseBtnListener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx.Async;
using LanreBex;

namespace LanreBex
{
    public sealed class CreditWindow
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
        /// ビュー同士のマージン
        /// </summary>
        private const int VIEW_MARGIN = 40;

        /// <summary>
        /// 状態
        /// </summary>
        public static int state = STATE_DELETED;

        /// <summary>
        /// Set by Init before the layout code below, which depends on it.
        /// </summary>
        public static Main main = null;

        /// <summary>
        /// Read only by OnClickCloseBtn.
        /// </summary>
        public static bool isBtnPushed = false;


        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="main"> メインクラス </param>
        public static void Init(Main main)
        {
            CreditWindow.main = main;

            // SetState acts only on STATE_START, so this only records the hidden state.
            SetState(STATE_DELETED);
            isBtnPushed = false;

            RectTransform rtParts = main.creditParts.GetComponent<RectTransform>();
            // Zero scale keeps the panel invisible until Disp; SetState(STATE_START) zeroes it
            // again and Update grows it.
            rtParts.localScale = Vector3.zero;
            // The size is the screen size divided by UiManager.scaleUI, cast to int, minus the
            // margins. A 1080×1920 screen with scaleUI 1.5 and 40 on every side gives 720−80 = 640
            // by 1280−80 = 1200.
            rtParts.sizeDelta = new Vector2
            (
                (int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR),
                (int)(Screen.height / UiManager.scaleUI) - (UiManager.marginT + UiManager.marginB)
            );
            rtParts.localPosition = Vector3.zero;


            RectTransform rt = main.creditViewBack.GetComponent<RectTransform>();
            // Unlike creditParts, creditViewBack gets scale one; its size matches the panel's.
            rt.localScale = Vector3.one;
            rt.sizeDelta = new Vector2
            (
                (int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR),
                (int)(Screen.height / UiManager.scaleUI) - (UiManager.marginT + UiManager.marginB)
            );
            rt.localPosition = Vector3.zero;

            InitCreditView();
        }

        /// <summary>
        /// クレジットビューを初期化
        /// </summary>
        public static void InitCreditView()
        {
            //--------------
            // 初期化
            //--------------
            GameObject go = main.creditView;
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.localScale = Vector3.one;
            // The view is VIEW_MARGIN (40) shorter than the panel. With the example above it is
            // 640 by 1160.
            rt.sizeDelta = new Vector2
            (
                (int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR),
                (int)(Screen.height / UiManager.scaleUI) - (UiManager.marginT + UiManager.marginB) - VIEW_MARGIN
            );
            rt.localPosition = Vector3.zero;


            //--------------
            // ビューポート
            //--------------
            Component c = go.transform.Find("Viewport/Content");
            // Find takes a path relative to creditView, so the hierarchy must hold
            // Viewport/Content with a Text child. Otherwise Find returns null and GetComponent
            // throws.
            RectTransform rtC = c.GetComponent<RectTransform>();
            rtC.localScale = Vector3.one;
            // Content and Text have a fixed height of 750 units whatever the screen size.
            rtC.sizeDelta = new Vector2
            (
                (int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR),
                750
            );
            // Content's y is the view height minus 750; in the example, 1160 − 750 = 410. Where
            // that lands on screen depends on the anchors and pivots set on the objects.
            rtC.localPosition = new Vector3
            (
                0,
                (int)(Screen.height / UiManager.scaleUI) - (UiManager.marginT + UiManager.marginB) - VIEW_MARGIN - 750,
                0
            );

            RectTransform rtT = c.transform.Find("Text").GetComponent<RectTransform>();
            rtT.localScale = Vector3.one;
            rtT.sizeDelta = new Vector2
            (
                (int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR),
                750
            );
            rtT.localPosition = Vector3.zero;


            //--------------
            // 表示
            //--------------
            go.SetActive(true);
        }

        /// <summary>
        /// フレーム更新
        /// </summary>
        /// <param name="dTime"> 前フレームとの時間差 </param>
        public static void Update(float dTime)
        {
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
            GameObject parts = main.creditParts;
            // This Update has no LabelManager.Update call, so it does nothing at all while the
            // panel is stopped or deleted.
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
                    // Reaching full size stops the animation until SetState(STATE_END).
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
                    // STATE_DELETED makes later Update calls return early; creditParts and
                    // creditBlockPlate stay inactive until the next Disp.
                    SetState(STATE_DELETED);
                    parts.SetActive(false);
                    main.creditBlockPlate.SetActive(false);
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
                // Opening always restarts from zero scale, even if the panel was partway through
                // shrinking.
                RectTransform rtParts = main.creditParts.GetComponent<RectTransform>();
                rtParts.localScale = Vector3.zero;
                main.creditParts.SetActive(true);
                main.creditBlockPlate.SetActive(true);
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
            cAL.func = func;
            cAL.num = num;
        }

        /// <summary>
        /// 閉じるボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickCloseBtn(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickCloseBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // Set before the sound and cleared below; the body has no await, so the flag is held
            // only for this call.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // ウィンドウを閉じる
            //--------------
            SetState(STATE_END);
            // STATE_END lets the following Update calls shrink and hide the panel.
            isBtnPushed = false;
        }
    }
}
