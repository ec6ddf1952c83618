/*
 * Handles taps on the battle start button and shows a lock message until the tutorial reaches
 * STEP_2_1. It starts battle mode and switches the BGM to track 3 only when map object slot 0, the
 * shrine slot and a route direction are all set. Otherwise it shows a can't-start message.
 */
using KanKikuchi.AudioManager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanreBex {
    // バトル開始ボタンのリスナー
    public sealed class BattleBtnListener : MonoBehaviour, IPointerClickHandler {
        /// <summary>
        /// Set by Init; it must be assigned before a click reaches the battle branch, where it is
        /// dereferenced.
        /// </summary>
        public static Main main;
        /// <summary>
        /// Static, so this re-entry guard is shared by every instance of this listener.
        /// </summary>
        public static bool isWorking = false;

        public static void Init(Main main) {
            BattleBtnListener.main = main;
        }

        public async void OnPointerClick(PointerEventData eventData) {
            if (isWorking) return;

            if (TutorialManager.tutorialStep < TutorialManager.STEP_2_1) {
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_2), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                return;
            }

            Debug.Log("BattleBtnListener 押下");
            isWorking = true;

            if (MapManager.objTypes[0] != MapManager.OBJ_TYPE_NONE &&
                MapManager.objTypes[MapManager.shrineIndex] != MapManager.OBJ_TYPE_NONE &&
                EnterManager.GetRouteDirection() != RouteManager.NONE) {

                main.StartBattleMode(0);

                // BGM鳴らす
                Main.bgmIndex = 3;

                BGMManager.Instance.Play(Main.bgmKeys[Main.bgmIndex], 1f, 0f, 1f, true, false);

            } else {
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_CANT_START_BATTLE), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
            }

            isWorking = false;
            Debug.Log("BattleBtnListener --");
        }
    }
}
