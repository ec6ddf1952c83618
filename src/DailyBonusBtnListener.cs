/*
 * Opens the daily bonus window from a pointer click, passing the day's orb and diamond amounts
 * from MaterialManager, but only once the tutorial has reached STEP_ALL_FINISHED. Before that, it
 * shows a locked-button message instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KanKikuchi.AudioManager;
using UniRx.Async;

namespace LanreBex
{
    /// <summary>
    /// イベントスクリプト
    /// </summary>
    public sealed class DailyBonusBtnListener : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// 画面タッチ時の呼び出し
        /// </summary>
        /// <param name="eventData">イベントデータ</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // 効果音
            SEManager.Instance.Play(Main.seKeys[1]);

            // チュートリアル中は終了する
            if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
            {
                // The sound has already played, so a blocked click still gets audio feedback.
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                return;
            }

            // The amounts are fetched at click time, and DailyWindow keeps them for the claim
            // handlers.
            DailyWindow.Disp(MaterialManager.GetDailyOrb(), MaterialManager.GetDailyDiamond());
        }
    }
}
