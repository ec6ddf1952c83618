/*
 * Drives the generation dialog through static state that a per-frame Update call advances. Init
 * must run first, since every method reads the static main reference. Disp resets the layout and
 * sets STATE_START, and Update grows the plate to full size. OnClickDoBtn rolls and stores a
 * result and sets GENE_MODE_WORKING; Update then shrinks an effect, lays out the result's chip
 * images and fades a flash plate until mode reaches GENE_MODE_RESULT. The result buttons call
 * SetState(STATE_END), and Update shrinks the plate to zero before hiding it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RectTransform = UnityEngine.RectTransform;
using UniRx.Async;
using KanKikuchi.AudioManager;
using com.norriria.gameworks;

namespace LanreBex
{
	public sealed class GeneWindow
	{
		/// <summary>
		/// state drives the plate's open and close scaling, and mode drives the generation
		/// sequence; Update advances the two separately.
		/// </summary>
		public static int state = STATE_DELETED;
		public static int mode = GENE_MODE_PRE;
		public static Main main = null;
		public static bool isBtnPushed = false;
		public static MapObjectGroup resultMog = null;
		/// <summary>
		/// Pool of chip images reused across results: a slot is instantiated on first use and later
		/// only re-sprited, shown or hidden, so the chips placed for one result must fit in these
		/// 16 slots.
		/// </summary>
		public static GameObject[] chipImgs = new GameObject[16];
		
		public const int STATE_STOP = 0;
		public const int STATE_DELETED = 1;
		public const int STATE_START = 2;
		public const int STATE_END = 3;

		public const int GENE_MODE_PRE = 0;
		public const int GENE_MODE_WORKING = 1;
		public const int GENE_MODE_FLASH = 2;
		public const int GENE_MODE_RESULT = 3;

		public const float SCALE_SPEED = 0.1f;

		public const float EFFECT_INIT_SCALE = 13f;
		public const float EFFECT_SCALE_SPEED = 0.5f;
		public const float EFFECT_COLOR_SPEED = 0.03f;
		public const float EFFECT_FLASH_COLOR_SPEED = 0.03f;

		public const int CENTER_PLATE_WIDTH = 194;
		public const int CENTER_PLATE_HEIGHT = 194;

		/// <summary>
		/// Resets both state machines and empties the pool references, so the next result
		/// instantiates fresh chips.
		/// </summary>
		public static void Init(Main main)
		{
			GeneWindow.main = main;

			state = STATE_DELETED;
			mode = GENE_MODE_PRE;

			isBtnPushed = false;

			for( int i=0 ; i<chipImgs.Length ; i++ )
			{
				chipImgs[i] = null;
			}
		}

		/// <summary>
		/// Each call moves an animation by a fixed step regardless of dTime. The mode block runs
		/// before the state check, so the effect sequence keeps going while the plate is stopped.
		/// </summary>
		public static void Update(float dTime)
		{
			TutorialManager.Update(dTime);

			LabelManager.Update(dTime, main);

			if(mode == GENE_MODE_WORKING )
			{
				var geneEffect1 = main.geneEffect1;
				var rectTransform = geneEffect1.GetComponent<RectTransform>();
				// From EFFECT_INIT_SCALE 13, steps of 0.5 reach exactly 0 on the 26th call, which
				// switches to the flash phase below; the clamp keeps that equality reachable if a
				// step overshoots.
				rectTransform.localScale -= new Vector3(EFFECT_SCALE_SPEED, EFFECT_SCALE_SPEED, EFFECT_SCALE_SPEED);
				if( rectTransform.transform.localScale.x < 0 )
				{
					rectTransform.localScale = Vector3.zero;
				}
				if( rectTransform.localScale.x == 0f )
				{
					main.geneEffect1.SetActive(false);
					mode = GENE_MODE_FLASH;
					main.flashPlate.SetActive(true);
					main.flashPlate.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );

					main.geneCenterPreParts.SetActive(false);
					main.geneBottomPreParts.SetActive(false);
					
					main.geneBottomResultParts.SetActive(true);

					main.geneBtn3.SetActive(true);
					main.geneBtn3Text.text = TextManager.Get(TextManager.INDEX_GENE_BTN_3);
					// The put button captures resultMog at this moment; OnClickDoBtn assigns it
					// before its first await, so it is set before this branch can run.
					SetBtnEvent2(main.geneBtn3, OnClickPutBtn, resultMog );

					main.geneBtn4.SetActive(true);
					main.geneBtn4Text.text = TextManager.Get(TextManager.INDEX_GENE_BTN_4);
					SetBtnEvent(main.geneBtn4, OnClickOkBtn );

					SetBtnEvent(main.geneResult, OnClickChipImg );

					if(resultMog != null )
					{
						main.geneResult.SetActive(true);

						var width = CENTER_PLATE_WIDTH;
						var height = CENTER_PLATE_HEIGHT;

						var mapObject = resultMog.mos[0];
						var m_key = resultMog.type + "_" + resultMog.number + "_" + 0;

						var resultPlateRectTransform = main.geneResult.GetComponent<RectTransform>();
						
						// Centres the stack in the 194x194 plate with integer math: a 1x1x1 object
						// gives startX = 97 - 24 = 73 and startY = (194 - 30) / 2 = 82, and each
						// extra cell on any axis lowers startY by 6.
						var startX = (width/2) - 24;
						var startY = (height - (6 + 24 + (mapObject.wx - 1) * 12 + (mapObject.wy - 1) * 12 + (mapObject.wz - 1) * 12))/2;

						int used_num = 0;
						// Cells are visited z, then y, then x; only cells passing
						// Main.CheckChipImg take a pool slot, so used_num counts placed chips.
						for( int i=0 ; i<mapObject.wz ; i++ )
						{
							for( int j=0 ; j<mapObject.wy ; j++ )
							{
								for( int k=0 ; k<mapObject.wx ; k++ )
								{
									if(Main.CheckChipImg( k, j, i, mapObject.wz))
									{
										GameObject chipImg = null;

										var m_key2 = m_key + "_" + 0 + "_" + k + "_" + j + "_" + i;
										var m_sprite = main.mapSprites[m_key2];

										if( chipImgs[used_num] == null )
										{
											// Setting the prefab's sprite before Instantiate gives
											// the clone the right sprite from the start.
											main.selectorPrefab.GetComponent<Image>().sprite = m_sprite;

											chipImg = GameObject.Instantiate(main.selectorPrefab);

											chipImgs[used_num] = chipImg;
											rectTransform = chipImg.GetComponent<RectTransform>();
											rectTransform.SetParent(resultPlateRectTransform);
										}
										else
										{
											chipImg = chipImgs[used_num];
											chipImg.GetComponent<Image>().sprite = m_sprite;
											rectTransform = chipImg.GetComponent<RectTransform>();
										}

										rectTransform.localScale = Vector3.one;
										rectTransform.sizeDelta = new Vector2(m_sprite.rect.width, m_sprite.rect.height );

										// Isometric placement: each x step moves 24 right and 12
										// up, each y step 24 left and 12 up, each z level 12 up
										// plus 12 more above the ground; the (wx - wy) * 12 term
										// recentres footprints that are not square.
										float xx = startX + k * 24 - j * 24 - ( mapObject.wx - mapObject.wy ) * 12;
										float yy = startY + k * 12 + j * 12 + i * 12 + ( i > 0 ? 12 : 0 );
										
										// Fixed extra height for shrine objects (18, or 26 for
										// numbers 7 and 8) and 12 for object number 29.
										if(ShrineManager.isShrine(mapObject) )
										{
											yy += 18;
											if(mapObject.number == 7 || mapObject.number == 8 )
											{
												yy += 8;
											}
										}
										else if(mapObject.number == 29 )
										{
											yy += 12;
										}

										rectTransform.localPosition = new Vector3(xx, yy, 0);

										chipImgs[used_num].SetActive(true);

										used_num++;
									}
								}
							}
						}
						// Hides slots left over from a larger previous result.
						for( int i=used_num ; i<chipImgs.Length ; i++)
						{
							if(chipImgs[i] != null )
							{
								chipImgs[i].SetActive(false);
							}
						}
					}
					else
					{
						main.geneResult.SetActive(false);
					}
				}

				var image = geneEffect1.GetComponent<Image>();
				if(image.color.a != 0f )
				{
					image.color -= new Color( 0f, 0f, 0f, EFFECT_COLOR_SPEED );
					if(image.color.a < 0 )
					{
						image.color = new Color( 1f, 1f, 1f, 0f );
					}
				}
			}
			else if(mode == GENE_MODE_FLASH )
			{
				var flashPlateImg = main.flashPlate.GetComponent<Image>();
				if(flashPlateImg.color.a != 0f )
				{
					// From alpha 1, steps of 0.03 drop below zero after about 34 calls; only then
					// does mode become RESULT and isBtnPushed clear, reopening OnClickDoBtn's
					// guard.
					flashPlateImg.color -= new Color( 0f, 0f, 0f, EFFECT_FLASH_COLOR_SPEED );
					if(flashPlateImg.color.a < 0 )
					{
						flashPlateImg.color = new Color( 1f, 1f, 1f, 0f );

						mode = GENE_MODE_RESULT;
						isBtnPushed = false;
					}
				}
			}
			else if(mode == GENE_MODE_RESULT )
			{
			}

			if( state == STATE_STOP || state == STATE_DELETED )
			{
				return;
			}

			GameObject obj = main.genePlate;
			var rectTransform2 = obj.GetComponent<RectTransform>();
			if( state == STATE_START )
			{
				rectTransform2.localScale += new Vector3( SCALE_SPEED, SCALE_SPEED, SCALE_SPEED );
				// Steps of 0.1 do not add up to exactly 1 in floating point, so the clamp supplies
				// the exact value that ends opening.
				if( rectTransform2.transform.localScale.x > 1 )
				{
					rectTransform2.localScale = Vector3.one;
				}
				if( rectTransform2.localScale.x == 1f )
				{
					SetState(STATE_STOP);
				}
			}
			else if(state == STATE_END )
			{
				rectTransform2.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				if( rectTransform2.transform.localScale.x < 0 )
				{
					rectTransform2.localScale = Vector3.zero;
				}
				if( rectTransform2.localScale.x == 0f )
				{
					SetState(STATE_DELETED);
					obj.SetActive(false);

					main.geneBlockPlate.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Entering STATE_START resets the plate to zero scale for Update to grow and shows the
		/// blocking plate; any other state is only stored.
		/// </summary>
		public static void SetState(int s)
		{
			state = s;
			if( state == STATE_START )
			{
				main.genePlate.GetComponent<RectTransform>().localScale = Vector3.zero;
				main.genePlate.SetActive(true);
				main.geneBlockPlate.SetActive(true);
			}
		}

		/// <summary>
		/// Restores the pre-generation layout; button 1's label depends on the gene-up flag.
		/// </summary>
		public static void Disp(string help1Str=null, string help2Str=null)
		{
			resultMog = null;

			main.genePlate.SetActive(true);
			
			main.geneHelp1Text.text = help1Str;
			main.geneHelp2Text.text = help2Str;
			main.geneCenterText.text = TextManager.Get(TextManager.INDEX_GENE_CENTER);

			main.geneBtn3Text.text = TextManager.Get(TextManager.INDEX_GENE_BTN_3);
			main.geneBtn4Text.text = TextManager.Get(TextManager.INDEX_GENE_BTN_4);

			isBtnPushed = false;
			mode = GENE_MODE_PRE;

			main.geneCenterPreParts.SetActive(true);
			main.geneBottomPreParts.SetActive(true);
			
			main.geneResult.SetActive(false);
			main.geneBottomResultParts.SetActive(false);

			main.geneEffect1.SetActive(false);
			
			main.geneBtn1.SetActive(true);
			if( FlagManager.isGeneUp() )
			{
				main.geneBtn1Text.text = TextManager.Get(TextManager.INDEX_GENE_BTN_1_2);
			}
			else
			{
				main.geneBtn1Text.text = TextManager.Get(TextManager.INDEX_GENE_BTN_1_1);
			}
			SetBtnEvent(main.geneBtn1, OnClickGeneUpBtn );

			main.geneBtn2.SetActive(true);
			main.geneBtn2Text.text = TextManager.Get(TextManager.INDEX_GENE_BTN_2);
			SetBtnEvent(main.geneBtn2, OnClickDoBtn );

			SetState(STATE_START);
		}

		private static void SetBtnEvent(GameObject go, Func<double, UniTask> func,double num=0 )
		{
			CmnAsyncListener btnListener = go.GetComponent<CmnAsyncListener>();
			btnListener.func = func;
			btnListener.num = num;
		}
		
		private static void SetBtnEvent2(GameObject go, Func<MapObjectGroup, UniTask> func, MapObjectGroup mog = null )
		{
			GenePutBtnListener btnListener = go.GetComponent<GenePutBtnListener>();
			btnListener.func = func;
			btnListener.mog = mog;
		}

		/// <summary>
		/// isBtnPushed blocks repeat presses until the flash fade clears it. The group is rolled
		/// from the gene level, gene-up flag and event number, stored and saved; then level and
		/// event number are reset to 0 and saved.
		/// </summary>
		public static async UniTask OnClickDoBtn(double num)
		{
			Debug.Log( "OnClickDoBtn()" );

			if(isBtnPushed )
			{
				return;
			}
			isBtnPushed = true;

			SEManager.Instance.Play(Main.seKeys[6], delay:0f);

			mode = GENE_MODE_WORKING;

			var geneEffect1 = main.geneEffect1;
			geneEffect1.SetActive(true);
			var rectTransform = geneEffect1.GetComponent<RectTransform>();
			rectTransform.localScale = new Vector3( EFFECT_INIT_SCALE, EFFECT_INIT_SCALE, EFFECT_INIT_SCALE);
			geneEffect1.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );

			resultMog = GeneManager.GetResult(BaseInfoManager.geneLevel, FlagManager.GetGeneUp(), FlagManager.GetGeneEventNumber() );
			Debug.Log("Grade:" + resultMog.grade + " mog.type:" + resultMog.type + " mog.number:" + resultMog.number );
			
			StorageManager.AddObject(resultMog.type, resultMog.number, 1, true);
			await StorageInfoManager.SaveToLocal(resultMog.type );

			BaseInfoManager.SetGeneLevel(0);
			await BaseInfoManager.CheckAndSave();

			FlagManager.SetGeneEventNumber(0);
			FlagManager.CheckAndSaveSync();
		}

		/// <summary>
		/// Past the sound, does nothing until the tutorial is finished; the ad's first callback
		/// opens a message window and the second is empty.
		/// </summary>
		public static async UniTask OnClickGeneUpBtn(double num)
		{
			Debug.Log( "OnClickGeneUpBtn()" );

			SEManager.Instance.Play(Main.seKeys[1], delay:0f);

			if(TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
			{
				return;
			}
			
			GameAdManager.Instance.ShowVideo(
				()=>
				{
					MessageWindow.Disp( TextManager.Get(TextManager.INDEX_ALREADY_GENE_UP), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn );
				},
				()=>
				{
				}
			);
		}

		public static async UniTask OnClickOkBtn(double num)
		{
			Debug.Log( "OnClickOkBtn()" );

			SEManager.Instance.Play(Main.seKeys[1], delay:0f);

			if(TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED )
			{
				return;
			}

			SetState(STATE_END);

			if(main.currentMode == Main.BATTLE_MODE )
			{
				main.EndBattleMode();
			}
			main.StartNormalMode();
		}

		/// <summary>
		/// Opens BuildingWindow, with no placed building, when the group's first object is a
		/// building, and EtcWindow otherwise.
		/// </summary>
		public static async UniTask OnClickChipImg(double num)
		{
			Debug.Log( "OnClickChipImg()" );

			if(resultMog == null )
			{
				return;
			}

			SEManager.Instance.Play(Main.seKeys[1], delay:0f);

			if(resultMog.mos[0].isBuilding() )
			{
				BuildingWindow.Disp( null, resultMog );
			}
			else
			{
				EtcWindow.Disp( resultMog );
			}
		}

		/// <summary>
		/// storageInfo stays null when the type has no storage list. InitPutLevel is awaited before
		/// battle mode ends and edit mode starts.
		/// </summary>
		public static async UniTask OnClickPutBtn(MapObjectGroup mog)
		{
			Debug.Log( "OnClickPutBtn()" );

			SEManager.Instance.Play(Main.seKeys[1], delay:0f);
			
			SetState(STATE_END);

			var type = mog.type;
			var number = mog.number;
			var storageInfos = StorageInfoManager.storageInfosList[type];
			var storageInfo = storageInfos == null ? null : storageInfos[number];

			main.selectedMapChipIndex = -1;
			main.selectedStorageInfo = storageInfo;
			main.selectedMapObject = mog.mos[0];
			main.selectedMapObjectAnim = 0;

			await main.InitPutLevel();

			if(main.currentMode == Main.BATTLE_MODE )
			{
				main.EndBattleMode();
			}
			main.StartEditMode();
		}
	}
}
