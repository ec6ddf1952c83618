/*
 * A per-object click handler that logs each pointer click and plays sound key 6, with an instance
 * isWorking flag around the work.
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
    public sealed class CreditTapListener : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// 処理中かどうかのフラグ
        /// </summary>
        public bool isWorking;

        /// <summary>
        /// 画面タッチ時の呼び出し
        /// </summary>
        /// <param name="eventData">イベントデータ</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // 押下中の場合は何もしない
            if (isWorking)
            {
                return;
            }

            Debug.Log("クレジット 押下");

            isWorking = true;

            // 効果音
            SEManager.Instance.Play(Main.seKeys[6]);

            // Set and cleared within the same synchronous call, so isWorking is false again before
            // the method returns.
            isWorking = false;
        }
    }
}
