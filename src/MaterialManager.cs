using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Purchasing;


namespace LanreBex
{
	/// <summary>
	/// 各種物質を管理する
	/// </summary>
	sealed public class MaterialManager
	{
		/// <summary>
		/// コイン
		/// </summary>
		public const int TYPE_COIN = 0;

		/// <summary>
		/// 戦略ポイント
		/// </summary>
		public const int TYPE_PRAYER = 1;

		/// <summary>
		/// 時間
		/// </summary>
		public const int TYPE_TIME = 2;

		/// <summary>
		/// オーブ
		/// </summary>
		public const int TYPE_ORB = 3;

		/// <summary>
		/// ダイヤ
		/// </summary>
		public const int TYPE_DIAMOND = 4;

		/// <summary>
		/// なし
		/// </summary>
		public const int TYPE_NONE = 5;

		/// <summary>
		/// 召喚陣
		/// </summary>
		public const int TYPE_STONE = 6;

		/// <summary>
		/// マップ維持の最大秒数
		/// </summary>
		public const int MAX_MAP_SEC = 20 * 60;

		/// <summary>
		/// 大社山に寄付可能な増築数
		/// </summary>
		public const int MAX_LEVEL_ADD = 5;

		/// <summary>
		/// オフラインで放置できる最大秒数
		/// </summary>
		public const double MAX_ABSENCE_SEC = 6 * 60 * 60;

		/// <summary>
		/// 毎日貯まる神聖石数
		/// </summary>
		public const double DAILY_ORB_NUM = 1;

		/// <summary>
		/// わだつみバードのデフォルト値 (ダイヤ)
		/// </summary>
		public const double DAILY_DIAMOND_NUM = 2;

		/// <summary>
		/// ホウオウバードのデフォルト値 (8)
		/// </summary>
		public const double HOOH_ADD_SEC_8 = 15 * 60;

		/// <summary>
		/// ホウオウバードのデフォルト値 (9)
		/// </summary>
		public const double HOOH_ADD_SEC_9 = 30 * 60;

		/// <summary>
		/// ホウオウバードのデフォルト値 (10)
		/// </summary>
		public const double HOOH_ADD_SEC_10 = 60 * 60;

		/// <summary>
		/// 石板増築必要数
		/// </summary>
		public const int LEVELUP_STONE_NUM = 5;

		/// <summary>
		/// 石板増築必要数 (I EVENT)
		/// </summary>
		public const int EVENT_STONE_NUM = 15;

		/// <summary>
		/// コイン増築上限
		/// </summary>
		public const int COIN_UP_LEVEL = 16;

		/// <summary>
		/// 戦略ポイント増築上限
		/// </summary>
		public const int PRAYER_UP_LEVEL = 16;

		/// <summary>
		/// グレード倍率
		/// </summary>
		static double[] gradeNums = { 10, 0, 2, 5, 10 };

		/// <summary>
		/// 職員の種類倍率 (コイン, 戦略ポイント)
		/// </summary>
		static double[] staffTypeNums = { 0.1, 0.1 };

		/// <summary>
		/// 指定された増築数のコスト
		/// </summary>
		/// <param name="level"></param>
		/// <param name="grade"></param>
		/// <returns></returns>
		public static double GetLevelUpMaterialNum(int level, int grade)
		{
			// Levels 0 and 1 cost nothing; any level of 1 or below returns 0 before either table
			// or formula is read.
			double val = 0;
			if (level <= 1) return val;

			// Levels 2..15 come from levelUpNums15, which has 16 entries (index 0..15), so this
			// bound keeps the lookup in range. Grade must be 0..4 to index gradeNums.
			if (level <= 15)
			{
				val = levelUpNums15[level] * gradeNums[grade];
			}
			else
			{
				// Above level 15 the multiplier grows by one per 5 levels: level 16 gives (16-6)/5
				// = 2, level 21 gives 3, and it stops at 5 from level 31.
				int bonusPerLv = (level - 5 - 1) / 5;
				if (bonusPerLv > 5) bonusPerLv = 5;

				// Example: level 16, grade 2 gives 43200 * 15 * 2 * 2 = 2,592,000 before the half
				// surcharge below.
				val = 43200 * (level - 1) * gradeNums[grade] * bonusPerLv;
			}

			// Every cost is raised by half of itself, rounded up: 5 becomes 5 + 3 = 8, and 20
			// becomes 30.
			val += Math.Ceiling(val * 0.5);
			return val;
		}

