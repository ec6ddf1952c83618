/*
 * Each tap toggles the editor between delete mode (currentDrawMode 1) and normal mode (0), then
 * recolours the rect cursor and the delete button to match. It is locked behind a message until
 * the tutorial is finished, and Init must supply main first.
 */
using KanKikuchi.AudioManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.RectTransform;

namespace LanreBex
{
  public sealed class EditDeleteBtnListener : MonoBehaviour, IPointerClickHandler
  {
    public static Main main;

    public static void Init(Main main)
    {
      EditDeleteBtnListener.main = main;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      SEManager.Instance.Play(Main.seKeys[1]);

      if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
      {
        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
        return;
      }


      // Any mode other than 1 switches to delete mode, and leaving delete mode also clears the red
      // rectangle.
      if (main.currentDrawMode == 1)
      {
        main.currentDrawMode = 0;
        MapRect.ClearRedRect();
      }
      else
      {
        main.currentDrawMode = 1;
      }

      //削除モードなら赤色に、通常モードならノーマル色に
      main.ChangeRectCursorColor(main.rectc, main.currentDrawMode);


      //削除モードなら削除ボタンの色を変更（明度を落とす）
      UiManager.ChangeEditDeleteBtnImage(main.currentDrawMode);
    }
  }
}
