/*
 * Plays the sound with key index 1, then awaits func with this plate's staffNumber; both must be
 * assigned before a click.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using KanKikuchi.AudioManager;
using UniRx.Async;


namespace LanreBex {
public sealed class StaffListPlateListener : MonoBehaviour, IPointerClickHandler
{
  public Func<byte, UniTask> func;
  public byte staffNumber;

  public async void OnPointerClick(PointerEventData eventData) {
    SEManager.Instance.Play(Main.seKeys[1], 1f, 0f, 1f, false);

    await func(staffNumber);

    return;
  }
}
}
