/*
 * Runs the offering dialog as static state that Update advances each frame. Disp stores the coin
 * and prayer amounts, shows them and opens the plate; a button either closes it or plays a video
 * ad whose first callback grants the amounts, records the time and count, and spawns a character.
 * GetHoohWait derives the cooldown from that count and time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RectTransform = UnityEngine.RectTransform;
using UniRx.Async;
using com.norriria.gameworks;
using KanKikuchi.AudioManager;

namespace LanreBex
{
	public sealed class HoohWindow {
		public static int state = STATE_DELETED;
		public static int mode = HOOH_MODE_PRE;
		public static Main main = null;
		public static bool isBtnPushed = false;

		public static double addCoin = 0;
		public static double addPrayer = 0;

		public const int STATE_STOP = 0;
		public const int STATE_DELETED = 1;
		public const int STATE_START = 2;
		public const int STATE_END = 3;

		public const int HOOH_MODE_PRE = 0;
		public const int HOOH_MODE_WAIT = 1;
		public const int HOOH_MODE_RESULT = 2;

		public const float SCALE_SPEED = 0.1f;

		/// <summary>
		/// Wait in seconds, indexed by how many offerings have been made; counts past the end use
		/// the last entry. For example, count 1 waits 240 s and count 13 or more waits 86400 s.
		/// </summary>
		private static double[] hoohWaitSecs = new double[]{
			0,
			240,
			300,
			300,
			300,
			300,
			360,
			360,
			360,
			360,
			3600,
			3600,
			3600,
			86400,
		};

		public static void Init(Main main)
		{
			HoohWindow.main = main;

			state = STATE_DELETED;
			mode = HOOH_MODE_PRE;

			isBtnPushed = false;
		}

		public static void Update(float dTime)
		{
			LabelManager.Update(dTime, main);

			// While waiting, polls Main.adMovieState: success shows the result parts, skip returns
			// to the pre mode. Either resets the flag to NONE and returns early, skipping plate
			// scaling that call.
			if(mode == HOOH_MODE_WAIT )
			{
				if(Main.adMovieState == Main.AD_STATE_SUCCESS )
				{
					Debug.Log( "動画視聴完了！" );
					Main.adMovieState = Main.AD_STATE_NONE;

					mode = HOOH_MODE_RESULT;
					main.hoohPreParts.SetActive(false);
					main.hoohResultParts.SetActive(true);
					return;
				}
				else if(Main.adMovieState == Main.AD_STATE_SKIP )
				{
					Debug.Log( "動画途中中断" );
					Main.adMovieState = Main.AD_STATE_NONE;

					mode = HOOH_MODE_PRE;
					return;
				}
			}
			else if(mode == HOOH_MODE_RESULT )
			{
			}
			
			if( state == STATE_STOP || state == STATE_DELETED )
			{
				return;
			}

			GameObject obj = main.hoohPlate;
			var rectTransform = obj.GetComponent<RectTransform>();
			if( state == STATE_START )
			{
				// Scaling matches GeneWindow: 0.1 per call with a clamp so the exact 1 and 0
				// checks end opening and closing.
				rectTransform.localScale += new Vector3( SCALE_SPEED, SCALE_SPEED, SCALE_SPEED );
				if( rectTransform.transform.localScale.x > 1 )
				{
					rectTransform.localScale = Vector3.one;
				}
				if( rectTransform.localScale.x == 1f )
				{
					SetState(STATE_STOP);
				}
			}
			else if(state == STATE_END )
			{
				rectTransform.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				if( rectTransform.transform.localScale.x < 0 )
				{
					rectTransform.localScale = Vector3.zero;
				}
				if( rectTransform.localScale.x == 0f )
				{
					SetState(STATE_DELETED);
					obj.SetActive(false);

					main.blockPlate.SetActive(false);
				}
			}
		}

		public static void SetState(int s)
		{
			state = s;
			if( state == STATE_START )
			{
				main.hoohPlate.GetComponent<RectTransform>().localScale = Vector3.zero;
				main.hoohPlate.SetActive(true);
				main.blockPlate.SetActive(true);
			}
		}

		/// <summary>
		/// "N0" formats the amounts with group separators and no decimals. Buttons 2 and 3 are both
		/// bound to OnClickBtn3.
		/// </summary>
		public static void Disp(double coin, double prayer)
		{
			addCoin = coin;
			addPrayer = prayer;

			main.hoohPlate.SetActive(true);
			
			main.hoohText1.text = TextManager.Get(TextManager.INDEX_HOOH_CENTER_1);
			main.hoohText2.text = TextManager.Get(TextManager.INDEX_HOOH_CENTER_2_1) + addCoin.ToString("N0") + TextManager.Get(TextManager.INDEX_HOOH_CENTER_2_2) + addPrayer.ToString("N0") + TextManager.Get(TextManager.INDEX_HOOH_CENTER_2_3);

			main.hoohBtn1Text.text = TextManager.Get(TextManager.INDEX_HOOH_BTN_1);
			main.hoohBtn2Text.text = TextManager.Get(TextManager.INDEX_HOOH_BTN_2);
			main.hoohBtn3Text.text = TextManager.Get(TextManager.INDEX_HOOH_BTN_3);
			
			isBtnPushed = false;
			mode = HOOH_MODE_PRE;

			main.hoohPreParts.SetActive(true);
			main.hoohResultParts.SetActive(false);

			main.hoohBtn1.SetActive(true);
			SetBtnEvent(main.hoohBtn1, OnClickBtn1 );
			main.hoohBtn2.SetActive(true);
			SetBtnEvent(main.hoohBtn2, OnClickBtn3 );
			main.hoohBtn3.SetActive(true);
			SetBtnEvent(main.hoohBtn3, OnClickBtn3 );

			SetState(STATE_START);
		}

		private static void SetBtnEvent(GameObject go, Func<double, UniTask> func, double num=0 )
		{
			CmnAsyncListener btnListener = go.GetComponent<CmnAsyncListener>();
			btnListener.func = func;
			btnListener.num = num;
		}

		/// <summary>
		/// Only the ad's first callback enters the wait mode; the plate starts closing as soon as
		/// ShowVideo returns.
		/// </summary>
		public static async UniTask OnClickBtn2(double num)
		{
			Debug.Log( "OnClickBtn2()" );

			if(isBtnPushed )
			{
				return;
			}
			isBtnPushed = true;
			
			GameAdManager.Instance.ShowVideo(
				()=>
				{
					SEManager.Instance.Play(Main.seKeys[1], delay:0f);
					
					mode = HOOH_MODE_WAIT;
					Main.adMovieState = Main.AD_STATE_NONE;
				},
				()=>
				{
				}
			);
			isBtnPushed = false;
			
			SetState(STATE_END);
		}

		public static async UniTask OnClickBtn1(double num)
		{
			Debug.Log( "OnClickBtn1()" );

			if(isBtnPushed )
			{
				return;
			}
			isBtnPushed = true;

			SEManager.Instance.Play(Main.seKeys[1], delay:0f);
			
			SetState(STATE_END);
		}

		public static async UniTask OnClickBtn3(double num)
		{
			Debug.Log( "OnClickBtn3()" );

			if(isBtnPushed )
			{
				return;
			}
			isBtnPushed = true;
			
			// isBtnPushed stays set until Disp resets it. The three saves run after ShowVideo
			// returns.
			GameAdManager.Instance.ShowVideo(
				()=>
				{
					SEManager.Instance.Play(Main.seKeys[6], delay:0f);
					
					BaseInfoManager.AddCoin(addCoin);
					BaseInfoManager.AddPrayer(addPrayer);

					TimeManager.SetLastHooh(DateTime.UtcNow);

					// Raising the count lengthens the next wait through hoohWaitSecs.
					FlagManager.AddHoohCount(1);

					var mPos = new Vector3( 28f, 25f, 3.0f );
					var sx = Screen.width / 2;
					var sy = Screen.height / 2;
					// Takes the first z level whose map point under the screen centre has x in 0
					// to 28 and y in 6 to 25; otherwise (28, 25, 3) is kept. x is then forced to
					// 28.
					for( int i=0 ; i<MapManager.Z_SIZE ; i++ )
					{
						var tempPos = main.ScreenToMap(sx, sy, i );

						if( tempPos.x + 3f <= 31f && tempPos.x >= 0 &&
							tempPos.y + 6f <= 31f && tempPos.y - 6f >= 0 )
						{
							mPos = tempPos;
							break;
						}
					}
					mPos.x = 28f;

					Debug.Log( "mPos: x = " + mPos.x + " y = " + mPos.y + " z = " + mPos.z );

					OverlapCharacterManager.EnterHooh( 5, (int)mPos.x, (int)mPos.y, (int)mPos.z, 0 );
				},
				()=>
				{
				}
			);

			await BaseInfoManager.CheckAndSave();
			await TimeManager.CheckAndSave();
			await FlagManager.CheckAndSave();
			
			SetState(STATE_END);
		}
		
		/// <summary>
		/// Returns 0 once last offering plus the table's wait has passed; otherwise the remaining
		/// seconds, capped at the time to the next UTC midnight. Example: 82800 s left with 7200 s
		/// to midnight returns 7200.
		/// </summary>
		public static double GetHoohWait()
		{
			int count = FlagManager.GetHoohCount();
			if(count >= HoohWindow.hoohWaitSecs.Length )
			{
				count = HoohWindow.hoohWaitSecs.Length - 1;
			}

			var stockTime = TimeManager.GetLastHooh().AddSeconds(HoohWindow.hoohWaitSecs[count] );
			var waitSec = ( stockTime - DateTime.UtcNow ).TotalSeconds;
			if( waitSec <= 0 )
			{
				return 0;
			}

			var today = DateTime.UtcNow.Date;
			var next = today.AddDays(1.0);
			var secToMidnight = ( next - DateTime.UtcNow ).TotalSeconds;
			if( waitSec > secToMidnight )
			{
				waitSec = secToMidnight;
			}
			return waitSec;
		}
	}
}
