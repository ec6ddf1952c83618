/*
 * Leaves edit mode: it saves the map together with the camera's current x and y, then switches to
 * normal mode while a saving plate is shown. A static busy flag is held across the awaited save,
 * so taps during the save are ignored. Init must supply main first.
 */
using KanKikuchi.AudioManager;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.RectTransform;

namespace LanreBex
{
  public sealed class EditCloseBtnListener : MonoBehaviour, IPointerClickHandler
  {
    public static Main main;
    public static bool isWorking = false;

    public static void Init(Main main)
    {
      EditCloseBtnListener.main = main;
    }

    public async void OnPointerClick(PointerEventData eventData)
    {
      if (isWorking)
      {
        return;
      }

      //---

      SEManager.Instance.Play(Main.seKeys[1]);

      //---

      //チュートリアル中は反応しない
      if (TutorialManager.tutorialStep < TutorialManager.STEP_2_5)
      {
        return;
      }

      //---

      Debug.Log("EditCloseBtnListener 押下");

      // Set before the await, so a second tap that arrives while the save runs returns at the
      // check above.
      isWorking = true;
      SavePlate.Disp(TextManager.Get(TextManager.INDEX_SAVING)); //メッセージを表示

      await MapManager.Save(main.mapChips, BaseInfoManager.mapNumber, main.mainCamera.transform.position.x, main.mainCamera.transform.position.y);

      main.StartNormalMode();

      SavePlate.SetState(SavePlate.STATE_END); 
      isWorking = false;

      Debug.Log("EditCloseBtnListener --");
    }
  }
}
