/*
 * Handles a click on a storage tab by playing the sound at Main.seKeys[1] and passing this
 * component's tabIndex to StorageManager.SelectTab; Init stores the shared Main in a static field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KanKikuchi.AudioManager;

namespace LanreBex {
    /// <summary>倉庫タブリスナー</summary>
    public sealed class StorageTabListener : MonoBehaviour, IPointerClickHandler {
        /// <summary>Main</summary>
        public static Main main;

        /// <summary>倉庫のタブのインデックス</summary>
        public int tabIndex;

        /// <summary>初期化する</summary>
        public static void Init(Main main) {
            StorageTabListener.main = main;
        }

        /// <summary>タブをタップしたときの処理</summary>
        public void OnPointerClick(PointerEventData eventData) {
            
            //----------
            SEManager.Instance.Play(Main.seKeys[1]);

            //----------
            StorageManager.SelectTab(tabIndex);
        }
    }
}
