/*
 * This is the backdrop behind the event selection window. Init hides it, and a tap sets the window
 * closing; EventSelectWindow.Update hides this backdrop when the shrink reaches zero. The busy
 * flag is cleared in the same call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanreBex
{
  //イベント選択の後ろに表示する半透明の黒板
  public sealed class EventSelectBlockPlateListener : MonoBehaviour, IPointerClickHandler
  {

    public bool isWorking = false;
    public static Main main;

    public static void Init(Main main)
    {
      EventSelectBlockPlateListener.main = main;
      main.eventSelectBlockPlate.SetActive(false);
    }
    
    public async void OnPointerClick(PointerEventData eventData)
    {
      //---

      if (isWorking)
      {
        return;
      }

      //---
      Debug.Log("イベント選択ブロックプレート 押下");

      isWorking = true;
      
      EventSelectWindow.SetState(EventSelectWindow.STATE_END);
      
      isWorking = false;

      
      Debug.Log("イベント選択ブロックプレート --");
    }

  }
}
