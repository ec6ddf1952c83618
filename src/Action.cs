/*
 * Runs each character's behaviour as a queue of timed steps. Every character holds an 8-slot ring
 * of Action objects, and the func of the current slot is called with the elapsed time dtime to
 * move the character, count down its wait and trigger map events. Reserve appends a step at the
 * write cursor. Set restarts the queue at that cursor, and Back inserts a step just before the
 * current one, so it runs first and then hands control back. When a handler finishes a step, it
 * advances actionStep modulo 8, copies the next slot's type, direction, speed and routeType into
 * the Character, and calls ChangeAnim. Events found on the way pay coin or prayer, show labels,
 * lower the enemy life in BattleManager or knock characters back, and a ring of keys on the
 * character stops an event from firing twice.
 */
using System;
using UnityEngine;
using KanKikuchi.AudioManager;

namespace LanreBex
{
	/// <summary>
	/// One queued step of a character: its type, facing, target, remaining wait and the handler
	/// that runs it, plus emotion, staff, coin, prayer and skill payloads read by the handlers
	/// below. In this file new instances are made by Reserve.
	/// </summary>
	public sealed class Action
	{
		/// <summary>
		/// Size of each character's action ring. actionStep and the write cursor both wrap with %
		/// ACTION_LIST_LEN, so queueing 8 or more steps ahead of the current one wraps round onto
		/// slots still in use.
		/// </summary>
		public const int ACTION_LIST_LEN = 8;
		/// <summary>
		/// Has two roles: the vertical fall per call in the gravity code, and the 0.5 half-cell
		/// mark that the movement handlers compare fractional positions against.
		/// </summary>
		public const float SPEED_CHARA_FALL = 0.5f;
		/// <summary>
		/// Horizontal distance per handler call, in cells. Walk adds c.speed once per call, so at
		/// 0.025 a character needs 40 calls to cross one cell.
		/// </summary>
		public const float SPEED_CHARA_WALK = 0.025f;
		public const float SPEED_CHARA_RUN = 0.05f;
		public const float SPEED_CHARA_RUN2 = 0.1f;
		public const float SPEED_CHARA_CREEP = 0.015f;
		public const float SPEED_BEAST_FLY = 0.085f;
		/// <summary>
		/// Starting speeds for DamegeFly, which subtracts SPEED_DOWN_DAMEGE_FLY on every call; 0.17
		/// falls to zero after 34 calls.
		/// </summary>
		public const float SPEED_DAMEGE_FLY = 0.17f;
		public const float SPEED_ENEMY_DAMEGE_FLY = 0.17f;
		public const float SPEED_DOWN_DAMEGE_FLY = 0.005f;
		/// <summary>
		/// Jump uses SPEED_JUMP as its horizontal speed and SPEED_JUMP_Z as its first vertical
		/// speed, lowered by SPEED_DOWN_JUMP_Z per call. So 0.6 gives rises of 0.6, 0.54, 0.48 and
		/// so on, reaching zero on the eleventh call. SPEED_JUMP_Z is also passed as the wait, in
		/// seconds, of jump and knock-back steps.
		/// </summary>
		public const float SPEED_JUMP = 0.03f;
		public const float SPEED_JUMP_Z = 0.6f;
		public const float SPEED_DOWN_JUMP_Z = 0.06f;
		public const float SPEED_HOOH_FLY = 0.05f;
		/// <summary>
		/// Per-call fade of spriteColor toward 0.5. A hit flash at 0.8 fades back in 12 calls.
		/// </summary>
		public const float SPEED_SPRITE_COLOR = 0.025f;
		// pos の特殊値
		public const int ANY_POS = -10000; // x,y: いずれかの HASH
		/// <summary>
		/// Modulus for emiIndex, the write position in c.eventMapIndexs. After 64 new keys the
		/// oldest is overwritten, and that event can fire again.
		/// </summary>
		public const int EVENT_MAP_INDEXS_LEN = 64;
		/// <summary>
		/// Seconds, compared against an action's wait. A BUILDING step starts with wait 1.7, so its
		/// first emotion appears when wait is at or under START_EMOTION_TIME, after 0.2 s, and its
		/// payout label when wait is at or under START_LABEL_TIME, after 0.85 s.
		/// </summary>
		public const float BUILDING_ACTION_TIME = 1.7f;
		public const float START_LABEL_TIME = 0.85f;
		public const float START_EMOTION_TIME = 1.5f;
		/// <summary>
		/// Added to a BUILDING step's wait while another emotion is still queued, so consecutive
		/// emotions appear about 1.1 s apart.
		/// </summary>
		public const float NEXT_EMOTION_TIME = 1.1f;
		public const float NEXT_LABEL_TIME = 1.0f;
		/// <summary>
		/// Length of UNIQUE and UNIQUE_LOOP steps, and of the stops UniqueLoop puts between loops.
		/// </summary>
		public const float UNIQUE_TIME = 6.0f;
		/// <summary>
		/// Countdown shows its number labels only while wait is below this value.
		/// </summary>
		public const float START_COUNTDOWN_TIME = 7.0f;
		public const float TOGETHER_TIME = 1.5f;
		/// <summary>
		/// Wait given to the SANPO_WAIT step that Walk inserts. SanpoWait counts it down but
		/// advances only when another staff shares the cell.
		/// </summary>
		public const float SANPO_WAIT_TIME = 10.0f;
		public const float DEFAULT_SPEED = 6f; // 通常行動ポイント (CharacterManager.Set)
		/// <summary>
		/// checkMode values. CHECK_HALF arms the per-cell check in the movement handlers, and
		/// CHECK_NEXT disarms it until the character passes the half-cell mark, so the check runs
		/// once per cell.
		/// </summary>
		public const int CHECK_HALF = 0;
		public const int CHECK_NEXT = 1;
		/// <summary>
		/// Action type codes, stored in Action.type and Character.actionType. Reserve maps each one
		/// to a handler (ACTION_RUN shares Walk), and ChangeAnim passes the code to
		/// AnimationManager to pick the animation key.
		/// </summary>
		public const int ACTION_STOP = 0;
		public const int ACTION_WALK = 1;
		public const int ACTION_RUN = 2;
		public const int ACTION_CREEP = 3;
		public const int ACTION_UNIQUE_LOOP = 4;
		public const int ACTION_DELETED = 5;
		public const int ACTION_DAMAGE = 6;
		public const int ACTION_BUILDING = 7;
		public const int ACTION_FLY = 8;
		public const int ACTION_COUNTDOWN = 9;
		public const int ACTION_DAMAGE_FLY = 10;
		public const int ACTION_OVERLAP_FLY = 11;
		public const int ACTION_JUMP = 12;
		public const int ACTION_UNIQUE = 13;
		public const int ACTION_TOGETHER = 14;
		public const int ACTION_SANPO_WAIT = 15;
		/// <summary>
		/// Offsets added to staff and enemy numbers before Countdown stores them as event keys.
		/// They keep those keys apart from the countdown's own keys 0 to 6, and from each other
		/// while staff numbers stay below 5000; the sum is cast to ushort.
		/// </summary>
		public const int EMI_DATA_STAFF = 10000;
		public const int EMI_DATA_ENEMY = 15000;

		/// <summary>
		/// Type code of this step; Reserve has already picked func from it.
		/// </summary>
		public int     type;
		/// <summary>
		/// Facing as the movement handlers apply it: 0 moves -x, 1 moves -y, 2 moves +x, 3 moves
		/// +y. When a step is advanced to, a negative value keeps the character's current facing.
		/// </summary>
		public int     direction;
		/// <summary>
		/// Target map cell for Walk and Creep, the game position of the payout label for Building,
		/// and the partner's cell for Together.
		/// </summary>
		public Vector3 pos;
		/// <summary>
		/// Seconds left in this step. float.MaxValue is never decremented, so such a step runs
		/// until a handler or a Set or Back call moves on; Building may raise the value while
		/// emotions or payouts remain.
		/// </summary>
		public float   wait;
		public float   speed;
		/// <summary>
		/// Route id passed to RouteManager. Walk and Creep follow a route only when the character's
		/// copy is 0 or more; -1 is the default.
		/// </summary>
		public int     routeType;
		/// <summary>
		/// Handler chosen by Reserve from type; all handlers below share its (Character, float,
		/// Main) shape.
		/// </summary>
		public ActionFunc func;
		/// <summary>
		/// Up to four emotion labels, shown in order by Building. -1 means none, and each slot is
		/// reset to -1 once shown.
		/// </summary>
		public sbyte   emotion0;
		public sbyte   emotion1;
		public sbyte   emotion2;
		public sbyte   emotion3;
		/// <summary>
		/// Staff that Building turns toward the visitor when the first emotion is shown.
		/// </summary>
		public Character staff;
		/// <summary>
		/// Amounts that Building pays out once wait reaches START_LABEL_TIME. Each is zeroed after
		/// paying, so it is added only once.
		/// </summary>
		private Double   coin;
		private Double   prayer;
		/// <summary>
		/// Countdown reads skill.val at the end of the count: 0 or more summons that beast type,
		/// and a negative value knocks back what stands ahead.
		/// </summary>
		public SkillMaster skill;
		/// <summary>
		/// First vertical speed, copied to the character by Set and Back; Jump lowers it on every
		/// call.
		/// </summary>
		public float   speedZ;

		/**
		 * コンストラクタ
		 */
		public Action(int type, int direction, Vector3 pos, float wait, float speed, int routeType, ActionFunc func, sbyte emotion0 = -1, sbyte emotion1 = -1, sbyte emotion2 = -1, sbyte emotion3 = -1, Character staff = null, Double coin = 0, Double prayer = 0, SkillMaster skill = null, float speedZ = 0)
		{
			// 初期化
			this.type       = type;
			this.direction  = direction;
			this.pos        = pos;
			this.wait       = wait;
			this.speed      = speed;
			this.routeType  = routeType;
			this.func       = func;
			this.emotion0   = emotion0;
			this.emotion1   = emotion1;
			this.emotion2   = emotion2;
			this.emotion3   = emotion3;
			this.staff      = staff;
			this.coin       = coin;
			this.prayer     = prayer;
			this.skill      = skill;
			this.speedZ     = speedZ;
		}

		/**
		 * キャラクターを削除する
		 */
		public static void Deleted(Character c, float dtime, Main main) {
		}

