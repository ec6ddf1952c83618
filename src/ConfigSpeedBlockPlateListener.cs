/*
 * Clicking the plate shown with the speed settings window sets ConfigSpeedWindow to STATE_END to
 * close it. Init stores Main and hides the plate.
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
	public sealed class ConfigSpeedBlockPlateListener : MonoBehaviour,IPointerClickHandler
	{
		public bool isWorking = false;
		
		public static Main main;
		public static void Init(Main main)
		{
			ConfigSpeedBlockPlateListener.main = main;
			main.configSpeedBlockPlate.SetActive(false);
		}

		/// <summary>
		/// クリック処理
		/// </summary>
		public async void OnPointerClick(PointerEventData eventData)
		{
			if(isWorking) return;

			Debug.Log("倍速コンフィグブロックプレート 押下");
			// isWorking is set and cleared around a synchronous call, so it never stays set beyond
			// this click.
			isWorking = true;
			ConfigSpeedWindow.SetState(ConfigSpeedWindow.STATE_END);
			isWorking = false;
			Debug.Log("倍速コンフィグブロックプレート --");
		}
	}
}
