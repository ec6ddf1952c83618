/*
 * Ends the staff window on click by setting StaffWindow to STATE_END; Init stores main and hides
 * this plate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Async;
using KanKikuchi.AudioManager;


namespace LanreBex {
public sealed class StaffBlockPlateListener : MonoBehaviour, IPointerClickHandler
{
  public bool isWorking = false;

  public static Main main;

  public static void Init(Main main) {
    StaffBlockPlateListener.main = main;
    main.staffBlockPlate.SetActive(false);
    return;
  }

  public async void OnPointerClick(PointerEventData eventData) {
    if (isWorking) {
      return;
    }

    Debug.Log("スタッフブロックプレート 押下");

    isWorking = true;

    StaffWindow.SetState(StaffWindow.STATE_END);

    isWorking = false;

    Debug.Log("スタッフブロックプレート --");

    return;
  }
}
}
