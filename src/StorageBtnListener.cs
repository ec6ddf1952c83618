/*
 * Click handler for a storage button. It plays the click sound and shows a locked-button message
 * until the tutorial is fully finished; after that it switches Main into storage mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using KanKikuchi.AudioManager;

namespace LanreBex
{
    public sealed class StorageBtnListener : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Set by Init and shared by every instance of this listener.
        /// </summary>
        public static Main main;

        public static void Init(Main main)
        {
            StorageBtnListener.main = main;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SEManager.Instance.Play(Main.seKeys[1]);

            if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
            {
                MessageWindow.Disp(
							TextManager.Get(TextManager.INDEX_LOCK_BTN_1),
                            TextManager.Get(TextManager.INDEX_OK),
                            MessageWindow.OnClickOkBtn
                            );
                return;
            }

            main.StartStorageMode();
        }
    }
}
