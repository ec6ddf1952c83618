/*
 * Main is the scene's root behaviour. Start runs a fixed startup order: master data, save data
 * read through Load (which resets and re-saves on failure), sprites, windows, managers, then the
 * map. It then sets isStarted, and only after that do Update, the pause handler and the quit
 * handler act. Each frame, Update handles input, steps the simulation gameSpeed times and ticks
 * every window once. The map is the flat mapChips array indexed by GetMci, and every cell of a
 * placed object holds a chip with its offset inside the object, so any cell leads back to the
 * object's origin. Saving happens through SaveAllSync on pause and quit, and the absence payout
 * runs at startup and on resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;
using KanKikuchi.AudioManager;

namespace LanreBex {
    /// <summary>
    /// The scene's root behaviour: holds the scene references the windows and managers use, the
    /// game state they share, and the mode switches.
    /// </summary>
    public class Main : MonoBehaviour {
        //--------定数
        /// <summary>広告視聴状態: なし / スキップ / 視聴完了 (adMovieState)</summary>
        public const int AD_STATE_NONE = 0;
        /// <summary>
        /// The ad callbacks in UserChoseToWatchAd write SKIP or SUCCESS here, and the windows
        /// ticked in Update read the value afterwards.
        /// </summary>
        public const int AD_STATE_SKIP = 2;
        public const int AD_STATE_SUCCESS = 3;

        /// <summary>戦闘モード (currentMode)</summary>
        public const int BATTLE_MODE = 9;

        /// <summary>
        /// PutMapObject's putMode when an object already on the map is moved; a new placement
        /// passes 0.
        /// </summary>
        public const int PUT_MOVING = 1;

        //--------static
        /// <summary>Ad result mailbox read by the windows' Update (AD_STATE_*).</summary>
        public static int adMovieState = AD_STATE_NONE;

        /// <summary>BGM in play: 1 and 2 alternate as normal tracks, 3 is the battle track.</summary>
        public static int bgmIndex = 1;
        public static int preBgmIndex = 1;

        /// <summary>BGM keys by bgmIndex.</summary>
        public static string[] bgmKeys = {
            "bgm_none",
            "bgm_normal1",
            "bgm_normal2",
            "bgm_battle",
        };

        /// <summary>SE keys by the indexes the callers use.</summary>
        public static string[] seKeys = {
            "se_none",
            "se_click",
            "se_coin",
            "se_prayer",
            "se_hit",
            "se_work_done",
            "se_reward",
            "se_battle_levelup",
        };

        //--------シーン参照
        //----AbsenceWindow
        public GameObject absenceBtn1;
        public GameObject absenceBtn2;
        public GameObject absenceBtn3;
        public GameObject absencePlate;
        public GameObject absencePreParts;
        public GameObject absenceResultParts;
        public Text absenceBtn1Text;
        public Text absenceBtn2Text;
        public Text absenceBtn3Text;
        public Text absenceText1;
        public Text absenceText2;

        //----BattleManager
        public GameObject battleLevelUpPlate;
        public GameObject enemyLifeBar;
        public GameObject geneBlockPlate;
        public Text speedBtnText;

        //----BuildingWindow
        public GameObject buildingPlate;
        public GameObject buildingBlockPlate;

        //----ConfigWindow
        public GameObject configPlate;
        public GameObject configBlockPlate;
        public GameObject configSubBtn1;
        public GameObject configSubBtn2;
        public GameObject configSubBtn3;
        public GameObject configSubBtn4;
        public GameObject configSubBtn5;
        public GameObject configMapBtn1;
        public GameObject configMapBtn2;
        public GameObject configInitMapBtn1;
        public GameObject configInitMapBtn2;
        public GameObject configPolicyBtn;
        public GameObject configShopBtn;
        public Text configSubBtn1Text;
        public Text configSubBtn2Text;
        public Text configSubBtn3Text;
        public Text configSubBtn4Text;
        public Text configSubBtn5Text;
        public Text configMapBtn1Text;
        public Text configMapBtn2Text;
        public Text configMapBtn1Title;
        public Text configMapBtn2Title;
        public Text configInitMapBtn1Text;
        public Text configInitMapBtn2Text;
        public Text configPolicyBtnText;
        public Text configShopBtnText;
        public Text configPowerText;
        public Text configCoinText;
        public Text configPrayerText;
        public Text configTitleVersionText;

        //----ConfigEtcWindow
        public GameObject configEtcPlate;
        public GameObject configEtcBlockPlate;
        public GameObject configEtcSubBtn1;
        public GameObject configEtcSubBtn2;
        public GameObject configEtcSubBtn3;
        public GameObject configEtcSubBtn4;
        public GameObject configEtcSubBtn5;
        public GameObject configEtcSubBtn6;
        public GameObject configEtcLangBtn1;
        public GameObject configEtcLangBtn2;
        public GameObject configEtcLangBtn6;
        public Text configEtcSubBtn1Text;
        public Text configEtcSubBtn2Text;
        public Text configEtcSubBtn3Text;
        public Text configEtcSubBtn4Text;
        public Text configEtcSubBtn5Text;
        public Text configEtcSubBtn6Text;

        //----ConfigSoundWindow
        public GameObject configSoundPlate;
        public GameObject configSoundBlockPlate;
        public GameObject configBgmDecBtn;
        public GameObject configBgmIncBtn;
        public GameObject configSeDecBtn;
        public GameObject configSeIncBtn;
        public Text configBgmText;
        public Text configBgmNumText;
        public Text configSeText;
        public Text configSeNumText;

        //----ConfigSpeedWindow
        public GameObject configSpeedPlate;
        public GameObject configSpeedBlockPlate;
        public GameObject configSpeedSubBtn1;
        public GameObject configSpeedSubBtn2;
        public GameObject configSpeedSubBtn3;
        public GameObject configSpeedSubBtn4;
        public Text configSpeedSubBtn1Text;
        public Text configSpeedSubBtn2Text;
        public Text configSpeedSubBtn3Text;

        //----CreditWindow
        public GameObject creditParts;
        public GameObject creditView;
        public GameObject creditViewBack;
        public GameObject creditBlockPlate;

        //----DailyWindow
        public GameObject dailyPlate;
        public GameObject dailyBtn;
        public GameObject newBtn;
        public Text dailyBtnText;
        public Text dailyText1;
        public Text dailyText2;

        //----EtcWindow
        public GameObject etcPlate;
        public GameObject etcBlockPlate;

        //----EventSelectWindow
        public GameObject eventSelectPlate;
        public GameObject eventSelectBlockPlate;
        public GameObject eventSelectBtn1;
        public GameObject eventSelectBtn2;
        public Text eventSelectBtn1Text;
        public Text eventSelectBtn2Text;
        public Text eventSelectText1;
        public Text eventSelectText2;

        //----GeneWindow
        public GameObject genePlate;
        public GameObject geneBtn1;
        public GameObject geneBtn2;
        public GameObject geneBtn3;
        public GameObject geneBtn4;
        public GameObject geneCenterPreParts;
        public GameObject geneBottomPreParts;
        public GameObject geneBottomResultParts;
        public GameObject geneEffect1;
        public GameObject geneResult;
        public GameObject flashPlate;
        public Text geneBtn1Text;
        public Text geneBtn2Text;
        public Text geneBtn3Text;
        public Text geneBtn4Text;
        public Text geneCenterText;
        public Text geneHelp1Text;
        public Text geneHelp2Text;

        //----HoohWindow
        public GameObject hoohPlate;
        public GameObject hoohBtn1;
        public GameObject hoohBtn2;
        public GameObject hoohBtn3;
        public GameObject hoohPreParts;
        public GameObject hoohResultParts;
        public Text hoohBtn1Text;
        public Text hoohBtn2Text;
        public Text hoohBtn3Text;
        public Text hoohText1;
        public Text hoohText2;

        //----MessageWindow
        public GameObject messagePlate;
        public GameObject messageBtn1;
        public GameObject messageBtn2;
        public GameObject messageRscIcon;
        public Text messageBtn1Text;
        public Text messageBtn2Text;
        public Text messageText;

        //----SavePlate
        public GameObject savePlate;
        public Text saveText;

        //----SmallWindow (smallPlateText carries a Text component)
        public GameObject smallPlate;
        public GameObject smallBlockPlate;
        public GameObject smallPlateText;

        //----ShopManager (oddsBtnText and restoreBtnText carry a Text component)
        public GameObject shopParts;
        public GameObject shopView;
        public GameObject shopViewBack;
        public GameObject shopBlockPlate;
        public GameObject oddsBtn;
        public GameObject restoreBtn;
        public GameObject oddsBtnText;
        public GameObject restoreBtnText;

        //----StaffManager, StaffWindow
        public GameObject staffListParts;
        public GameObject staffListView;
        public GameObject staffListViewBack;
        public GameObject staffListBlockPlate;
        public GameObject staffPlate;
        public GameObject staffBlockPlate;

        //----StorageManager
        public GameObject storageParts;
        public GameObject storageTab0;
        public GameObject storageTab1;
        public GameObject storageTab2;
        public GameObject storageTab3;
        public GameObject storageTab4;
        public GameObject storageView0;
        public GameObject storageView1;
        public GameObject storageView2;
        public GameObject storageView3;
        public GameObject storageView4;
        public GameObject storageViewBack;

        //----TutorialManager
        public GameObject tutorialArrow1;
        public GameObject tutorialArrow2;
        public GameObject tutorialArrow3;
        public GameObject tutorialArrow4;

        //----UiManager (parts in TYPE_*_PARTS order 0..9)
        public GameObject canvas;
        public GameObject statusParts;
        public GameObject leftParts;
        public GameObject rightParts;
        public GameObject editRightUpParts;
        public GameObject editLeftParts;
        public GameObject editRightParts;
        public GameObject editOpParts;
        public GameObject centerParts;
        public GameObject battleRightUpParts;
        public GameObject battleRightParts;
        //--数字の親
        public GameObject levelPanel;
        public GameObject powerPanel;
        public GameObject coinPanel;
        public GameObject prayerPanel;
        public GameObject orbPanel;
        public GameObject diamondPanel;
        public GameObject hammerPanel;
        public GameObject maxPanel;
        public GameObject opLevelPanel;
        public GameObject stonePanel;
        //--アイコン
        public GameObject levelUpTypeIcon;
        public GameObject levelUpMaxIcon;
        public GameObject editDeleteBtnIcon;
        public GameObject waterBtnIcon;

        //----編集・マップ
        /// <summary>Edit cursor (a rect with a SpriteRenderer).</summary>
        public GameObject rectc;
        /// <summary>
        /// This is an orthographic camera. CheckInput sets its orthographicSize from pixelsPerUnit
        /// and moves it on drags, and SaveAllSync and OnClickMapNumber store its x and y together
        /// with the map.
        /// </summary>
        public Camera mainCamera;

        //----共用
        public GameObject blockPlate;

        //----Prefab
        public GameObject coPrefab;
        /// <summary>
        /// PutMapObject instantiates this prefab for every chip that has its own image and sets the
        /// sprite through GetComponent&lt;SpriteRenderer&gt;, so the prefab must carry a
        /// SpriteRenderer.
        /// </summary>
        public GameObject moPrefab;
        public GameObject rectPrefab;
        public GameObject iconPrefab;
        public GameObject numberPrefab;
        public GameObject selectorPrefab;
        public GameObject uioPrefab;
        public GameObject cmnPlate1Prefab;
        public GameObject cmnPlate3Prefab;
        public GameObject cmnPlate4Prefab;
        public GameObject cmnPlate5Prefab;
        public GameObject cmnPlate6Prefab;
        public GameObject plateTextPrefab;
        public GameObject plateTextLPrefab;
        public GameObject shopBtnPrefab;
        public GameObject shopPlate1Prefab;
        public GameObject shopPlate2Prefab;
        public GameObject staffListBtn1Prefab;
        public GameObject staffListBtn2Prefab;
        public GameObject staffListPlatePrefab;
        public GameObject platePrefab;

        //--------状態
        /// <summary>0 normal, 6 edit, 7 storage, BATTLE_MODE, MainMode.staff.</summary>
        public int currentMode = 0;
        /// <summary>0 put, 1 delete.</summary>
        public int currentDrawMode = 0;
        /// <summary>x + y*32 + z*1024; -1 for none.</summary>
        public int selectedMapChipIndex = -1;
        /// <summary>
        /// TapEdit puts this object in put mode; while it is null, a put-mode tap only selects the
        /// cell.
        /// </summary>
        public MapObject selectedMapObject = null;
        public int selectedMapObjectAnim = 0;
        /// <summary>Non-null while the object being put comes from storage.</summary>
        public StorageInfo selectedStorageInfo = null;
        /// <summary>
        /// TapNormal sets this, and every Start*Mode method and OnClickMapNumber clear it.
        /// DispTapLevel reads it without a null check, so it runs only after TapNormal has found
        /// something.
        /// </summary>
        public TapObjectInfo tapObjectInfo = null;
        /// <summary>One chip per cell, indexed by GetMci.</summary>
        public MapChip[] mapChips = new MapChip[MapManager.X_SIZE * MapManager.Y_SIZE * MapManager.Z_SIZE];
        /// <summary>Edit layer.</summary>
        public int baseZ = 1;
        /// <summary>Game seconds.</summary>
        public double ssTime = 0;
        /// <summary>
        /// This is the number of simulation steps Update runs per frame. StartBattleMode sets it to
        /// battleSpeed and EndBattleMode puts it back to 1.
        /// </summary>
        public int gameSpeed = 1;
        /// <summary>
        /// Start reads this from BattleManager.battleSpeeds using the saved index, and
        /// StartBattleMode copies it into gameSpeed.
        /// </summary>
        public int battleSpeed = 1;
        /// <summary>
        /// TapEdit sets this after each put from storage, and nothing in this class clears it.
        /// </summary>
        public bool isTutorialPutDone = false;
        /// <summary>Level and max level of the building about to be put from storage (InitPutLevel).</summary>
        public int putLevel = 1;
        public int putMaxLevel = Grade.DEFAULT_MAX_LEVEL;
        /// <summary>Screen pixels per world unit (a pinch changes it).</summary>
        public float pixelsPerUnit = 100f;
        /// <summary>UI sprites: "mainicon"+n, "numS"+k.</summary>
        public Dictionary<string, Sprite> rscSprites = new Dictionary<string, Sprite>();
        /// <summary>Map sprites: "type_num_dir_anim_x_y_z".</summary>
        public Dictionary<string, Sprite> mapSprites = new Dictionary<string, Sprite>();


        //--------Unity
        async UniTask Start() {
            //----マスター
            Grade.Init();
            // MapObjects' static constructor fills every group's mos[], which windows read.
            if (MapObjects.mapObjects == null) return;
            RouteManager.Init();
            StorageStackManager.Init();
            InputManager.Init();

            //----セーブデータ (a checksum failure is handled as the loaders handle two unreadable files)
            await Load(FlagManager.LoadFromLocal, FlagManager.Clear, FlagManager.SaveToLocal);
            // The flags are loaded first because the text language is read from them.
            TextManager.Init(FlagManager.GetLang());
            // No clear step is passed here, so a failed load only re-saves whatever
            // BaseInfoManager already holds.
            await Load(BaseInfoManager.LoadFromLocal, null, BaseInfoManager.SaveToLocal);
            await Load(TimeManager.LoadFromLocal, TimeManager.Clear, TimeManager.SaveToLocal);

            //----スプライト
            LoadSprites();
            // The sprites are loaded before the map is built, because PutMapObject reads
            // mapSprites with the indexer and would throw on a missing key.
            AnimationManager.SetSprites(mapSprites);

            //----UI
            UiManager.Init(this);
            // This reads the saved battle speed index, so it needs FlagManager loaded above.
            battleSpeed = BattleManager.battleSpeeds[FlagManager.GetBattleSpeedIndex()];
            UiManager.InitUiParts();
            // Every window and listener is handed this Main here. Update does nothing until
            // isStarted is set, so no window ticks before its Init has run.
            AbsenceWindow.Init(this);
            BuildingWindow.Init(this);
            BuildingBlockPlateListener.Init(this);
            ConfigWindow.Init(this);
            ConfigEtcWindow.Init(this);
            ConfigSoundWindow.Init(this);
            ConfigSpeedWindow.Init(this);
            CreditWindow.Init(this);
            DailyWindow.Init(this);
            EtcWindow.Init(this);
            EtcBlockPlateListener.Init(this);
            EventSelectWindow.Init(this);
            EventSelectBlockPlateListener.Init(this);
            GeneWindow.Init(this);
            HoohWindow.Init(this);
            MessageWindow.Init(this);
            SavePlate.Init(this);
            SmallWindow.Init(this);
            SmallBlockPlateListener.Init(this);
            StaffWindow.Init(this);
            Terminate.Init(this);

            //----倉庫・境内社・ショップ・作業者・建物
            await StorageInfoManager.Init();
            await StorageManager.Init(this);
            await StaffManager.Init(this);
            await ShopManager.Init(this);
            WorkerManager.Init(this);
            await Load(WorkerManager.LoadFromLocal, WorkerManager.Clear, WorkerManager.SaveToLocal);
            PutBuildingManager.Init(this);
            // The map number is captured once, so the three lambdas load, clear and save the same
            // map.
            int map = BaseInfoManager.mapNumber;
            // The buildings of the current map load before its chips; chips refer to buildings by
            // pbi, which DispTapLevel looks up in putBuildings.
            await Load(() => PutBuildingManager.LoadFromLocal(map), () => PutBuildingManager.Clear(map), () => PutBuildingManager.SaveToLocal(map));

            //----マップ
            LabelManager.Init(this);
            BattleManager.Init(this);
            WorshiperManager.Init(this);
            OverlapCharacterManager.Init(this);
            ShrineManager.Init(this);
            SuijinkyoManager.Init(this);
            EnterManager.Init(this);
            SanpoManager.Init(this);
            MapManager.Init(this);
            // The cursor rects are built on the edit layer baseZ, which starts at 1.
            await MapRect.Init(this, baseZ);
            WaterManager.Clear();   // the water is not saved: it starts off
            // This fills mapChips for the saved map number, once every manager above has been
            // initialised.
            await MapManager.LoadMapFromLocal(mapChips, BaseInfoManager.mapNumber);
            // The scene holds the tutorial arrows hidden; TutorialManager.Init shows the step's one.
            tutorialArrow1.SetActive(false);
            tutorialArrow2.SetActive(false);
            tutorialArrow3.SetActive(false);
            tutorialArrow4.SetActive(false);
            TutorialManager.Init(this);

            //----音量、数字
            BGMManager.Instance.ChangeBaseVolume(1f * (FlagManager.MAX_VOLUME - FlagManager.GetBgmVol()) / FlagManager.MAX_VOLUME);
            SEManager.Instance.ChangeBaseVolume(1f * (FlagManager.MAX_VOLUME - FlagManager.GetSeVol()) / FlagManager.MAX_VOLUME);
            // Each setter is called with the value it already holds, so the loaded counts are
            // applied to the status numbers.
            BaseInfoManager.SetLevel(BaseInfoManager.jinjaLv);
            BaseInfoManager.SetCoin(BaseInfoManager.coin);
            BaseInfoManager.SetPrayer(BaseInfoManager.prayer);
            BaseInfoManager.SetOrb(BaseInfoManager.orb);
            BaseInfoManager.SetDiamond(BaseInfoManager.diamond);
            // The worker count comes from WorkerManager, loaded above, not from BaseInfoManager.
            BaseInfoManager.SetWorker(WorkerManager.GetWorkerNum());
            BaseInfoManager.SetWorkerMax(BaseInfoManager.workerMax);

            // Normal mode shows the status, left and right parts, and ends any other part that is
            // shown.
            StartNormalMode();
            // This starts the track named by bgmIndex.
            BGMManager.Instance.Play(bgmKeys[bgmIndex], 1f, 0f, 1f, true, false);
            // From here on, Update, OnApplicationPause and OnApplicationQuit act; before this they
            // return at once, so a half-loaded state is never saved.
            isStarted = true;
            // The absence payout comes last, after every count it changes has been loaded and
            // drawn.
            await PayAbsence();
        }

        /// <summary>
        /// The time away (since BaseInfoManager.lastTime, a minute or more) pays through the absence
        /// window; lastTime is then now.
        /// </summary>
        async UniTask PayAbsence() {
            // This is the elapsed real time in UTC seconds. For example, two hours away gives
            // 7200, which passes the 60-second threshold.
            double sec = (DateTime.UtcNow - BaseInfoManager.lastTime).TotalSeconds;
            // Under a minute no window is shown, but lastTime is still reset below, so short gaps
            // do not add up over several resumes.
            if (sec >= 60) {
                AbsenceWindow.Disp(MaterialManager.GetAbsenceCoin(sec), MaterialManager.GetAbsencePrayer(sec));
            }
            // lastTime is set to now whether or not anything was paid, and then saved.
            BaseInfoManager.SetLastTime(DateTime.UtcNow);
            await BaseInfoManager.CheckAndSave();
        }

        /// <summary>Once a UTC day: the free event ticket (F) and the event ad again.</summary>
        void CheckEventTicket() {
            // This compares UTC calendar dates. On the same UTC day as the last ticket it returns;
            // on a later day it grants the ticket once and stores today's date, so later frames
            // that day return here.
            if (TimeManager.GetLastEventTicket().Date >= DateTime.UtcNow.Date) return;
            FlagManager.SetEventTicketF(1);
            FlagManager.SetEventMovieCount(0);
            FlagManager.CheckAndSaveSync();
            TimeManager.SetLastEventTicket(DateTime.UtcNow);
            TimeManager.CheckAndSaveSync();
        }

        /// <summary>Leaving the app saves everything at once, with the time it was left.</summary>
        void SaveAllSync() {
            // lastTime is set before base info is saved, so the next PayAbsence measures from the
            // moment the app left.
            BaseInfoManager.SetLastTime(DateTime.UtcNow);
            BaseInfoManager.CheckAndSaveSync();
            FlagManager.CheckAndSaveSync();
            TimeManager.CheckAndSaveSync();
            ShopManager.SaveToLocalSync();
            // These are the same storage types that FixStorage saves.
            foreach (int type in new int[] { 1, 2, 3, 4, 6 }) {
                StorageInfoManager.SaveToLocalSync(type);
            }
            PutBuildingManager.SaveToLocalSync(BaseInfoManager.mapNumber, false);
            // The camera position is saved with the map, so that map reopens at the same view.
            MapManager.SaveMapToLocalSync(mapChips, BaseInfoManager.mapNumber, mainCamera.transform.position.x, mainCamera.transform.position.y);
            WorkerManager.SaveToLocalSync();
        }

        /// <summary>
        /// Pausing saves synchronously, so every write has returned before the handler exits.
        /// Resuming pays the time away through PayAbsence. Before Start has finished, both are
        /// ignored.
        /// </summary>
        async void OnApplicationPause(bool pause) {
            if (!isStarted) return;
            if (pause) {
                SaveAllSync();
            } else {
                await PayAbsence();
            }
        }

        void OnApplicationQuit() {
            if (isStarted) SaveAllSync();
        }

        /// <summary>Runs a loader; when it throws (checksum), resets and saves as the loaders do.</summary>
        static async UniTask Load(Func<UniTask> load, System.Action clear, Func<UniTask> save) {
            try {
                // Any exception from the loader leads to the reset path, not only a checksum
                // failure.
                await load();
            } catch (Exception e) {
                Debug.Log(e);
                // clear may be null, as for BaseInfoManager; the state is then saved as it stands.
                // An exception from save is not caught and leaves Start.
                clear?.Invoke();
                await save();
            }
        }

        /// <summary>
        /// Every sprite key the code reads, each loaded from Resources by its name: the map
        /// objects' cells with their own image (CheckChipImg), the characters' animation frames,
        /// and the numbered UI icons.
        /// </summary>
        void LoadSprites() {
            // These loops match PutMapObject's loops but cover every animation frame. For example,
            // a 2×2×3 object with 2 frames loads 2 × 2 × 2 = 8 keys, because only its bottom-layer
            // cells have images.
            foreach (var mo in MapObjects.mapObjects.Values) {
                for (int a = 0; a < mo.animationNum; a++) {
                    for (int iz = 0; iz < mo.wz; iz++) {
                        for (int iy = 0; iy < mo.wy; iy++) {
                            for (int ix = 0; ix < mo.wx; ix++) {
                                if (CheckChipImg(ix, iy, iz, mo.wz)) {
                                    AddSprite(mapSprites, ChipKey(mo, a, ix, iy, iz));
                                }
                            }
                        }
                    }
                }
            }
            // Animation key lists may repeat keys; AddSprite loads each one only once.
            foreach (var ad in AnimationManager.animations.Values) {
                foreach (var key in ad.spriteKeys) {
                    AddSprite(mapSprites, key);
                }
            }
            // Each prefix loads the 128 names numbered 0 to 127. A name with no asset is stored
            // with the null that Resources.Load returns.
            foreach (var pre in new string[] { "mainicon", "numS", "numL", "etcicon" }) {
                for (int i = 0; i < 128; i++) {
                    AddSprite(rscSprites, pre + i);
                }
            }
            AddSprite(rscSprites, "goshinbokuShop");
            AddSprite(rscSprites, "omikujiyaShop");
        }

        /// <summary>
        /// The first load wins. A key that is already present, even with null, is not loaded again.
        /// </summary>
        static void AddSprite(Dictionary<string, Sprite> sprites, string key) {
            if (!sprites.ContainsKey(key)) {
                sprites[key] = Resources.Load<Sprite>(key);
            }
        }

        /// <summary>
        /// For example, type 3, number 5, direction 1, frame 0 and cell offset (1,0,0) give
        /// "3_5_1_0_1_0_0".
        /// </summary>
        static string ChipKey(MapObject mo, int anim, int ix, int iy, int iz) {
            return mo.type + "_" + mo.number + "_" + mo.direction + "_" + anim + "_" + ix + "_" + iy + "_" + iz;
        }

        /// <summary>
        /// Start sets this as its last step before the absence payout; Update, the pause handler
        /// and the quit handler check it.
        /// </summary>
        bool isStarted = false;

        void Update() {
            if (!isStarted) return;
            // One frame's delta is reused for every simulation step, so at gameSpeed 3 the game
            // advances three deltas per frame.
            float dtime = Time.deltaTime;

            CheckEventTicket();
            // The input is read, acted on and then cleared, so each input event is handled in
            // exactly one frame.
            InputManager.ReadInput(Time.time, dtime);
            CheckInput();
            InputManager.ClearInputs();

            // Only this loop speeds up with gameSpeed. Workers, staff and the windows below tick
            // once per frame with the plain delta.
            for (int i = 0; i < gameSpeed; i++) {
                CharacterManager.Update(dtime, this);
                // Worshipers move only in normal mode, and the battle steps only in battle mode.
                if (currentMode == 0) WorshiperManager.Update(dtime, this);
                if (currentMode == BATTLE_MODE) BattleManager.Update(dtime);
                OverlapCharacterManager.Update(dtime, this);
                AnimationManager.Update(dtime);
                // ssTime adds up the scaled game time: gameSpeed deltas per frame.
                ssTime += dtime;
            }
            WorkerManager.Update(dtime);
            StaffManager.Update(dtime);

            UiManager.Update(dtime);
            StorageManager.Update(dtime);
            ShopManager.Update(dtime);
            SavePlate.Update(dtime);
            SmallWindow.Update(dtime);
            MessageWindow.Update(dtime);
            CreditWindow.Update(dtime);
            BuildingWindow.Update(dtime);
            StaffWindow.Update(dtime);
            EtcWindow.Update(dtime);
            DailyWindow.Update(dtime);
            ConfigWindow.Update(dtime);
            ConfigEtcWindow.Update(dtime);
            ConfigSoundWindow.Update(dtime);
            ConfigSpeedWindow.Update(dtime);
            // The event window takes its ad result (adMovieState) before the absence window, whose
            // ad button pays at once yet leaves it waiting for one.
            EventSelectWindow.Update(dtime);
            AbsenceWindow.Update(dtime);
            HoohWindow.Update(dtime);
            GeneWindow.Update(dtime);
        }


        //--------モード
        /// <summary>Shows the given UI parts and ends every other one that is shown.</summary>
        static void ShowParts(params int[] types) {
            // Only parts whose shown state must change are touched, so a part already in START or
            // STOP is not restarted. For example, going from normal mode to storage mode ends only
            // the left and right parts.
            for (int i = 0; i < UiManager.partsStateList.Count; i++) {
                bool show = Array.IndexOf(types, i) >= 0;
                int state = UiManager.partsStateList[i];
                // Any state other than START or STOP counts as hidden, so such a part is started
                // when it is requested.
                bool shown = state == UiManager.UI_STATE_START || state == UiManager.UI_STATE_STOP;
                if (show && !shown) UiManager.StartParts(i);
                if (!show && shown) UiManager.EndParts(i);
            }
        }

        /// <summary>
        /// Each Start*Mode method sets currentMode, clears the tap and swaps the UI parts. The End
        /// methods do not change currentMode; the next Start does.
        /// </summary>
        public void StartNormalMode() {
            currentMode = 0;
            tapObjectInfo = null;
            MapRect.ChangeRectDisp(false);
            ShowParts(UiManager.TYPE_STATUS_PARTS, UiManager.TYPE_LEFT_PARTS, UiManager.TYPE_RIGHT_PARTS);
            // The review request is made on every return to normal mode, including the first one
            // at startup.
            ReviewManager.AskReview();
        }

        public void StartEditMode() {
            currentMode = 6;
            tapObjectInfo = null;
            // Edit mode shows the cursor rects and moves them to the current layer.
            MapRect.ChangeRectDisp(true);
            MapRect.SetRectsZ(baseZ);
            ShowParts(UiManager.TYPE_STATUS_PARTS, UiManager.TYPE_EDIT_RIGHT_UP_PARTS, UiManager.TYPE_EDIT_LEFT_PARTS, UiManager.TYPE_EDIT_RIGHT_PARTS, UiManager.TYPE_EDIT_OP_PARTS);
        }

        public void StartBattleMode(int eventNumber) {
            currentMode = BATTLE_MODE;
            tapObjectInfo = null;
            BattleManager.InitBattleData(eventNumber);
            // An event battle (eventNumber > 0) sets the enemy by that event's saved level;
            // otherwise it uses BaseInfoManager.jinjaLv.
            BattleManager.InitEnemyLife(eventNumber > 0 ? FlagManager.GetEventLevel(eventNumber) : BaseInfoManager.jinjaLv, eventNumber);
            BattleManager.StartStaffToBattle();
            // The worshipers are removed, and Update does not step WorshiperManager again until
            // currentMode is back to 0.
            WorshiperManager.DeleteAll();
            gameSpeed = battleSpeed;
            ShowParts(UiManager.TYPE_STATUS_PARTS, UiManager.TYPE_BATTLE_RIGHT_UP_PARTS, UiManager.TYPE_BATTLE_RIGHT_PARTS);
        }

        public void EndBattleMode() {
            // This resets to 1 whatever the battle speed was; battle speed does not carry back
            // into normal play.
            gameSpeed = 1;
            BattleManager.DeleteEnemyAll();
            BattleManager.DeleteBeastAll();
            BattleManager.ReturnStaffFromBattle();
        }

        public void StartStaffMode() {
            // Staff mode shows only the status part among the UI parts; StaffManager shows its own
            // list.
            currentMode = MainMode.staff;
            tapObjectInfo = null;
            ShowParts(UiManager.TYPE_STATUS_PARTS);
            StaffManager.StartParts();
        }

        public void EndStaffMode() {
            StaffManager.EndParts();
        }

        public void StartStorageMode() {
            // Storage mode uses the value 7 for currentMode and leaves the map input to
            // CheckInput, which ignores taps in this mode.
            currentMode = 7;
            tapObjectInfo = null;
            ShowParts(UiManager.TYPE_STATUS_PARTS);
            StorageManager.StartParts();
        }

        public void EndStorageMode() {
            StorageManager.EndParts();
        }


        //--------マップ
        /// <summary>Fills the object's cells with chips carrying their offset and pbi.</summary>
        public void PutMapObject(MapObject mo, int x, int y, int z, int putMode, int pbi) {
            // Cells outside the map are skipped, so an object at an edge is clipped. Each cell's
            // chip keeps its offset (ix,iy,iz) and the pbi, which RemoveMapObject uses to find the
            // origin.
            for (int iz = 0; iz < mo.wz; iz++) {
                for (int iy = 0; iy < mo.wy; iy++) {
                    for (int ix = 0; ix < mo.wx; ix++) {
                        if (!isInMap(x + ix, y + iy, z + iz)) continue;
                        var mc = new MapChip(mo, null, ix, iy, iz, pbi);
                        // Only bottom-layer cells get a GameObject; the cells above hold a chip
                        // whose go is null.
                        if (CheckChipImg(ix, iy, iz, mo.wz)) {
                            mc.go = UnityEngine.Object.Instantiate(moPrefab);
                            // Frame 0 is always shown here. The key must have been loaded by
                            // LoadSprites, or the indexer throws.
                            mc.go.GetComponent<SpriteRenderer>().sprite = mapSprites[ChipKey(mo, 0, ix, iy, iz)];
                            // The object's type is passed as objType, so it decides the draw order
                            // among objects in the same cell.
                            mc.go.transform.position = MapToWorld(x + ix, y + iy, z + iz, mo.type);
                            mc.go.SetActive(true);
                        }
                        // This writes over the cell's entry. TapEdit checks the fit with
                        // MapManager.isPuttable before calling.
                        mapChips[GetMci(x + ix, y + iy, z + iz)] = mc;
                    }
                }
            }
        }

        /// <summary>Clears the object covering the cell and returns its pbi (0 when empty).</summary>
        public int RemoveMapObject(int mci) {
            // An index out of range or an empty cell returns 0, the same value as a chip with no
            // building.
            if (mci < 0 || mapChips.Length <= mci || mapChips[mci] == null) return 0;
            var mc = mapChips[mci];
            int pbi = mc.pbi;
            // The method unpacks mci and subtracts the chip's offset. For example, mci 1061 is
            // (5,1,1), since 5 + 32 + 1024 = 1061, and a chip with offset (1,0,0) gives origin
            // (4,1,1).
            int x = mci % MapManager.X_SIZE - mc.cx;
            int y = mci / MapManager.X_SIZE % MapManager.Y_SIZE - mc.cy;
            int z = mci / (MapManager.X_SIZE * MapManager.Y_SIZE) - mc.cz;
            for (int iz = 0; iz < mc.mo.wz; iz++) {
                for (int iy = 0; iy < mc.mo.wy; iy++) {
                    for (int ix = 0; ix < mc.mo.wx; ix++) {
                        if (!isInMap(x + ix, y + iy, z + iz)) continue;
                        int i = GetMci(x + ix, y + iy, z + iz);
                        // A cell already cleared, or one that was clipped at the map edge, is
                        // skipped.
                        if (mapChips[i] == null) continue;
                        // Only bottom-layer chips have a GameObject to destroy.
                        if (mapChips[i].go != null) UnityEngine.Object.Destroy(mapChips[i].go);
                        mapChips[i] = null;
                    }
                }
            }
            // The returned pbi lets callers move or release the building record that the object
            // carried.
            return pbi;
        }

        public int RemoveMapObject(int x, int y, int z) {
            // The bounds check comes before packing because coordinates outside the map can still
            // pack to a valid index: (-1,1,0) gives 31.
            if (!isInMap(x, y, z)) return 0;
            return RemoveMapObject(GetMci(x, y, z));
        }

        /// <summary>Whether the cell holds a map object, or with isChara also a character, the gate or the walk marker.</summary>
        public bool isExist(int x, int y, int z, bool isChara = true) {
            if (!isInMap(x, y, z)) return false;
            if (mapChips[GetMci(x, y, z)] != null) return true;
            // With isChara false, only map chips count, and characters, the gate and the walk
            // marker are ignored.
            return isChara && (CharacterManager.isExist(x, y, z) || EnterManager.isExist(x, y, z) || SanpoManager.isExist(x, y, z));
        }

        static bool isInMap(int x, int y, int z) {
            return 0 <= x && x < MapManager.X_SIZE && 0 <= y && y < MapManager.Y_SIZE && 0 <= z && z < MapManager.Z_SIZE;
        }

        /// <summary>Packs a cell: x + y*32 + z*1024.</summary>
        public int GetMci(int x, int y, int z) {
            // For example, (3,2,1) gives 3 + 64 + 1024 = 1091.
            return x + y * MapManager.X_SIZE + z * MapManager.X_SIZE * MapManager.Y_SIZE;
        }

        /// <summary>The cell at layer z under a screen point (GameToWorld inverted through the camera).</summary>
        public Vector3 ScreenToMap(int sx, int sy, int z) {
            // The screen offset from the centre is turned into world units, and then wx = (x − y)
            // × 0.24 and wy = −(x + y) × 0.12 + z × 0.24 from GameToWorld are solved for x − y and
            // x + y.
            var cam = mainCamera.transform.position;
            float wx = cam.x + (sx - Screen.width / 2f) / pixelsPerUnit;
            float wy = cam.y + (sy - Screen.height / 2f) / pixelsPerUnit;
            float xMinusY = wx / 0.24f;
            float xPlusY = (z * 0.24f - wy) / 0.12f;
            // GameToMap rounds the result to a cell. For example, the screen centre with the
            // camera at (0, 0.24) and z = 1 gives x − y = 0 and x + y = 0, so the cell is (0,0,1).
            return GameToMap((xPlusY + xMinusY) / 2f, (xPlusY - xMinusY) / 2f, z);
        }

        /// <summary>The level a building taken from storage is put with: the top of its storage stack.</summary>
        public async UniTask InitPutLevel() {
            // The defaults are set first, so a null storage selection, a type with no stack or an
            // empty stack leaves level 1 and the default max level.
            putLevel = 1;
            putMaxLevel = Grade.DEFAULT_MAX_LEVEL;
            // storageStacksList is indexed by type, and the entry is null for types that have no
            // stack.
            if (selectedStorageInfo == null || StorageStackManager.storageStacksList[selectedStorageInfo.type] == null) return;
            var ssi = await StorageStackManager.Peek(selectedStorageInfo.type, selectedStorageInfo.number);
            if (ssi != null) {
                putLevel = ssi.level;
                putMaxLevel = ssi.maxLevel;
            }
        }

        //--------入力
        /// <summary>A tap selects or edits, a drag pans the camera, a pinch zooms, Up/Down change the edit layer.</summary>
        void CheckInput() {
            // A release counts as a tap only when it did not end a drag or a pinch.
            if (InputManager.Check(InputManager.MOUSE_UP_L) && InputManager.isNotDragOrPinchDone()) {
                if (currentMode == 0) TapNormal((int)InputManager.msPos.x, (int)InputManager.msPos.y);
                if (currentMode == 6) TapEdit((int)InputManager.msPos.x, (int)InputManager.msPos.y);
            } else if (InputManager.isDrag()) {
                // The drag is turned into world units and the camera moves the opposite way, so
                // the map follows the pointer.
                float dx = (InputManager.msPos.x - InputManager.msPosPre.x) / pixelsPerUnit;
                float dy = (InputManager.msPos.y - InputManager.msPosPre.y) / pixelsPerUnit;
                mainCamera.transform.position -= new Vector3(dx, dy, 0f);
                // MapManager keeps the camera position, which the map save elsewhere also records.
                MapManager.cameraX = mainCamera.transform.position.x;
                MapManager.cameraY = mainCamera.transform.position.y;
            }
            // Each pinch step scales by 1.25: 100 becomes 125, then 156.25, then 195.3, then it is
            // capped at 200. Pinching in divides by 1.25 and stops at 50.
            if (InputManager.Check(InputManager.PINCH_OUT)) pixelsPerUnit = Math.Min(pixelsPerUnit * 1.25f, 200f);
            if (InputManager.Check(InputManager.PINCH_IN)) pixelsPerUnit = Math.Max(pixelsPerUnit / 1.25f, 50f);
            // This makes half the screen height equal orthographicSize in world units, so one
            // world unit covers exactly pixelsPerUnit screen pixels.
            mainCamera.orthographicSize = Screen.height / 2f / pixelsPerUnit;
            // Only edit mode changes the layer with the arrow keys.
            if (currentMode == 6 && InputManager.Check(InputManager.KEY_DOWN_U_ARROW)) MapRect.ChangeBaseZ(1);
            if (currentMode == 6 && InputManager.Check(InputManager.KEY_DOWN_D_ARROW)) MapRect.ChangeBaseZ(-1);
        }

        /// <summary>
        /// Normal mode: the topmost character, gate, walk marker or tappable map chip under the point
        /// becomes tapObjectInfo and the centre panel shows it; a tap on nothing ends the panel.
        /// </summary>
        void TapNormal(int sx, int sy) {
            tapObjectInfo = null;
            // The search runs from the top layer down and stops at the first layer where something
            // is found.
            for (int z = MapManager.Z_SIZE - 1; z >= 0 && tapObjectInfo == null; z--) {
                var p = ScreenToMap(sx, sy, z);
                int x = (int)p.x, y = (int)p.y;
                if (!isInMap(x, y, z)) continue;
                // Every character is tested. The last live one found in the cell wins, and deleted
                // characters are skipped.
                foreach (var c in CharacterManager.characters.Values) {
                    var cp = GameToMap(c.gamePos);
                    if (c.actionType != Action.ACTION_DELETED && cp.x == x && cp.y == y && cp.z == z) {
                        tapObjectInfo = new TapObjectInfo(c, null, p);
                    }
                }
                var mc = mapChips[GetMci(x, y, z)];
                // A character takes precedence over the gate, the walk marker and the map chip on
                // the same layer.
                if (tapObjectInfo != null) break;
                if (EnterManager.isExist(x, y, z)) tapObjectInfo = new TapObjectInfo(null, null, p, -1, true);
                else if (SanpoManager.isExist(x, y, z)) tapObjectInfo = new TapObjectInfo(null, null, p, -1, false, true);
                else if (mc != null && mc.mo.isTappables[mc.cx + mc.cy * mc.mo.wx + mc.cz * mc.mo.wx * mc.mo.wy] && !mc.isGroundStep()) {
                    // A water source carries its direction; every other chip passes -1.
                    tapObjectInfo = new TapObjectInfo(null, mc, p, mc.mo.isWaterSrc() ? mc.mo.direction : -1);
                }
            }
            if (tapObjectInfo == null) {
                // A tap on nothing hides the centre panel.
                UiManager.EndParts(UiManager.TYPE_CENTER_PARTS);
                return;
            }
            DispTapLevel();
            UiManager.StartParts(UiManager.TYPE_CENTER_PARTS);
        }

        /// <summary>The centre panel's level, max level and level-up cost, as WorkerManager and StaffManager refresh them.</summary>
        void DispTapLevel() {
            // These defaults stay for the gate, the walk marker and chips without a building.
            // Level and max level are then both 0, so the max icon shows.
            int level = 0, maxLevel = 0;
            double need = 0;
            int materialType = 0;
            bool isMaterial = false;
            var c = tapObjectInfo.chara;
            if (c != null && c.charaType == CharacterManager.TYPE_STAFF) {
                var si = StaffManager.staffs[c.detailNo];
                level = si.level;
                maxLevel = si.maxLevel;
                // A STAFF_TYPE_1 staff member gets no material cost shown, and its level-up icon
                // stays hidden.
                isMaterial = StaffManager.staffMasters[c.detailNo].staffType != StaffManager.STAFF_TYPE_1;
                need = MaterialManager.GetLevelUpStoneNum();
                materialType = MaterialManager.TYPE_STONE;
            } else if (tapObjectInfo.mc != null && tapObjectInfo.mc.pbi != 0) {
                var pb = PutBuildingManager.putBuildings[tapObjectInfo.mc.pbi];
                var mog = tapObjectInfo.mc.mo.mog;
                level = pb.level;
                maxLevel = pb.maxLevel;
                isMaterial = true;
                // The cost is for the next level at the building's grade. A material type of 0 is
                // paid in prayer; any other type is paid in coin.
                need = MaterialManager.GetLevelUpMaterialNum(pb.level + 1, mog.grade);
                materialType = mog.GetMaterialType() == 0 ? MaterialManager.TYPE_PRAYER : MaterialManager.TYPE_COIN;
            }
            UiManager.SetSelectedLevel(level);
            UiManager.SetSelectedMaxLevel(maxLevel);
            // At max level only the max icon shows. Below max, the type icon and the cost show
            // when the object levels up with a material.
            levelUpMaxIcon.SetActive(level == maxLevel);
            levelUpTypeIcon.SetActive(level != maxLevel && isMaterial);
            if (level != maxLevel && isMaterial) UiManager.SetLevelUpMaterialNumber(need, materialType);
        }

        /// <summary>
        /// Edit mode: a tap on layer baseZ selects the cell and moves the cursor; in delete mode the
        /// object there goes to storage; in put mode main.selectedMapObject is put there (from storage,
        /// or moved from selectedMapChipIndex), where it fits.
        /// </summary>
        async void TapEdit(int sx, int sy) {
            // Edit taps always work on the edit layer baseZ, whatever lies above or below it.
            var p = ScreenToMap(sx, sy, baseZ);
            int x = (int)p.x, y = (int)p.y, z = baseZ;
            if (!isInMap(x, y, z)) return;
            int mci = GetMci(x, y, z);
            // The cursor moves even when the tap ends up doing nothing; objType 2 sets its draw
            // order.
            rectc.transform.position = MapToWorld(x, y, z, 2);
            // The red marker from the previous failed put is cleared on every tap.
            MapRect.ClearRedRect();
            var mo = selectedMapObject;
            if (currentDrawMode == 1) {
                var mc = mapChips[mci];
                // Shrine and isSuijinkyo chips are never removed here, and an empty cell does
                // nothing.
                if (mc == null || mc.mo.isShrine() || mc.mo.isSuijinkyo()) return;
                // The origin comes from the chip's offset, in the same way as in RemoveMapObject.
                int origin = mci - (mc.cx + mc.cy * MapManager.X_SIZE + mc.cz * MapManager.X_SIZE * MapManager.Y_SIZE);
                // Workers are saved only when the removal to storage succeeded.
                if (await MapManager.RemoveToStorage(mapChips, origin, BaseInfoManager.mapNumber)) await WorkerManager.SaveToLocal();
            } else if (mo == null) {
                // With nothing chosen to put, the tap only selects the cell and skips the
                // refreshes at the end.
                selectedMapChipIndex = mci;
                return;
            } else if ((mo.isChara() || mo.isEnter() || mo.isSanpo()) && isExist(x, y, z)
                || (mo.isShrine() || mo.isSuijinkyo()) && !MapManager.isPuttable(mo, x, y, z, mo.isShrine() ? PutBuildingManager.PB_SHRINE_INDEX : 0, selectedMapChipIndex)) {
                // A character, the gate, the walk marker, the shrine or a mirror only where it fits.
                MapRect.SetRedRect(mo, x, y, z);
                return;
            } else if (mo.isChara()) {
                // The character is placed first and then started from its own entry.
                CharacterManager.Set(x, y, z, mo.number, mo.direction, this);
                CharacterManager.Start(CharacterManager.GetChara(mo.number));
            } else if (mo.isEnter()) {
                EnterManager.Set(x, y, z, mo.direction);
            } else if (mo.isSanpo()) {
                SanpoManager.Set(x, y, z, mo.direction);
            } else if (mo.isShrine()) {
                ShrineManager.Set(x, y, z, mo.number, mo.direction, this);
            } else if (mo.isSuijinkyo()) {
                SuijinkyoManager.Set(x, y, z, mo.number, mo.direction, this);
            } else if (selectedStorageInfo != null) {
                // From storage: room, and for buildings and trees a count left and the grade's limit (as
                // OnClickChipPlate and RollBtnListener check them); the rest are put free, spending one where held.
                bool isLimited = mo.isBuildingTree();
                // A building or tree needs a count left and a grade count below the grade's max;
                // otherwise the tap does nothing, without a red marker.
                if (isLimited && (selectedStorageInfo.count <= 0 || PutCount.counts[mo.mog.grade] >= PutCount.maxNum[mo.mog.grade])) return;
                if (!MapManager.isPuttable(mo, x, y, z, -1)) {
                    MapRect.SetRedRect(mo, x, y, z);
                    return;
                }
                // Objects that are not buildings carry pbi 0.
                int pbi = 0;
                if (mo.isBuilding()) {
                    pbi = PutBuildingManager.GetUseableIndex();
                    var pb = PutBuildingManager.putBuildings[pbi];
                    // The free slot is cleared before its fields are set. The checksum is computed
                    // last so that it covers the final level, max level and cell.
                    PutBuildingManager.Clear(PutBuildingManager.putBuildings, BaseInfoManager.mapNumber, pbi);
                    pb.level = putLevel;
                    pb.maxLevel = putMaxLevel;
                    pb.mci = mci;
                    pb.checksum = PutBuilding.CreateCheckSum(pb);
                    if (StorageStackManager.storageStacksList[mo.type] != null) {
                        // The stack's top is spent, and putLevel is read again so the next put
                        // uses the new top.
                        await StorageStackManager.Pop(mo.type, mo.number);
                        StorageStackManager.ReserveForSave(mo.type, mo.number);
                        await InitPutLevel();
                    }
                }
                selectedStorageInfo.Add(-1);
                // The grade count grows only for buildings and trees, matching the limit checked
                // above.
                if (isLimited) PutCount.AddGradeCount(mo.mog.grade, 1);
                PutMapObject(mo, x, y, z, 0, pbi);
                isTutorialPutDone = true;
            } else if (selectedMapChipIndex >= 0 && mapChips[selectedMapChipIndex] != null) {
                // Moving what MoveBtnListener picked up: its pbi goes with it.
                int pbi = mapChips[selectedMapChipIndex].pbi;
                if (!MapManager.isPuttable(mo, x, y, z, pbi, selectedMapChipIndex)) {
                    MapRect.SetRedRect(mo, x, y, z);
                    return;
                }
                // The old cells are cleared before the new ones are written, so cells where old
                // and new positions overlap keep the new chips.
                RemoveMapObject(selectedMapChipIndex);
                PutMapObject(mo, x, y, z, PUT_MOVING, pbi);
                // The building record follows the object to its new cell.
                if (pbi != 0) PutBuildingManager.putBuildings[pbi].mci = mci;
            } else {
                return;
            }
            // After any change the selection follows the new cell, and the tree flags, totals,
            // routes and rects are computed again.
            selectedMapChipIndex = mci;
            PutBuildingManager.SetTreeFlg(mapChips);
            MapManager.SetTotals();
            MapManager.SetRoutes();
            MapRect.SetRectsZ(baseZ);
        }

        /// <summary>
        /// Saves the current map (map, buildings, storage and its stacks, workers), then puts map
        /// `map` in place: staff, worshipers, labels and the map's chips of the old map go first.
        /// </summary>
        public async UniTask OnClickMapNumber(int map) {
            // The water is switched off before the map is left.
            if (WaterManager.isOn) ChangeWaterState();
            // The old map is saved under its own number before mapNumber changes.
            await MapManager.Save(mapChips, BaseInfoManager.mapNumber, mainCamera.transform.position.x, mainCamera.transform.position.y);
            // The number is stored as a short in BaseInfoManager.
            BaseInfoManager.mapNumber = (short)map;
            // The shrine (pbi 1) stands on every map: its builder keeps working across the switch.
            PutBuildingManager.putBuildings[PutBuildingManager.PB_SHRINE_INDEX].mapNumber = map;
            await BaseInfoManager.CheckAndSave();
            tapObjectInfo = null;
            // The staff characters of the old map are removed before the new map loads.
            foreach (var c in CharacterManager.GetStaffs()) {
                CharacterManager.Remove(c);
            }
            WorshiperManager.DeleteAll();
            LabelManager.DeleteAll();
            // Each RemoveMapObject call clears a whole object, so its remaining cells are already
            // null when the loop reaches them.
            for (int i = 0; i < mapChips.Length; i++) {
                if (mapChips[i] != null) RemoveMapObject(i);
            }
            // The buildings load before the chips, matching the order used in Start.
            await PutBuildingManager.LoadFromLocal(map);
            await MapManager.LoadMapFromLocal(mapChips, map);
        }

        /// <summary>Centres the camera on the map.</summary>
        public void ResetCamera() {
            // The centre cell is (16,16,0), which maps to world (0, -3.84); the camera keeps its
            // own z.
            var center = MapToWorld(MapManager.X_SIZE / 2, MapManager.Y_SIZE / 2, 0, 0);
            mainCamera.transform.position = new Vector3(center.x, center.y, mainCamera.transform.position.z);
            MapManager.cameraX = center.x;
            MapManager.cameraY = center.y;
        }

        /// <summary>削除モード(1)なら赤色に、それ以外は白色に</summary>
        public void ChangeRectCursorColor(GameObject go, int drawMode) {
            if (drawMode == 1) {
                go.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, 1f);
            } else {
                go.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            }
        }

        public void ChangeWaterState() {
            // The button image is set from the state that WaterManager.ChangeState returns.
            UiManager.ChangeWaterBtnImage(WaterManager.ChangeState());
        }

        /// <summary>Shows the video; the result reaches EventSelectWindow through adMovieState.</summary>
        public void UserChoseToWatchAd() {
            // The callbacks run later, so the result is written only to the static field, and the
            // windows pick it up in Update.
            GameAdManager.Instance.ShowVideo(() => adMovieState = AD_STATE_SUCCESS, () => adMovieState = AD_STATE_SKIP);
        }


        //--------座標変換
        /// <summary>
        /// The cell holding a game point; cells are centred on integers, so (2.4, 2.6, 0) gives
        /// (2, 3, 0).
        /// </summary>
        public static Vector3 GameToMap(float x, float y, float z) {
            // This rounds halves upward: 2.5 becomes 3 and -0.5 becomes 0.
            return new Vector3((float)Math.Floor(x + 0.5f), (float)Math.Floor(y + 0.5f), (float)Math.Floor(z + 0.5f));
        }

        public static Vector3 GameToMap(Vector3 pos) {
            return GameToMap(pos.x, pos.y, pos.z);
        }

        /// <summary>Game coordinates of a cell: the same numbers.</summary>
        public static Vector3 MapToGame(int x, int y, int z) {
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Isometric projection: a cell is 0.48 wide and 0.24 high on screen, a layer 0.24 up;
        /// nearer cells (larger x + y + z) and higher objType draw in front (smaller world z).
        /// </summary>
        public static Vector3 GameToWorld(float x, float y, float z, int objType = 6, int sub = 0) {
            // For example, cell (1,0,0) with objType 6 gives (0.24, -0.12, -0.016). A one-step
            // change in x + y + z moves z by 0.01, so objType (0.001 steps) and sub (0.0001 steps)
            // order things only among positions with the same sum.
            return new Vector3((x - y) * 0.24f, -(x + y) * 0.12f + z * 0.24f, -(x + y + z) * 0.01f - objType * 0.001f - sub * 0.0001f);
        }

        public static Vector3 MapToWorld(int x, int y, int z, int objType, int sub = 0) {
            return GameToWorld(x, y, z, objType, sub);
        }

        /// <summary>
        /// Only the bottom layer of an object has its own image, one per column (SuijinkyoManager
        /// swaps the mirror's image on its base cell, "3_n_d_0_0_0_0").
        /// </summary>
        public static bool CheckChipImg(int wx, int wy, int wz, int moWz) {
            return wz == 0;
        }

        /// <summary>
        /// Storage repair: for every item, what is in storage plus what is placed on both maps is
        /// what is owned (StorageInfo.total); counts that drifted are set right, the grade counts
        /// recounted, and storage saved.
        /// </summary>
        public static void FixStorage() {
            // placed counts the placed objects by the key "type_number", gathered over maps 1 and
            // 2.
            var placed = new Dictionary<string, int>();
            for (int map = 1; map <= 2; map++) {
                MapManager.CountPlaced(map, placed);
            }
            foreach (var infos in StorageInfoManager.storageInfosList) {
                if (infos == null) continue;
                foreach (var si in infos) {
                    placed.TryGetValue(si.type + "_" + si.number, out int n);
                    // For example, total 5, count 2 and 2 placed gives 4 ≠ 5, so count becomes 3
                    // and total stays 5. With 7 placed, count becomes 0 and total becomes 7.
                    if (si.count + n == si.total) continue;
                    si.count = Math.Max(0, si.total - n);
                    si.total = si.count + n;
                    // The checksum is computed again after both fields change, so it matches the
                    // stored values.
                    si.checksum = StorageInfo.CreateCheckSum(si);
                }
            }
            // Storage is saved for the same types that SaveAllSync saves.
            foreach (int type in new int[] { 1, 2, 3, 4, 6 }) {
                StorageInfoManager.SaveToLocalSync(type);
            }
        }
    }
}
