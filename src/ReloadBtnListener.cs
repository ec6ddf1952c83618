/*
 * Forwards a UI click to the assigned func, passing the stored MapObject and anim byte; func must
 * be set before any click arrives.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanreBex {
  public sealed class ReloadBtnListener : MonoBehaviour, IPointerClickHandler {
    public Action<MapObject, byte> func;
    public MapObject mo;
    public byte anim = 0;

    public void OnPointerClick(PointerEventData eventData) {
      func(mo, anim);
    }
  }
}
