/*
 * Leaves staff mode on click and returns to normal mode, ending staff mode before normal mode
 * starts; Init stores main and hides this plate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Async;
using KanKikuchi.AudioManager;


namespace LanreBex {
public sealed class StaffListBlockPlateListener : MonoBehaviour, IPointerClickHandler
{
  public bool isWorking = false;

  public static Main main;

  public static void Init(Main main) {
    StaffListBlockPlateListener.main = main;
    main.staffListBlockPlate.SetActive(false);
    return;
  }

  public async void OnPointerClick(PointerEventData eventData) {
    if (isWorking) {
      return;
    }

    Debug.Log("スタッフリストブロックプレート 押下");

    isWorking = true;

    main.EndStaffMode();
    main.StartNormalMode();

    isWorking = false;

    Debug.Log("スタッフリストブロックプレート --");
  }
}
}
