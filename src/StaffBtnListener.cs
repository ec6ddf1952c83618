/*
 * Opens staff mode on click after playing the sound with key index 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Async;
using KanKikuchi.AudioManager;


namespace LanreBex {
public sealed class StaffBtnListener : MonoBehaviour, IPointerClickHandler
{
  public static Main main;

  public static void Init(Main main) {
    StaffBtnListener.main = main;

    return;
  }


  public void OnPointerClick(PointerEventData eventData) {
    SEManager.Instance.Play(Main.seKeys[1], 1f, 0f, 1f, false);

    // Until the tutorial reaches STEP_ALL_FINISHED, a lock message with an OK button is shown
    // instead of entering staff mode.
    if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED) {
      MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
      return;
    }

    main.StartStaffMode();

    return;
  }
}


}
