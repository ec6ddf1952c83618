/*
 * Shows a two-step prompt that first asks the player whether they enjoy the game and then whether
 * they will leave a review. It opens the store review page if they agree to both. AskReview runs
 * only at one exact shrine level, only when the ask flag is not set, and only when no centre panel
 * is open. Each step passes the next handler to MessageWindow.Disp: AskReview passes
 * OnClickYesFunBtn, which passes OnClickReviewBtn, which calls GoToReview.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;

namespace LanreBex
{
    public sealed class ReviewManager
    {
        public const int ASK_LEVEL = 12;
        public const string APP_ID_IOS = "YOUR_IOS_APP_ID";      //App Store ID
        public const string APP_ID_ANDROID = "YOUR_ANDROID_PACKAGE_NAME";  //package name

        /// <summary>
        /// レビューをお願いするメッセージを表示
        /// </summary>
        public static void AskReview()
        {
            // The check is for equality, so the prompt can appear only while the level is exactly
            // ASK_LEVEL (12), not at any later level.
            if (BaseInfoManager.jinjaLv != ASK_LEVEL)
            {
                return;
            }
            if (FlagManager.isAskFun())
            {
                return;
            }
            // The prompt is not stacked over an open centre panel, and the player gets another
            // chance on a later call while still at level 12.
            if (UiManager.GetState(UiManager.TYPE_CENTER_PARTS) != UiManager.UI_STATE_DELETED)
            {
                return;
            }

            // The flag is recorded and saved before the window appears, so later calls return at
            // the isAskFun check whichever button the player presses.
            FlagManager.SetAskFun(1);
            FlagManager.CheckAndSaveSync();

            //メッセージ表示
            MessageWindow.Disp(
                TextManager.Get(TextManager.INDEX_ASK_FUN),
                TextManager.Get(TextManager.INDEX_NO_FUN_BTN), MessageWindow.OnClickCancelBtn,
                TextManager.Get(TextManager.INDEX_YES_FUN_BTN), OnClickYesFunBtn);
        }

        /// <summary>
        /// はいボタン押下
        /// </summary>
        /// <param name="num"></param>
        /// <param name="worker"></param>
        /// <param name="pb"></param>
        /// <param name="si"></param>
        public static async UniTask OnClickYesFunBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
        {
            // The signature matches the button-callback shape MessageWindow.Disp takes (double,
            // Worker, PutBuilding, StaffInfo returning UniTask); the arguments are not read.
            Debug.Log("OnClickYesFunBtn()");
            //メッセージ表示
            MessageWindow.Disp(
                TextManager.Get(TextManager.INDEX_ASK_REVIEW),
                TextManager.Get(TextManager.INDEX_NO_REVIEW_BTN), MessageWindow.OnClickCancelBtn,
                TextManager.Get(TextManager.INDEX_YES_REVIEW_BTN), OnClickReviewBtn
                );
        }

        /// <summary>
        /// 評価する押下
        /// </summary>
        /// <param name="num"></param>
        /// <param name="worker"></param>
        /// <param name="pb"></param>
        /// <param name="si"></param>
        public static async UniTask OnClickReviewBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
        {
            Debug.Log("OnClickReviewBtn()");
            // The review page is opened first, and then the message window is moved to its end
            // state so that it closes.
            GoToReview();
            MessageWindow.SetState(MessageWindow.STATE_END);
        }

        /// <summary>
        /// レビュー画面遷移
        /// </summary>
        public static void GoToReview(bool isInApp = true)
        {
            Debug.Log("Review()");
            // The review URL format text from TextManager gets its {0} slot filled with
            // APP_ID_ANDROID through string.Format.
            Application.OpenURL(string.Format(TextManager.Get(TextManager.INDEX_URL_REVIEW_ANDROID), APP_ID_ANDROID));
            Debug.Log("444444");
        }
    }
}
