/*
 * Starts edit mode for whatever the player last tapped. Once the tutorial is over, a click clears
 * any pending storage selection and resolves main.tapObjectInfo into a map object, a map chip
 * index and a base height. It then calls main.StartEditMode. Init must set the static main before
 * the first click.
 */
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
	/// 召集/移動/倉庫 リスナー
	/// </summary>
	sealed public class MoveBtnListener : MonoBehaviour, IPointerClickHandler
	{
		public static Main main;

		public static void Init(Main main)
		{
			MoveBtnListener.main = main;
		}

		/// <summary>
		/// 押下イベント処理のデリゲート
		/// </summary>
		/// <param name="eventData"></param>
		public void OnPointerClick(PointerEventData eventData)
		{
			SEManager.Instance.Play(Main.seKeys[1], 1f, 0f, 1f, false, null);

			// Until the tutorial finishes, the button only shows a lock message.
			if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
			{
				MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1),
					TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
				return;
			}

			// selectedStorageInfo をクリアしないと、そのまま倉庫移動ができてしまう
			main.selectedStorageInfo = null;

			main.selectedMapObjectAnim = 0;

			string key;
			if (main.tapObjectInfo.chara != null)
			{
				// Keys follow the form type_number_direction, and characters use type 5. Only
				// staff get a map chip index; other characters get -1.
				key = 5 + "_" + main.tapObjectInfo.chara.number + "_" + main.tapObjectInfo.chara.direction;
				main.selectedMapObject = MapObjects.mapObjects[key];
				main.selectedMapChipIndex = (StaffManager.isStaff(main.tapObjectInfo.chara.number) ? main.GetMci(
					(int)main.tapObjectInfo.chara.gamePos.x,
					(int)main.tapObjectInfo.chara.gamePos.y,
					(int)main.tapObjectInfo.chara.gamePos.z) : -1);
				main.baseZ = (int)main.tapObjectInfo.chara.gamePos.z;
			}
			else if (main.tapObjectInfo.isEnter)
			{
				key = 6 + "_" + 1 + "_" + EnterManager.direction;
				main.selectedMapObject = MapObjects.mapObjects[key];
				// Entrance and walk positions are flattened as x + y*4 + z*4*32. For example,
				// mapPos (1, 2, 3) gives 1 + 8 + 384 = 393.
				main.selectedMapChipIndex = (int)(EnterManager.mapPos.x + EnterManager.mapPos.y * 4 + EnterManager.mapPos.z * 4 * 32);
				main.baseZ = (int)EnterManager.mapPos.z;
			}
			else if (main.tapObjectInfo.isSanpo)
			{
				key = 6 + "_" + 6 + "_" + SanpoManager.direction;
				main.selectedMapObject = MapObjects.mapObjects[key];
				main.selectedMapChipIndex = (int)(SanpoManager.mapPos.x + SanpoManager.mapPos.y * 4 + SanpoManager.mapPos.z * 4 * 32);
				main.baseZ = (int)SanpoManager.mapPos.z;
			}
			else if (main.tapObjectInfo.waterSrcIndex != -1)
			{
				key = 6 + "_" + 2 + "_" + main.tapObjectInfo.waterSrcIndex;
				main.selectedMapObject = MapObjects.mapObjects[key];
				main.selectedMapChipIndex = main.tapObjectInfo.GetOriginMci();
				main.baseZ = (int)main.tapObjectInfo.mapPos.z;
			}
			else
			{
				main.selectedMapObject = main.tapObjectInfo.mc != null ? main.tapObjectInfo.mc.mo : null;
				main.selectedMapChipIndex = main.tapObjectInfo.GetOriginMci();
				// For ordinary chips, the base height is the tapped z minus the chip's own cz
				// offset.
				main.baseZ = (int)(main.tapObjectInfo.mapPos.z - main.tapObjectInfo.mc.cz);
			}

			main.StartEditMode();
		}
	}
}
