/*
 * Defines the steps a Label runs and the helpers that write them into the label's action ring.
 * Deleted, Stop and Popup are the per-frame functions called through Label.action. Stop and Popup
 * advance actionStep modulo ACTION_LIST_LEN when they finish, so steps run in ring order and wrap
 * around. Set, Back and Reserve fill slots and position actionStep.
 */
using System;

using UnityEngine;


namespace LanreBex {
	public sealed class LabelAction {


		// Type
		// 基本的なアクションリスト長
		public const int ACTION_LIST_LEN = 4;

		// 削除
		public const int ACTION_DELETED = 0;

		// 停止
		public const int ACTION_STOP = 1;

		// 生成時のポップアップ表示
		public const int ACTION_POPUP = 2;



		// type
		public int type;

		/// <summary>
		/// Seconds before the step ends; float.MaxValue, the default in Reserve, Set and Back,
		/// keeps a Stop step waiting indefinitely.
		/// </summary>
		public float wait;

		// 位置(あんまり使わなさそう)
		public Vector3 pos;

		public LabelActionFunc func;


		// DELETED
		public static void Deleted(Label l, float dtime, Main main) {
			// Runs every frame while it is the current step but deactivates the GameObject only
			// once; it never advances actionStep.
			if (l.isActive == true) {
				l.isActive = false;
				l.go.SetActive(false);
			}
		}


		// STOP
		public static void Stop(Label l, float dtime, Main main) {
			LabelAction action = l.actions[l.actionStep];
			// With wait 0.5 and dtime 0.2, the step ends on the third call (0.3, 0.1, -0.1), and
			// the next ring slot becomes current.
			if (action.wait != float.MaxValue &&
				 action.wait > 0.0f) {
				action.wait -= dtime;
			}
			if (action.wait <= 0.0f) {
				l.actionStep++;
				l.actionStep = l.actionStep % ACTION_LIST_LEN;
				action = l.actions[l.actionStep];
				l.actionType = action.type;
			}
		}


		// POPUP
		public static void Popup(Label l, float dtime, Main main) {
			LabelAction action = l.actions[l.actionStep];
			action.wait -= dtime;
			// Each call moves the label up and slightly along z and grows its scale by 0.15 until
			// it reaches 1; for example, 0.9 becomes 1.05 and is clamped to 1.
			l.go.transform.localPosition += new Vector3(0.0f, 0.02f, 0.00001f);
			if (l.go.transform.localScale.x < 1.0f) {
				l.go.transform.localScale += new Vector3(0.15f, 0.15f, 0.15f);
				if (l.go.transform.localScale.x > 1.0f) {
					l.go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
			}
			SpriteRenderer rend = null;
			// Once wait has run out, every sprite loses 0.1 alpha per call, snapping to
			// transparent black below zero, and the label shrinks by 0.1 per call.
			if (action.wait <= 0.0f) {
				for (int i = 0; i < l.numbers.Count; i++) {
					rend = l.numbers[i].GetComponent<SpriteRenderer>();
					if (rend != null) {
						if (rend.color.a > 0.0f) {
							rend.color -= new Color(0.0f, 0.0f, 0.0f, 0.1f);
							if (rend.color.a < 0.0f) {
								rend.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
							}
						}
					}
				}
				if (l.icon != null) {
					rend = l.icon.GetComponent<SpriteRenderer>();
					if (rend != null) {
						if (rend.color.a > 0.0f) {
							rend.color -= new Color(0.0f, 0.0f, 0.0f, 0.1f);
							if (rend.color.a < 0.0f) {
								rend.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
							}
						}
					}
				}
				if (l.plate != null) {
					rend = l.plate.GetComponent<SpriteRenderer>();
					if (rend != null) {
						if (rend.color.a > 0.0f) {
							rend.color -= new Color(0.0f, 0.0f, 0.0f, 0.1f);
							if (rend.color.a < 0.0f) {
								rend.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
							}
						}
					}
				}
				l.go.transform.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
			}
			// Only the last renderer looked up is tested (plate if present, else icon, else the
			// last number), and only once fading has begun, since rend is null before that.
			if (rend != null) {
				if (rend.color.a == 0.0f) {
					l.actionStep++;
					l.actionStep = l.actionStep % ACTION_LIST_LEN;
					l.actionType = l.actions[l.actionStep].type;
				}
			}
		}


		// 途中配置用(ai を -1 にする)
		// l.ai は循環する
		public static void Reserve(int ai, Label l, int type, float wait = float.MaxValue, Vector3 pos = default) {
			// A negative index writes at the ring cursor l.ai, which then advances modulo
			// ACTION_LIST_LEN; an explicit index leaves the cursor where it is.
			bool atCursor = ai < 0;
			if (atCursor) ai = l.ai;
			// Types other than the three known ones fall back to Stop.
			LabelActionFunc func = Stop;
			if (type == ACTION_DELETED) {
				func = Deleted;
			}
			else if (type == ACTION_STOP) {
				func = Stop;
			}
			else if (type == ACTION_POPUP) {
				func = Popup;
			}
			l.actions[ai] = new LabelAction { type = type, func = func, wait = wait, pos = pos };
			if (atCursor) {
				l.ai = (l.ai + 1) % ACTION_LIST_LEN;
			}
		}


		// 現在のステップに配置
		public static void Set(Label l, int type, float wait = float.MaxValue, Vector3 pos = default) {
			// Makes the slot under the cursor current, then fills it through Reserve, which moves
			// the cursor past it.
			l.actionStep = l.ai;
			l.actionType = type;
			Reserve(-1, l, type, wait, pos);
		}


		// 前のステップに配置(背後に配置)
		public static void Back(Label l, int type, float wait = float.MaxValue, Vector3 pos = default) {
			// Steps back one slot with wraparound, so 0 becomes 3, and overwrites that slot
			// without moving the cursor ai.
			l.actionStep = l.actionStep == 0 ? ACTION_LIST_LEN - 1 : l.actionStep - 1;
			l.actionType = type;
			Reserve(l.actionStep, l, type, wait, pos);
		}


	}


}