		/// <summary>
		/// 指定された秒数のコイン量
		/// </summary>
		/// <param name="mog"></param>
		/// <param name="level"></param>
		/// <param name="sec"></param>
		/// <param name="isTouchTree"></param>
		/// <returns></returns>
		public static double GetCoin(MapObjectGroup mog, int level, double sec, bool isTouchTree = false)
		{
			// Base output before bonuses. Grade 1 has a multiplier of 0, so a grade 1 group always
			// yields 0 here.
			var resultNum = sec * mog.addCoin * level * gradeNums[mog.grade];
			var tmpNum = resultNum;

			// 木に反応するか
			if (isTouchTree)
			{
				// Every bonus is a share of resultNum, the unbonused base, so the bonuses add up
				// and never compound. With tree, both clocks and the scale the total is 1.7x base.
				tmpNum += resultNum * 0.5;
			}

			// 社 大社の場合は加算
			if (ShrineManager.isShrine(mog.mos[0]))
			{
				// 斎主の時計 +5%
				if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_KANNUSHI, (int)SearchStaffSkill.CommonSkillId.COIN5))
				{
					tmpNum += resultNum * 0.05;
				}
				// 斎主の時計2: 本日のコイン獲得量が +10%
				if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_KANNUSHI, (int)SearchStaffSkill.CommonSkillId.COIN10))
				{
					tmpNum += resultNum * 0.1;
				}

				// 出納の秤: 本日のコイン獲得量が +5%
				if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_MIKO, (int)SearchStaffSkill.CommonSkillId.COIN5))
				{
					tmpNum += resultNum * 0.05;
				}
			}

			// 小判製造機: 増築件数がIの場合、コイン生産量 +30%
			if (level >= COIN_UP_LEVEL && FlagManager.isCoinUp())
			{
				// The +30% is applied after the additive bonuses, so it scales them too; 1.7x
				// becomes 2.21x.
				tmpNum *= 1.30f;
			}


			return tmpNum;
		}

		/// <summary>
		/// 地図の秒数分のコイン量
		/// </summary>
		/// <param name="sec"></param>
		/// <returns></returns>
		public static double GetMapCoin(double sec)
		{
			return Math.Ceiling(sec * MapManager.addCoin);
		}

		/// <summary>
		/// 指定された秒数の倍の戦略ポイント量
		/// </summary>
		/// <returns></returns>
		public static double GetPrayer(MapObjectGroup mog, int level, double sec, bool isTouchTree = false)
		{
			// Unlike GetCoin, the tree bonus changes resultNum in place, so the later +30%
			// multiplies it: 1.5 * 1.3 = 1.95x base.
			var resultNum = sec * mog.addPrayer * level * gradeNums[mog.grade];

			// 木に反応するか
			if (isTouchTree)
			{
				resultNum += resultNum * 0.5;
			}

			// 戦略ポイントスター: 増築件数がIの場合、戦略ポイント生産量 +30%
			if (level >= PRAYER_UP_LEVEL && FlagManager.isPrayerUp())
			{
				resultNum *= 1.30f;
			}

			return resultNum;
		}

		/// <summary>
		/// 地図の秒数倍の戦略ポイント量
		/// </summary>
		/// <param name="sec"></param>
		/// <returns></returns>
		public static double GetMapPrayer(double sec)
		{
			return Math.Ceiling(sec * MapManager.addPrayer);
		}

		/// <summary>
		/// 職員の秒数倍の戦略ポイント量
		/// </summary>
		/// <param name="sm"></param>
		/// <param name="level"></param>
		/// <param name="sec"></param>
		/// <returns></returns>
		public static double GetStaffPrayer(StaffMaster sm, int level, double sec)
		{
			// staffType must be 0 or 1 to index staffTypeNums. Example: level 3 over 100 s gives
			// ceil(100 * 3 * 0.1) = 30.
			return Math.Ceiling(sec * 1.0 * level * staffTypeNums[sm.staffType]);
		}

		/// <summary>
		/// 指定された時間の力量 戦闘狼
		/// </summary>
		/// <param name="mog"></param>
		/// <param name="level"></param>
		/// <param name="isTouchTree"></param>
		/// <returns></returns>
		public static double GetPower(MapObjectGroup mog, int level, bool isTouchTree = false)
		{
			// stone*10 * level
			double val = Math.Floor(1.0 * mog.power * level * gradeNums[mog.grade] * 10);
			// val stays the floored base, so each percentage below is taken from it and not from
			// the running total.
			double resultNum = val;

			// 木に反応するか
			if (isTouchTree)
			{
				resultNum += val * 0.5;
			}

			// 朱色の鳥居の場合は加算 力
			if (ShrineManager.isShrine(mog.mos[0]))
			{
				// 斎主の時計
				if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_KANNUSHI, (int)SearchStaffSkill.CommonSkillId.COIN5))
				{
					resultNum += val * 0.05;
				}
				// 斎主の時計2: 本日のコイン獲得量が +10%
				if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_KANNUSHI, (int)SearchStaffSkill.CommonSkillId.COIN10))
				{
					resultNum += val * 0.1;
				}
				// 出納の秤: 本日のコイン獲得量が +5%
				if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_MIKO, (int)SearchStaffSkill.CommonSkillId.COIN5))
				{
					resultNum += val * 0.05;
				}
				// 職員レベルに応じて力量を加算
				if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_DOG, (int)SearchStaffSkill.ShogunSkillId.POWER5))
				{
					// The staff bonus is flat, not a percentage: staff level * 15 with POWER10,
					// otherwise staff level * 10. A level 4 staff adds 60 or 40.
					var dog = StaffManager.staffs[StaffManager.STAFF_NUMBER_DOG];
					if (StaffManager.isSkillUnlocked(StaffManager.STAFF_NUMBER_DOG, (int)SearchStaffSkill.ShogunSkillId.POWER10))
					{
						resultNum += dog.level * 15;
					}
					else
					{
						resultNum += dog.level * 10;
					}
				}
			}

			return Math.Ceiling(resultNum);
		}

		/// <summary>
		/// 完了までの秒数から即完了に必要なダイヤ数を返す
		/// </summary>
		/// <param name="completeSec"></param>
		/// <returns></returns>
		public static int GetDiamondForComplete(int completeSec)
		{
			// One diamond per started 600 s, with a minimum of 1: 0 s gives 1, 599 s gives 1, 600
			// s gives 2.
			return completeSec / 600 + 1;
		}

		/// <summary>
		/// 現在及び戦場の崩しかかっている「大社山の住人」の
		/// 強さを返す
		/// </summary>
		/// <param name="charaNumber"></param>
		/// <param name="isFront"></param>
		/// <returns></returns>
		public static double GetBeastPower(int charaNumber, bool isFront)
		{
			// charaNumber is not read. The front uses 10% of basePower and any other position 20%,
			// rounded up.
			return Math.Ceiling(isFront ? (MapManager.basePower * 0.1) : (MapManager.basePower * 0.2));
		}

		/// <summary>
		/// 戦場の生命力
		/// </summary>
		/// <param name="level"></param>
		/// <param name="eventNumber"></param>
		/// <returns></returns>
		public static double GetEnemyLife(int level, int eventNumber = 0)
		{
			// The level is normalised first, so enemyLifes49 is indexed with the normalised value;
			// it must not be negative.
			level = BattleManager.GetNormalLevel(level, eventNumber);
			double life = double.MaxValue;
			if (level <= 49)
			{
				life = enemyLifes49[level];
			}
			else
			{
				// Above 49 life is built in blocks of ten. m3 is 19 at 50..59 and rises by 3 per
				// block. Mods 1..4 grow linearly from the block base, and mods 5..9 use the next
				// m2 and m3.
				var mod = level % 10;
				var m2 = level / 10;
				var m3 = 19 + (level / 10 - 5) * 3;
				if (mod == 0)
				{
					// Example: level 50 gives m2 = 5 and m3 = 19, so (75 + 100) * 1.9 * 19 =
					// 6317.5, floored to 6317. The float 1.9f adds tiny drift before the floor.
					life = (75 + 20 * m2) * 1.9f * m3;
				}
				else if (1 <= mod && mod <= 4)
				{
					life = (75 + 20 * m2) * 1.9f * m3 + 38.0 * (m3 * mod / 4.0);
				}
				else if (mod == 5)
				{
					m2++;
					m3++;
					life = (75 + 20 * m2) * 1.9f * m3;
				}
				else
				{
					m2++;
					m3++;
					life = (75 + 20 * m2) * 1.9f * m3 + (75 + 20 * m2) * (mod - 5) / 4.0 * 1.9f;
				}
			}
			return Math.Floor(life);
		}

		/// <summary>
		/// オフラインで放置した場合に貯まるコイン量
		/// </summary>
		/// <param name="sec"></param>
		/// <returns></returns>
		public static double GetAbsenceCoin(double sec)
		{
			// Offline time is capped at 6 hours and earns half the map rate.
			if (sec > MAX_ABSENCE_SEC) sec = MAX_ABSENCE_SEC;
			return Math.Ceiling(sec * MapManager.addCoin / 2);
		}

		/// <summary>
		/// オフラインで放置した場合に貯まる戦略ポイント量
		/// </summary>
		/// <param name="sec"></param>
		/// <returns></returns>
		public static double GetAbsencePrayer(double sec)
		{
			if (sec > MAX_ABSENCE_SEC) sec = MAX_ABSENCE_SEC;
			return Math.Ceiling(sec * MapManager.addPrayer / 2);
		}

		/// <summary>
		/// 毎日貯まる神聖石数
		/// </summary>
		/// <returns></returns>
		public static double GetDailyOrb()
		{
			return DAILY_ORB_NUM;
		}

		/// <summary>
		/// わだつみから入手できるダイヤ
		/// </summary>
		/// <returns></returns>
		public static double GetDailyDiamond()
		{
			return DAILY_DIAMOND_NUM;
		}

		/// <summary>
		/// ホウオウバードからのコイン獲得量
		/// </summary>
		/// <param name="birdType"></param>
		/// <returns></returns>
		public static double GetHoohCoin(int birdType = 0)
		{
			double hoohSec = 0;
			// Every jinjaLv at or below HOOH8 uses 15 min, exactly HOOH9 uses 30 min, and anything
			// above uses 60 min.
			if (BaseInfoManager.jinjaLv <= (int)SearchStaffSkill.JinjaLevelId.HOOH8)
			{
				hoohSec = HOOH_ADD_SEC_8;
			}
			else if (BaseInfoManager.jinjaLv == (int)SearchStaffSkill.JinjaLevelId.HOOH9)
			{
				hoohSec = HOOH_ADD_SEC_9;
			}
			else
			{
				hoohSec = HOOH_ADD_SEC_10;
			}

			var hoohCoin = hoohSec * MapManager.addCoin;

			// birdType 1 gives 75% and 2 gives 125%; any other value leaves the amount unchanged.
			// The 1.3x event multiplier is applied after this step.
			if (birdType == 1) // -25% 
			{
				hoohCoin -= hoohCoin / 4.0f;
			}
			else if (birdType == 2) // +25%
			{
				hoohCoin += hoohCoin / 4.0f;
			}

			// 天照大御神特殊降臨
			if (FlagManager.isHoohUp()) hoohCoin *= 1.3;

			return Math.Ceiling(hoohCoin);
		}

		/// <summary>
		/// ホウオウバードからの戦略ポイント獲得量
		/// </summary>
		/// <param name="birdType"></param>
		/// <returns></returns>
		public static double GetHoohPrayer(int birdType = 0)
		{
			double hoohSec = 0;
			// The tiers match GetHoohCoin, so coin and prayer from the same bird use the same
			// number of seconds.
			if (BaseInfoManager.jinjaLv <= (int)SearchStaffSkill.JinjaLevelId.HOOH8)
			{
				hoohSec = HOOH_ADD_SEC_8;
			}
			else if (BaseInfoManager.jinjaLv == (int)SearchStaffSkill.JinjaLevelId.HOOH9)
			{
				hoohSec = HOOH_ADD_SEC_9;
			}
			else
			{
				hoohSec = HOOH_ADD_SEC_10;
			}

			var hoohPrayer = hoohSec * MapManager.addPrayer;

			if (birdType == 1) // -25% 
			{
				hoohPrayer -= hoohPrayer / 4.0f;
			}
			else if (birdType == 2) // +25%
			{
				hoohPrayer += hoohPrayer / 4.0f;
			}

			// 天照大御神特殊降臨
			if (FlagManager.isHoohUp()) hoohPrayer *= 1.3;

			return Math.Ceiling(hoohPrayer);
		}

		/// <summary>
		/// 石板を5枚溜めてから増築するのに必要な石板数
		/// </summary>
		/// <returns></returns>
		public static double GetLevelUpStoneNum()
		{
			return LEVELUP_STONE_NUM;
		}

		/// <summary>
		/// LevelUpMaterialNums_15
		/// </summary>
		static double[] levelUpNums15 = { 0, 0, 5, 20, 45, 120, 300, 720, 4200, 9600, 64800, 144000, 237600, 345600, 468000, 604800 };


		/// <summary>
		/// 強さ49F 以下の戦場の生命力
		/// </summary>
		static double[] enemyLifes49 = { 75, 75, 75, 150, 225, 380, 665, 997.5, 1140, 1282.5, 1520, 1616, 1680, 1744, 1840, 1955, 1989, 2023, 2065.5, 2150.5, 2346, 2448, 2550, 2652, 2754, 2983.5, 2983.5, 3017.5, 3085.5, 3213, 3442.5, 3578.5, 3680.5, 3816.5, 3952.5, 4185, 4185, 4417.5, 4417.5, 4417.5, 4712, 4864, 5016, 5168, 5320, 5652.5, 5652.5, 5728.5, 5804.5, 5985 };
	}
}
