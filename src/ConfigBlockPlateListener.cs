/*
 * Clicking the plate that goes with the configuration window sets ConfigWindow to its STATE_END.
 * Init stores Main in a static field and hides the plate, so Init must run before any click.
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
	public sealed class ConfigBlockPlateListener : MonoBehaviour,IPointerClickHandler
	{
		public bool isWorking = false;
		
		public static Main main;
		public static void Init(Main main)
		{
			ConfigBlockPlateListener.main = main;
			main.configBlockPlate.SetActive(false);
		}

		/// <summary>
		/// クリック処理
		/// </summary>
		public async void OnPointerClick(PointerEventData eventData)
		{
			if(isWorking) return;

			Debug.Log("コンフィグブロックプレート 押下");
			isWorking = true;
			ConfigWindow.SetState(ConfigWindow.STATE_END);
			isWorking = false;
			Debug.Log("コンフィグブロックプレート --");
		}
	}
}
