/*
 * Storage button that saves the map before entering storage mode. A click plays the sound and is
 * refused until the tutorial is finished. It then shows a saving plate and awaits MapManager.Save
 * with the map chips, map number and camera x and y. Storage mode starts only if the save
 * completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using KanKikuchi.AudioManager;
using UniRx.Async;

namespace LanreBex
{
    public sealed class StorageBtnListener2 : MonoBehaviour, IPointerClickHandler
    {
        public static Main main;
        /// <summary>
        /// Static, so it blocks clicks on every instance while a save is pending. The finally block
        /// clears it even when Save throws.
        /// </summary>
        public static bool isWorking;

        public static void Init(Main main)
        {
            StorageBtnListener2.main = main;
        }

        public async void OnPointerClick(PointerEventData eventData)
        {
            if (isWorking)
            {
                return;
            }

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

            Debug.Log("StorageBtnListener2 押下");

            isWorking = true;

            SavePlate.Disp(TextManager.Get(TextManager.INDEX_SAVING));

            try
            {
                // If Save throws, StartStorageMode is skipped, but the finally block still runs.
                await MapManager.Save(main.mapChips, BaseInfoManager.mapNumber, main.mainCamera.transform.position.x, main.mainCamera.transform.position.y);

                main.StartStorageMode();
            }
            finally
            {
                // Hides the saving plate once storage mode has started, or the save has failed.
                SavePlate.SetState(SavePlate.STATE_END);

                isWorking = false;
            }
            Debug.Log("StorageBtnListener2 --");
        }
    }
}
