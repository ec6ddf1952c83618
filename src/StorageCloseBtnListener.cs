/*
 * Close button for storage mode. It plays the click sound, marks the selected tab as looked, then
 * leaves storage mode and returns to edit mode, in that order.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using KanKikuchi.AudioManager;

namespace LanreBex
{
    public sealed class StorageCloseBtnListener : MonoBehaviour, IPointerClickHandler
    {
        public static Main main;
        public static void Init(Main main)
        {
            StorageCloseBtnListener.main = main;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SEManager.Instance.Play(Main.seKeys[1]);
            StorageManager.SetLooked(StorageManager.selectedTabIndex);
            main.EndStorageMode();
            main.StartEditMode();
        }
    }
}
