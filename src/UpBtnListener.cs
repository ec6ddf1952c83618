/*
 * Handles presses on the up button by setting static flags that other code reads, and is blocked
 * until the tutorial is finished.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LanreBex {
public sealed class UpBtnListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	/// <summary>
	/// isClick is set on press and never reset here; isPush stays true only while the pointer is
	/// held down.
	/// </summary>
	public static bool isClick = false;
	public static bool isPush = false;


	public void OnPointerDown (PointerEventData eventData)
	{	
        // While the tutorial is unfinished a press only shows a message and sets no flags.
        if(TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED) {
			MessageWindow.Disp (TextManager.Get (251), TextManager.Get (5), MessageWindow.OnClickOkBtn);
			return;
		}
        Debug.Log("上==");
        isPush = true;
        isClick = true;
	}

	public void OnPointerUp (PointerEventData eventData)
	{	
        // During the tutorial a release changes nothing, matching the press handler.
        if(TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED) {
			return;
		}
        Debug.Log("上 離した");
        isPush = false;
	}


}

}
