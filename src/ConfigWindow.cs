/*
 * Drives the main settings panel. Disp fills labels for power, coin, prayer and map selection,
 * binds every button's CmnAsyncListener to a handler with a numeric argument, and ends with
 * SetState(STATE_START) so Update grows the panel. All handlers share the static isBtnPushed
 * guard, so while one runs, including the awaited map switch, clicks on the other buttons return
 * at once. Map switching, map reset, shop, sound, credits and other settings hand off to their own
 * managers or windows. Only switching to a different map closes this panel.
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
    /// Every member is static, so all callers share one panel state.
    /// </summary>
    public sealed class ConfigWindow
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
        /// 状態
        /// </summary>
        public static int state = STATE_DELETED;

        /// <summary>
        /// Set by Init; Update, Disp and SetState(STATE_START) read it.
        /// </summary>
        public static Main main = null;

        /// <summary>
        /// isBtnPushed guards this panel's buttons. isBtn2Pushed separately guards
        /// OnClickInitOkBtn, which runs from the confirmation message after OnClickInitMapBtn has
        /// already cleared isBtnPushed.
        /// </summary>
        public static bool isBtnPushed = false;
        public static bool isBtn2Pushed = false;

        /// <summary>
        /// Nothing reads or writes these values.
        /// </summary>
        public static double addCoin = 0;
        public static double addPrayer = 0;
        public static double addCoinPre = 0;
        public static double addPrayerPre = 0;


        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="main"> メインクラス </param>
        public static void Init(Main main)
        {
            ConfigWindow.main = main;

            // SetState acts only on STATE_START, so this only records the hidden state.
            SetState(STATE_DELETED);
            isBtnPushed = false;

            // Application.version fills argument 0 of the localized version template.
            main.configTitleVersionText.text = string.Format(TextManager.Get(TextManager.INDEX_TITLE_VERSION), Application.version);

            ConfigBlockPlateListener.Init(main);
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
            GameObject parts = main.configPlate;
            RectTransform rtParts = parts.GetComponent<RectTransform>();


            //--------------
            // 拡大処理
            //--------------
            if (state == STATE_START)
            {
                // Same grow step as the other panels: 0.1 per call whatever dTime is, so it takes
                // 10 or 11 calls.
                rtParts.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

                // 大きすぎる時
                if (rtParts.transform.localScale.x > 1.0f)
                {
                    // Snapping to exactly one is what lets the == 1 test below succeed despite
                    // float rounding.
                    rtParts.localScale = Vector3.one;
                }

                // 目的達成時
                if (rtParts.localScale.x == 1)
                {
                    // Only x is checked because every axis is stepped and snapped together.
                    SetState(STATE_STOP);
                    return;
                }
            }

            //--------------
            // 縮小処理
            //--------------
            else if (state == STATE_END)
            {
                // Shrink mirrors the grow: 0.1 per call down to zero.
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
                    // Both the panel and configBlockPlate are deactivated together, and
                    // STATE_DELETED makes later Update calls return early.
                    SetState(STATE_DELETED);
                    parts.SetActive(false);
                    main.configBlockPlate.SetActive(false);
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
                // Opening always restarts the grow from zero scale, even if the panel was partway
                // through shrinking.
                RectTransform rtParts = main.configPlate.GetComponent<RectTransform>();
                rtParts.localScale = Vector3.zero;
                main.configPlate.SetActive(true);
                main.configBlockPlate.SetActive(true);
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
            main.configPlate.SetActive(true);
            // Figures use N0, which rounds to whole numbers and adds group separators; under an
            // English culture, 1234567.8 shows as 1,234,568.
            main.configPowerText.text = TextManager.Get(TextManager.INDEX_CONFIG_POWER) + MapManager.power.ToString("N0");
            main.configCoinText.text = TextManager.Get(TextManager.INDEX_CONFIG_COIN) + MaterialManager.GetMapCoin(3600).ToString("N0");
            main.configPrayerText.text = TextManager.Get(TextManager.INDEX_CONFIG_PRAYER) + MaterialManager.GetMapPrayer(3600).ToString("N0");
            main.configMapBtn1Title.text = TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_1_TITLE);
            // Map 1 has no level check, so its label can only read selected or unselected.
            if (BaseInfoManager.mapNumber == 1)
            {
                main.configMapBtn1Text.text = TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_SELECTED);
            }
            else
            {
                main.configMapBtn1Text.text = TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_UNSELECTED);
            }
            main.configMapBtn2Title.text = TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_2_TITLE);
            // Selected wins over the lock check, so the current map 2 reads as selected even below
            // the unlock level. Otherwise, a jinjaLv under UNLOCK_LEVEL_MAP_2 shows the two locked
            // texts around that level number.
            if (BaseInfoManager.mapNumber == 2)
            {
                main.configMapBtn2Text.text = TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_SELECTED);
            }
            else if (BaseInfoManager.jinjaLv < FlagManager.UNLOCK_LEVEL_MAP_2)
            {
                main.configMapBtn2Text.text = TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_LOCKED_1) + FlagManager.UNLOCK_LEVEL_MAP_2 + TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_LOCKED_2);
            }
            else
            {
                main.configMapBtn2Text.text = TextManager.Get(TextManager.INDEX_CONFIG_MAP_BTN_UNSELECTED);
            }
            // Captions are rewritten on each opening, not cached from Init.
            main.configSubBtn1Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SUB_BTN_1);
            main.configSubBtn2Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SUB_BTN_2);
            main.configSubBtn3Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SUB_BTN_3);
            main.configSubBtn4Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SUB_BTN_4);
            main.configSubBtn5Text.text = TextManager.Get(TextManager.INDEX_CONFIG_SUB_BTN_5);
            main.configShopBtnText.text = TextManager.Get(TextManager.INDEX_CONFIG_SHOP_BTN);
            main.configPolicyBtnText.text = TextManager.Get(TextManager.INDEX_CONFIG_POLICY_BTN);
            // Both reset buttons share one caption; they differ only in the map number bound
            // below.
            main.configInitMapBtn1Text.text = TextManager.Get(TextManager.INDEX_INIT_MAP_BTN);
            main.configInitMapBtn2Text.text = TextManager.Get(TextManager.INDEX_INIT_MAP_BTN);


            // Reset so the panel's buttons start enabled on each opening.
            isBtnPushed = false;

            main.configMapBtn1.SetActive(true);
            // Map buttons carry their map number, 1 or 2, which OnClickMapBtn compares with
            // BaseInfoManager.mapNumber.
            SetBtnEvent(
                main.configMapBtn1,
                OnClickMapBtn,
                1
            );
            main.configMapBtn2.SetActive(true);
            // Below the unlock level, map 2's button is still shown, but no handler is assigned
            // here, so its listener keeps whatever func and num it already held.
            if (BaseInfoManager.jinjaLv >= FlagManager.UNLOCK_LEVEL_MAP_2)
            {
                SetBtnEvent(
                    main.configMapBtn2,
                    OnClickMapBtn,
                    2
                );
            }
            main.configSubBtn1.SetActive(true);
            SetBtnEvent(
                main.configSubBtn1,
                OnClickReviewBtn,
                0
            );
            main.configSubBtn2.SetActive(true);
            // Link buttons pass a TextManager index as their number; the support and policy
            // buttons differ only in that index.
            SetBtnEvent(
                main.configSubBtn2,
                OnClickLinkBtn,
                TextManager.INDEX_URL_SUPPORT
            );
            main.configSubBtn3.SetActive(true);
            SetBtnEvent(
                main.configSubBtn3,
                OnClickConfigEtcBtn,
                0
            );
            main.configSubBtn4.SetActive(true);
            SetBtnEvent(
                main.configSubBtn4,
                OnClickCreditBtn,
                0
            );
            main.configSubBtn5.SetActive(true);
            SetBtnEvent(
                main.configSubBtn5,
                OnClickConfigSoundBtn,
                0
            );
            main.configPolicyBtn.SetActive(true);
            SetBtnEvent(
                main.configPolicyBtn,
                OnClickLinkBtn,
                TextManager.INDEX_URL_POLICY
            );
            main.configShopBtn.SetActive(true);
            SetBtnEvent(
                main.configShopBtn,
                OnClickShopBtn,
                0
            );

            main.configInitMapBtn1.SetActive(true);
            SetBtnEvent(
                main.configInitMapBtn1,
                OnClickInitMapBtn,
                1
            );
            main.configInitMapBtn2.SetActive(true);
            // The reset button for map 2 follows the same level gate as the map 2 button above.
            if (BaseInfoManager.jinjaLv >= FlagManager.UNLOCK_LEVEL_MAP_2)
            {
                SetBtnEvent(
                    main.configInitMapBtn2,
                    OnClickInitMapBtn,
                    2
                );
            }


            // Called after every handler is bound; this zeroes the scale and activates configPlate
            // and configBlockPlate.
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
            // Assignment replaces the previous handler and number, so repeated Disp calls rebind
            // the buttons rather than adding handlers.
            cAL.func = func;
            cAL.num = num;
        }

        /// <summary>
        /// マップボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickMapBtn(double mapNumber)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickMapBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // Set before the sound and kept across the awaited map switch below, so every other
            // button of this panel is ignored until the switch finishes.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // マップが同じ場合は何もせず終了する
            //--------------
            if (mapNumber == BaseInfoManager.mapNumber)
            {
                // Picking the map already shown only resets the camera; no loading plate appears
                // and the panel stays open.
                main.ResetCamera();
                isBtnPushed = false;
                return;
            }

            //--------------
            // セーブプレートを表示
            //--------------
            SavePlate.Disp(TextManager.Get(TextManager.INDEX_LOADING));


            //--------------
            // モード変更処理
            //--------------
            await main.OnClickMapNumber((int)mapNumber);


            //--------------
            // セーブプレートを非表示
            //--------------
            SavePlate.SetState(SavePlate.STATE_END);


            //--------------
            // ウィンドウを閉じる
            //--------------
            SetState(STATE_END);
            // Cleared only after the loading plate has been told to end and the panel has started
            // shrinking.
            isBtnPushed = false;
        }

        /// <summary>
        /// 商店ボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickShopBtn(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickShopBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // The shop, other-settings, sound and credit handlers open another window without
            // closing this one.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // 商店ウィンドウを表示する
            //--------------
            ShopManager.Disp();

            // Nothing above is awaited, so the flag is cleared as soon as ShopManager.Disp
            // returns.
            isBtnPushed = false;
        }

        /// <summary>
        /// 各種設定ボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickConfigEtcBtn(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickConfigEtcBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // 各種設定ウィンドウを表示する
            //--------------
            ConfigEtcWindow.Disp();

            // Cleared as soon as ConfigEtcWindow.Disp returns; this panel keeps its state
            // underneath.
            isBtnPushed = false;
        }

        /// <summary>
        /// サウンドボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickConfigSoundBtn(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickConfigSoundBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // サウンドウィンドウを表示する
            //--------------
            ConfigSoundWindow.Disp();

            // Cleared as soon as ConfigSoundWindow.Disp returns; the sound window's own state
            // decides when it closes.
            isBtnPushed = false;
        }

        /// <summary>
        /// クレジットボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickCreditBtn(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickCreditBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // クレジット表示
            //--------------
            CreditWindow.Disp();

            // CreditWindow.Disp only puts the credit panel into STATE_START; its close is driven
            // by CreditWindow itself.
            isBtnPushed = false;
        }

        /// <summary>
        /// リンク押下時の処理
        /// </summary>
        public static async UniTask OnClickLinkBtn(double textIndex)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickLinkBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // No sound effect plays here, unlike the map and window buttons.
            isBtnPushed = true;

            TextManager.Get((int)textIndex);
            // AndroidJavaClass goes through JNI, so this call needs an Android build. It fetches
            // the current activity from Unity's UnityPlayer class and calls its ShowPP method with
            // no arguments.
            AndroidJavaObject androidObj = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            androidObj.GetStatic<AndroidJavaObject>("currentActivity").Call("ShowPP");

            isBtnPushed = false;
        }

        /// <summary>
        /// レビューボタン押下時の処理
        /// </summary>
        public static async UniTask OnClickReviewBtn(double num)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("OnClickReviewBtn()");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            isBtnPushed = true;

            // No sound here either. Nothing is awaited, so the flag is cleared as soon as
            // GoToReview returns.
            ReviewManager.GoToReview();

            isBtnPushed = false;
        }

        /// <summary>
        /// マップ初期化ボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickInitMapBtn(double mapNumber)
        {
            // ログ出力
            Debug.Log("OnClickInitMapBtn");

            //--------------
            // ボタン押下したかどうか
            //--------------
            if (isBtnPushed)
            {
                return;
            }
            // The confirmation text is the INDEX_INIT_MAP template formatted with the map number.
            // OK routes to OnClickInitOkBtn, and the map number goes in as the final
            // MessageWindow.Disp argument; OnClickInitOkBtn casts its num to the map to clear.
            isBtnPushed = true;

            //--------------
            // 効果音
            //--------------
            KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

            //--------------
            // おしらせ処理
            //--------------
            MessageWindow.Disp(
                string.Format(TextManager.Get(TextManager.INDEX_INIT_MAP), mapNumber),
                TextManager.Get(TextManager.INDEX_CANCEL), MessageWindow.OnClickCancelBtn,
                TextManager.Get(TextManager.INDEX_OK), OnClickInitOkBtn,
                0,
                null,
                null,
                null,
                mapNumber
            );

            // Cleared as soon as the confirmation is shown, so this panel's buttons work again
            // while the message is up. The OK path relies on isBtn2Pushed instead.
            isBtnPushed = false;
        }

        /// <summary>
        /// マップ初期化ボタンを押下時の処理
        /// </summary>
        public static async UniTask OnClickInitOkBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
        {
            //--------------
            // ログ出力
            //--------------
            Debug.Log("マップ初期化: " + num);


            if (isBtn2Pushed)
            {
                return;
            }
            // Stays set across both awaits below, so a second OK click during the reset returns at
            // once.
            isBtn2Pushed = true;

            //--------------
            // マップを変更して、ロードした後、もとに戻す
            //--------------
            int mapNumber = (int)num;
            // The confirmation starts closing before the loading plate appears.
            MessageWindow.SetState(MessageWindow.STATE_END);

            // 現在のマップをセーブする
            SavePlate.Disp(TextManager.Get(TextManager.INDEX_LOADING));
            // The chosen map is made current first; then main.mapChips and the same map number go
            // to RemoveAllBuildingTree. The player is left on that map, and this panel is not
            // closed.
            await main.OnClickMapNumber(mapNumber);

            //--------------
            // 建物を撤去する
            //--------------
            await MapManager.RemoveAllBuildingTree(main.mapChips, mapNumber);


            // セーブプレートを非表示
            SavePlate.SetState(SavePlate.STATE_END);

            // Cleared only after the removal has completed and the loading plate has been told to
            // end.
            isBtn2Pushed = false;
        }
    }
}
