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
	/// 職員招集/解雇ボタンリスナー
	/// </summary>
	sealed public class MessageBtnListener : MonoBehaviour, IPointerClickHandler
	{
		public Func<double, Worker, PutBuilding, StaffInfo, UniTask> func; // 押下時の処理
		public double num; // 必要なダイヤ数 ここに場所表示用途で地図番号を入れることもある
		public Worker worker; // 対象の職員
		public PutBuilding pb; // 対象の建物
		public StaffInfo si; // 対象の修行屋
		public bool isWorking = false;

		/// <summary>
		/// 押下イベント処理のデリゲート
		/// </summary>
		/// <param name="eventData"></param>
		public async void OnPointerClick(PointerEventData eventData)
		{
			// Taps are ignored until the awaited func finishes.
			if (isWorking) return;

			Debug.Log("メッセージボタン 押下");
			isWorking = true;
			SEManager.Instance.Play(Main.seKeys[1], 1f, 0f, 1f, false, null);
			// func must be set before a click; a null func throws here and leaves isWorking stuck
			// at true.
			await func(num, worker, pb, si);
			isWorking = false;
			Debug.Log("メッセージボタン --");
		}
	}
}
