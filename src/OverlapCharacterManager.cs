/*
 * Keeps a fixed pool of five preallocated characters, all with the NUMBER_HOOH character number,
 * so a flock can be shown without creating characters each time. Init builds every one parked in
 * ACTION_DELETED and stopped. EnterHooh places up to five of them in a formation and starts them
 * flying, and DeleteAll parks any active ones again. Init must run before the other two because
 * they index the pool directly.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace LanreBex
{
	/// <summary>
	/// 重複するキャラクタを管理するクラス
	/// 配置したときに表示処理を簡略化する
	/// </summary>
	sealed public class OverlapCharacterManager
	{
		/// <summary>
		/// 重複数
		/// </summary>
		public const int OVERLAPCHARA_NUM = 5;

		public const float ENTRY_WAIT = 2f;

		/// <summary>
		/// 初期化時に登録する番号
		/// </summary>
		public static int[] overlapCharaNumbers = new int[] { NUMBER_HOOH, NUMBER_HOOH, NUMBER_HOOH, NUMBER_HOOH, NUMBER_HOOH };

		/// <summary>
		/// 重複描画するキャラクタ
		/// </summary>
		public static Character[] overlapCharas = new Character[OVERLAPCHARA_NUM];

		/// <summary>
		/// 登場待ち時間
		/// </summary>
		public static float entryWait = 0;

		/// <summary>
		/// ホウオウバードのキャラクタid
		/// </summary>
		public const int NUMBER_HOOH = 6;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="main"></param>
		public static void Init(Main main)
		{
			for (int i = 0; i < OVERLAPCHARA_NUM; i++)
			{
				Character character = new Character(new Vector3(0, 0, 0), main.coPrefab, overlapCharaNumbers[i], -1, CharacterManager.TYPE_OVERLAP, i, 0);
				// Each character starts parked as deleted and stopped, so nothing is shown until
				// EnterHooh.
				Action.Set(character, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3(), 0f, -1, null, null, 0, 0, null, 0.0f);
				CharacterManager.InitChara(character);
				CharacterManager.Stop(character);
				overlapCharas[i] = character;
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="main"></param>
		public static void Update(float dtime, Main main)
		{
		}

		/// <summary>
		/// ホウオウバードを入場させる
		/// </summary>
		/// <param name="num">入場させる数</param>
		/// <param name="x">マップ座標 X</param>
		/// <param name="y">マップ座標 Y</param>
		/// <param name="z">マップ座標 Z</param>
		/// <param name="direction">方向</param>
		public static void EnterHooh(int num, int x, int y, int z, int direction)
		{
			// Requests above the pool size are clamped, so at most five birds appear.
			if (num > OVERLAPCHARA_NUM) num = OVERLAPCHARA_NUM;

			var piv = Main.MapToGame(x, y, z);

			float ax = 0f;
			float ay = 0f;
			for (int i = 0; i < num; i++)
			{
				// The offsets form a V shape. Index 0 sits at the pivot, 1 and 2 at x 1.5 with y
				// -3 and 3, and 3 and 4 at x 3 with y -6 and 6.
				if (i == 0)
				{
					ax = 0f;
					ay = 0f;
				}
				else if (i == 1)
				{
					ax = 1.5f;
					ay = -3f;
				}
				else if (i == 2)
				{
					ax = 1.5f;
					ay = 3f;
				}
				else if (i == 3)
				{
					ax = 3f;
					ay = -6f;
				}
				else if (i == 4)
				{
					ax = 3f;
					ay = 6f;
				}

				Character c = overlapCharas[i];
				// Each bird is tinted to half brightness and has its event map indexes cleared
				// before it is placed.
				c.spriteColor = 0.5f;
				CharacterManager.ChangeCharaColor(c, c.spriteColor, c.spriteColor, c.spriteColor);

				c.clearEventMapIndexs();
				Action._SetPos(c, piv.x + ax, piv.y + ay, piv.z, CharacterManager.LAYER_CHARACTER_PLACE);
				Action.Set(c, Action.ACTION_OVERLAP_FLY, direction, 0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1f),
					Action.SPEED_HOOH_FLY, -1, null, null, 0, 0, null, 0.0f);
				// Random.Range with int bounds excludes the upper bound, so the starting animation
				// is 0, 1 or 2 and varies between birds.
				Action.ChangeAnim(c, UnityEngine.Random.Range(0, 3));
				CharacterManager.Start(c);
			}
		}

		/// <summary>
		/// すべての重複キャラクタを排除します
		/// </summary>
		public static void DeleteAll()
		{
			for (int i = 0; i < OVERLAPCHARA_NUM; i++)
			{
				// Only active characters are reset, and their animation returns to 0.
				if (overlapCharas[i].actionType != Action.ACTION_DELETED)
				{
					Character c = overlapCharas[i];
					Action.Set(c, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3(), 0f, -1, null, null, 0, 0, null, 0.0f);
					Action.ChangeAnim(c, 0);
				}
			}
		}
	}
}
