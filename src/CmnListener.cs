/*
 * Calls a configurable handler with textIndex on click. Because the call is synchronous, isWorking
 * only blocks clicks raised while the handler itself is running.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LanreBex
{
	/// <summary>
	/// クリックリスナー
	/// </summary>
	public sealed class CmnListener : MonoBehaviour,IPointerClickHandler
	{
		public Action<int> func;
		public int textIndex;

		public bool isWorking = false;

		/// <summary>
		/// クリック処理
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if(isWorking) return;

			Debug.Log("CmnListener 押下");
			isWorking = true;

			if(func != null) 
			{
				func(textIndex);
			}

			isWorking = false;
			Debug.Log("CmnListener --");
		}
	}
}
