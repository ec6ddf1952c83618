/*
 * Shows a modal panel for offline earnings and pays out the coin and prayer amounts when one of
 * its three buttons is pressed. Disp stores the amounts, fills the texts, binds the buttons and
 * calls SetState(STATE_START). Update then grows the plate from scale 0 to 1 each frame. After a
 * button handler sets STATE_END, Update shrinks the plate back to 0 and hides it along with the
 * block plate. All state is static, so Init must run first to set the Main reference the other
 * methods read; mode separately tracks the ad path that Update watches through Main.adMovieState.
 */
using KanKikuchi.AudioManager;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;
using System;

namespace LanreBex
{
	public sealed class AbsenceWindow
	{

		//ウィンドウの状態
		public const int STATE_STOP = 0;
		public const int STATE_DELETED = 1;
		public const int STATE_START = 2;
		public const int STATE_END = 3;

		public const int ABSENCE_MODE_PRE = 0;
		public const int ABSENCE_MODE_WAIT = 1;
		public const int ABSENCE_MODE_RESULT = 2;

		/// <summary>
		/// Starts as STATE_DELETED, so Update does no scaling until Disp or SetState opens the
		/// window.
		/// </summary>
		public static int state = 1;
		public static int mode = 0;

		public const float SCALE_SPEED = 0.1f;     //拡大縮小の際のスケールの速度

		public static Main main = null;

		/// <summary>
		/// Guards the three handlers: the first press wins, and later presses do nothing until the
		/// next Disp clears it.
		/// </summary>
		public static bool isBtnPushed = false;

		/// <summary>
		/// Amounts paid by OnClickBtn3. They equal the Pre values after Disp and become double
		/// those values when Update sees a successful ad in WAIT mode.
		/// </summary>
		public static double addCoin = 0;
		public static double addPrayer = 0;

		public static double addCoinPre = 0;
		public static double addPrayerPre = 0;

		/****************************************
		//初期化
		*****************************************/
		public static void Init(Main main)
		{
			AbsenceWindow.main = main;
			state = STATE_DELETED;
			mode = ABSENCE_MODE_PRE;
			isBtnPushed = false;
		}


		/****************************************
		//アップデート
		*****************************************/
		public static void Update(float dTime)
        {

			LabelManager.Update(dTime, main);

			// Checked before the state early return, so the ad outcome is handled even while the
			// plate is stopped or deleted.
			if (mode == ABSENCE_MODE_WAIT)
			{
				if (Main.adMovieState == Main.AD_STATE_SUCCESS)
				{
					Debug.Log("動画視聴完了！");
					Main.adMovieState = Main.AD_STATE_NONE;
					mode = ABSENCE_MODE_RESULT;

					main.absencePreParts.SetActive(false);
					main.absenceResultParts.SetActive(true);

					// Doubles from the Pre values set in Disp. Example: with addCoinPre 1500, the
					// text shows 3,000, formatted by N0 with group separators and no decimals.
					addCoin = addCoinPre * 2;
					addPrayer = addPrayerPre * 2;
					main.absenceText2.text = TextManager.Get(TextManager.INDEX_ABSENCE_CENTER_2_1) + addCoin.ToString("N0") + TextManager.Get(TextManager.INDEX_ABSENCE_CENTER_2_2) + addPrayer.ToString("N0") + TextManager.Get(TextManager.INDEX_ABSENCE_CENTER_2_3);

					return;
				}
				else
				if (Main.adMovieState == Main.AD_STATE_SKIP)
				{
					Debug.Log("動画途中中断");
					Main.adMovieState = Main.AD_STATE_NONE;
					mode = ABSENCE_MODE_PRE;
					return;
				}
			}

			if (state == STATE_STOP || state == STATE_DELETED) return;

			GameObject win = main.absencePlate;
			RectTransform trans = win.GetComponent<RectTransform>();

			if (state == STATE_START)
			{

				//拡大
				trans.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

				// Adding 0.1 repeatedly in float may not land exactly on 1. Clamping the overshoot
				// to Vector3.one lets the exact check below stop the growth after about ten
				// frames.
				if (trans.transform.localScale.x > 1.0f)
				{
					trans.localScale = Vector3.one;
				}

				if (trans.localScale.x == 1.0f)
				{
					SetState(STATE_STOP);
				}

			}
			else
			if (state == STATE_END)
			{

				//縮小
				trans.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

				// Clamping to zero lets the exact comparison below reach STATE_DELETED instead of
				// shrinking into negative scale.
				if (trans.transform.localScale.x < 0.0f)
				{
					trans.localScale = Vector3.zero;
				}

				if (trans.localScale.x == 0f)
				{
					SetState(STATE_DELETED);
					win.SetActive(false);
					main.blockPlate.SetActive(false);
				}

			}

		}

