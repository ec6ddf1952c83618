/*
 * Handles clicks on the water button: plays a sound, then either shows a message or calls
 * main.ChangeWaterState depending on a level check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using KanKikuchi.AudioManager;

namespace LanreBex {
public sealed class WaterBtnListener : MonoBehaviour, IPointerClickHandler {
	public static Main main;


	/// <summary>
	/// Called from UiManager.InitLeftParts; the static main must be set before any click.
	/// </summary>
	public static void Init (Main main)
	{
		WaterBtnListener.main = main;
    }


	public void OnPointerClick (PointerEventData eventData)
	{
		SEManager.Instance.Play(Main.seKeys[1], 1, 0, 1);
		// Below level 25 the click only shows a message; the sound has already played.
		if(BaseInfoManager.jinjaLv < 25) {
			MessageWindow.Disp (TextManager.Get (253), TextManager.Get (5), MessageWindow.OnClickOkBtn);
			return;
		}
        main.ChangeWaterState();
		
	}


}

}
