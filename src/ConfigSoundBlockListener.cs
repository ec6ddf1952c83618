/*
 * Clicking the plate shown with the sound settings window sets ConfigSoundWindow to STATE_END, so
 * its Update shrinks the window and then hides both it and this plate. Init stores Main and hides
 * the plate.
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
	public sealed class ConfigSoundBlockListener : MonoBehaviour,IPointerClickHandler
	{
		public bool isWorking = false;
		
		public static Main main;
		public static void Init(Main main)
		{
			ConfigSoundBlockListener.main = main;
			main.configSoundBlockPlate.SetActive(false);
		}

		/// <summary>
		/// クリック処理
		/// </summary>
		public async void OnPointerClick(PointerEventData eventData)
		{
			if(isWorking) return;

			Debug.Log("サウンドコンフィグブロックプレート 押下");
			isWorking = true;
			ConfigSoundWindow.SetState(ConfigSoundWindow.STATE_END);
			isWorking = false;
			Debug.Log("サウンドコンフィグブロックプレート --");
		}
	}
}
