/*
 * This is the backdrop behind the info window. Init hides it, and a tap sets EtcWindow closing;
 * EtcWindow hides this backdrop again once its shrink reaches zero. The busy flag is set and
 * cleared within the same call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanreBex
{
  public sealed class EtcBlockPlateListener : MonoBehaviour, IPointerClickHandler
  {

    public bool isWorking = false;
    public static Main main;

    public static void Init(Main main)
    {
      EtcBlockPlateListener.main = main;
      main.etcBlockPlate.SetActive(false);
    }
    
    public async void OnPointerClick(PointerEventData eventData)
    {
      if (isWorking)
      {
        return;
      }
      
      //---
      Debug.Log("その他ブロックプレート 押下");

      isWorking = true;
      
      EtcWindow.SetState(EtcWindow.STATE_END);
      
      isWorking = false;

      
      Debug.Log("その他ブロックプレート --");
    }
  }
}