		/**
		 * キャラクターを停止する
		 */
		public static void Stop(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				// Fades the sprite toward 0.5 and clamps there. ChangeCharaColor runs only while
				// the value differs from 0.5, so the colour stops being rewritten once it settles.
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			// 重力落下
			float fx = 0, fy = 0;
			float fz = 0;
			Vector3 nXYPos;
			MapChip nMapChip = null;

			// 下にくさいものがあるか調べる
			nXYPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz);
			// Standing inside a chip that isGroundStep lifts the character by 0.5 per call until
			// it is above the step.
			nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);
			if (nMapChip != null && nMapChip.isGroundStep()) { // 移動場所に段がある
				fz = SPEED_CHARA_FALL;
			} else { // キャラは歩ける平面の高さになっているか
				// キャラの下に床があるか
				nXYPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz - 1);
				nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);
				// Falls 0.5 per call when z is at least 0.5 and the cell below has no chip, no
				// object, or a false collision flag. The flag comes from a flat array at cx +
				// cy*wx + cz*wx*wy; for cx=1, cy=2, cz=0 in an object with wx 3 and wy 4, that is
				// index 7.
				if (c.gamePos.z >= SPEED_CHARA_FALL && (nMapChip == null || nMapChip.mo == null || (nMapChip.mo.collisions != null && !nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy]))) { // 底が地面ではない
					fz = -SPEED_CHARA_FALL;
				} else { // 浮いているか
					// On solid ground the fractional part of z is removed, so the character lands
					// exactly on a whole level: z=1.3 gives fz=-0.3.
					var remain = c.gamePos.z % 1.0f;
					if (remain != 0) {
						fz = -remain;
					}
				}
			}
			// _MovePos also keeps z at 0 or above and moves the GameObject.
			Action._MovePos(c, fx, fy, fz);

			nXYPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
			// Water in the character's cell replaces the whole queue with a 0.8 s DAMAGE step
			// followed by DELETED. Returning here skips the wait countdown for this call.
			if (WaterManager.isWater((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z)) {
				Action.Set(c, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
				Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
				Action.ChangeAnim(c);
				return;
			}

			// 行動
			var a = c.actions[c.actionStep];
			// Counts wait down by dtime. A value already at or below 0 is left alone, and
			// float.MaxValue is never reduced, so an open-ended stop lasts until a Set or Back
			// replaces it.
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			if (a.wait <= 0) {
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターを建てる
		 */
		public static void Building(Character c, float dtime, Main main) {
			// Water is checked before anything else, so a drowning visitor gets no emotions and no
			// payout.
			var nXYPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
			if (WaterManager.isWater((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z)) {
				Action.Set(c, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
				Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
				Action.ChangeAnim(c);
				return;
			}

			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// Once wait is at or under 1.5 s, shows one emotion per call, taking the first of
			// emotion0 to emotion3 still set. When another one follows, wait rises by 1.1 s: at
			// wait 1.49 it becomes 2.59, so the next emotion appears about 1.1 s later and the
			// step's end and payout move back with it.
			if (a.wait <= START_EMOTION_TIME) {
				// 喜怒哀楽
				if (a.emotion0 != -1 || a.emotion1 != -1 || a.emotion2 != -1 || a.emotion3 != -1) {
					sbyte emotion;
					if (a.emotion0 != -1) {
						if (a.staff != null) {
							var staff = a.staff;
							// Restarts the staff's timer. Walk reads it as main.ssTime -
							// staff.preSsTime when it computes the prayer for the next visitor.
							staff.preSsTime = main.ssTime;
							// (direction + 2) & 3 makes the staff face the visitor for 1.5 s, then
							// 0.4 s facing its old way; the last Back runs first, so the face-visitor
							// step is pushed last.
							Action.Back(staff, ACTION_STOP, direction: staff.direction, wait: 0.4f);
							Action.Back(staff, ACTION_STOP, direction: (c.direction + 2) & 0x3, wait: 1.5f);
							// Back changes the staff's actionType and direction but not its
							// animation, so ChangeAnim is needed for the face-visitor stop to
							// show.
							Action.ChangeAnim(staff);
						}
						emotion = a.emotion0;
						// Each emotion is cleared as it is shown, so the next call moves on to the
						// next one.
						a.emotion0 = -1;
						if (a.emotion1 != -1) {
							a.wait += NEXT_EMOTION_TIME;
						}
					} else if(a.emotion1 != -1) {
						emotion = a.emotion1;
						a.emotion1 = -1;
						if (a.emotion2 != -1) {
							a.wait += NEXT_EMOTION_TIME;
						}
					} else if(a.emotion2 != -1) {
						emotion = a.emotion2;
						a.emotion2 = -1;
						if (a.emotion3 != -1) {
							a.wait += NEXT_EMOTION_TIME;
						}
					} else {
						emotion = a.emotion3;
						a.emotion3 = -1;
					}
					// Emotion labels float two levels above the visitor.
					LabelManager.SetLabel(c.gamePos + new Vector3(0.0f, 0.0f, 2.0f), LabelManager.TYPE_EMOTION, emotion);
				}
			}

			// コインを数える
			if (a.coin != 0 || a.prayer != 0) {
				if (a.wait <= START_LABEL_TIME) {
					double value;
					int type;
					if (a.coin != 0) {
						type = LabelManager.TYPE_GET_COIN;
						value = a.coin;
						a.coin = 0;
						if (a.prayer != 0) {
							a.wait += 1;
						}
						BaseInfoManager.AddCoin(value);
						SEManager.Instance.Play(Main.seKeys[2]);
					} else {
						type = LabelManager.TYPE_GET_PRAYER;
						value = a.prayer;
						a.prayer = 0;
						BaseInfoManager.AddPrayer(value);
						SEManager.Instance.Play(Main.seKeys[3]);
					}
					LabelManager.SetLabel(a.pos, type, value);
				}
			}

			// Advancing returns to the walk step that was interrupted when Walk inserted this step
			// with Back.
			if (a.wait <= 0) {
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターがダメージを食らう
		 */
		public static void Damege(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				// Only the fade and the wait: no gravity or movement. Every DAMAGE step queued in
				// this file lasts 0.8 s.
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// In every sequence this file queues, a DELETED step follows a DAMAGE step, so this
			// advance ends the character.
			if (a.wait <= 0) {
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターをユニーク
		 */
		public static void Unique(Character c, float dtime, Main main) {
			// 重力落下
			float fx = 0, fy = 0;
			// Gravity and drowning work as in Stop, but the sprite colour is not faded here.
			float fz = 0;
			Vector3 nXYPos;
			MapChip nMapChip = null;

			// 下にくさいものがあるか調べる
			nXYPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz);
			nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);
			if (nMapChip != null && nMapChip.isGroundStep()) { // 移動場所に段がある
				fz = SPEED_CHARA_FALL;
			} else { // キャラは歩ける平面の高さになっているか
				// キャラの下に床があるか
				nXYPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz - 1);
				nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);
				if (c.gamePos.z >= SPEED_CHARA_FALL && (nMapChip == null || nMapChip.mo == null || (nMapChip.mo.collisions != null && !nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy]))) { // 底が地面ではない
					fz = -SPEED_CHARA_FALL;
				} else { // 浮いているか
					var remain = c.gamePos.z % 1.0f;
					if (remain != 0) {
						fz = -remain;
					}
				}
			}
			Action._MovePos(c, fx, fy, fz);

			nXYPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
			if (WaterManager.isWater((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z)) {
				Action.Set(c, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
				Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
				Action.ChangeAnim(c);
				return;
			}

			// 行動
			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// After the wait, usually UNIQUE_TIME, the next reserved step takes over; Walk and
			// Together queue a random walk after it.
			if (a.wait <= 0) {
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターを繰り返しユニーク
		 */
		public static void UniqueLoop(Character c, float dtime, Main main) {
			// 重力落下
			float fx = 0, fy = 0;
			float fz = 0;
			Vector3 nXYPos;
			MapChip nMapChip = null;

			// 下にくさいものがあるか調べる
			nXYPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz);
			nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);
			if (nMapChip != null && nMapChip.isGroundStep()) { // 移動場所に段がある
				fz = SPEED_CHARA_FALL;
			} else { // キャラは歩ける平面の高さになっているか
				// キャラの下に床があるか
				nXYPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz - 1);
				nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);
				if (c.gamePos.z >= SPEED_CHARA_FALL && (nMapChip == null || nMapChip.mo == null || (nMapChip.mo.collisions != null && !nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy]))) { // 底が地面ではない
					fz = -SPEED_CHARA_FALL;
				} else { // 浮いているか
					var remain = c.gamePos.z % 1.0f;
					if (remain != 0) {
						fz = -remain;
					}
				}
			}
			// The UniqueLoop step keeps running in place; only gravity moves the character.
			Action._MovePos(c, fx, fy, fz);

			// 行動
			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// When wait runs out, detailNo 2 restarts its own wait and keeps repeating this step.
			// Other characters switch to a 6 s stop followed by a new UNIQUE_LOOP step, so they
			// alternate the two for as long as nothing replaces the queue.
			if (a.wait <= 0) {
				if (c.detailNo == 2) {	// 酒呑童子
					a.wait = UNIQUE_TIME;
					return;
				}
				// 行動をステップアップ
				Set(c, ACTION_STOP, c.direction, UNIQUE_TIME);
				Reserve(-1, c, ACTION_UNIQUE_LOOP, c.direction, UNIQUE_TIME);
				Action.ChangeAnim(c);
			} else {
				// Water is checked only while the step is still running; on the call that ends the
				// step the check is skipped.
				nXYPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
				if (WaterManager.isWater((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z)) {
					Action.Set(c, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
					Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
					Action.ChangeAnim(c);
				}
			}
		}

		/**
		 * キャラクターを歩かせる
		 */
		public static void Walk(Character c, float dtime, Main main) {
			// 移動量
			float fx = 0, fy = 0;
			// fx and fy are this call's displacement; dx and dy are the unit offset to the next
			// cell in the facing direction.
			float fz = 0;
			int dx = 0;
			int dy = 0;

			// 移動先
			float movePos = 0;
			bool bCheckMode;
			bool bCheckModeEnd;
			// movePos is the fractional coordinate after this move. bCheckMode is true when that
			// fraction is 0 or lies on the far side of 0.5 for the direction, and bCheckModeEnd is
			// true once it has passed 0.5 again. Moving +x at 0.025 from 3.0: at 3.025 the
			// fraction 0.025 triggers the check, at 3.5 the check re-arms, and at 4.0 (fraction 0)
			// it runs again, once per cell.
			if (c.direction == 0) {
				fx = -c.speed;
				movePos = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePos == 0 || movePos > SPEED_CHARA_FALL;
				dx = -1;
				bCheckModeEnd = movePos < SPEED_CHARA_FALL;
			} else if (c.direction == 1) {
				fy = -c.speed;
				movePos = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePos == 0 || movePos > SPEED_CHARA_FALL;
				dy = -1;
				bCheckModeEnd = movePos < SPEED_CHARA_FALL;
			} else if (c.direction == 2) {
				fx = c.speed;
				movePos = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePos == 0 || movePos <= SPEED_CHARA_FALL;
				dx = 1;
				bCheckModeEnd = movePos >= SPEED_CHARA_FALL;
			} else {
				fy = c.speed;
				movePos = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePos == 0 || movePos <= SPEED_CHARA_FALL;
				dy = 1;
				bCheckModeEnd = movePos >= SPEED_CHARA_FALL;
			}

			// In CHECK_HALF the check runs on the first qualifying call and switches to
			// CHECK_NEXT. In CHECK_NEXT it waits for bCheckModeEnd to re-arm it.
			if (c.checkMode == CHECK_HALF) {
				if (bCheckMode) {
					c.checkMode = CHECK_NEXT;

					// 進行方向にくさいものがあるか調べる
					var xyPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z);

					bool bRoute = false;
					bool bEvent = false;
					Action a = c.actions[c.actionStep];

					if (c.routeType >= 0) { // ルートを持っている
						// od keeps the facing before any route turn; the sanpo turn-back below
						// reverses it.
						var od = c.direction;
						// GetDirection returns a goal code, NONE or a facing for this cell. A goal
						// ends the route, and a paired sanpo walker (togetherType not 0) flips its
						// facing with ^2 (0 becomes 2, 1 becomes 3) and is unpaired.
						var nDir = RouteManager.GetDirection(c.routeType, (int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
						if (RouteManager.GOAL0 <= nDir && nDir <= RouteManager.GOAL3) { // ルート終了
							bRoute = true;
							if (c.routeType == RouteManager.TYPE_SANPO && c.togetherType != 0) {
								c.direction ^= 2;
								c.togetherType = 0;
							}
						} else if (nDir != RouteManager.NONE && nDir != c.direction) { // ルート変更
							// 中央に移動
							fx = fy = 0;
							Vector3 newGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
							Action._SetPos(c, newGamePos.x, newGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);

							c.direction = nDir;
							Action.ChangeAnim(c);

							// 進行方向にくさいものがあるか調べ直し
							dx = dy = 0;
							if (c.direction == 0) {
								dx = -1;
							} else if (c.direction == 1) {
								dy = -1;
							} else if(c.direction == 2) {
								dx = 1;
							} else {
								dy = 1;
							}
						}
						// Counts cells walked on a sanpo route. For detailNo 2 paired as type 1,
						// once moveTo cells are reached, a 10 s SANPO_WAIT facing back (od ^ 2) is
						// inserted and the count restarts.
						if (!bRoute && c.routeType == RouteManager.TYPE_SANPO) { // 散歩ルート
							c.moved++;
							if (c.detailNo == 2 && c.togetherType == 1) { // 七人みさき時戻し
								if (c.moved >= c.moveTo) {
									c.moved = 0;
									Action.Back(c, ACTION_SANPO_WAIT, direction: od ^ 0x2, wait: SANPO_WAIT_TIME);
									Action.ChangeAnim(c);
								}
							} else if (c.togetherType == 2 && SanpoManager.isGoalPos((int)xyPos.x + dx, (int)xyPos.y + dy, (int)xyPos.z)) { // 三人ゴール
								c.togetherType = 0;
								var newGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
								fx = fy = 0;
								Action._SetPos(c, newGamePos.x, newGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);
								Action.Set(c, ACTION_UNIQUE, direction: nDir, wait: UNIQUE_TIME);
								Action.Reserve(-1, c, ACTION_WALK, direction: UnityEngine.Random.Range(0, 4), wait: 0, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), speed: SPEED_CHARA_WALK);
								Action.ChangeAnim(c);
							}
						}
					}

					// イベント発生
					bool bEventStop = false;
					bool bInitDirection = true;
					Double coin = 0;
					Double prayer = 0;
					sbyte[] emotions = null;
					// Only worshipers raise events here. i covers the four neighbours and then the
					// centre; the neighbour order matches the direction codes (i=0 is x-1, just as
					// direction 0 moves -x), so c.direction = i faces the neighbour that triggered
					// the event.
					if (c.charaType == CharacterManager.TYPE_WORSHIPER) {
						var eventRouteType = c.routeType;
						for (var i = 0; i < 5; i++) { // 4方向と中央
							// 下方向
							int chX;
							int chY;
							if (i == 0) {
								chX = (int)xyPos.x - 1;
								chY = (int)xyPos.y;
							} else if(i == 1) {
								chX = (int)xyPos.x;
								chY = (int)xyPos.y - 1;
							} else if(i == 2) {
								chX = (int)xyPos.x + 1;
								chY = (int)xyPos.y;
							} else if(i == 3) {
								chX = (int)xyPos.x;
								chY = (int)xyPos.y + 1;
							} else {
								chX = (int)xyPos.x;
								chY = (int)xyPos.y;
							}

							if (i != 4) { // 中央以外
								// A staff next to the worshiper stops it. The worshiper is
								// centred, faces the staff, and gets a BUILDING step inserted with
								// Back that shows the prayer emotion and pays prayer for the time
								// since the staff's preSsTime. continue skips the building check
								// for that neighbour. With several staff, each Back inserts before
								// the last, so the last one found runs first.
								var staff = CharacterManager.GetStaff(chX, chY, (int)xyPos.z, main, 4, null);
								if (staff != null) {
									var staffInfo = StaffManager.staffs[staff.detailNo];
									var staffMaster = StaffManager.staffMasters[staff.detailNo];
									if (bRoute) {
										bEvent = true;
									}
									// Label position: the cell above the staff, offset by half a
									// cell on x and y.
									var staffGamePos = Main.MapToGame(chX, chY, (int)xyPos.z + 1);
									staffGamePos.x += 0.5f;
									staffGamePos.y += 0.5f;
									Debug.Log("キャライベント(停止):" + staff.number);
									bEventStop = true;
									fx = fy = 0;
									c.checkMode = CHECK_HALF;
									c.direction = i;
									var centerGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
									Action._SetPos(c, centerGamePos.x, centerGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);

									// 現在の向いている方向で確定
									if (bInitDirection) {
										a.direction = c.direction;
										bInitDirection = false;
									}

									// 計算 & 待機開始
									coin = 0;
									prayer = MaterialManager.GetStaffPrayer(staffMaster, staffInfo.level, main.ssTime - staff.preSsTime);
									emotions = new sbyte[] { LabelManager.EMOTION_PRAYER, -1, -1, -1 };
									Action.Back(c, ACTION_BUILDING, direction: c.direction, wait: BUILDING_ACTION_TIME, pos: staffGamePos, coin: coin, prayer: prayer, emotions: emotions, staff: staff);
									Action.ChangeAnim(c);
									continue;
								}
							}

							var chip = MapManager.GetMapChip(chX, chY, (int)xyPos.z);
							// Only chips on an object's bottom layer (cz 0) whose object type is 3
							// raise events. The group's eventRouteType must also be TYPE_ALL or
							// the walker's own route.
							if (chip != null && chip.mo != null && chip.cz == 0 && chip.mo.type == 3) {
								var mog = chip.mo.mog;
								if (mog.eventRouteType == RouteManager.TYPE_ALL || mog.eventRouteType == eventRouteType) { // 対象ルートのみか
									// Key for the object: its origin cell (chX - cx, chY - cy)
									// packed as x + y*32 + z*1024 and cast to ushort, so origin
									// (5, 2) at z 1 gives 1093. Every cell of one object shares
									// this key, so the object fires once until its key is cleared
									// or overwritten. Keys stay distinct only for x and y below
									// 32.
									var eventMapIndex = (ushort)(chX - chip.cx + ((chY - chip.cy) * 32) + xyPos.z * 1024f);
									if (Array.IndexOf(c.eventMapIndexs, eventMapIndex) < 0) {
										// At the end of a shrine route the event fires whatever
										// the area type. Otherwise it depends on the area: AROUND
										// fires from a neighbour, INSIDE from the centre, and
										// FRONT when the reverse of i, (i+2)&3, equals the
										// object's direction. For example, i=2 (object at x+1)
										// matches an object with direction 0. FRONT2 fires from
										// neighbours 2 or 3, and CENTERFRONT is like FRONT but
										// only on the object's middle column or row (wx 5 gives cx
										// 2).
										if ((bRoute && eventRouteType == RouteManager.TYPE_SHRINE) ||
											// エリア選択が正しいか
											((mog.areaType == MapObjectGroups.AREA_AROUND && i != 4) || // 中央以外 イベント
											(mog.areaType == MapObjectGroups.AREA_INSIDE && i == 4) || // 中央 イベント
											(mog.areaType == MapObjectGroups.AREA_FRONT && ((i+2)&0x3) == chip.mo.direction) || // 正 イベント
											(mog.areaType == MapObjectGroups.AREA_FRONT2 && (i == 2 || i == 3)) ||
											(mog.areaType == MapObjectGroups.AREA_CENTERFRONT && ((i + 2) & 0x3) == chip.mo.direction && (chip.cx == chip.mo.wx>>1 || chip.cy == chip.mo.wy>>1)))
											) {
											// まだ未処理
											c.eventMapIndexs[c.emiIndex] = eventMapIndex;
											c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
											// The payout label goes to the centre of the object's
											// footprint on its top layer: the origin plus half the
											// width and depth, at z + wz - 1.
											var newGamePos = Main.MapToGame(chX - chip.cx, chY - chip.cy, (int)xyPos.z + chip.mo.wz - 1);
											newGamePos.x += chip.mo.wx/2.0f;
											newGamePos.y += chip.mo.wy/2.0f;
											var pb = PutBuildingManager.putBuildings[chip.pbi];
											// A catching building stops the worshiper the way a
											// staff does. Coin and prayer come from the time since
											// the building was last used, capped at MAX_MAP_SEC
											// and rounded up. preSsTime is then reset, so the next
											// visitor is paid only for the time since this visit.
											if (mog.isCatch) { // 停止建物
												Debug.Log("建物イベント(停止):" + mog.number);
												bEventStop = true;
												fx = fy = 0;
												c.checkMode = CHECK_HALF;
												c.direction = i;
												var centerGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
												Action._SetPos(c, centerGamePos.x, centerGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);

												// 現在の向いている方向で確定
												if (bInitDirection) {
													a.direction = c.direction;
													bInitDirection = false;
												}

												// 計算 & 待機開始
												double useTime = main.ssTime - pb.preSsTime;
												if (useTime > MaterialManager.MAX_MAP_SEC) {
													useTime = MaterialManager.MAX_MAP_SEC;
												}
												pb.preSsTime = main.ssTime;
												if (bRoute) {
													bEvent = true;
												}
												coin = System.Math.Ceiling(MaterialManager.GetCoin(chip.mo.mog, pb.level, useTime, pb.isTouchTree)); // あがり切っても無駄
												prayer = System.Math.Ceiling(MaterialManager.GetPrayer(chip.mo.mog, pb.level, useTime, pb.isTouchTree)); // あがり切っても無駄

												emotions = GetWorshiperEmotions(chip.mo.mog, c);
												Action.Back(c, ACTION_BUILDING, direction: c.direction, wait: BUILDING_ACTION_TIME, pos: newGamePos, coin: coin, prayer: prayer, emotions: emotions);
												Action.ChangeAnim(c);
											} else { // 通過建物
												var type = LabelManager.TYPE_GET_PRAYER; // prayer のみ
												double useTime = main.ssTime - pb.preSsTime;
												if (useTime > MaterialManager.MAX_MAP_SEC) {
													useTime = MaterialManager.MAX_MAP_SEC;
												}
												pb.preSsTime = main.ssTime;

												coin = 0;
												prayer = System.Math.Ceiling(MaterialManager.GetPrayer(chip.mo.mog, pb.level, useTime, pb.isTouchTree)); // あがり切っても無駄
												Debug.Log("建物イベント(通過):" + mog.number);
												if (prayer > 0) {
													LabelManager.SetLabel(newGamePos, type, prayer);
													BaseInfoManager.AddPrayer(prayer);
													SEManager.Instance.Play(Main.seKeys[3]);
												}
											}
										}
									}
								}
							}
						}
					}

					// イベントの発生が無ければ次のマスに行けるか調べる
					if (!bEventStop) {
						var checkX = (int)xyPos.x + dx;
						var checkY = (int)xyPos.y + dy;
						var checkZ = (int)xyPos.z;
						// 今いるマスが段があり、その向きが正しいか、前に物があるか、出来上がっている建物では他の段を上がれないので、段分の高さを無効にしてチェック
						var stepChip = MapManager.GetMapChip((int)xyPos.x, (int)xyPos.y, (int)xyPos.z - 1);
						// When the walker stands on a step facing its direction, and either the
						// next cell's lower level is empty or the step chip collides, the check
						// drops one level, ignoring the step's height.
						if (stepChip != null && stepChip.isStep() && stepChip.mo.direction == c.direction) { // 段がありその通り道か
							if (!main.isExist(checkX, checkY, (int)xyPos.z - 1, false) || MapManager.isCollision(stepChip)) { // 今いるマスの段より先に意思のある物があるか、調べるマスに壁があるか
								--checkZ;
							}
						}

						// When blocked, and not at a route end, the walker is centred and turned
						// by a random 0 to 3 quarter turns, which can leave the facing unchanged,
						// and a 1.7 s stop is inserted. The walk step takes the new facing, so
						// after the stop the walker tries that way.
						if (!bRoute && !MapManager.isPassable(checkX, checkY, checkZ, (byte)c.direction, 2, false, false, true)) { // その先には行けない
							fx = fy = 0;
							c.checkMode = CHECK_HALF;

							var direction = (byte)UnityEngine.Random.Range(0, 4);
							c.direction = (c.direction + direction) & 0x3;
							Vector3 newGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
							Action._SetPos(c, newGamePos.x, newGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);

							a.direction = c.direction; // 向き直す
							Action.Back(c, ACTION_STOP, direction: c.direction, wait: BUILDING_ACTION_TIME); // 指定方向へ進めるまで固まる
							Action.ChangeAnim(c);
						}
					}

					// 行動チェック
					Vector3 target = a.pos;
					if ((bRoute && !bEvent) || (target.x == ANY_POS || xyPos.x == target.x) && (target.y == ANY_POS || xyPos.y == target.y) && (target.z == ANY_POS || xyPos.z == target.z)) {
						if (bRoute) {
							// A route end clears the event keys, so buildings on the next route
							// can fire again.
							c.clearEventMapIndexs();
						}
						fx = fy = 0;
						c.checkMode = CHECK_HALF;

						// 中央で止める
						if (bRoute) {
							// A route end snaps all three axes to the cell centre; a target snaps
							// only the axes that are not ANY_POS.
							Vector3 nNewGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
							Action._SetPos(c, nNewGamePos.x, nNewGamePos.y, nNewGamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);
						} else {
							Vector3 nNewGamePos = Main.MapToGame((int)target.x, (int)target.y, (int)target.z);
							Action._SetPos(c, target.x == ANY_POS ? c.gamePos.x : nNewGamePos.x, target.y == ANY_POS ? c.gamePos.y : nNewGamePos.y, target.z == ANY_POS ? c.gamePos.z : nNewGamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);
						}

						// 行動をステップアップ
						c.actionStep++;
						c.actionStep %= ACTION_LIST_LEN;

						// 行動
						a = c.actions[c.actionStep];
						c.actionType = a.type;
						c.direction  = a.direction < 0 ? c.direction : a.direction;
						c.speed      = a.speed;
						c.routeType  = a.routeType;
						c.checkMode  = CHECK_HALF;
						Action.ChangeAnim(c);
					} else {
						// Water is checked only when the step does not end on this call.
						if (WaterManager.isWater((int)xyPos.x, (int)xyPos.y, (int)xyPos.z)) {
							Action.Set(c, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
							Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
							Action.ChangeAnim(c);
						}
					}
				}
			} else if (bCheckModeEnd) {
				// Past the half-cell mark: re-arm for the next cell.
				c.checkMode = CHECK_HALF;
			}

			// 重力落下
			var nXYPos2 = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz);
			var nMapChip = MapManager.GetMapChip((int)nXYPos2.x, (int)nXYPos2.y, (int)nXYPos2.z);
			if (nMapChip != null && nMapChip.isGroundStep()) { // 移動場所に段がある
				fz = SPEED_CHARA_FALL;
			} else { // キャラは歩ける平面の高さになっているか
				// キャラの下に床があるか
				nXYPos2 = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz - 1);
				nMapChip = MapManager.GetMapChip((int)nXYPos2.x, (int)nXYPos2.y, (int)nXYPos2.z);
				if (c.gamePos.z >= SPEED_CHARA_FALL && (nMapChip == null || nMapChip.mo == null || (nMapChip.mo.collisions != null && !nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy]))) { // 底が地面ではない
					fz = -SPEED_CHARA_FALL;
				} else { // 浮いているか
					var remain = c.gamePos.z % 1.0f;
					if (remain != 0) {
						fz = -remain;
					}
				}
			}
			Action._MovePos(c, fx, fy, fz);
		}

		/// <summary>
		/// Adds the move, keeps z at 0 or above, and places the GameObject through GameToWorld on
		/// the given layer. It then shifts the transform's first grandchild by a sub-cell offset
		/// built from the fractional parts, each plus 0.5: x2 = (y - x)*2 and y2 = -(x + y + z -
		/// 1.5). At (3.25, 3.0, 0) that gives x=0.75, y=0.5, z=0.5, so x2 = -0.5 and y2 = -0.25.
		/// The shift is written only when one of them is non-zero.
		/// </summary>
		public static void _MovePos(Character c, float x, float y, float z, int objType = CharacterManager.LAYER_CHARACTER_PLACE) {
			c.gamePos += new Vector3(x, y, z);
			if (c.gamePos.z < 0) {
				c.gamePos = new Vector3(c.gamePos.x, c.gamePos.y, 0);
			}
			c.go.transform.position = Main.GameToWorld(c.gamePos.x, c.gamePos.y, c.gamePos.z, objType);

			x = (c.gamePos.x + 0.5f) % 1;
			y = (c.gamePos.y + 0.5f) % 1;
			var x2 = (y - x) * 2;
			var y2 = -(x + y + ((c.gamePos.z + 0.5f) % 1) - 1.5f);
			if (x2 != 0 || y2 != 0) {
				c.go.transform.GetChild(0).gameObject.transform.GetChild(0).localPosition = new Vector3(x2, y2, 0);
			}
		}

		/// <summary>
		/// Moves a creeping character cell by cell like Walk, but its events do harm. A staff in
		/// the cell it enters is removed, and matching buildings it passes add up power that is
		/// taken from BattleManager.enemyLife. It never stops for events, and a building firing at
		/// a route end sets BattleManager.isArrive.
		/// </summary>
		public static void Creep(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			// 移動量
			float fx = 0, fy = 0;
			float fz = 0;
			int dx = 0;
			int dy = 0;

			// 移動先
			float movePos = 0;
			bool bCheckMode;
			bool bCheckModeEnd;
			if (c.direction == 0) {
				fx = -c.speed;
				movePos = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePos == 0 || movePos > SPEED_CHARA_FALL;
				dx = -1;
				bCheckModeEnd = movePos < SPEED_CHARA_FALL;
			} else if (c.direction == 1) {
				fy = -c.speed;
				movePos = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePos == 0 || movePos > SPEED_CHARA_FALL;
				dy = -1;
				bCheckModeEnd = movePos < SPEED_CHARA_FALL;
			} else if (c.direction == 2) {
				fx = c.speed;
				movePos = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePos == 0 || movePos <= SPEED_CHARA_FALL;
				dx = 1;
				bCheckModeEnd = movePos >= SPEED_CHARA_FALL;
			} else {
				fy = c.speed;
				movePos = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePos == 0 || movePos <= SPEED_CHARA_FALL;
				dy = 1;
				bCheckModeEnd = movePos >= SPEED_CHARA_FALL;
			}

			if (c.checkMode == CHECK_HALF) {
				if (bCheckMode) {
					c.checkMode = CHECK_NEXT;

					// 進行方向にくさいものがあるか調べる
					var xyPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z);

					bool bRoute = false;
					Action a = c.actions[c.actionStep];

					// Route handling is the same as in Walk, without the sanpo rules.
					if (c.routeType >= 0) { // ルートを持っている
						var nDir = RouteManager.GetDirection(c.routeType, (int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
						if (RouteManager.GOAL0 <= nDir && nDir <= RouteManager.GOAL3) { // ルート終了
							bRoute = true;
						} else if (nDir != RouteManager.NONE && nDir != c.direction) { // ルート変更
							// 中央に移動
							fx = fy = 0;
							Vector3 newGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
							Action._SetPos(c, newGamePos.x, newGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);

							c.direction = nDir;
							Action.ChangeAnim(c);

							// 進行方向にくさいものがあるか調べ直し
							dx = dy = 0;
							if (c.direction == 0) {
								dx = -1;
							} else if (c.direction == 1) {
								dy = -1;
							} else if(c.direction == 2) {
								dx = 1;
							} else {
								dy = 1;
							}
						}
					}

					// イベント発生
					Double power = 0;
					var eventRouteType = c.routeType;
					for (var i = 0; i < 5; i++) { // 4方向と中央
						// 下方向
						int chX;
						int chY;
						if (i == 0) {
							chX = (int)xyPos.x - 1;
							chY = (int)xyPos.y;
						} else if(i == 1) {
							chX = (int)xyPos.x;
							chY = (int)xyPos.y - 1;
						} else if(i == 2) {
							chX = (int)xyPos.x + 1;
							chY = (int)xyPos.y;
						} else if(i == 3) {
							chX = (int)xyPos.x;
							chY = (int)xyPos.y + 1;
						} else {
							chX = (int)xyPos.x;
							chY = (int)xyPos.y;
						}

						ushort eventMapIndex;

						// Staff are hit only in the centre cell and keyed by that cell as x + y*32
						// + z*1024, so one cell is not hit twice. The staff is reported to
						// BattleManager, then plays a 0.8 s damage step before deletion.
						if (i == 4) { // 中央のみ
							eventMapIndex = (ushort)(chX + (chY * 32) + xyPos.z * 1024f);
							var staff = CharacterManager.GetStaff(chX, chY, (int)xyPos.z, main, 4, null);
							if (staff != null) {
								if (Array.IndexOf(c.eventMapIndexs, eventMapIndex) >= 0) {
									continue;
								}
								c.eventMapIndexs[c.emiIndex] = eventMapIndex;
								c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
								BattleManager.SetDeletedStaff(staff);
								Action.Set(staff, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
								Action.Reserve(-1, staff, ACTION_DELETED, direction: 0);
								Action.ChangeAnim(staff);
								continue;
							}
						}

						var chip = MapManager.GetMapChip(chX, chY, (int)xyPos.z);
						if (chip != null && chip.mo != null && chip.cz == 0 && chip.mo.type == 3) {
							var mog = chip.mo.mog;
							eventMapIndex = (ushort)(chX - chip.cx + ((chY - chip.cy) * 32) + xyPos.z * 1024f);
							if (Array.IndexOf(c.eventMapIndexs, eventMapIndex) < 0) {
								// The area rules match Walk's worshiper events. At a shrine route
								// end every building in reach fires, and the creeper is centred on
								// its cell.
								if ((bRoute && eventRouteType == RouteManager.TYPE_SHRINE) || // 侵入しているか
									// エリア選択が正しいか
									((mog.areaType == MapObjectGroups.AREA_AROUND && i != 4) || // 中央以外 イベント
									(mog.areaType == MapObjectGroups.AREA_INSIDE && i == 4) || // 中央 イベント
									(mog.areaType == MapObjectGroups.AREA_FRONT && ((i+2)&0x3) == chip.mo.direction) || // 正 イベント
									(mog.areaType == MapObjectGroups.AREA_FRONT2 && (i == 2 || i == 3)) ||
									(mog.areaType == MapObjectGroups.AREA_CENTERFRONT && ((i + 2) & 0x3) == chip.mo.direction && (chip.cx == chip.mo.wx>>1 || chip.cy == chip.mo.wy>>1)))
									) {
									c.eventMapIndexs[c.emiIndex] = eventMapIndex;
									c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
									var pb = PutBuildingManager.putBuildings[chip.pbi];
									if (bRoute) {
										BattleManager.isArrive = true;
										var newGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
										Action._SetPos(c, newGamePos.x, newGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);
									}
									power += MaterialManager.GetPower(chip.mo.mog, pb.level, pb.isTouchTree);
									Debug.Log("建物イベント(通過):" + mog.number);
								}
							}
						}
					}
					// With power above 0, the creeper flashes to 0.8 and fades back over 12 calls.
					// enemyLife drops by power and is clamped at 0, the UI number and the life bar
					// target are refreshed, and a negative power label shows one level above.
					if (power > 0) {
						c.spriteColor = 0.8f;
						CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);

						// 敵の体力管理
						BattleManager.enemyLife -= power;
						if (BattleManager.enemyLife < 0) {
							BattleManager.enemyLife = 0;
						}
						UiManager.SetEnemyLifeNum(BattleManager.enemyLife);
						BattleManager.nextEnemyLifeWidth = BattleManager.GetEnemyLifeWidth();
						Vector3 gp2 = c.gamePos;
						gp2.z++;
						LabelManager.SetLabel(gp2, LabelManager.TYPE_POWER, -power);
						SEManager.Instance.Play(Main.seKeys[4]);
					}

					// イベントの発生が無ければ次のマスに行けるか調べる
					int checkX2 = (int)xyPos.x + dx;
					int checkY2 = (int)xyPos.y + dy;
					int checkZ2 = (int)xyPos.z;
					var stepChip = MapManager.GetMapChip((int)xyPos.x, (int)xyPos.y, (int)xyPos.z - 1);
					if (stepChip != null && stepChip.isStep() && stepChip.mo.direction == c.direction) { // 段がありその通り道か
						if (!main.isExist(checkX2, checkY2, (int)xyPos.z - 1, false) || MapManager.isCollision(stepChip)) {
							--checkZ2;
						}
					}
					if (!bRoute && !MapManager.isPassable(checkX2, checkY2, checkZ2, (byte)c.direction, 2, false, false, true)) { // その先には行けない
						fx = fy = 0;
						c.checkMode = CHECK_HALF;

						var direction = (byte)UnityEngine.Random.Range(0, 4);
						c.direction = (c.direction + direction) & 0x3;
						Vector3 newGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
						Action._SetPos(c, newGamePos.x, newGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);

						a.direction = c.direction; // 向き直す
						Action.Back(c, ACTION_STOP, direction: c.direction, wait: BUILDING_ACTION_TIME); // 指定方向へ進めるまで固まる
						Action.ChangeAnim(c);
					}

					// 行動チェック
					Vector3 target = a.pos;
					// Unlike in Walk, any route end finishes the step, whether or not an event
					// fired there.
					if ((bRoute) || (target.x == ANY_POS || xyPos.x == target.x) && (target.y == ANY_POS || xyPos.y == target.y) && (target.z == ANY_POS || xyPos.z == target.z)) {
						fx = fy = 0;
						c.checkMode = CHECK_HALF;

						// 中央で止める
						if (bRoute) {
							Vector3 nNewGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
							Action._SetPos(c, nNewGamePos.x, nNewGamePos.y, nNewGamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);
						} else {
							Vector3 nNewGamePos = Main.MapToGame((int)target.x, (int)target.y, (int)target.z);
							Action._SetPos(c, target.x == ANY_POS ? c.gamePos.x : nNewGamePos.x, target.y == ANY_POS ? c.gamePos.y : nNewGamePos.y, target.z == ANY_POS ? c.gamePos.z : nNewGamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);
						}
						if (bRoute) {
							c.clearEventMapIndexs();
						}

						// 行動をステップアップ
						c.actionStep++;
						c.actionStep %= ACTION_LIST_LEN;

						// 行動
						a = c.actions[c.actionStep];
						c.actionType = a.type;
						c.direction  = a.direction < 0 ? c.direction : a.direction;
						c.speed      = a.speed;
						c.routeType  = a.routeType;
						c.checkMode  = CHECK_HALF;
						Action.ChangeAnim(c);
					} else {
						if (WaterManager.isWater((int)xyPos.x, (int)xyPos.y, (int)xyPos.z)) {
							Action.Set(c, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
							Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
							Action.ChangeAnim(c);
						}
					}
				}
			} else if (bCheckModeEnd) {
				c.checkMode = CHECK_HALF;
			}

			// 重力落下
			var nXYPos2 = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz);
			var nMapChip = MapManager.GetMapChip((int)nXYPos2.x, (int)nXYPos2.y, (int)nXYPos2.z);
			if (nMapChip != null && nMapChip.isGroundStep()) { // 移動場所に段がある
				fz = SPEED_CHARA_FALL;
			} else { // キャラは歩ける平面の高さになっているか
				// キャラの下に床があるか
				nXYPos2 = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz - 1);
				nMapChip = MapManager.GetMapChip((int)nXYPos2.x, (int)nXYPos2.y, (int)nXYPos2.z);
				if (c.gamePos.z >= SPEED_CHARA_FALL && (nMapChip == null || nMapChip.mo == null || (nMapChip.mo.collisions != null && !nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy]))) { // 底が地面ではない
					fz = -SPEED_CHARA_FALL;
				} else { // 浮いているか
					var remain = c.gamePos.z % 1.0f;
					if (remain != 0) {
						fz = -remain;
					}
				}
			}
			Action._MovePos(c, fx, fy, fz);
		}

		/// <summary>
		/// Flies a summoned beast straight ahead with no gravity. At each cell check, a
		/// SuijinkyoManager entry in its cell centres it and turns it; a wall ahead ends it unless
		/// SuijinkyoManager reports that next cell. Collisions are tested both at the check and
		/// when the beast passes the half-cell mark. A staff in its cell is knocked away and ends
		/// the beast, and an enemy in its cell or the one behind takes damage.
		/// </summary>
		public static void Fly(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			// 移動量
			float fx = 0, fy = 0;
			float fz = 0;
			int dx = 0;
			int dy = 0;

			// 移動先
			float movePosX = 0;
			float movePosY = 0;
			bool bCheckMode;
			bool bCheckModeEnd;
			if (c.direction == 0) {
				fx = -c.speed;
				movePosX = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePosX == 0 || movePosX > SPEED_CHARA_FALL;
				dx = -1;
				bCheckModeEnd = movePosX < SPEED_CHARA_FALL;
			} else if (c.direction == 1) {
				fy = -c.speed;
				movePosY = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePosY == 0 || movePosY > SPEED_CHARA_FALL;
				dy = -1;
				bCheckModeEnd = movePosY < SPEED_CHARA_FALL;
			} else if (c.direction == 2) {
				fx = c.speed;
				movePosX = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePosX == 0 || movePosX <= SPEED_CHARA_FALL;
				dx = 1;
				bCheckModeEnd = movePosX >= SPEED_CHARA_FALL;
			} else {
				fy = c.speed;
				movePosY = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePosY == 0 || movePosY <= SPEED_CHARA_FALL;
				dy = 1;
				bCheckModeEnd = movePosY >= SPEED_CHARA_FALL;
			}

			// bExit marks a call on which collisions are tested, and bBreak marks a wall ahead.
			bool bExit = false;
			bool bBreak = false;
			// Computed before the gate because the collision tests below also need it on calls
			// where the half mark is passed.
			var xyPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z);
			if (c.checkMode == CHECK_HALF) {
				if (bCheckMode) {
					c.checkMode = CHECK_NEXT;
					bExit = true;
					int hitX = (int)xyPos.x + dx;
					int hitY = (int)xyPos.y + dy;
					int z    = (int)xyPos.z;

					// The beast is centred, turned to GetBestDirection for its facing and the
					// mirror direction, and dx, dy and the wall cell are recomputed for the new
					// facing.
					if(SuijinkyoManager.isExist((int)xyPos.x, (int)xyPos.y, (int)xyPos.z, true)) {
						fx = fy = 0;
						Vector3 nNewGamePos = Main.MapToGame((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
						Action._SetPos(c, nNewGamePos.x, nNewGamePos.y, c.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE);

						var mirrorDirection = SuijinkyoManager.GetMirrorDirection((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
						var bestDirection = SuijinkyoManager.GetBestDirection(c.direction, mirrorDirection);
						c.direction = bestDirection;
						Action.ChangeAnim(c);

						// 進行方向にくさいものがあるか調べ直し
						dx = dy = 0;
						if (c.direction == 0) {
							dx = -1;
						} else if (c.direction == 1) {
							dy = -1;
						} else if (c.direction == 2) {
							dx = 1;
						} else {
							dy = 1;
						}
						hitX = (int)xyPos.x + dx;
						hitY = (int)xyPos.y + dy;
						z    = (int)xyPos.z;
					}

					// 進行方向に壁があるか
					if (!MapManager.isPassable(hitX, hitY, z, (byte)c.direction, 2, false, true, false) && !SuijinkyoManager.isExist(hitX, hitY, z, false)) {
						bBreak = true;
						fx = fy = 0;
						c.checkMode = CHECK_HALF;
					}
				}
			} else if (bCheckModeEnd) {
				c.checkMode = CHECK_HALF;
				bExit = true;
				// moved counts the half marks passed. Once it is above 0, a staff already in the
				// key ring can be hit again.
				c.moved++;
			}

			if (bExit) {
				Double power = 0;

				// 召喚獣破壊処理
				var staff = CharacterManager.GetStaff((int)xyPos.x, (int)xyPos.y, (int)xyPos.z, main, 4, null);
				if (staff != null) {
					// A staff hit stores its number as a key. The staff is knocked in the beast's
					// direction at 0.17 for SPEED_JUMP_Z seconds, then stops in its old facing.
					// The beast stops for 2.5 s and is then deleted.
					if (Array.IndexOf(c.eventMapIndexs, (ushort)staff.number) < 0 || c.moved > 0) {
						c.eventMapIndexs[c.emiIndex] = (ushort)staff.number;
						c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
						Debug.Log("召喚獣激突 staff: " + staff.number);

						BattleManager.SetDeletedStaff(staff);

						var direction = staff.direction;
						Action.Set(staff, ACTION_DAMAGE_FLY, direction: c.direction, wait: SPEED_JUMP_Z, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), speed: SPEED_DAMEGE_FLY);
						Action.Reserve(-1, staff, ACTION_STOP, direction: direction);
						Action.ChangeAnim(staff);

						Action.Set(c, ACTION_STOP, direction: c.direction, wait: 2.5f);
						Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
						Action.ChangeAnim(c);
						SEManager.Instance.Play(Main.seKeys[4]);
					}
				}

				// 敵処理
				Character enemy = CharacterManager.GetEnemy((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
				// When the current cell has no enemy, the cell the beast came from is tried.
				if (enemy == null) { // 地面に敵はいないか一つ後を探す
					enemy = CharacterManager.GetEnemy((int)xyPos.x - dx, (int)xyPos.y - dy, (int)xyPos.z);
				}
				if (enemy != null && Array.IndexOf(c.eventMapIndexs, (ushort)enemy.number) < 0) {
					c.eventMapIndexs[c.emiIndex] = (ushort)enemy.number;
					c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
					Debug.Log("召喚獣激突 enemy: " + enemy.number);

					// 威力
					power += MaterialManager.GetBeastPower(c.number, ((enemy.direction + 2) & 0x3) == c.direction);
					enemy.clearEventMapIndexs();

					if (power > 0) {
						var life = power * -1;
						enemy.spriteColor = 0.8f;
						CharacterManager.ChangeCharaColor(enemy, enemy.spriteColor, enemy.spriteColor, enemy.spriteColor);

						BattleManager.enemyLife += life;
						var direction = enemy.direction;
						// When life reaches 0 or less, it is clamped, isWillDeleted is set, and
						// the enemy is knocked back, takes damage and is deleted. Otherwise two
						// Backs make the knock-back run first, then a 1.5 s stop in the enemy's
						// old facing, before its interrupted step resumes.
						if (BattleManager.enemyLife <= 0) {
							BattleManager.enemyLife = 0;
							BattleManager.isWillDeleted = true;
							Action.Set(enemy, ACTION_DAMAGE_FLY, direction: c.direction, wait: SPEED_JUMP_Z, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), speed: SPEED_ENEMY_DAMEGE_FLY);
							Action.Reserve(-1, enemy, ACTION_DAMAGE, direction: 0, wait: 0.8f);
							Action.Reserve(-1, enemy, ACTION_DELETED, direction: 0);
							Action.ChangeAnim(enemy);
						} else {
							Action.Back(enemy, ACTION_STOP, direction: direction, wait: 1.5f);
							Action.Back(enemy, ACTION_DAMAGE_FLY, direction: c.direction, wait: SPEED_JUMP_Z, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), speed: SPEED_ENEMY_DAMEGE_FLY);
							Action.ChangeAnim(enemy);
						}
						UiManager.SetEnemyLifeNum(BattleManager.enemyLife);
						BattleManager.nextEnemyLifeWidth = BattleManager.GetEnemyLifeWidth();
						Vector3 gp2 = enemy.gamePos;
						gp2.z++;
						LabelManager.SetLabel(gp2, LabelManager.TYPE_POWER, life);
						SEManager.Instance.Play(Main.seKeys[4]);
					}
					// The beast ends after any enemy hit, even one with zero power: a 2 s stop,
					// then deletion.
					Action.Set(c, ACTION_STOP, direction: c.direction, wait: 2.0f);
					Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
					Action.ChangeAnim(c);
				}

				// A wall ends the beast on this same call, replacing any stop queued above.
				if (bBreak) {
					Action.Set(c, ACTION_DELETED, direction: 0);
					Action.ChangeAnim(c);
				}
			}
			// 位置調整
			Action._MovePos(c, fx, fy, fz);
		}

		/**
		 * キャラクターをカウントダウンする
		 */
		public static void Countdown(Character c, float dtime, Main main) {
			// Water ends the countdown before anything is counted or triggered.
			var nXYPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
			if (WaterManager.isWater((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z)) {
				Action.Set(c, ACTION_DAMAGE, direction: 0, wait: 0.8f); // 溺れる
				Action.Reserve(-1, c, ACTION_DELETED, direction: 0);
				Action.ChangeAnim(c);
				return;
			}

			// 行動
			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// Only staff characters count down and act, and only in the last START_COUNTDOWN_TIME
			// seconds.
			if (c.charaType == CharacterManager.TYPE_STAFF && a.wait < START_COUNTDOWN_TIME) {
				ushort eventMapIndex = 0;
				int type = -1;
				// At the end, wait is clamped at 0, and key 0 makes the skill fire only once per
				// countdown.
				if (a.wait <= 0) {
					if (a.wait < 0) {
						a.wait = 0;
					}
					if (Array.IndexOf(c.eventMapIndexs, eventMapIndex) < 0) {
						c.eventMapIndexs[c.emiIndex] = eventMapIndex;
						c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;

						// A skill.val of 0 or more summons that beast type at the staff's cell,
						// facing the staff's direction. A negative value hits the two cells ahead.
						type = (int)a.skill.val;
						if (type >= 0) {
							BattleManager.EnterBeast(type, c.number, (int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z, c.direction);
						} else {
							int dx = 0;
							int dy = 0;
							if (c.direction == 0) {
								dx = -1;
							} else if (c.direction == 1) {
								dy = -1;
							} else if (c.direction == 2) {
								dx = 1;
							} else {
								dy = 1;
							}
							// The cells one and two ahead: facing 2 from (4, 4) they are (5, 4)
							// and (6, 4).
							var chips = new Vector3[2]{ new Vector3((int)nXYPos.x+dx, (int)nXYPos.y+dy, (int)nXYPos.z), new Vector3((int)nXYPos.x+dx*2, (int)nXYPos.y+dy*2, (int)nXYPos.z) };

							for (var i = 0; i < 2; i++) {
								// スタッフ
								var staff = CharacterManager.GetStaff((int)chips[i].x, (int)chips[i].y, (int)chips[i].z, main, 4, null);
								// Staff keys are number + EMI_DATA_STAFF, so each staff is hit
								// once per countdown.
								if (staff != null && Array.IndexOf(c.eventMapIndexs, (ushort)staff.number + EMI_DATA_STAFF) < 0) {
									c.eventMapIndexs[c.emiIndex] = (ushort)(staff.number + EMI_DATA_STAFF);
									c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
									Debug.Log("吠え激突 staff: " + staff.number);

									BattleManager.SetDeletedStaff(staff);

									int nextX = (int)chips[i].x + dx;
									int nextY = (int)chips[i].y + dy;
									bool bJump = false;
									// A target is thrown forward at SPEED_JUMP only if the cell
									// beyond it is passable at its own level or up to two above;
									// otherwise it jumps straight up with speed 0. Each target
									// gets a 0.6 s JUMP step with a first vertical speed of 0.6,
									// inserted with Back.
									for (var j = 0; j < 3; j++) {
										if (MapManager.isPassable(nextX, nextY, (int)chips[i].z + j, (byte)c.direction, 2, false, true, false)) {
											bJump = true;
											break;
										}
									}
									var speed_ = SPEED_JUMP;
									if (!bJump) {
										speed_ = 0;
									}
									Action.Back(staff, ACTION_JUMP, direction: c.direction, wait: SPEED_JUMP_Z, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), speed: speed_, speedZ: SPEED_JUMP_Z);
									Action.ChangeAnim(staff);
									SEManager.Instance.Play(Main.seKeys[4]);
								}
							}
							for (var i = 0; i < 2; i++) {
								// 敵
								var enemy = CharacterManager.GetEnemy((int)chips[i].x, (int)chips[i].y, (int)chips[i].z);
								if (enemy != null && Array.IndexOf(c.eventMapIndexs, (ushort)enemy.number + EMI_DATA_ENEMY) < 0) {
									c.eventMapIndexs[c.emiIndex] = (ushort)(enemy.number + EMI_DATA_ENEMY);
									c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
									Debug.Log("吠え激突 enemy: " + enemy.number);

									enemy.clearEventMapIndexs();

									int nextX = (int)chips[i].x + dx;
									int nextY = (int)chips[i].y + dy;
									bool bJump = false;
									for (var j = 0; j < 3; j++) {
										if (MapManager.isPassable(nextX, nextY, (int)chips[i].z + j, (byte)c.direction, 2, false, true, false)) {
											bJump = true;
											break;
										}
									}
									var speed_ = SPEED_JUMP;
									if (!bJump) {
										speed_ = 0;
									}
									// Enemies also get a 1.5 s stop in their old facing after the
									// jump, because the second Back runs first.
									Action.Back(enemy, ACTION_STOP, direction: enemy.direction, wait: 1.5f);
									Action.Back(enemy, ACTION_JUMP, direction: c.direction, wait: SPEED_JUMP_Z, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), speed: speed_, speedZ: SPEED_JUMP_Z);
									Action.ChangeAnim(enemy);
									SEManager.Instance.Play(Main.seKeys[4]);
								}
							}
						}
					}
				}

				// The number shown is 0 at wait 0 and otherwise (int)(wait / 1.4) + 1: wait 6.9
				// shows 5, 2.9 shows 3 and 1.3 shows 1. The key time + 1, from 1 to 6, makes each
				// number appear once per countdown.
				var time = a.wait==0 ? 0 : ((int)(a.wait / 1.4))+1;
				eventMapIndex = (ushort)(time + 1);
				if (Array.IndexOf(c.eventMapIndexs, eventMapIndex) < 0) {
					c.eventMapIndexs[c.emiIndex] = eventMapIndex;
					c.emiIndex = (c.emiIndex + 1) % EVENT_MAP_INDEXS_LEN;
					// The final label is TYPE_HOE while type is still -1, meaning no skill fired
					// on this call or skill.val was -1; any other type shows countdown 0 instead.
					if (time == 0 && type == -1) {
						LabelManager.SetLabel(c.gamePos + new Vector3(0.0f, 0.0f, 2.0f), LabelManager.TYPE_HOE, 0);
					} else {
						LabelManager.SetLabel(c.gamePos + new Vector3(0.0f, 0.0f, 2.0f), LabelManager.TYPE_COUNTDOWN, time);
					}
				}
			}

			// 重力落下
			var fz = -SPEED_CHARA_FALL;
			nXYPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z + fz);
			var nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);
			if (nMapChip == null || nMapChip.mo == null || (nMapChip.mo.collisions != null && !nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy])) { // 底が地面ではない
				Action._MovePos(c, 0, 0, fz);
			} else { // 浮いているか
				var remain = c.gamePos.z % 1.0f;
				if (remain != 0) {
					Action._MovePos(c, 0, 0, -remain);
				}
			}

			if (a.wait <= 0) {
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				// Keys are cleared when the step ends, so a later countdown shows its labels and
				// fires its skill again.
				c.clearEventMapIndexs();
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターを歩かせて止める
		 */
		public static void Together(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			// 行動
			var a = c.actions[c.actionStep];

			// 相手の行動追加
			var ac = CharacterManager.GetStaff((int)a.pos.x, (int)a.pos.y, (int)a.pos.z, main, 0, null);
			if (ac != null) {
				ac.togetherType = 2; // 前方で動き出して待機を繰り返す ⇒ ゴール到達後一緒に動き出す
				var ao = ac.direction;
				var xyPos = Main.GameToMap(ac.gamePos.x, ac.gamePos.y, ac.gamePos.z);
				byte dir = SanpoManager.GetRouteDirection((int)xyPos.x, (int)xyPos.y, (int)xyPos.z);
				Action.Set(ac, ACTION_STOP, direction: a.direction ^ 0x2, wait: TOGETHER_TIME);
				Action.Reserve(-1, ac, ACTION_WALK, direction: dir, wait: 0, speed: SPEED_CHARA_WALK, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), routeType: RouteManager.TYPE_SANPO);
				Action.Reserve(-1, ac, ACTION_UNIQUE, direction: ao, wait: UNIQUE_TIME);
				Action.Reserve(-1, ac, ACTION_WALK, direction: UnityEngine.Random.Range(0, 4), wait: 0, pos: new Vector3(ANY_POS, ANY_POS, -1.0f), speed: SPEED_CHARA_WALK);
				Action.ChangeAnim(ac);
			}

			// 行動をステップアップ
			c.actionStep++;
			// Advances unconditionally, so a TOGETHER step lasts one call whether or not a partner
			// was found.
			c.actionStep %= ACTION_LIST_LEN;

			// 行動
			a = c.actions[c.actionStep];
			c.actionType = a.type;
			c.direction  = a.direction < 0 ? c.direction : a.direction;
			c.speed      = a.speed;
			c.routeType  = a.routeType;
			c.checkMode  = CHECK_HALF;
			Action.ChangeAnim(c);
		}

		/// <summary>
		/// Holds the character until another staff shares its cell; GetStaff is passed c so the
		/// character is not counted itself. It then draws a new moveTo from SanpoManager and
		/// advances. wait is counted down but not used to end the step.
		/// </summary>
		public static void SanpoWait(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			var a = c.actions[c.actionStep];
			var xyPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);

			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			if (CharacterManager.GetStaff((int)xyPos.x, (int)xyPos.y, (int)xyPos.z, main, 0, c) != null) {
				c.moveTo = SanpoManager.GetMoveTo();
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターはジャンプ
		 */
		public static void Jump(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			// 行動
			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// 移動量
			float fx = 0, fy = 0;
			float fz = 0;

			if (c.direction == 0) {
				fx = -c.speed;
			} else if (c.direction == 1) {
				fy = -c.speed;
			} else if (c.direction == 2) {
				fx =  c.speed;
			} else {
				fy =  c.speed;
			}

			// This call's vertical move is the current speedZ, which then drops by 0.06 and is
			// clamped at -0.5. Starting at 0.6, the character rises for ten calls and then falls
			// faster each call.
			fz = c.speedZ;
			c.speedZ -= SPEED_DOWN_JUMP_Z;

			if (c.speedZ < -1 * SPEED_CHARA_FALL) {
				c.speedZ = -1 * SPEED_CHARA_FALL;
			}

			// 重力落下
			var nXYPos2 = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz);
			var nMapChip = MapManager.GetMapChip((int)nXYPos2.x, (int)nXYPos2.y, (int)nXYPos2.z);
			// Entering a solid chip stops the rise (fz 0). A fall is trimmed to land on the whole
			// level: z 1.3 with fz -0.5 becomes -0.3. Horizontal motion continues either way.
			if (nMapChip != null && nMapChip.mo != null) {
				if(nMapChip.mo.collisions == null || nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy] == true) {
					if (fz >= 0.0f) {
						fz = 0;
					} else {
						var remain = c.gamePos.z % 1.0f;
						if (-fz >= remain) {
							fz = -remain;
						}
					}
				}
			}

			Action._MovePos(c, fx, fy, fz);

			// The jump ends on time, SPEED_JUMP_Z seconds as queued in this file, not on landing.
			if (a.wait <= 0) {
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターが吹っ飛ばされる
		 */
		public static void DamegeFly(Character c, float dtime, Main main) {
			// スプライトカラーを下へと変更
			if (c.spriteColor != 0.5f) {
				c.spriteColor -= SPEED_SPRITE_COLOR;
				if (c.spriteColor < 0.5f) {
					c.spriteColor = 0.5f;
				}
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);
			}

			// 行動
			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// 移動量
			float fx = 0, fy = 0;
			float fz = 0;

			float movePosX = 0;
			float movePosY = 0;
			int dx = 0;
			int dy = 0;
			bool bCheckMode;
			bool bCheckModeEnd;
			if (c.direction == 0) {
				fx = -c.speed;
				movePosX = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePosX == 0 || movePosX > SPEED_CHARA_FALL;
				dx = -1;
				bCheckModeEnd = movePosX < SPEED_CHARA_FALL;
			} else if (c.direction == 1) {
				fy = -c.speed;
				movePosY = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePosY == 0 || movePosY > SPEED_CHARA_FALL;
				dy = -1;
				bCheckModeEnd = movePosY < SPEED_CHARA_FALL;
			} else if (c.direction == 2) {
				fx = c.speed;
				movePosX = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePosX == 0 || movePosX <= SPEED_CHARA_FALL;
				dx = 1;
				bCheckModeEnd = movePosX >= SPEED_CHARA_FALL;
			} else {
				fy = c.speed;
				movePosY = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePosY == 0 || movePosY <= SPEED_CHARA_FALL;
				dy = 1;
				bCheckModeEnd = movePosY >= SPEED_CHARA_FALL;
			}

			// A cell ahead that is not passable stops horizontal motion on this call; the
			// character may still fall.
			if (c.checkMode == CHECK_HALF) {
				if (bCheckMode) {
					c.checkMode = CHECK_NEXT;

					// 進行方向にくさいものがあるか調べる
					var xyPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z);
					int hitX = (int)xyPos.x + dx;
					int hitY = (int)xyPos.y + dy;
					int z    = (int)xyPos.z;

					// 進行方向に壁があるか
					if (!MapManager.isPassable(hitX, hitY, z, (byte)c.direction, 2, false, true, false)) {
						fx = fy = 0;
						c.checkMode = CHECK_HALF;
					}
				}
			} else if (bCheckModeEnd) {
				c.checkMode = CHECK_HALF;
			}

			// Speed decays by 0.005 per call and stops at 0, so the knock-back slides to a halt.
			c.speed -= SPEED_DOWN_DAMEGE_FLY;

			if (c.speed < 0) {
				c.speed = 0;
			}

			var nXYPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z + fz - 1);
			var nMapChip = MapManager.GetMapChip((int)nXYPos.x, (int)nXYPos.y, (int)nXYPos.z);

			// Falls 0.5 per call while z is at least 0.5 and either the cell below is not solid or
			// z is not on a whole level; _MovePos stops it at 0.
			if (c.gamePos.z >= SPEED_CHARA_FALL && (nMapChip == null || nMapChip.mo == null || c.gamePos.z % 1.0f != 0 || (nMapChip.mo.collisions != null && !nMapChip.mo.collisions[nMapChip.cx + nMapChip.cy * nMapChip.mo.wx + nMapChip.cz * nMapChip.mo.wx * nMapChip.mo.wy]))) { // 底が地面ではない
				fz = -SPEED_CHARA_FALL;
			}

			Action._MovePos(c, fx, fy, fz);

			if (a.wait <= 0) {
				// 行動をステップアップ
				c.actionStep++;
				c.actionStep %= ACTION_LIST_LEN;

				// 行動
				a = c.actions[c.actionStep];
				c.actionType = a.type;
				c.direction  = a.direction < 0 ? c.direction : a.direction;
				c.speed      = a.speed;
				c.routeType  = a.routeType;
				c.checkMode  = CHECK_HALF;
				Action.ChangeAnim(c);
			}
		}

		/**
		 * キャラクターが重なった際の動き
		 */
		public static void OverlapFly(Character c, float dtime, Main main) {
			// 行動
			var a = c.actions[c.actionStep];
			if (a.wait != float.MaxValue) { // 待つ
				if(a.wait > 0) {
					a.wait -= dtime;
				}
			}

			// 移動量
			float fx = 0, fy = 0;
			float fz = 0;
			int dx = 0;
			int dy = 0;

			// 移動先
			float movePosX = 0;
			float movePosY = 0;
			bool bCheckMode;
			bool bCheckModeEnd;
			if (c.direction == 0) {
				fx = -c.speed;
				movePosX = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePosX == 0 || movePosX > SPEED_CHARA_FALL;
				dx = -1;
				bCheckModeEnd = movePosX < SPEED_CHARA_FALL;
			} else if (c.direction == 1) {
				fy = -c.speed;
				movePosY = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePosY == 0 || movePosY > SPEED_CHARA_FALL;
				dy = -1;
				bCheckModeEnd = movePosY < SPEED_CHARA_FALL;
			} else if (c.direction == 2) {
				fx = c.speed;
				movePosX = (c.gamePos.x + fx >= 0) ? ((c.gamePos.x + fx) % 1.0f) : (1.0f - (c.gamePos.x + fx) % 1.0f);
				bCheckMode = movePosX == 0 || movePosX <= SPEED_CHARA_FALL;
				dx = 1;
				bCheckModeEnd = movePosX >= SPEED_CHARA_FALL;
			} else {
				fy = c.speed;
				movePosY = (c.gamePos.y + fy >= 0) ? ((c.gamePos.y + fy) % 1.0f) : (1.0f - (c.gamePos.y + fy) % 1.0f);
				bCheckMode = movePosY == 0 || movePosY <= SPEED_CHARA_FALL;
				dy = 1;
				bCheckModeEnd = movePosY >= SPEED_CHARA_FALL;
			}

			if (c.checkMode == CHECK_HALF) {
				if (bCheckMode) {
					c.checkMode = CHECK_NEXT;

					// 進行方向にくさいものがあるか調べる
					var xyPos = Main.GameToMap(c.gamePos.x + fx, c.gamePos.y + fy, c.gamePos.z);
					int hitX = (int)xyPos.x + dx;
					int hitY = (int)xyPos.y + dy;
					int z    = (int)xyPos.z;

					// A next cell outside the map bounds deletes the character at once. No wall or
					// gravity checks are made.
					if (hitX < 0 || MapManager.X_SIZE <= hitX || hitY < 0 || MapManager.Y_SIZE <= hitY || z < 0 || MapManager.Z_SIZE <= z ) { // 進行方向に壁がある
						fx = fy = 0;
						c.checkMode = CHECK_HALF;
						Action.Set(c, ACTION_DELETED, direction: 0);
						Action.ChangeAnim(c);
					}
				}
			} else if (bCheckModeEnd) {
				c.checkMode = CHECK_HALF;
			}

			// Moves on layer 9 instead of LAYER_CHARACTER_PLACE.
			Action._MovePos(c, fx, fy, fz, 9);
		}

		/**
		 * キャラクター動作情報を変更
		 * Action is changed
		 */
		public static void Set(Character c, int type, int direction, float wait = float.MaxValue, UnityEngine.Vector3 pos = new Vector3(), float speed = 0.0f, int routeType = -1, sbyte[] emotions = null, Character staff = null, Double coin = 0, Double prayer = 0, SkillMaster skill = null, float speedZ = 0) {
			// Restarts the queue at the write cursor. actionStep moves to c.ai, so the step
			// Reserve writes there is current at once, and Reserve(-1, ...) calls after it fill
			// the following slots; steps queued earlier are bypassed. With ai 3, slot 3 gets the
			// new action, ai becomes 4 and the next Reserve fills slot 4. A negative direction
			// becomes 0 for the character but is passed raw to Reserve.
			c.actionStep = c.ai;
			c.actionType = type;
			c.direction  = direction < 0 ? 0 : direction;
			c.speed      = speed;
			c.speedZ     = speedZ;
			c.moved      = 0;
			c.routeType  = routeType;
			c.checkMode  = CHECK_HALF;

			Action.Reserve(-1, c, type, direction, wait, pos, speed, routeType, emotions, staff, coin, prayer, skill, speedZ);
		}

		/// <summary>
		/// Inserts a step before the current one. It moves back one slot (0 wraps to 7), overwrites
		/// what was there and makes it current, so the interrupted step runs next. Reserve then
		/// points c.ai at the interrupted step's slot, so a Reserve(-1) right after a Back writes
		/// over that step. Two Backs from step 5 write slots 4 and then 3, which run as 3, 4, 5.
		/// </summary>
		public static void Back(Character c, int type, int direction, float wait = float.MaxValue, UnityEngine.Vector3 pos = new Vector3(), float speed = 0.0f, int routeType = -1, sbyte[] emotions = null, Character staff = null, Double coin = 0, Double prayer = 0, SkillMaster skill = null, float speedZ = 0) {
			c.actionStep = (c.actionStep == 0 ? (ACTION_LIST_LEN-1) : (c.actionStep-1));
			c.actionType = type;
			c.direction  = direction < 0 ? 0 : direction;
			c.speed      = speed;
			c.speedZ     = speedZ;
			c.moved      = 0;
			c.routeType  = routeType;
			c.checkMode  = CHECK_HALF;

			Action.Reserve(c.actionStep, c, type, direction, wait, pos, speed, routeType, emotions, staff, coin, prayer, skill, speedZ);
		}

		/**
		 * キャラクターの位置を設定する
		 */
		public static void _SetPos(Character c, float x, float y, float z, int objType = CharacterManager.LAYER_CHARACTER_PLACE) {
			// Places the character without the z clamp or the sprite sub-offset that _MovePos
			// applies.
			c.gamePos = new Vector3(x, y, z);
			c.go.transform.position = Main.GameToWorld(c.gamePos.x, c.gamePos.y, c.gamePos.z, objType);
		}

		/// <summary>
		/// The key is read from number, actionType and direction as they are now, so call this
		/// after changing them; the animation restarts at step.
		/// </summary>
		public static void ChangeAnim(Character c, int step = 0) {
			c.at.animKey = AnimationManager.getAnimationKey(c.number, c.actionType, c.direction);
			c.at.step = step;
			AnimationManager.InitSprite(c.at);
		}

		/**
		 * キャラクター動作情報を予約する
		 * Action is reserved
		 */
		public static void Reserve(int ai, Character c, int type, int direction, float wait = float.MaxValue, Vector3 pos = new Vector3(), float speed = 0.0f, int routeType = -1, sbyte[] emotions = null, Character staff = null, Double coin = 0, Double prayer = 0, SkillMaster skill = null, float speedZ = 0) {
			// -1 means write at the cursor. Types with no match fall back to Stop. The emotions
			// array needs at least four entries, and null gives four -1s. The cursor always ends
			// one past the written slot, even when ai is given.
			if (ai < 0) {
				ai = c.ai;
			}
			ActionFunc func = new ActionFunc(Action.Stop);

			if (type == ACTION_DELETED) {
				func = new ActionFunc(Action.Deleted);
			}
			else if (type == ACTION_STOP) {
				func = new ActionFunc(Action.Stop);
			} else if (type == ACTION_WALK) {
				func = new ActionFunc(Action.Walk);
			} else if (type == ACTION_BUILDING) {
				func = new ActionFunc(Action.Building);
			} else if (type == ACTION_RUN) {
				func = new ActionFunc(Action.Walk);
			} else if (type == ACTION_CREEP) {
				func = new ActionFunc(Action.Creep);
			} else if (type == ACTION_DAMAGE) {
				func = new ActionFunc(Action.Damege);
			} else if (type == ACTION_UNIQUE_LOOP) {
				func = new ActionFunc(Action.UniqueLoop);
			} else if (type == ACTION_FLY) {
				func = new ActionFunc(Action.Fly);
			} else if (type == ACTION_COUNTDOWN) {
				func = new ActionFunc(Action.Countdown);
			} else if (type == ACTION_DAMAGE_FLY) {
				func = new ActionFunc(Action.DamegeFly);
			} else if (type == ACTION_OVERLAP_FLY) {
				func = new ActionFunc(Action.OverlapFly);
			} else if (type == ACTION_JUMP) {
				func = new ActionFunc(Action.Jump);
			} else if (type == ACTION_UNIQUE) {
				func = new ActionFunc(Action.Unique);
			} else if (type == ACTION_TOGETHER) {
				func = new ActionFunc(Action.Together);
			} else if (type == ACTION_SANPO_WAIT) {
				func = new ActionFunc(Action.SanpoWait);
			}

			c.actions[ai] = new Action(type, direction, pos, wait, speed, routeType, func, emotions==null ? (sbyte)-1 : emotions[0], emotions==null ? (sbyte)-1 : emotions[1], emotions==null ? (sbyte)-1 : emotions[2], emotions==null ? (sbyte)-1 : emotions[3], staff, coin, prayer, skill, speedZ);
			c.ai = (ai + 1) % ACTION_LIST_LEN;
		}

		/// <summary>
		/// Emotion sets for GetWorshiperEmotions, indexed by the worshiper's number minus
		/// WorshiperManager.NUMBER_WORSHIPER and then by the object group number. A null entry
		/// gives no emotion, because Reserve turns it into four -1s.
		/// </summary>
		private static sbyte [][][] emotionsList = {
			new sbyte[][] {
				null, null,                         new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, null, null, null, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, null, null, null, new sbyte[]{5,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, null, null, new sbyte[]{6,-1,-1,-1}, null, new sbyte[]{0,0,1,-1}, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, new sbyte[]{8,-1,-1,-1}, null, null, null, null, null, null, new sbyte[]{6,-1,-1,-1}
			},
			new sbyte[][] {
				null, null,                         new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, null, null, null, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, null, null, null, new sbyte[]{5,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, null, null, new sbyte[]{6,-1,-1,-1}, null, new sbyte[]{0,-1,-1,-1}, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, new sbyte[]{7,-1,-1,-1}, null, null, null, null, null, null, new sbyte[]{6,-1,-1,-1}
			},
			new sbyte[][] {
				null, null,                         new sbyte[]{2,-1,-1,-1}, new sbyte[]{2,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, null, null, null, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{2,-1,-1,-1}, null, null, null, null, new sbyte[]{5,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, null, null, new sbyte[]{6,-1,-1,-1}, null, new sbyte[]{0,-1,-1,-1}, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, new sbyte[]{8,-1,-1,-1}, null, null, null, null, null, null, new sbyte[]{2,-1,-1,-1}
			},
			new sbyte[][] {
				null, null,                         new sbyte[]{3,-1,-1,-1}, new sbyte[]{3,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, new sbyte[]{5,-1,-1,-1}, null, null, null, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{3,-1,-1,-1}, null, null, null, null, new sbyte[]{5,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, null, null, new sbyte[]{3,-1,-1,-1}, null, new sbyte[]{1,-1,-1,-1}, null, null, new sbyte[]{6,-1,-1,-1}, new sbyte[]{6,-1,-1,-1}, null, new sbyte[]{8,-1,-1,-1}, null, null, null, null, null, null, new sbyte[]{3,-1,-1,-1}
			}
		};

		// おみくじ屋のお客感情
		private static sbyte [][] omikujiyaEmotionsList = {
			new sbyte[]{7,-1,-1,-1}, new sbyte[]{8,-1,-1,-1}, new sbyte[]{9,-1,-1,-1}
		};

		/// <summary>
		/// Group 37 picks at random: a roll under 3 takes the third set, over 90 the first, and
		/// anything else the second, about 3%, 10% and 87%. Other groups read emotionsList, and a
		/// number outside the table throws IndexOutOfRangeException.
		/// </summary>
		public static sbyte[] GetWorshiperEmotions(MapObjectGroup mog, Character c) {
			if (mog.number == 37)	// おみくじ屋
			{
				int emoEle;
				float type = UnityEngine.Random.Range(0f, 100f);
				if (type < 3) {
					emoEle = 2;
				} else if(type > 90) {
					emoEle = 0;
				} else {
					emoEle = 1;
				}

				return omikujiyaEmotionsList[emoEle];
			}

			var index = c.number - WorshiperManager.NUMBER_WORSHIPER;
			return emotionsList[index][mog.number];
		}

	} // end of class Action
} // end of namespace
