/*
 * Holds one map character: its game position and spawned object, a list of actions selected by
 * actionStep, and a small ring buffer of event map indexes. The constructor clones the prefab at
 * Main.GameToWorld of the position and leaves every action slot null, so the current step's slot
 * must be filled before action is called.
 */
using System;
using UnityEngine;

namespace LanreBex{
	public sealed class Character {
		public Vector3 gamePos;
		public GameObject go;
		public AnimationTarget at;
		public int ci;
		public int oi;
		public bool isStop;
		public int number;
		public int direction;
		public float speed;
		public float speedZ;
		public int routeType;

		public Action[] actions;
		public int ai;
		public int actionStep;
		public int actionType;

		public int checkMode;

		public int charaType;
		public int detailNo;

		public ushort[] eventMapIndexs;
		public int emiIndex;

		public double preSsTime;

		public float spriteColor;

		public int moved;
		public int moveTo;

		public int togetherType;

		public Character(Vector3 gamePos, GameObject coPrefab, int number, int oi = (-1), int charaType = 0, int detailNo = 0, double preSsTime = 0) {
			this.gamePos = gamePos;

			GameObject nc = UnityEngine.Object.Instantiate(coPrefab);
			nc.transform.position = Main.GameToWorld(gamePos.x, gamePos.y, gamePos.z);
			nc.SetActive(true);
			go = nc;

			at = null;

			this.number = number;
			this.direction = 0;
			this.speed = 0;
			this.speedZ = 0;
			this.routeType = (-1);

			this.isStop = false;

			this.oi = oi;

			actions = new Action[Action.ACTION_LIST_LEN];
			for(int i = 0; i < Action.ACTION_LIST_LEN; i++) actions[i] = null;
			ai = 0;

			this.actionStep = 0;
			this.checkMode = 0;

			this.charaType = charaType;
			this.detailNo = detailNo;

			eventMapIndexs = new ushort[Action.EVENT_MAP_INDEXS_LEN];
			clearEventMapIndexs();
			this.emiIndex = 0;

			this.preSsTime = preSsTime;

			this.spriteColor = 0.5f;

			this.moved = 0;
			this.moveTo = 0;

			this.togetherType = 0;
		}

		// キャラクターのstep、向かう先、方向、使い回す関数など、
		// 行動を加えたらactionとこの中の処理を追加
		public void action(float dtime, Main main) {
			// Runs the function of the current step; a null slot throws.
			actions[actionStep].func(this, dtime, main);
		}

		public void clearEventMapIndexs() {
			// 65535 marks a free slot.
			for(int i = 0; i < Action.EVENT_MAP_INDEXS_LEN; i++)eventMapIndexs[i] = 65535;
		}

		public void SetEventMapIndex(int number) {
			// Numbers already stored are ignored, so each index is held at most once.
			int dupi = Array.IndexOf(eventMapIndexs, (ushort)number);
			if(dupi >= 0) return;

			eventMapIndexs[emiIndex] = (ushort)number;
			// Writes wrap around, overwriting the oldest entry once the buffer is full.
			emiIndex = (emiIndex + 1) % Action.EVENT_MAP_INDEXS_LEN;
		}

		public void SetEventMapIndex(int x, int y, int z) {
			// Packs coordinates as x + 32y + 1024z, e.g. (3, 2, 1) gives 1091. Results are
			// distinct only while x and y stay below 32, and the ushort cast wraps any sum above
			// 65535.
			ushort number = (ushort)(x + y * 32 + z * 1024);
			int dupi = Array.IndexOf(eventMapIndexs, number);
			if(dupi >= 0) return;

			eventMapIndexs[emiIndex] = number;
			emiIndex = (emiIndex + 1) % Action.EVENT_MAP_INDEXS_LEN;
		}
	}
}
