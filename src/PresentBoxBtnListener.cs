/*
 * Opens the bird reward window from the present box once the tutorial is over and the wait from
 * HoohWindow.GetHoohWait has run out.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UniRx.Async;
using KanKikuchi.AudioManager;

namespace LanreBex
{
	/// <summary>
	/// プレゼント箱ボタンリスナー
	/// </summary>
	sealed public class PresentBoxBtnListener : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// 押下イベント処理のデリゲート
		/// </summary>
		/// <param name="eventData"></param>
		public void OnPointerClick(PointerEventData eventData)
		{
			SEManager.Instance.Play(Main.seKeys[1], 1f, 0f, 1f, false, null);

			if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
			{
				MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1),
					TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
				return;
			}

			double waitSec = HoohWindow.GetHoohWait();

			if (waitSec > 0)
			{
				// While waiting, the remaining seconds are shown as hh:mm:ss; for example, 3725
				// seconds reads 01:02:05.
				var ts = TimeSpan.FromSeconds(waitSec);
				MessageWindow.Disp(TextManager.Get(TextManager.INDEX_HOOH_NEXT_TIME) + ts.ToString(@"hh\:mm\:ss"), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
				return;
			}

			// Both amounts use bird type 0, the unmodified rate without the minus or plus 25
			// percent variants.
			var coin = MaterialManager.GetHoohCoin(0);
			var prayer = MaterialManager.GetHoohPrayer(0);

			HoohWindow.Disp(coin, prayer);
		}
	}
}
