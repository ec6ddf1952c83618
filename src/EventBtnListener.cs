/*
 * After playing a click sound, a tap opens the event selection window. If the shrine level is
 * still below the unlock level, a locked message is shown instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using KanKikuchi.AudioManager;

namespace LanreBex
{
  // イベントボタンをタップした際の動作
  public sealed class EventBtnListener : MonoBehaviour, IPointerClickHandler
  {
    /// <summary>
    /// イベントボタンがクリックされた際の処理
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
      SEManager.Instance.Play(Main.seKeys[1]);

      if (BaseInfoManager.jinjaLv < FlagManager.UNLOCK_EVENT_SELECT_LEVEL)
      {
        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_4), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
        return;
      }

      EventSelectWindow.Disp();
    }
  }
}
