/*
 * Drives the other-settings window. Init fills the button labels and resets state. Disp wires each
 * button's CmnAsyncListener to a handler and enters STATE_START. Update, called each frame, grows
 * the plate to full size and, after STATE_END, shrinks and hides it. The state goes DELETED,
 * START, STOP while opening and END, DELETED when closing; only START and END animate. All
 * handlers share isBtnPushed, so while one runs, clicks on the window's other buttons are ignored.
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
    public sealed class ConfigEtcWindow
    {
        //規定供物を受け取る段階
        public const int PRESENT_STEP = 2;
        //ウィンドウ表示変数
        public const int STATE_STOP = 0;
        public const int STATE_DELETED = 1;
        public const int STATE_START = 2;
        public const int STATE_END = 3;

        /// <summary>
        /// Scale change per Update call; from 0, about ten calls reach full size.
        /// </summary>
        public const float SCALE_SPEED = 0.1f;

        /// <summary>
        /// Starts hidden; only STATE_START and STATE_END make Update do any work.
        /// </summary>
        public static int state = STATE_DELETED;

        public static Main main = null;

        /// <summary>
        /// Shared by every handler below and reset in Init and Disp.
        /// </summary>
        public static bool isBtnPushed = false;

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Init(Main main)
        {
            ConfigEtcWindow.main = main;
            state = STATE_DELETED;
            isBtnPushed = false;

            main.configEtcSubBtn1Text.text = TextManager.Get(TextManager.INDEX_CONFIG_ETC_SUB_BTN_1);
            main.configEtcSubBtn2Text.text = TextManager.Get(TextManager.INDEX_CONFIG_ETC_SUB_BTN_2);
            main.configEtcSubBtn3Text.text = TextManager.Get(TextManager.INDEX_CONFIG_ETC_SUB_BTN_3);
            main.configEtcSubBtn4Text.text = TextManager.Get(TextManager.INDEX_CONFIG_ETC_SUB_BTN_4);
            main.configEtcSubBtn5Text.text = TextManager.Get(TextManager.INDEX_CONFIG_ETC_SUB_BTN_5);
            main.configEtcSubBtn6Text.text = TextManager.Get(TextManager.INDEX_CONFIG_ETC_SUB_BTN_6);

            // This also hides the block plate until SetState(STATE_START) activates it.
            ConfigEtcBlockPlateListener.Init(main);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public static void Update(float dTime)
        {
            // 非表時は早期リターン
            if(state == STATE_STOP || state == STATE_DELETED) return;

            GameObject go = main.configEtcPlate;
            RectTransform rt = go.GetComponent<RectTransform>();

            // ウィンドウ表示
            if(state == STATE_START)
            {
                // Repeated 0.1 steps may overshoot or fall short of exactly 1 in float arithmetic;
                // clamping above 1 to Vector3.one lets the exact equality test below succeed, at
                // worst one call later.
                rt.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                if(rt.transform.localScale.x > 1) rt.localScale = Vector3.one;
                
                if(rt.localScale.x == 1f) 
                {
                    SetState(STATE_STOP);
                }
            }
            // ウィンドウ削除
            else if(state == STATE_END)
            {
                // Clamped the same way on the way down so the exact test against 0 is reached;
                // then the window and its block plate are deactivated.
                rt.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                if(rt.transform.localScale.x < 0) rt.localScale = Vector3.zero;

                if(rt.localScale.x == 0f) 
                {
                    SetState(STATE_DELETED);
                    go.SetActive(false);
                    main.configEtcBlockPlate.SetActive(false);
                }
            }
        }

        /// <summary>
        /// ステータスをセット
        /// </summary>
        public static void SetState(int s)
        {
            // Only STATE_START has side effects: the plate is reset to scale 0 and activated with
            // its block plate, so every opening grows from nothing.
            state = s;

            // STATE_STARTに初期設定部を集約
            if(state == STATE_START)
            {
                RectTransform rt = main.configEtcPlate.GetComponent<RectTransform>();
                rt.localScale = Vector3.zero;

                main.configEtcPlate.SetActive(true);
                main.configEtcBlockPlate.SetActive(true);
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public static void Disp()
        {
            // その他表示
            main.configEtcPlate.SetActive(true);

            // Resets the shared lock each time the window opens.
            isBtnPushed = false;

            // プレゼントを受け取る
            main.configEtcSubBtn1.SetActive(true);
            SetBtnEvent(main.configEtcSubBtn1, OnClickPresentBtn);

            // ワーカーを修復する
            main.configEtcSubBtn2.SetActive(true);
            SetBtnEvent(main.configEtcSubBtn2, OnClickFixWorkerBtn);

            // リンク
            main.configEtcSubBtn3.SetActive(true);
            // The link button carries a text index, which OnClickLinkBtn turns into the URL
            // through TextManager.
            SetBtnEvent(main.configEtcSubBtn3, OnClickLinkBtn, TextManager.INDEX_URL_LICENSE);

            // ストレージを調整する
            main.configEtcSubBtn4.SetActive(true);
            SetBtnEvent(main.configEtcSubBtn4, OnClickFixStorageBtn);

            main.configEtcSubBtn5.SetActive(true);

            main.configEtcSubBtn6.SetActive(true);

            // 言語選択
            main.configEtcLangBtn1.SetActive(true);
            // Each language button carries its TextManager language constant as the listener
            // number.
            SetBtnEvent(main.configEtcLangBtn1, OnClickLangBtn, TextManager.LANG_EN);

            main.configEtcLangBtn2.SetActive(true);
            SetBtnEvent(main.configEtcLangBtn2, OnClickLangBtn, TextManager.LANG_CN);

            main.configEtcLangBtn6.SetActive(true);
            SetBtnEvent(main.configEtcLangBtn6, OnClickLangBtn, TextManager.LANG_JP);
            
            SetState(STATE_START);
        }

        /// <summary>
        /// ボタンイベントセット
        /// </summary>
        private static void SetBtnEvent(GameObject go, Func<double, UniTask> func, double num = 0)
        {
            // The object must already have a CmnAsyncListener; the number stored on it is passed
            // back to func on every click.
            CmnAsyncListener cl = go.GetComponent<CmnAsyncListener>();
            cl.func = func;
            cl.num = num;
        }

        /// <summary>
        /// プレゼントを受け取る
        /// </summary>
        public static async UniTask OnClickPresentBtn(double num)
        {
            Debug.Log("OnClickPresentBtn");
            if (isBtnPushed) return;
            isBtnPushed = true;
            SEManager.Instance.Play(Main.seKeys[1]);

            // An acceptStep at or past PRESENT_STEP means the present was already taken. Otherwise
            // 10 diamonds are added, acceptStep is raised to PRESENT_STEP and saved, so a second
            // press shows the already-received message.
            if(BaseInfoManager.acceptStep >= PRESENT_STEP)
            {
                // 規定供物を受け取っている場合
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_PRESENT_0), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
            } 
            else 
            {
                if(BaseInfoManager.acceptStep < PRESENT_STEP) 
                {
                    BaseInfoManager.AddDiamond(10);
                }
                BaseInfoManager.acceptStep = PRESENT_STEP;
                BaseInfoManager.CheckAndSaveSync();
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_PRESENT_2), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
            }

            isBtnPushed = false;
        }

        /// <summary>
        /// ワーカーを修復する
        /// </summary>
        public static async UniTask OnClickFixWorkerBtn(double num)
        {
            Debug.Log("OnClickFixWorkerBtn");
            if (isBtnPushed) return;
            isBtnPushed = true;
            SEManager.Instance.Play(Main.seKeys[1]);

            // isBtnPushed stays set across this await, so the window's other buttons are ignored
            // until the repair finishes.
            await WorkerManager.FixAll();
            MessageWindow.Disp(TextManager.Get(TextManager.INDEX_FIX_WORKERS), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);

            isBtnPushed = false;
        }

        /// <summary>
        /// ストレージを調整する
        /// </summary>
        public static async UniTask OnClickFixStorageBtn(double num)
        {
            Debug.Log("OnClickFixStorageBtn");
            if (isBtnPushed) return;
            isBtnPushed = true;
            SEManager.Instance.Play(Main.seKeys[1]);

            Main.FixStorage();
            MessageWindow.Disp(TextManager.Get(TextManager.INDEX_FIX_STORAGE), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);

            isBtnPushed = false;
        }

        /// <summary>
        /// リンク
        /// </summary>
        public static async UniTask OnClickLinkBtn(double textIndex)
        {
            Debug.Log("OnClickLinkBtn()");
            if (isBtnPushed) return;
            // The double is cast back to int to pick a TextManager string, which
            // Application.OpenURL opens; unlike the other handlers, no click sound is played.
            isBtnPushed = true;

            // 外部URL接続
            Application.OpenURL(TextManager.Get((int)textIndex));
            Debug.Log("111111");
            
            isBtnPushed = false;
        }

        /// <summary>
        /// 言語変更
        /// </summary>
        public static async UniTask OnClickLangBtn(double num)
        {
            Debug.Log("OnClickLangBtn");
            if (isBtnPushed) return;
            isBtnPushed = true;
            SEManager.Instance.Play(Main.seKeys[1]);

            // The chosen language is saved at once, and the confirmation's OK button quits the
            // application through OnClickLangOkBtn.
            FlagManager.SetLang((int)num);
            FlagManager.CheckAndSaveSync();
            MessageWindow.Disp(TextManager.Get(TextManager.INDEX_CHANGE_LANG), TextManager.Get(TextManager.INDEX_OK), OnClickLangOkBtn);

            isBtnPushed = false;
        }

        /// <summary>
        /// 言語変更OK
        /// </summary>
        public static async UniTask OnClickLangOkBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
        {
            Debug.Log("OnClickLangOkBtn()");

            // アプリ終了処理
            Application.Quit();
        }
    }
}
