/*
 * Forwards a click to the assigned handler, passing the stored type, number, direction and anim
 * bytes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UniRx.Async;

namespace LanreBex
{
	/// <summary>
	/// 参考文献用リスナー
	/// </summary>
	sealed public class PlateListener : MonoBehaviour, IPointerClickHandler
	{
		public Func<byte, byte, byte, byte, UniTask> func; // 押下時の処理
		public byte type;
		public byte number;
		public byte direction;
		public byte anim;

		/// <summary>
		/// 押下イベント処理のデリゲート
		/// </summary>
		/// <param name="eventData"></param>
		async public void OnPointerClick(PointerEventData eventData)
		{
			// With no handler assigned, the plate ignores clicks.
			if (func != null)
			{
				await func(type, number, direction, anim);
			}
		}
	}
}
