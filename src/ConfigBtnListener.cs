/*
 * Handles the configuration button: it plays a click sound, then shows a locked-message window
 * until the tutorial reaches STEP_ALL_FINISHED, and only after that opens ConfigWindow. Init just
 * stores Main.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using KanKikuchi.AudioManager;
using UniRx.Async;

namespace LanreBex
{
	/// <summary>
	/// クリックリスナー
	/// </summary>
	public sealed class ConfigBtnListener : MonoBehaviour,IPointerClickHandler
	{
		public static Main main;
		public static void Init(Main main) 
		{
			ConfigBtnListener.main = main;
		}

		/// <summary>
		/// クリック処理
		/// </summary>
		public async void OnPointerClick(PointerEventData eventData)
		{
			SEManager.Instance.Play(Main.seKeys[1]);

			if(TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
			{
				MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
			}
			else
			{
				ConfigWindow.Disp();
			}
		}
	}
}
