/*
 * A MonoBehaviour click handler: each pointer click plays sound key 1 and puts CreditWindow into
 * STATE_END, so its Update shrinks and hides the panel.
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
    public sealed class CreditCloseBtnListener : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// 画面タッチ時の呼び出し
        /// </summary>
        /// <param name="eventData">イベントデータ</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // 効果音
            SEManager.Instance.Play(Main.seKeys[1]);
            // There is no click guard; a click during the shrink just sets STATE_END again.
            CreditWindow.SetState(CreditWindow.STATE_END);
        }
    }
}
