/*
 * Opens the speed setting window on click after playing the sound with key index 1; Init only
 * stores main.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Async;
using KanKikuchi.AudioManager;


namespace LanreBex {
public sealed class SpeedBtnListener : MonoBehaviour, IPointerClickHandler
{
  public static Main main;
  /// <summary>
  /// The flag is static, so it is shared by every instance of this listener.
  /// </summary>
  public static bool isWorking = false;

  public static void Init(Main main) {
    SpeedBtnListener.main = main;

    return;
  }


  public async void OnPointerClick(PointerEventData eventData) {
    if (isWorking) {
      return;
    }

    Debug.Log("SpeedBtnListener 押下");

    isWorking = true;

    SEManager.Instance.Play(Main.seKeys[1], 1f, 0f, 1f, false);

    ConfigSpeedWindow.Disp();

    isWorking = false;

    Debug.Log("SpeedBtnListener --");

    return;
  }
}


}
