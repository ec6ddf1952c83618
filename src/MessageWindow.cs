/*
 * Runs the single modal message plate. Disp fills the text and one or two buttons, then
 * SetState(STATE_START) resets the plate to zero scale and shows it with the blocking plate behind
 * it. Update, called each frame, grows the scale until it reaches 1 and settles in STATE_STOP;
 * after STATE_END it shrinks the plate to 0, hides both plates and returns to STATE_DELETED. Each
 * button's MessageBtnListener gets its handler and arguments from SetBtnEvent, and the static
 * OnClick handlers here close the window with SetState(STATE_END). Init must run first because
 * every other method reads the static main.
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
	/// メッセージウィンドウを管理する
	/// </summary>
	sealed public class MessageWindow
	{
		/// <summary>
		/// 停止
		/// </summary>
		public const int STATE_STOP = 0;

		/// <summary>
		/// 表示前
		/// </summary>
		public const int STATE_DELETED = 1;

		/// <summary>
		/// 表示開始
		/// </summary>
		public const int STATE_START = 2;

		/// <summary>
		/// 表示終了
		/// </summary>
		public const int STATE_END = 3;

		/// <summary>
		/// メッセージウィンドウ拡大縮小速度
		/// </summary>
		public const float SCALE_SPEED = 0.1f;

		/// <summary>
		/// 現在の状態
		/// </summary>
		public static int state = STATE_DELETED;

		/// <summary>
		/// メインポインタ
		/// </summary>
		public static Main main = null;


		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="main"></param>
		public static void Init(Main main)
		{
			MessageWindow.main = main;
			state = STATE_DELETED;
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="dTime"></param>
		public static void Update(float dTime)
		{
			// STATE_STOP (fully shown) and STATE_DELETED (hidden) need no animation, so only START
			// and END reach the scaling below.
			if (state == STATE_STOP) return;
			if (state == STATE_DELETED) return;

			var go = main.messagePlate;
			var rtf = go.GetComponent<RectTransform>();

			// 開始
			if (state == STATE_START)
			{
				rtf.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				// Adding 0.1 in float steps may overshoot 1 instead of landing on it, so the value
				// is snapped to exactly 1; this makes the equality test below reachable. Starting
				// from 0, the grow takes ten or eleven frames.
				if (rtf.transform.localScale.x > 1.0f) { rtf.localScale = Vector3.one; }

				if (rtf.localScale.x == 1.0f)
				{
					SetState(STATE_STOP);
				}
			}
			// 終了
			else if (state == STATE_END)
			{
				rtf.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				if (rtf.transform.localScale.x < 0.0f) { rtf.localScale = Vector3.zero; }

				if (rtf.localScale.x == 0.0f)
				{
					SetState(STATE_DELETED);
					// Both plates are hidden only after the shrink finishes, so input stays
					// blocked during the closing animation.
					go.SetActive(false);
					main.blockPlate.SetActive(false);
				}
			}
		}

		/// <summary>
		/// ダイアログ表示状態をセットする
		/// </summary>
		/// <param name="s"></param>
		public static void SetState(int s)
		{
			state = s;

			// 開始時
			if (state == STATE_START)
			{
				var go = main.messagePlate;
				var rtf = go.GetComponent<RectTransform>();

				// Starting from zero scale gives Update the whole grow animation. Calling Disp
				// while a window is open restarts that animation with the new content.
				rtf.localScale = Vector3.zero;
				go.SetActive(true);
				main.blockPlate.SetActive(true);
			}
		}

		/// <summary>
		/// メッセージウィンドウを表示する
		/// </summary>
		/// <param name="msgStr"></param>
		/// <param name="btn1Str"></param>
		/// <param name="btn1Func"></param>
		/// <param name="btn2Str"></param>
		/// <param name="btn2Func"></param>
		/// <param name="num"></param>
		/// <param name="worker"></param>
		/// <param name="pb"></param>
		public static void Disp(string msgStr, string btn1Str = null,
			Func<double, Worker, PutBuilding, StaffInfo, UniTask> btn1Func = null,
			string btn2Str = null,
			Func<double, Worker, PutBuilding, StaffInfo, UniTask> btn2Func = null,
			double num = 0, Worker worker = null, PutBuilding pb = null, StaffInfo si = null,
			double mapNumber = 0)
		{
			main.messageText.text = msgStr;
			// With no second label, a single button is centred at x 0. With two labels they sit at
			// x -60 and 60, all at y -79.
			if (btn2Str == null) // ボタンが一つの場合
			{
				main.messageBtn1.SetActive(true);
				main.messageBtn1Text.text = btn1Str;
				main.messageBtn1.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, -79.0f, 0.0f);
				SetBtnEvent(main.messageBtn1, btn1Func, num);

				main.messageBtn2.SetActive(false);
			}
			else // ボタンが二つの場合
			{
				main.messageBtn1.SetActive(true);
				main.messageBtn1Text.text = btn1Str;
				main.messageBtn1.GetComponent<RectTransform>().localPosition = new Vector3(-60.0f, -79.0f, 0.0f);
				SetBtnEvent(main.messageBtn1, btn1Func, num);

				main.messageBtn2.SetActive(true);
				main.messageBtn2Text.text = btn2Str;
				main.messageBtn2.GetComponent<RectTransform>().localPosition = new Vector3(60.0f, -79.0f, 0.0f);
				// A positive mapNumber replaces num for the second button only, so its handler
				// receives the map number while the cost icon below still shows num.
				SetBtnEvent(main.messageBtn2, btn2Func,
					mapNumber > 0 ? mapNumber : num, worker, pb, si);

				if (num > 0)
				{
					main.messageRscIcon.SetActive(true);

					int type = 0;
					int keyOffset = -1;
					// The cost icon appears only in the two-button layout with a positive num. It
					// shows diamonds when a worker or StaffInfo is passed and orbs otherwise;
					// keyOffset -1 is the non-red setting.
					if (worker != null || si != null)
					{
						type = MaterialManager.TYPE_DIAMOND;
					}
					else
					{
						type = MaterialManager.TYPE_ORB;
					}
					UiManager.SetMessageMaterialNumber(num, type, keyOffset);
				}
				else
				{
					main.messageRscIcon.SetActive(false);
				}
			}

			SetState(STATE_START);
		}

		/// <summary>
		/// 押下イベントに処理デリゲートをセットする
		/// </summary>
		/// <param name="go"></param>
		private static void SetBtnEvent(GameObject go,
			Func<double, Worker, PutBuilding, StaffInfo, UniTask> func,
			double num = 0, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
		{
			var mbl = go.GetComponent<MessageBtnListener>();
			mbl.func = func;
			mbl.num = num;
			mbl.worker = worker;
			mbl.pb = pb;
			mbl.si = si;
		}

		/// <summary>
		/// OKボタン押下時の処理
		/// </summary>
		/// <param name="num"></param>
		public static async UniTask OnClickOkBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
		{
			Debug.Log("OnClickOkBtn()");

			if (num != 0)
			{
				// A nonzero num is truncated to an int index into Main.bgmKeys, and that key is
				// passed to BGMSwitcher.FadeOut. Zero leaves the music unchanged.
				Main.bgmIndex = (int)num;
				BGMSwitcher.FadeOut(Main.bgmKeys[Main.bgmIndex], 1f, 1f);
			}
			SetState(STATE_END);
		}

		/// <summary>
		/// キャンセルボタン押下時の処理
		/// </summary>
		/// <param name="num"></param>
		public static async UniTask OnClickCancelBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
		{
			Debug.Log("OnClickCancelBtn()");

			SetState(STATE_END);
		}

		/// <summary>
		/// ダイヤボタン押下時の処理
		/// </summary>
		/// <param name="num"></param>
		public static async UniTask OnClickDiamondBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
		{
			// Negative costs count as zero, so AddDiamond(-num) below can never add diamonds.
			if (num < 0)
			{
				num = 0;
			}
			Debug.Log("必要ダイヤ数: " + num);
			if (num > BaseInfoManager.diamond)
			{
				// When the player is short, this window's content is replaced by a shortage
				// prompt: No closes it and Yes goes to the shop. Nothing is spent and no
				// completion time changes.
				MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SHORT_DIAMOND), TextManager.Get(TextManager.INDEX_NO), OnClickCancelBtn,
					TextManager.Get(TextManager.INDEX_YES), OnClickBuyDiamondBtn);
				return;
			}
			BaseInfoManager.AddDiamond(-(int)num);

			if (worker != null)
			{
				// Setting the completion time to now, with milliseconds cut, finishes the task at
				// once. A worker and a StaffInfo are both updated if both are passed.
				worker.completeDateTime = Util.TruncateMSec(DateTime.UtcNow);
			}
			if (si != null)
			{
				si.completeDateTime = Util.TruncateMSec(DateTime.UtcNow);
			}
			SetState(STATE_END);
		}


		/// <summary>
		/// ダイヤ購入ボタン押下時の処理
		/// </summary>
		/// <param name="num"></param>
		public static async UniTask OnClickBuyDiamondBtn(double num, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
		{
			Debug.Log("ダイヤ購入のためショップへ遷移する ");

			SetState(STATE_END);
			ShopManager.Disp();
		}

		/// <summary>
		/// 神聖石使用ボタン押下時の処理
		/// </summary>
		/// <param name="orb"></param>
		/// <param name="worker"></param>
		/// <param name="pb"></param>
		/// <param name="si"></param>
		/// <returns></returns>
		public static async UniTask OnClickUseOrbBtn(double orb, Worker worker = null, PutBuilding pb = null, StaffInfo si = null)
		{
			Debug.Log("OnClickUseOrbBtn()");

			// Without a building on the current map, nothing is spent and the method returns
			// before SetState(STATE_END).
			if (pb == null || pb.mapNumber != BaseInfoManager.mapNumber) return;

			SEManager.Instance.Play(Main.seKeys[7], 1f, 0f, 1f, false, null);

			BaseInfoManager.AddOrb(-(int)orb);

			// Each use raises the cap by MAX_LEVEL_ADD (5). The shrine building's cap is also
			// copied into BaseInfoManager.shrineMaxLv, and the result is saved before the UI is
			// updated.
			pb.maxLevel += MaterialManager.MAX_LEVEL_ADD;
			// 石板工場の場合は共通地図情報へ
			if (pb.pbi == PutBuildingManager.PB_SHRINE_INDEX)
			{
				BaseInfoManager.shrineMaxLv = pb.maxLevel;
			}

			// 建物を保存する
			await PutBuildingManager.SaveToLocal(pb.mapNumber, false);

			// ラベル
			var idx = pb.mci;
			// The map chip index is split with x varying fastest, then y, then z. The label pivot
			// is then moved to the centre of the object's wx by wy footprint.
			var mx = idx % MapManager.X_SIZE;
			var my = (idx / MapManager.X_SIZE) % MapManager.Y_SIZE;
			var mz = idx / MapManager.X_SIZE / MapManager.Y_SIZE; ;
			var mc = main.mapChips[idx];
			var piv = Main.MapToGame(mx, my, mz + mc.mo.wz);
			piv.x += mc.mo.wx / 2f;
			piv.y += mc.mo.wy / 2f;
			LabelManager.SetLabel(piv, LabelManager.TYPE_MAXUP, 0);

			UiManager.SetSelectedMaxLevel(pb.maxLevel);

			var mo = main.mapChips[pb.mci].mo;
			var mog = mo.mog;
			main.levelUpMaxIcon.SetActive(false);
			main.levelUpTypeIcon.SetActive(true);

			// The cost preview is refreshed for the next level. Red digits (NUMBER_OFFSET_RED) flag
			// that the current stock is short.
			var need = MaterialManager.GetLevelUpMaterialNum(pb.level + 1, mog.grade);
			int keyOffset = -1;
			int type;
			// Material type 0 means the building levels up with prayer points; any other type
			// means coins. The digits turn red when the next level costs more than the player
			// holds.
			if (mog.GetMaterialType() == 0)
			{
				type = MaterialManager.TYPE_PRAYER;
				if (need > BaseInfoManager.prayer)
				{
					keyOffset = UiManager.NUMBER_OFFSET_RED;
				}
			}
			else
			{
				type = MaterialManager.TYPE_COIN;
				if (need > BaseInfoManager.coin)
				{
					keyOffset = UiManager.NUMBER_OFFSET_RED;
				}
			}
			UiManager.SetLevelUpMaterialNumber(need, type, keyOffset);

			if (mo.isShrine())
			{
				await ShrineManager.MaxUpSet(pb.level, mo.direction);
			}
			SetState(STATE_END);
		}
	}
}
