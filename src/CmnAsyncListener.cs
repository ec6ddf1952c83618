/*
 * Calls a configurable async handler with the stored number when the object is clicked. Further
 * clicks are ignored until the awaited handler finishes.
 */
using System;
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
	public sealed class CmnAsyncListener : MonoBehaviour,IPointerClickHandler
	{
		public Func<double, UniTask> func;
		public double num;

		public bool isWorking = false;

		/// <summary>
		/// クリック処理
		/// </summary>
		public async void OnPointerClick(PointerEventData eventData)
		{
			if(isWorking) return;

			Debug.Log("CmnListener 押下");
			// The flag stays set across the await, so clicks made while the task runs are dropped.
			isWorking = true;

			if(func != null) 
			{
				await func(num);
			}

			isWorking = false;
			Debug.Log("CmnListener --");
		}
	}
}
