/*
 * Holds one label's game position, its GameObject with optional number, icon and plate children,
 * and a ring of LabelAction steps. action runs the current step's function, and those step
 * functions advance actionStep themselves.
 */
using System.Collections.Generic;

using UnityEngine;


namespace LanreBex {
	// アクション実処理用デリゲート
	// arg1: 対象の Label への参照
	// arg2: 経過時間
	// arg3: Mainへの参照(移行でMainにアクセスが必要なので)
	public delegate void LabelActionFunc(Label label, float dtime, Main main);


	public sealed class Label {


		// 位置（がめんではない）
		public Vector3 gamePos;


		// GameObjectの参照
		public GameObject go;


		// 数字表示用GameObjectの参照リスト
		public List<GameObject> numbers;


		// Iconの表示用GameObjectの参照
		public GameObject icon;


		// Plate表示用GameObjectの参照
		public GameObject plate;


		// LabelManagerにおけるindex (labelsへのインデックス)
		public int li;

		public bool isStop;

		public bool isActive;


		/// <summary>
		/// actions is read at actionStep, ai is the write cursor used by LabelAction.Reserve, and
		/// all three indices wrap modulo LabelAction.ACTION_LIST_LEN.
		/// </summary>
		public LabelAction[] actions = null;
		public int ai = 0;
		public int actionStep = 0;
		public int actionType = 0;


		public Label(int labelType) {

			isStop = false;
			isActive = true;

			actions = null;
			ai = 0;
			actionStep = 0;

			go = new GameObject();
			numbers = new List<GameObject>();

			icon = null;
			plate = null;

		}


		/// <summary>
		/// Runs only the current step's function, and does nothing while actions is null.
		/// </summary>
		public void action(float dtime, Main main) {
			if (actions != null) {
				actions[actionStep].func(this, dtime, main);
			}
		}


	}


}
