/*
 * Closes the small window on click: Init hides this plate, and a click sets STATE_END so
 * SmallWindow shrinks and hides itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Async;
using KanKikuchi.AudioManager;


namespace LanreBex {
public sealed class SmallBlockPlateListener : MonoBehaviour, IPointerClickHandler
{
  public bool isWorking = false;

  public static Main main;

  public static void Init(Main main) {
    SmallBlockPlateListener.main = main;
    main.smallBlockPlate.SetActive(false);
    return;
  }

  public async void OnPointerClick(PointerEventData eventData) {
    if (isWorking) {
      return;
    }

    Debug.Log("スモールブロックプレート 押下");

    // Nothing is awaited between set and clear, so the flag only guards within this call.
    isWorking = true;

    SmallWindow.SetState(SmallWindow.STATE_END);

    isWorking = false;

    Debug.Log("スモールブロックプレート --");
  }
}
}
