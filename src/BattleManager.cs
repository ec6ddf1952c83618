/*
 * Runs the battle loop in one static class: the enemy and beast characters, the enemy's life, the
 * life-bar animation and a small screen-state machine all live in static fields. Init must run
 * first; it stores the Main reference and builds one reusable character per enemy and beast kind.
 * Each frame Update either plays the level-up plate animation, waits during the gene display, or
 * drives the battle: spawning an enemy after a countdown, scheduling its removal once its life is
 * zero, then granting the rewards and saving. InitBattleData and InitEnemyLife reset the
 * per-battle and per-enemy values. The staff methods queue each staff member's battle actions at
 * the start of a battle and send them back to their posts afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using KanKikuchi.AudioManager;
using UniRx.Async;

namespace LanreBex
{
    // バトル管理
    public sealed class BattleManager
    {
        // 敵の種類数
        public const int ENEMY_NUM = 3;
        // モンスターの種類数
        public const int BEAST_NUM = 3;

        //------------------------------------
        // キャラクター画像番号
        //------------------------------------
        // 敵キャラクター番号

        // 2章兆獣及び一角に使うキャラクターを登録するまでに使用
        public static int[] enemyCharaNumbers = { NUMBER_NORMAL_ENEMY, NUMBER_BOSS_ENEMY, NUMBER_EVENT_1_ENEMY };

        public const int NUMBER_NORMAL_ENEMY = 17;
        public const int NUMBER_BOSS_ENEMY = 18;
        public const int NUMBER_EVENT_1_ENEMY = 19;
        /// <summary>
        /// Positions in enemys and enemyCharaNumbers, as returned by GetEnemyIndex and passed to
        /// EnterEnemy.
        /// </summary>
        public const int INDEX_NORMAL_ENEMY = 0;
        public const int INDEX_BOSS_ENEMY = 1;
        public const int INDEX_EVENT_1_ENEMY = 2;

       
        // 獣キャラクター番号

        // 2章兆獣及び一角に使うキャラクターを登録するまでに使用
        public static int[] beastCharaNumbers = { NUMBER_SHINBA, NUMBER_SHINTO, NUMBER_KOKUBA };

        public const int NUMBER_SHINBA = 5;
        public const int NUMBER_SHINTO = 7;
        public const int NUMBER_KOKUBA = 8;
        /// <summary>
        /// Positions in beasts and beastCharaNumbers, passed to EnterBeast as beastIndex.
        /// </summary>
        public const int INDEX_SHINBA = 0;
        public const int INDEX_SHINTO = 1;
        public const int INDEX_KOKUBA = 2;

       
        //------------------------------------
        // 敵体力バー 敵体力バーの見栄え
        //------------------------------------
        // 敵体力バー パネルの高さ
        public const int ENEMY_LIFE_BAR_HEIGHT = 16;
        // 左右のバランスをとるためのマージン
        public const int ENEMY_LIFE_BAR_MARGIN = 40;

        // 敵体力バー HPがゼロになる際の幅最小値
        public const int ENEMY_LIFE_BAR_WIDTH_MIN = 22;        
        // 敵体力バー 減る速度
        public const double ENEMY_LIFE_BAR_SPEED = 0.04f;

        // 敵体力バーの幅
        public static int enemyLifeWidth;
        /// <summary>
        /// Full bar width for the current enemy, set by InitEnemyLife; it is the 100% reference in
        /// GetEnemyLifeWidth and sets the per-frame shrink step in Update.
        /// </summary>
        public static int firstEnemyLifeWidth;
        /// <summary>
        /// Width the bar is animating toward; Update shrinks enemyLifeWidth until it reaches this
        /// value.
        /// </summary>
        public static int nextEnemyLifeWidth;

        //------------------------------------
        // 画面状態
        //------------------------------------
        // 0:通常
        public const int STATE_BATTLE = 0;
        // 1:LvUp演出前
        public const int STATE_LVELUP_DISP_START = 1;
        // 2:遺伝子演出前
        public const int STATE_GENE_DISP_START = 2;


        //------------------------------------
        // LvUP演出の見栄え
        //------------------------------------
        // 演出版のスケール 減る速度
        public const float LVELUP_SCALE_SPEED = 0.7f;
        // 演出版のスケール
        public const float LVELUP_SCALE = 3.0f;

        // 演出版の透明度 増える速度
        public const float LVELUP_COLOR_SPEED = 0.06f;

        /// <summary>
        /// Seconds counted down by Update, using dtime, before the next enemy is spawned.
        /// </summary>
        public const float RESTART_WAIT = 3.0f;
        // レベルアップESC演出時間
        public const float LEVELUP_WAIT = 1.1f;
        

        //****************************
        // 色々な管理用変数（確定値）
        //**
        // プレイ可能な速度の範囲
        public static int[] battleSpeeds = { 1, 3, 6, 10 };

        //**
        // 敵討伐回数
        public static int defeatCount = 0;

        // 戦闘中から削除したスタッフ記録
        public static Character[] deletedStaffs = new Character[4];
        /// <summary>
        /// Number of filled entries in deletedStaffs; InitBattleData resets it to zero each battle.
        /// </summary>
        public static int deletedStaffIndex = 0;

        // 敵のレベル
        public static int enemyLevel = int.MaxValue;
        // 敵の体力
        public static double enemyLife = double.MaxValue;
        // 敵の体力 初期値
        public static double firstEnemyLife = double.MaxValue;
        // 画面状態
        public static int state = STATE_BATTLE;
        // 敵到着フラグ
        public static bool isArrive = false;
        // 再出現待ち時間
        public static float restartWait = RESTART_WAIT;
        // LvUp演出時間
        public static float levelUpWait = LEVELUP_WAIT;
        // 繰り返し予約設定済みフラグ 演出中は戦闘復帰してはならないため
        public static bool isWillDeleted = false;

        // 戦闘中のイベント番号
        public static int battleEventNumber = 0;

        // メインクラスの参照（OnTransitionProcess:遷移後に実行する処理、で使用）
        static Main main = null;
        
        // キャラクター
        public static Character[] enemys = new Character[ENEMY_NUM];
        /// <summary>
        /// One Character object per kind, reused for every appearance; they are hidden with
        /// ACTION_DELETED instead of being destroyed.
        /// </summary>
        public static Character[] beasts = new Character[BEAST_NUM];


        //------------------------------------
        // 初期化
        //------------------------------------
        public static void Init(Main main)
        {
            // Kept so that Update and the other static methods can reach the UI objects and speed
            // settings on Main.
            BattleManager.main = main;
            state = BattleManager.STATE_BATTLE;

            // Builds one character per enemy kind, marks it deleted with no time limit and stops
            // it, so it stays hidden until EnterEnemy reuses it.
            for (var i = 0; i < ENEMY_NUM; i++)
            {
                var c = new Character(new Vector3(0, 0, 0), main.coPrefab, enemyCharaNumbers[i], -1, CharacterManager.TYPE_ENEMY, i, 0);
                Action.Set(c, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3());
                CharacterManager.InitChara(c);
                CharacterManager.Stop(c);
                enemys[i] = c;
            }

            // Same setup for the beasts, which EnterBeast later reuses.
            for (var i = 0; i < BEAST_NUM; i++)
            {
                var c = new Character(new Vector3(0, 0, 0), main.coPrefab, beastCharaNumbers[i], -1, CharacterManager.TYPE_BEAST, i, 0);
                Action.Set(c, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3());
                CharacterManager.InitChara(c);
                CharacterManager.Stop(c);
                beasts[i] = c;
            }
        }

        //------------------------------------
        // 更新処理
        //------------------------------------
        public static async UniTask Update(float dtime)
        {
            //// 建物が未設置であれば終了
            if (MapManager.objTypes[0] == MapManager.OBJ_TYPE_NONE)
            {
                // Nothing battle-related runs until the first map object exists.
                return;
            }

            // Level-up plate animation, started at scale 10 and alpha 0 by the reward branch
            // below.
            if (state == STATE_LVELUP_DISP_START)
            {
                //--------------------------------
                // LvUP演出中
                //--------------------------------
                var rt = main.battleLevelUpPlate.GetComponent<RectTransform>();

                // Shrinks by 0.7 per update and clamps at 3, so 10 → 9.3 → … → 3.0 takes about ten
                // frames; the clamp also absorbs float undershoot.
                if (rt.localScale.x != LVELUP_SCALE)
                {
                    rt.localScale -= new Vector3(LVELUP_SCALE_SPEED, LVELUP_SCALE_SPEED, LVELUP_SCALE_SPEED);
                    if (rt.localScale.x < LVELUP_SCALE)
                    {
                        rt.localScale = new Vector3(LVELUP_SCALE, LVELUP_SCALE, LVELUP_SCALE);
                    }
                }

                var bg = main.battleLevelUpPlate.GetComponent<Image>();

                // Alpha grows by 0.06 per update from 0; the step that passes 1 (about the 17th,
                // 0.06 × 17 = 1.02) snaps the plate to opaque white and plays the sound, so the
                // sound plays at the moment of that crossing.
                if (bg.color.a != 1.0f)
                {
                    bg.color += new Color(0, 0, 0, LVELUP_COLOR_SPEED);
                    if (bg.color.a > 1.0f)
                    {
                        bg.color = new Color(1, 1, 1, 1);

                        // SE鳴らす
                        SEManager.Instance.Play(Main.seKeys[7]);
                    }
                }

                // When the level-up wait runs out the screen moves to the gene state and the wait
                // is reset for the next level-up.
                if (levelUpWait <= 0.0f)
                {
                    state = STATE_GENE_DISP_START;
                    levelUpWait = LEVELUP_WAIT;

                    // 演出完了時の処理
                    main.battleLevelUpPlate.SetActive(false);
                    
                    // 遺伝子演出開始
                    var geneDropKind = GeneManager.GetDropKind(BaseInfoManager.geneLevel, battleEventNumber);
                    // The drop kind is computed from the gene level saved in the reward branch and
                    // the battle's event number, then shown in the gene window.
                    GeneWindow.Disp(GeneManager.GetHelp1Str(BaseInfoManager.geneLevel, battleEventNumber), GeneManager.GetHelp2Str(geneDropKind, BaseInfoManager.geneLevel));
                    
                    //BGM切り替え
                    if (Main.preBgmIndex == 1)
                    {
                        // The background music alternates between tracks 1 and 2 on each level-up,
                        // remembering the last choice in preBgmIndex.
                        Main.bgmIndex = 2;
                    }
                    else
                    {
                        Main.bgmIndex = 1;
                    }
                    Main.preBgmIndex = Main.bgmIndex;
                    BGMSwitcher.FadeOut(Main.bgmKeys[Main.bgmIndex], 1.0f);
                }
                else
                {
                    levelUpWait -= dtime;
                }

                // Battle logic is skipped for the whole level-up animation.
                return;
            }
            else if (state == STATE_GENE_DISP_START)
            {
                //--------------------------------
                // 遺伝子演出中
                //--------------------------------
                return;
            }

            // ゲージ減る演出
            if (enemyLifeWidth != nextEnemyLifeWidth)
            {
                // Each frame removes 4% of the full width, for example 520 × 0.04 = 20 pixels, and
                // clamps at the target so the bar never shrinks past it.
                enemyLifeWidth -= (int)(firstEnemyLifeWidth * ENEMY_LIFE_BAR_SPEED);
                if (enemyLifeWidth < nextEnemyLifeWidth)
                {
                    enemyLifeWidth = nextEnemyLifeWidth;
                }
                main.enemyLifeBar.GetComponent<RectTransform>().sizeDelta = new Vector2(enemyLifeWidth, ENEMY_LIFE_BAR_HEIGHT);

                // At zero life GetEnemyLifeWidth returns the minimum width 22, so the bar is
                // hidden once it has shrunk to that width.
                if (enemyLifeWidth == ENEMY_LIFE_BAR_WIDTH_MIN && enemyLife == 0)
                {
                    main.enemyLifeBar.SetActive(false);
                }
            }


            //--------------------------------
            // 戦闘中の操作
            //--------------------------------
            Character enemy = null;
            // Picks the first enemy slot that is not deleted; only one enemy is expected on screen
            // at a time.
            for (var i = 0; i < ENEMY_NUM; i++)
            {
                if (enemys[i].actionType != Action.ACTION_DELETED)
                {
                    enemy = enemys[i];
                    break;
                }
            }

            if (enemy != null)
            {
                // 倒したら消えるようにアクション予約する
                if (enemyLife == 0 && isWillDeleted == false)
                {
                    isWillDeleted = true;
                    // isWillDeleted keeps this from being re-queued every frame: the enemy plays a
                    // 0.8-second damage action and then is deleted. Once it is deleted the enemy
                    // == null branch below takes over.
                    Action.Set(enemy, Action.ACTION_DAMAGE, 0, 0.8f, new Vector3());
                    Action.Reserve(-1, enemy, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3());
                    Action.ChangeAnim(enemy, CharacterManager.ANIM_STOP);

                    BGMManager.Instance.FadeOut(1.0f);
                }
            }
            else if (enemyLife == 0)
            {
                // 戦闘ブロックを戻すタイミングで取り扱いたいこと（lv-up画面 表示直前）
                Debug.Log("レベルアップ！！！！！");
                // The state changes before the awaits below, so later updates go to the level-up
                // branch instead of granting the rewards again.
                state = STATE_LVELUP_DISP_START;

                // 速度等倍にする
                main.gameSpeed = 1;

                // レベルが上がる処理準備
                // 珠の数
                if (battleEventNumber == 0)
                {
                    // A normal battle raises the level by one and then checks unlocks against the
                    // new level; event battles raise their own event level instead.
                    BaseInfoManager.AddLevel(1);

                    // 神物追加判定
                    StorageManager.UnlockByJinjaLevel(BaseInfoManager.jinjaLv);

                    // スタッフ追加判定
                    await StaffManager.UnlockByJinjaLevel(BaseInfoManager.jinjaLv);

                    // The map-2 flag is set only once, when the level reaches the unlock level
                    // exactly.
                    if (BaseInfoManager.jinjaLv == FlagManager.UNLOCK_LEVEL_MAP_2 && FlagManager.flags[FlagManager.FLAG_INDEX_MAP_2] == 0)
                    {
                        FlagManager.flags[FlagManager.FLAG_INDEX_MAP_2] = 1;
                    }
                }
                else
                {
                    // An event win raises that event's level, uses one ticket (the F ticket is
                    // cleared first if present, otherwise one M ticket is taken) and adds 15
                    // stones.
                    FlagManager.AddEventLevel(battleEventNumber, 1);

                    // 敵チケット追加
                    if (FlagManager.GetEventTicketF() > 0)
                    {
                        FlagManager.SetEventTicketF(0);
                    }
                    else if (FlagManager.GetEventTicketM() > 0)
                    {
                        FlagManager.AddEventTicketM(-1);
                    }

                    // マシュマロ追加
                    FlagManager.AddStone(15);
                }

                // 遺伝子情報
                BaseInfoManager.SetGeneLevel((short)enemyLevel);
                // The gene level and the event number are saved here, then read back in the
                // level-up branch when the gene window is built.
                await BaseInfoManager.CheckAndSave();
                FlagManager.SetGeneEventNumber(battleEventNumber);
                FlagManager.CheckAndSaveSync();

                // レベルアップ画面を表示する
                main.battleLevelUpPlate.SetActive(true);
                // Starting values for the shrink-and-fade animation in the STATE_LVELUP_DISP_START
                // branch.
                main.battleLevelUpPlate.GetComponent<RectTransform>().localScale = new Vector3(10, 10, 10);
                main.battleLevelUpPlate.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                main.geneBlockPlate.SetActive(true);
                UiManager.EndParts(UiManager.TYPE_BATTLE_RIGHT_UP_PARTS);
                UiManager.EndParts(UiManager.TYPE_BATTLE_RIGHT_PARTS);   
            }
            else if (isArrive == true)
            {
                // 戦闘未完了のまま帰宅中
                // 速度等倍にする
                main.gameSpeed = 1;

                // The defeat message cycles through three texts: defeatCount 0, 1, 2 use offsets
                // 0, 1, 2, and 3 wraps back to 0.
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_DEFEAT_1 + (defeatCount % 3)),
                                   TextManager.Get(TextManager.INDEX_OK),
                                   MessageWindow.OnClickOkBtn);
                defeatCount++;

                // 引き分けはないので、負け確定
                main.EndBattleMode();
                // Arrival without a win counts as a loss; battle mode ends and normal mode starts.
                main.StartNormalMode();
            }
            else if (restartWait <= 0.0f)
            {
                // 戦闘準備OK
                restartWait = RESTART_WAIT;

                // 戦闘開始時に毎回発動
                InitEnemyLife(enemyLevel, battleEventNumber);
                // Each new enemy gets fresh life and bar widths before it is placed on the map.
                EnterEnemy(GetEnemyIndex(enemyLevel, battleEventNumber));
            }
            else
            {
                // 敵出現準備
                restartWait -= dtime;
            }
        }

        // 敵の種類を選出
        public static int GetEnemyIndex(int level, int eventNumber = 0)
        {
            // Event 1 always uses the event enemy; any other event number falls through to the
            // level rules.
            if (eventNumber > 0)
            {
                if (eventNumber == 1)
                {
                    return INDEX_EVENT_1_ENEMY;
                }
            }

            // Below level 10 only levels 4 and 7 are bosses; from 10 every multiple of 5 is (10
            // and 15 are bosses, 12 is normal).
            if (level < 10)
            {
                if (level == 4 || level == 7)
                {
                    return INDEX_BOSS_ENEMY;
                }
            }
            else
            {
                if (level % 5 == 0)
                {
                    return INDEX_BOSS_ENEMY;
                }
            }

            return INDEX_NORMAL_ENEMY;
        }

        // 敵キャラを出現させる
        public static void EnterEnemy(int enemyIndex)
        {
            //--------------------------------
            // 出現場所を設定
            //--------------------------------
            var enterPosition = Main.MapToGame((int)EnterManager.mapPos.x, (int)EnterManager.mapPos.y, (int)EnterManager.mapPos.z);

            //--------------------------------
            // アクション設定
            //--------------------------------
            var chara = enemys[enemyIndex];

            // Sets the sprite to half brightness on all three colour channels.
            chara.spriteColor = 0.5f;
            CharacterManager.ChangeCharaColor(chara, chara.spriteColor, chara.spriteColor, chara.spriteColor);

            chara.clearEventMapIndexs();

            Action._SetPos(chara, enterPosition.x, enterPosition.y, enterPosition.z, CharacterManager.LAYER_CHARACTER_PLACE);
            // The enemy creeps from the entry point toward the shrine route, then stops for 1.5
            // seconds and is deleted. Update treats that deletion as the enemy having arrived or
            // died.
            Action.Set(chara, Action.ACTION_CREEP, EnterManager.direction, 0.0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_CREEP, RouteManager.TYPE_SHRINE);

            // (d + 2) & 3 turns a four-way direction to its opposite, for example 1 → 3 and 3 → 1,
            // so the enemy faces against the shrine's direction.
            Action.Reserve(-1, chara, Action.ACTION_STOP, (MapManager.objDirections[MapManager.shrineIndex] + 2) & 3, 1.5F, new Vector3());
            Action.Reserve(-1, chara, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3());
            Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);

            CharacterManager.Start(chara);
        }

        // 敵キャラを消す
        public static void DeleteEnemyAll()
        {
            // Only visible enemies are reset to deleted; already deleted ones are left as they
            // are.
            for (var i = 0; i < ENEMY_NUM; i++)
            {
                if (enemys[i].actionType != Action.ACTION_DELETED)
                {
                    var chara = enemys[i];
                    Action.Set(chara, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3());
                    Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);
                }
            }
        }

        // 獣キャラを出現させる
        public static void EnterBeast(int beastIndex, int summonerNumber, int x, int y, int z, int direction)
        {
            //--------------------------------
            // 出現場所を設定
            //--------------------------------
            var enterPosition = Main.MapToGame(x, y, z);

            //--------------------------------
            // アクション設定
            //--------------------------------
            var chara = beasts[beastIndex];

            chara.spriteColor = 0.5f;
            CharacterManager.ChangeCharaColor(chara, chara.spriteColor, chara.spriteColor, chara.spriteColor);

            chara.clearEventMapIndexs();
            // The summoner's number is stored as the beast's only event map index, replacing any
            // earlier ones.
            chara.SetEventMapIndex(summonerNumber);

            Action._SetPos(chara, enterPosition.x, enterPosition.y, enterPosition.z, CharacterManager.LAYER_CHARACTER_PLACE);
            // Unlike enemies, a beast flies with no queued end; DeleteBeastAll is the method here
            // that hides it again.
            Action.Set(chara, Action.ACTION_FLY, direction, 0.0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_BEAST_FLY, -1);
            Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);

            CharacterManager.Start(chara);
        }


        // 獣キャラを消す
        public static void DeleteBeastAll()
        {
            // Only beasts still on screen are changed.
            for (var i = 0; i < BEAST_NUM; i++)
            {
                if (beasts[i].actionType != Action.ACTION_DELETED)
                {
                    var chara = beasts[i];
                    Action.Set(chara, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3());
                    Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);
                }
            }
        }

        //------------------------------------
        // 戦闘関連での変数を初期化
        //------------------------------------
        public static void InitBattleData(int eventNumber)
        {
            // Resets per-battle values only; enemy life and bar widths are set per enemy by
            // InitEnemyLife.
            deletedStaffIndex = 0;
            state = BattleManager.STATE_BATTLE;
            isArrive = false;
            isWillDeleted = false;
            restartWait = RESTART_WAIT;
            levelUpWait = LEVELUP_WAIT;
            battleEventNumber = eventNumber;
        }

        //------------------------------------
        // 敵体力を初期化
        //------------------------------------
        public static void InitEnemyLife(int level, int eventNumber = 0)
        {
            // Stores the level so that Update can later save it as the gene level and pick the
            // enemy kind.
            enemyLevel = level;
            firstEnemyLife = MaterialManager.GetEnemyLife(enemyLevel, eventNumber);
            enemyLife = firstEnemyLife;
            UiManager.SetEnemyLifeNum(enemyLife);

            // 敵HPバー表示
            main.enemyLifeBar.SetActive(true);

            // 敵体力バー初期化
            var rt = main.enemyLifeBar.GetComponent<RectTransform>();
            // Bar width is the screen width in UI units minus the side margins and 40 on each
            // side; for example 1280 / 2 = 640, minus 20 + 20 = 600, minus 80 = 520.
            firstEnemyLifeWidth = (int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR) - ENEMY_LIFE_BAR_MARGIN * 2;
            // All three widths start equal, so Update does no shrink animation until the target
            // width changes.
            nextEnemyLifeWidth = firstEnemyLifeWidth;
            enemyLifeWidth = firstEnemyLifeWidth;
            rt.sizeDelta = new Vector2(enemyLifeWidth, ENEMY_LIFE_BAR_HEIGHT);
        }

        // 敵体力バーの新しい幅を計算
        public static int GetEnemyLifeWidth()
        {
            // Width scales with remaining life: 520 × 30 / 100 = 156. With 2 of 100 life it gives
            // 10, which is raised to the minimum of 22.
            int width = (int)Math.Floor(firstEnemyLifeWidth * enemyLife / firstEnemyLife);

            if (width < ENEMY_LIFE_BAR_WIDTH_MIN)
            {
                width = ENEMY_LIFE_BAR_WIDTH_MIN;
            }

            return width;
        }

        //------------------------------------
        // 戦闘中に削除したスタッフの判定
        //------------------------------------
        // 戦闘中に削除したスタッフとして登録
        public static void SetDeletedStaff(Character c)
        {
            // 登録済みならば何もしない
            for (var i = 0; i < deletedStaffIndex; i++)
            {
                // Staff members are matched by number, so the same member is registered once.
                if (deletedStaffs[i].number == c.number)
                {
                    return;
                }
            }

            // Appends at the current count in the fixed four-slot array.
            deletedStaffs[deletedStaffIndex] = c;
            deletedStaffIndex++;
        }

        // 戦闘中に削除したスタッフの判定
        public static bool isDeletedStaff(Character c)
        {
            // Searches only the entries registered in this battle.
            for (var i = 0; i < deletedStaffIndex; i++)
            {
                if (deletedStaffs[i].number == c.number)
                {
                    return true;
                }
            }

            return false;
        }

        //------------------------------------
        // スタッフの戦闘アクションのセット
        //------------------------------------
        public static void StartStaffToBattle()
        {
            // Only staff members still on the map get battle actions; deleted ones are skipped.
            foreach (var c in CharacterManager.characters.Values)
            {
                if (c.charaType == CharacterManager.TYPE_STAFF)
                {
                    if (c.actionType != Action.ACTION_DELETED)
                    {
                        c.clearEventMapIndexs();

                        var x = MapManager.xs[c.oi];
                        var y = MapManager.ys[c.oi];
                        var z = MapManager.zs[c.oi];

                        if (c.gamePos.x != x ||
                            c.gamePos.y != y ||
                            c.gamePos.z != z)
                        {
                            // The staff member is moved back to its assigned object's map cell
                            // only if it is elsewhere.
                            Action._SetPos(c, x, y, z, CharacterManager.LAYER_CHARACTER_PLACE);
                        }

                        c.direction = MapManager.objDirections[c.oi];

                        // Each skill's val2 is a cumulative time from battle start, so each
                        // countdown lasts the gap since the previous skill; val2 values 2, 5, 9
                        // give countdowns of 2, 3 and 4 seconds.
                        var sms = StaffManager.GetBattleSkill(StaffManager.staffs[c.detailNo]);
                        if (sms.Count > 0)
                        {
                            // 最初はWORKでスタートし、予約が入っていた場合は、次回に、
                            // という調整を今後するかも知れないが、そうするとすべて終了後に遊び時間が生まれてしまうか
                            var battleStartWait = 0.0f;
                            for (var idx = 0; idx < sms.Count; idx++)
                            {
                                var sm = sms[idx];
                                var battleWait = (float)sm.val2;
                                if (idx == 0)
                                {
                                    // 最初の動作はWORKから入る
                                    Action.Set(c, Action.ACTION_COUNTDOWN, c.direction, battleWait - battleStartWait, new Vector3(), 0, -1, null, null, 0, 0, sm);
                                }
                                else
                                {
                                    // ２つ目以降はWORK決め打ち
                                    Action.Reserve(-1, c, Action.ACTION_COUNTDOWN, c.direction, battleWait - battleStartWait, new Vector3(), 0, -1, null, null, 0, 0, sm);
                                }
                                battleStartWait = battleWait;
                            }

                            // 最終はVICTORYへ向かう
                            Action.Reserve(-1, c, Action.ACTION_UNIQUE, c.direction, Action.UNIQUE_TIME, new Vector3(), 0, -1, null, null, 0, 0, null);
                        }
                        else
                        {
                            // A staff member without battle skills goes straight to the victory
                            // action.
                            Action.Set(c, Action.ACTION_UNIQUE, c.direction, Action.UNIQUE_TIME, new Vector3());
                        }
                        // A stop follows the victory action, as in ReturnStaffFromBattle, so the
                        // step past it finds an action.
                        Action.Reserve(-1, c, Action.ACTION_STOP, 0, float.MaxValue, new Vector3());

                        // The stop animation is set once after all actions are queued.
                        Action.ChangeAnim(c, CharacterManager.ANIM_STOP);
                    }
                }
            }
        }

        /// <summary>
        /// Sends every staff member, deleted or not, to its object's map cell, turns it to the
        /// object's direction and queues the victory action followed by an indefinite stop.
        /// </summary>
        public static void ReturnStaffFromBattle()
        {
            foreach (var c in CharacterManager.characters.Values)
            {
                if (c.charaType == CharacterManager.TYPE_STAFF)
                {
                    var x = MapManager.xs[c.oi];
                    var y = MapManager.ys[c.oi];
                    var z = MapManager.zs[c.oi];

                    if (c.gamePos.x != x ||
                        c.gamePos.y != y ||
                        c.gamePos.z != z)
                    {
                        Action._SetPos(c, x, y, z, CharacterManager.LAYER_CHARACTER_PLACE);
                    }

                    Action.Set(c, Action.ACTION_UNIQUE, MapManager.objDirections[c.oi], Action.UNIQUE_TIME, new Vector3());
                    Action.Reserve(-1, c, Action.ACTION_STOP, 0, float.MaxValue, new Vector3());
                    Action.ChangeAnim(c, CharacterManager.ANIM_STOP);
                }
            }
        }

        //------------------------------------
        // 戦闘速度設定
        //------------------------------------
        public static void SetBattleSpeed(int bsi)
        {
            // An out-of-range index falls back to index 0, speed 1.
            if (bsi < 0 || battleSpeeds.Length <= bsi)
            {
                bsi = 0;
            }

            FlagManager.SetBattleSpeedIndex(bsi);
            FlagManager.CheckAndSaveSync();

            main.battleSpeed = battleSpeeds[bsi];
            // The button shows the multiplier, for example "X3".
            main.speedBtnText.text = "X" + main.battleSpeed;

            // 戦闘中であれば、その場で切り替える
            if (main.currentMode == Main.BATTLE_MODE)
            {
                // Outside battle mode the new speed is only stored; the game speed itself stays as
                // it is.
                main.gameSpeed = main.battleSpeed;
            }
        }

        //------------------------------------
        // イベント出現の場合は、敵レベルを変える
        //------------------------------------
        public static int GetNormalLevel(int level, int eventNumber)
        {
            if (eventNumber > 0)
            {
                if (eventNumber == 1)
                {
                    // Event 1 quadruples the level (5 becomes 20); other event numbers keep it
                    // unchanged.
                    level = level * 4;
                }
            }

            return level;
        }
    }
}
