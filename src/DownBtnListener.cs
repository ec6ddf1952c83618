/*
 * Tracks the pressed state of a down button in two static flags that other code can read. A press
 * sets both isPush and isClick, and a release clears only isPush. Until the tutorial is fully
 * finished, a press shows a locked-button message instead, and a release changes nothing.
 */
using KanKikuchi.AudioManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.RectTransform;

namespace LanreBex
{
  //ド！
  public sealed class DownBtnListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
  {

    /// <summary>
    /// Set on press but never cleared in this class, so a reader must reset it itself to notice the
    /// next press.
    /// </summary>
    public static bool isClick = false;
    public static bool isPush = false;

    /// <summary>
    /// タップダウン
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
      if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
      {
        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
        return;
      }

      Debug.Log("下==");
      isPush = true;
      isClick = true;

    }
    /// <summary>
    /// タップアップ
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
      if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
      {
        return;
      }

      Debug.Log("下 離した");
      isPush = false;

    }

  }
}
