/*
 * Clicking the plate activated along with the other-settings window sets ConfigEtcWindow to
 * STATE_END, so its Update shrinks the window and then hides both the window and this plate. Init
 * stores Main and hides the plate at start.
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
	public sealed class ConfigEtcBlockPlateListener : MonoBehaviour,IPointerClickHandler
	{
		public bool isWorking = false;
		
		public static Main main;
		public static void Init(Main main)
		{
			ConfigEtcBlockPlateListener.main = main;
			main.configEtcBlockPlate.SetActive(false);
		}

		/// <summary>
		/// クリック処理
		/// </summary>
		public async void OnPointerClick(PointerEventData eventData)
		{
			if(isWorking) return;

			Debug.Log("その他コンフィグブロックプレート 押下");
			isWorking = true;
			ConfigEtcWindow.SetState(ConfigEtcWindow.STATE_END);
			isWorking = false;
			Debug.Log("その他コンフィグブロックプレート --");
		}
	}
}