		public static void SetState(int s)
		{
			state = s;

			// Opening resets the scale to zero so the grow animation in Update starts from
			// nothing, with the block plate shown behind the window.
			if (state == STATE_START)
			{
				//0に初期化
				RectTransform trans = main.absencePlate.GetComponent<RectTransform>();
				trans.localScale = Vector3.zero;
				main.absencePlate.SetActive(true);
				main.blockPlate.SetActive(true);
			}
		}

		public static void Disp(double coin, double prayer)
		{
			addCoin = addCoinPre = coin;
			addPrayer = addPrayerPre = prayer;

			main.absencePlate.SetActive(true);

			main.absenceText1.text = TextManager.Get(TextManager.INDEX_ABSENCE_CENTER_1);
			main.absenceText2.text = TextManager.Get(TextManager.INDEX_ABSENCE_CENTER_2_1) + addCoinPre.ToString("N0") + TextManager.Get(TextManager.INDEX_ABSENCE_CENTER_2_2) + addPrayerPre.ToString("N0") + TextManager.Get(TextManager.INDEX_ABSENCE_CENTER_2_3);

			main.absenceBtn1Text.text = TextManager.Get(TextManager.INDEX_ABSENCE_BTN_1);
			main.absenceBtn2Text.text = TextManager.Get(TextManager.INDEX_ABSENCE_BTN_2);
			main.absenceBtn3Text.text = TextManager.Get(TextManager.INDEX_ABSENCE_BTN_3);

			isBtnPushed = false;
			mode = ABSENCE_MODE_PRE;

			main.absencePreParts.SetActive(true);
			main.absenceResultParts.SetActive(false);

			main.absenceBtn1.SetActive(true);
			SetBtnEvent(main.absenceBtn1, OnClickBtn1);
			main.absenceBtn2.SetActive(true);
			SetBtnEvent(main.absenceBtn2, OnClickBtn2);
			main.absenceBtn3.SetActive(true);
			SetBtnEvent(main.absenceBtn3, OnClickBtn3);

			SetState(STATE_START);
		}
		/// <summary>
		/// Stores the handler and its argument on the button's CmnAsyncListener; num defaults to 0,
		/// and none of the three handlers reads it except for logging.
		/// </summary>
		private static void SetBtnEvent(GameObject go, Func<double, UniTask> func, double num = 0)
		{
			var listener = go.GetComponent<CmnAsyncListener>();
			listener.func = func;
			listener.num = num;
		}

		public static async UniTask OnClickBtn2(double num)
		{
			Debug.Log("OnClickBtn2()");

			// Set before any await, so a second click during the ad or the save is ignored.
			if (isBtnPushed) return;
			isBtnPushed = true;

			// The video ends after the save below, so each result saves its own reward.
			com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowVideo(async () =>
			{
				//広告視聴成功のイベント
				BaseInfoManager.AddCoin(addCoinPre * 2);
				Debug.Log(addCoinPre * 2);
				BaseInfoManager.AddPrayer(addPrayerPre * 2);
				Debug.Log(addPrayerPre * 2);
				await BaseInfoManager.CheckAndSave();
			}, async () =>
			{
				//広告視聴失敗のイベント: the window closes all the same, so the normal reward
				BaseInfoManager.AddCoin(addCoinPre);
				BaseInfoManager.AddPrayer(addPrayerPre);
				await BaseInfoManager.CheckAndSave();
			});

			await BaseInfoManager.CheckAndSave();

			//演出
			SEManager.Instance.Play(Main.seKeys[1]);

			// WAIT mode lets Update react when Main.adMovieState later reports success or skip.
			// The state is cleared here so an older value is not taken as this ad's outcome.
			mode = ABSENCE_MODE_WAIT;
			Main.adMovieState = Main.AD_STATE_NONE;

			SetState(STATE_END);
		}

		public static async UniTask OnClickBtn1(double num)
		{
			Debug.Log("OnClickBtn1()");

			if (isBtnPushed) return;
			isBtnPushed = true;


			//演出
			SEManager.Instance.Play(Main.seKeys[1]);

			BaseInfoManager.AddCoin(addCoinPre);
			BaseInfoManager.AddPrayer(addPrayerPre);

			await BaseInfoManager.CheckAndSave();

			SetState(STATE_END);

		}

		public static async UniTask OnClickBtn3(double num)
		{
			Debug.Log("OnClickBtn3()");

			if (isBtnPushed) return;
			isBtnPushed = true;

			//演出
			SEManager.Instance.Play(Main.seKeys[1]);

			// Pays addCoin and addPrayer, which are doubled only if Update has already recorded a
			// successful ad.
			BaseInfoManager.AddCoin(addCoin);
			BaseInfoManager.AddPrayer(addPrayer);

			await BaseInfoManager.CheckAndSave();

			SetState(STATE_END);
		}
	}
}
