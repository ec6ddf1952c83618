/*
 * Handles taps on the battle close button: plays a sound, ends battle mode, returns to normal mode
 * and fades to the next field BGM.
 */
using KanKikuchi.AudioManager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanreBex {
    // 戦闘終了ボタンのリスナー
    public sealed class BattleCloseBtnListener : MonoBehaviour, IPointerClickHandler {
        public static Main main;
        public static bool isWorking = false;
        public static void Init(Main main) {
            BattleCloseBtnListener.main = main;
        }

        public async void OnPointerClick(PointerEventData eventData) {
            if (isWorking) return;

            Debug.Log("BattleCloseBtnListener 押下");
            isWorking = true;

            SEManager.Instance.Play(Main.seKeys[1], 1f, 0f, 1f, false, null);

            main.EndBattleMode();

            main.StartNormalMode();

            // BGM鳴らす
            if (Main.preBgmIndex == 1) {
                Main.bgmIndex = 2;
            } else {
                Main.bgmIndex = 1;
            }
            Main.preBgmIndex = Main.bgmIndex;

            KanKikuchi.AudioManager.BGMSwitcher.FadeOut(Main.bgmKeys[Main.bgmIndex], 1f, 1f, 0f, 1f, false, null);

            isWorking = false;
            Debug.Log("BattleCloseBtnListener --");
        }
    }
}
