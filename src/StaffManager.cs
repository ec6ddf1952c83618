/*
 * Holds the runtime state of four staff entries in static arrays and drives everything built on
 * them. Init creates default StaffInfo records and hidden time plates, loads saved data, then
 * builds the scrolling list of plates and buttons. Taps on that list reach OnClickStaffPlate,
 * OnClickStaffBtn1 or OnClickStaffBtn2 through SetPlateEvent, and Btn1 starts a timed level-up by
 * setting completeDateTime. Update animates the list panel, refreshes each running countdown and
 * completes due level-ups. State is saved as fixed-size binary records in a main file plus an
 * underscore-suffixed backup, through the shared tmpData buffer, and every method relies on Init
 * having set main first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;

namespace LanreBex
{
    /// <summary>
    /// 境内社を管理する
    /// </summary>
    public sealed class StaffManager
    {
        // 境内社の数
        public const int STAFF_NUM = 4;
        public const int STAFFS_LEN = 4;
        // データ長
        public const int TMP_DATA_LEN = 148;

        // タイムプレート用のオフセット
        public const int TIME_PLATE_OFFSET = 60;
        /// <summary>
        /// World Z that SetTimePlatePos always writes onto a time plate, replacing whatever Z the
        /// game-to-world conversion produced, so plates keep a fixed depth.
        /// </summary>
        public const float TIME_PLATE_Z = 0.01f;

        public const int UNLOCK_MIKO_WORKER_LEVEL = 5;

        // 数字タイプ
        public const int NUMBER_TYPE_MIN = 0;
        /// <summary>
        /// Second index into numbersList[staff]; SetTimeNumber draws minutes from x -1.7 and
        /// seconds from x 0.4 on the same plate.
        /// </summary>
        public const int NUMBER_TYPE_SEC = 1;

        // 最大レベル
        public const int STAFF_MAX_LEVEL_DEFAULT = 300;
        /// <summary>
        /// The Kannushi master below lists a skill that unlocks at 320, which is above the default
        /// cap of 300 that Init gives every staff.
        /// </summary>
        public const int STAFF_MAX_LEVEL_KANNUSHI = 320;
        public const int STAFF_MAX_LEVEL_MIKO = 300;

        /// <summary>
        /// Type 1 staff level up on time alone, while type 2 staff also spend stones in
        /// OnClickStaffBtn1 and show a stone count on their level-up button.
        /// </summary>
        public const int STAFF_TYPE_1 = 0;
        public const int STAFF_TYPE_2 = 1;

        // 境内社番号
        public const int STAFF_NUMBER_KANNUSHI = 0;
        /// <summary>
        /// Staff numbers serve as indexes into both staffs and staffMasters, and staffMasters lists
        /// its entries in this same order, so each master's staffNumber equals its array index.
        /// </summary>
        public const int STAFF_NUMBER_MIKO = 1;
        /// <summary>
        /// CreatePlate raises this staff's sprite by 6 units above the centred position.
        /// </summary>
        public const int STAFF_NUMBER_DOG = 2;
        public const int STAFF_NUMBER_INAHO = 3;

        // 境内社情報
        public static StaffInfo[] staffs = new StaffInfo[STAFF_NUM];

        // レベルアップの所要時間（秒）
        private static int[] levelUpSecs15 = new int[]
        {
            0,
            0,
            5,
            10,
            15,
            30,
            60,
            120,
            300,
            600,
            3600,
            3600,
            3600,
            3600,
            3600,
            3600
        };

        // タイムプレート
        public static GameObject[] timePlates = new GameObject[STAFF_NUM];
        // 数字リスト
        public static List<GameObject>[][] numbersList = new List<GameObject>[STAFF_NUM][];
        // 数字親
        public static GameObject[] numbersParents = new GameObject[STAFF_NUM];

        // データ
        public static byte[] tmpData = new byte[TMP_DATA_LEN];

        /// <summary>
        /// Set by Init and read by nearly every method here, so any call made before Init
        /// dereferences null.
        /// </summary>
        private static Main main = null;

        // パーツ状態
        private static int partsState = PARTS_STATE_STOP;
        /// <summary>
        /// Update grows the panel scale while START, shrinks it while END and leaves it alone while
        /// STOP; each animation sets STOP itself once it reaches 1 or 0.
        /// </summary>
        private const int PARTS_STATE_STOP = 0;
        private const int PARTS_STATE_START = 1;
        private const int PARTS_STATE_END = 2;

        // 画面のスケール速度
        const float SCALE_SPEED = 0.1f;

        #region 境内社リスト画面

        // ・重要事項　003　横幅を必ず382とすること。この定数値は変更するな。

        // 境内社リストパーツ画面
        public const int STAFF_LIST_PARTS_WIDTH = 382;
        /// <summary>
        /// InitStaffListParts gives the panel this size at scale zero, so it stays invisible until
        /// StartParts and Update grow it.
        /// </summary>
        public const int STAFF_LIST_PARTS_HEIGHT = 214;
        // 境内社リスト表示画面
        public const int STAFF_LIST_VIEW_WIDTH = 382;
        public const int STAFF_LIST_VIEW_HEIGHT = 214;
        /// <summary>
        /// The left and right margins add up to the 32 that InitStaffListView subtracts from the
        /// view width.
        /// </summary>
        public const int STAFF_LIST_VIEW_MARGIN_L = 16;
        public const int STAFF_LIST_VIEW_MARGIN_R = 16;
        public const int STAFF_LIST_VIEW_MARGIN_B = 16;
        // 境内社リストプレート
        public const int PLATE_MARGIN = 16;
        /// <summary>
        /// Every plate uses this width, so CreatePlate returns 106 and the columns sit 122 apart
        /// once PLATE_MARGIN is added.
        /// </summary>
        public const int PLATE_WIDTH = 106;
        public const int PLATE1_HEIGHT = 106;
        /// <summary>
        /// Within one column the plate sits 92 above the base y, the level-up button 16 above it
        /// and the second button 54 above it.
        /// </summary>
        public const int STAFF_LIST_PLATE_POS_Y = 92;
        // 境内社リストボタン１プレート
        public const int STAFF_LIST_BTN1_WIDTH = 106;
        public const int STAFF_LIST_BTN1_HEIGHT = 30;
        public const int STAFF_LIST_BTN1_POS_Y = 16;
        // 境内社リストボタン２プレート
        public const int STAFF_LIST_BTN2_WIDTH = 106;
        public const int STAFF_LIST_BTN2_HEIGHT = 30;
        public const int STAFF_LIST_BTN2_POS_Y = 54;

        // 境内社マスター
        public static StaffMaster[] staffMasters = new StaffMaster[] {
            new StaffMaster(
                STAFF_NUMBER_KANNUSHI,
                1,
                STAFF_TYPE_1,
                0,
                true,
                new int[] { // スキル番号
                    1,
                    3,
                    4,
                    8
                },
                new int[] { // スキルアンロックレベル
                    10,
                    100,
                    300,
                    320
                },
                null, null, null, null, null),
            new StaffMaster(
                STAFF_NUMBER_MIKO,
                2,
                STAFF_TYPE_1,
                35,
                true,
                new int[] { // スキル番号
                    6,
                    2,
                    3,
                    0
                },
                new int[] { // スキルアンロックレベル
                    5,
                    10,
                    300,
                    -1
                },
                null, null, null, null, null),
            new StaffMaster(
                STAFF_NUMBER_DOG,
                3,
                STAFF_TYPE_2,
                80,
                true,
                new int[] { // スキル番号
                    9,
                    11,
                    7,
                    10
                },
                new int[] { // スキルアンロックレベル
                    5,
                    11,
                    40,
                    300
                },
                null, null, null, null, null),
            new StaffMaster(
                STAFF_NUMBER_INAHO,
                4,
                STAFF_TYPE_2,
                440,
                false,
                new int[] { // スキル番号
                    7,
                    0,
                    0,
                    0
                },
                new int[] { // スキルアンロックレベル
                    30,
                    -1,
                    -1,
                    -1
                },
                null, null, null, null, null),
        };

        // スキルマスター
        public static SkillMaster[] skillMasters = new SkillMaster[] {
            new SkillMaster(0, 3, 66, 67, 0d, 0d),
            new SkillMaster(1, 0, 54, 55, 0d, 30d),
            new SkillMaster(2, 0, 56, 57, 1d, 10d),
            new SkillMaster(3, 1, 58, 59, 0.05f, 0d),
            new SkillMaster(4, 1, 60, 61, 0.1f, 0d),
            new SkillMaster(5, 1, 62, 63, 0.02f, 0d),
            new SkillMaster(6, 2, 64, 65, 1d, 0d),
            new SkillMaster(7, 0, 134, 135, -1d, 20d),
            new SkillMaster(8, 0, 290, 291, 2d, 55d),
            new SkillMaster(9, 1, 298, 299, 0d, 0d),
            new SkillMaster(10, 1, 300, 301, 0d, 0d),
            new SkillMaster(11, 3, 302, 303, 0d, 0d),
        };

        #endregion

        #region 初期化・クリア

        /// <summary>
        /// Runs in a fixed order. It first creates default records (level 1, cap 300, locked, not
        /// levelling) and one hidden time plate per staff. It then loads saved data over those
        /// defaults and builds the list UI. The list reads the loaded state to choose captions and
        /// labels, so loading must finish first. The three listener classes are initialised last.
        /// </summary>
        public static async UniTask Init(Main main)
        {
            // Stored first because every helper called below reads it.
            StaffManager.main = main;

            for (int i = 0; i < STAFF_NUM; i++)
            {
                // A completion time of DateTime.MaxValue means no level-up is pending, which is
                // the same value Update writes back after a level-up finishes.
                staffs[i] = new StaffInfo(i, DateTime.MaxValue.ToUniversalTime(), 1, STAFF_MAX_LEVEL_DEFAULT, StaffInfo.STATE_NONE, StaffInfo.IS_NOT_LEVELUP, StaffInfo.VERSION);

                // Each staff gets its own plate object, instantiated from the shared icon prefab.
                var timePlate = UnityEngine.Object.Instantiate(main.iconPrefab);
                timePlates[i] = timePlate;

                // The sprite key joins the prefix with TIME_PLATE_OFFSET, giving "mainicon60".
                timePlate.GetComponent<SpriteRenderer>().sprite = main.rscSprites["mainicon" + TIME_PLATE_OFFSET];

                // The plate is also the parent for its digit objects, which SetTimeNumber creates
                // lazily on first use.
                numbersParents[i] = timePlate;

                // Two pooled lists per staff, indexed by NUMBER_TYPE_MIN and NUMBER_TYPE_SEC.
                numbersList[i] = new List<GameObject>[2];
                // 分と秒
                for (int j = 0; j < 2; j++)
                {
                    numbersList[i][j] = new List<GameObject>();
                }

                // Plates start inactive, and nothing in Init activates them.
                timePlate.SetActive(false);
            }

            // Must complete before the list is built so that the plates reflect saved levels and
            // unlock states.
            await LoadFromLocal();

            // These three calls lay out the panel, its backing and the scroll content, in that
            // order.
            InitStaffListParts();
            InitStaffListViewBack();
            InitStaffListView();

            // Listeners are initialised after the UI they serve has been built.
            StaffBtnListener.Init(main);
            StaffListBlockPlateListener.Init(main);
            StaffBlockPlateListener.Init(main);
        }

        // 境内社リスト（パーツ）画面の初期化
        public static void InitStaffListParts()
        {
            var rectTrans = main.staffListParts.GetComponent<RectTransform>();
            // Zero scale hides the panel while it stays active; Update's START branch adds 0.1 per
            // call until the scale reaches 1.
            rectTrans.localScale = Vector3.zero;
            rectTrans.sizeDelta = new Vector2(STAFF_LIST_PARTS_WIDTH, STAFF_LIST_PARTS_HEIGHT);
            rectTrans.localPosition = Vector3.zero;
        }

        // 境内社リスト表示背面の初期化
        public static void InitStaffListViewBack()
        {
            var rectTrans = main.staffListViewBack.GetComponent<RectTransform>();
            // The backing stays at full scale and scales together with its parent panel.
            rectTrans.localScale = Vector3.one;
            rectTrans.sizeDelta = new Vector2(STAFF_LIST_VIEW_WIDTH, STAFF_LIST_VIEW_HEIGHT);
            rectTrans.localPosition = Vector3.zero;
        }

        // 境内社リストビュー初期化
        public static void InitStaffListView()
        {
            var parent = main.staffListView;
            var rectTrans = parent.GetComponent<RectTransform>();
            rectTrans.localScale = Vector3.one;
            // The view is narrower than the panel by the 16-unit left and right margins.
            rectTrans.sizeDelta = new Vector2(STAFF_LIST_VIEW_WIDTH - 32, STAFF_LIST_VIEW_HEIGHT);
            rectTrans.localPosition = Vector3.zero;
            // Plates are parented under the Viewport/Content child, which is found by path. A
            // renamed child would make Find return null and the next line fail.
            var content = parent.transform.Find("Viewport/Content");
            var rectTrans2 = content.GetComponent<RectTransform>();
            rectTrans2.localScale = Vector3.one;
            rectTrans2.localPosition = new Vector3(0, 0, 0);

            // posY stays 0, so all plates form a single row that advances along X.
            float posX = 0;
            float posY = 0;
            float endX = 0;

            // Iterates staffs rather than masters; each record's staffNumber selects its master.
            for (int i = 0; i < staffs.Length; i++)
            {
                var staff = staffs[i];

                // Staff whose master has isDisp false get no plate. Their levelUpText and
                // levelUpBtnPlate stay unset, and Update and UnlockByJinjaLevel skip them through
                // the same isDisp test.
                if (staffMasters[staff.staffNumber].isDisp)
                {
                    var width = CreatePlate(staff, posX, posY, content);
                    // With three displayed staff, posX takes the values 0, 122 and 244, and endX
                    // reaches 366.
                    posX += width + PLATE_MARGIN;
                    endX += width + PLATE_MARGIN;
                }
            }
            // Removes the gap after the last plate, so 366 becomes 350: three 106-wide plates and
            // two 16-wide gaps. With no displayed plate endX stays 0 and this step is skipped.
            if (endX >= PLATE_MARGIN)
            {
                endX -= PLATE_MARGIN;
            }
            var rectTrans3 = content.GetComponent<RectTransform>();
            rectTrans3.localScale = Vector3.one;
            // Content width matches the plates exactly, so scrolling covers the row and no more.
            rectTrans3.sizeDelta = new Vector2(endX, STAFF_LIST_VIEW_HEIGHT);
            rectTrans3.localPosition = new Vector3(0, 0, 0);

            parent.SetActive(true);
        }

        /// <summary>
        /// 境内社リストのプレートを作成する
        /// </summary>
        /// <param name="si">境内社情報</param>
        /// <param name="x">表示位置Ｘ</param>
        /// <param name="y">表示位置Ｙ</param>
        /// <param name="content">親</param>
        /// <returns>プレートの横幅</returns>
        public static float CreatePlate(StaffInfo si, float x, float y, Transform content)
        {
            // Indexed by staff number, which matches the order of the master entries.
            var staffMaster = staffMasters[si.staffNumber];
            float width = PLATE_WIDTH;
            int height = PLATE1_HEIGHT;

            //プレートキー
            var key = 5 + "_" + staffMaster.charaNumber + "_0";
            var mapObj = MapObjects.mapObjects[key];

            // プレート
            var parent = content;
            var obj = UnityEngine.Object.Instantiate(main.staffListPlatePrefab);

            var plateRectTrans = obj.GetComponent<RectTransform>();
            plateRectTrans.SetParent(parent);
            plateRectTrans.localScale = Vector3.one;
            plateRectTrans.sizeDelta = new Vector2(width, height);
            // The plate uses offset 92, and the two buttons created below use offsets 54 and 16 in
            // the same column.
            plateRectTrans.localPosition = new Vector3(x, y + STAFF_LIST_PLATE_POS_Y, 0);

            // Stores the tap handler and this staff's number on the plate's listener; the byte
            // cast is enough for the four staff numbers.
            SetPlateEvent(obj, OnClickStaffPlate, (byte)si.staffNumber);

            // The master keeps this plate so that UnlockByJinjaLevel can attach the level label to
            // it later. Because the reference lives on the shared master, building the list again
            // would replace it with the newest plate.
            staffMaster.plate = obj;

            // 画像
            {
                // The sprite is set on the prefab's Image before instantiating, so the new
                // instance is created with it already assigned.
                var selector = main.selectorPrefab.GetComponent<Image>();
                // The sprite key adds four more zero fields to the plate key.
                var stfKey = key + "_0_0_0_0";
                var stfSprite = main.mapSprites[stfKey];

                selector.sprite = stfSprite;

                var image = UnityEngine.Object.Instantiate(main.selectorPrefab);
                var rectTrans = image.GetComponent<RectTransform>();
                rectTrans.SetParent(plateRectTrans);
                rectTrans.localScale = Vector3.one;
                rectTrans.sizeDelta = new Vector2(stfSprite.rect.width, stfSprite.rect.height);
                // Centres the sprite inside the plate and truncates to whole units; for example a
                // 64-wide sprite gives (106-64)/2 = 21, and a 65-wide one gives 20.
                float posX = (int)((width - stfSprite.rect.width) / 2);
                float posY = (int)((height - stfSprite.rect.height) / 2);
                if (si.staffNumber == STAFF_NUMBER_DOG)
                {
                    posY += 6;
                }
                rectTrans.localPosition = new Vector3(posX, posY, 0);
                // レベルプレートの表示
                if (si.state != StaffInfo.STATE_NONE)
                {
                    // Only unlocked staff get a level label here; UnlockByJinjaLevel adds it at
                    // unlock time using the same offsets 8 and 89.
                    StaffManager.SetLevelLabel(obj, si.level, staffMaster, 8, 89);
                }
            }

            // ボタンプレート２
            {
                // The second button gets a fixed caption and its own handler, OnClickStaffBtn2.
                var btnPlate = UnityEngine.Object.Instantiate(main.staffListBtn2Prefab);

                var rectTrans = btnPlate.GetComponent<RectTransform>();
                rectTrans.SetParent(parent);
                rectTrans.localScale = Vector3.one;
                rectTrans.sizeDelta = new Vector2(STAFF_LIST_BTN2_WIDTH, STAFF_LIST_BTN2_HEIGHT);
                rectTrans.localPosition = new Vector3(x, y + STAFF_LIST_BTN2_POS_Y, 0);

                SetPlateEvent(btnPlate, OnClickStaffBtn2, (byte)si.staffNumber);

                // アイテム名・テキスト
                var gameObj = UnityEngine.Object.Instantiate(main.plateTextPrefab);
                Text text = gameObj.GetComponent<Text>();

                // This caption never changes after creation, unlike the first button's caption.
                text.text = TextManager.Get(TextManager.INDEX_BTN_PUT);
                text.fontSize = 16;

                rectTrans = gameObj.GetComponent<RectTransform>();
                rectTrans.SetParent(btnPlate.transform);
                rectTrans.localScale = Vector3.one;
                rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, rectTrans.sizeDelta.y);
                rectTrans.localPosition = new Vector3(0, 0, 0);
            }

            // ボタンプレート１
            {
                var btnPlate = UnityEngine.Object.Instantiate(main.staffListBtn1Prefab);
                // Kept on the StaffInfo so that UnlockByJinjaLevel can attach the stone label to
                // this button after an unlock.
                si.levelUpBtnPlate = btnPlate;

                var rectTrans = btnPlate.GetComponent<RectTransform>();
                rectTrans.SetParent(parent);
                rectTrans.localScale = Vector3.one;
                rectTrans.sizeDelta = new Vector2(STAFF_LIST_BTN1_WIDTH, STAFF_LIST_BTN1_HEIGHT);
                rectTrans.localPosition = new Vector3(x, y + STAFF_LIST_BTN1_POS_Y, 0);

                SetPlateEvent(btnPlate, OnClickStaffBtn1, (byte)si.staffNumber);

                // アイテム名・テキスト
                var gameObj = UnityEngine.Object.Instantiate(main.plateTextPrefab);
                Text text = gameObj.GetComponent<Text>();

                // Update writes the countdown and the level-up caption into this Text, and
                // UnlockByJinjaLevel replaces the lock caption with the level-up one.
                si.levelUpText = text;

                string btnText;
                int textFontSize = 16;
                // The caption depends on state: unlocked staff show level-up at size 15. Locked
                // staff show an event-lock caption at size 14, or a level-lock caption at size 15.
                if (si.state != StaffInfo.STATE_NONE)
                {
                    btnText = TextManager.Get(TextManager.INDEX_BTN_LEVELUP);
                    textFontSize = 15;
                }
                else
                {
                    // An unlock level of zero or less means the lock does not depend on level, so
                    // an event caption is shown instead of a level.
                    if (staffMaster.unlockLevel <= 0)
                    {
                        btnText = TextManager.Get(TextManager.INDEX_BTN_LOCK_EVENT);
                        textFontSize = 14;
                    }
                    else
                    {
                        // The unlock level is placed between two text fragments to form the
                        // caption.
                        btnText = TextManager.Get(TextManager.INDEX_BTN_LOCK_LV_1) + staffMaster.unlockLevel + TextManager.Get(TextManager.INDEX_BTN_LOCK_LV_2);
                        textFontSize = 15;
                    }
                }
                text.text = btnText;
                text.fontSize = textFontSize;

                rectTrans = gameObj.GetComponent<RectTransform>();
                rectTrans.SetParent(btnPlate.transform);
                rectTrans.localScale = Vector3.one;
                rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, rectTrans.sizeDelta.y);
                rectTrans.localPosition = new Vector3(0, 0, 0);

                // Only unlocked type-2 staff show a stone count, placed at (44, -12) on the
                // button.
                if (staffMaster.staffType == StaffManager.STAFF_TYPE_2 && si.state != StaffInfo.STATE_NONE)
                {
                    SetMaterialLabel(btnPlate, si, staffMaster, 44, -12);
                }
            }

            // Always PLATE_WIDTH, so InitStaffListView advances each column by the same step.
            return width;
        }

        // レベル表示
        public static void SetLevelLabel(GameObject parent, int level, StaffMaster sm, float posX, float posY)
        {
            // The label is created once per master and reused. Later calls only refresh the digits
            // and reactivate it, so the parent and position apply only on the first call.
            if (sm.levelLabel == null)
            {
                sm.levelLabel = UnityEngine.Object.Instantiate(main.uioPrefab);
                Image image = sm.levelLabel.GetComponent<Image>();
                // The label background uses the sprite "mainicon3".
                image.sprite = main.rscSprites["mainicon" + 3];
                RectTransform rectTrans = image.GetComponent<RectTransform>();
                rectTrans.SetParent(parent.transform);
                rectTrans.localScale = Vector3.one;
                rectTrans.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
                // A bottom-left pivot makes localPosition the label's lower-left corner.
                rectTrans.pivot = new Vector2(0, 0);
                rectTrans.localPosition = new Vector3(posX, posY, -0.01f);
            }
            if (sm.levelNumbers == null)
            {
                sm.levelNumbers = new List<GameObject>();
            }

            // The digit pool lives on the master, so repeated calls reuse the same digit objects.
            SetLevelNumbers(sm.levelLabel, level, sm.levelNumbers);

            sm.levelLabel.SetActive(true);
        }

        // レベル数字を表示
        public static void SetLevelNumbers(GameObject parent, double number, List<GameObject> levelNumbers)
        {
            // Level digits start 15 units to the right of the label's origin.
            SetNumbers(parent, number, levelNumbers, 15, 0);
        }

        /// <summary>
        /// 数字文字を表示
        /// </summary>
        /// <param name="parent">ヘッドアップイメージ</param>
        /// <param name="number">数値</param>
        /// <param name="numbers">数字文字オブジェクトの配列</param>
        /// <param name="posX">表示位置Ｘ</param>
        /// <param name="posY">表示位置Ｙ</param>
        public static void SetNumbers(GameObject parent, double number, List<GameObject> numbers, float posX, float posY)
        {
            // Draws a number as sprite digits in a UI parent. The absolute value is split into
            // decimal digits least-significant first, then drawn left to right using a pool of
            // Image objects that only grows. Unneeded pool entries are hidden.
            bool minus = false;
            if (number < 0)
            {
                minus = true;
                // The sign is taken off here and added back as an extra entry after the digit
                // loop.
                number *= -1;
            }
            float totalWidth = 0;
            var numList = new List<int>();
            // Zero would skip the digit loop entirely, so it is added directly as a single digit.
            if (number == 0)
            {
                numList.Add(0);
                totalWidth = 7;
            }
            else
            {
                double i = number;
                int digit = 0;
                // For 120 the remainders 0, 2 and 1 give numList [0,2,1], which is read backwards
                // to draw 1, 2, 0. Values below 1 never enter the loop, so 0.5 yields no digits. A
                // fraction is dropped by the cast, so 12.5 draws as 12.
                while (i >= 1)
                {
                    double r = i % 10;
                    numList.Add((int)r);
                    totalWidth += r == 1 ? 4 : 7;
                    i = (i - r) / 10;
                    digit++;
                }
            }
            if (minus)
            {
                // Value 10 is appended after the digits, so the backward read draws it first, to
                // the left of them.
                numList.Add(10);
                totalWidth += 7;
            }
            var pre = "numS";
            // Zero switches to the sprite set at NUMBER_OFFSET_RED; every other value uses offset
            // 0.
            var offset = number == 0 ? UiManager.NUMBER_OFFSET_RED : 0;

            float x = 0;
            var rectTrans = parent.GetComponent<RectTransform>();
            for (int i = 0; i < numList.Count; i++)
            {
                // Reads from the end of the list so the most significant entry is drawn at x = 0.
                int num = numList[numList.Count - i - 1];
                GameObject obj;
                // New Image objects are created only when the pool is too short, and they stay in
                // the pool afterwards.
                if (i >= numbers.Count)
                {
                    obj = UnityEngine.Object.Instantiate(main.uioPrefab);
                    obj.transform.SetParent(parent.transform, false);
                    numbers.Add(obj);
                }
                else
                {
                    obj = numbers[i];
                }
                obj.SetActive(true);
                // Glyph 1 advances 5 units and every other glyph 7. Its pivot x of 1/7 starts the
                // 7-wide sprite one unit left of its position.
                int charWidth = num == 1 ? 5 : 7;
                Image image = obj.GetComponent<Image>();
                image.sprite = main.rscSprites[pre + (offset + num)];
                RectTransform transform = image.GetComponent<RectTransform>();
                transform.localScale = Vector3.one;
                transform.sizeDelta = new Vector2(7, 10);
                transform.pivot = num == 1 ? new Vector2(1 / 7f, 0) : new Vector2(0, 0);
                // A slight negative Z keeps the digits in front of the label image.
                transform.localPosition = new Vector3(posX + x, posY, -0.001f);
                x += charWidth;
            }
            // Pool entries beyond the current digit count are hidden rather than destroyed, so a
            // later longer number can reuse them.
            if (numList.Count < numbers.Count)
            {
                for (int i = numList.Count; i < numbers.Count; i++)
                {
                    numbers[i].SetActive(false);
                }
            }
        }

        // 素材数を表示
        public static void SetMaterialLabel(GameObject parent, StaffInfo si, StaffMaster sm, float posX, float posY)
        {
            // Uses the same create-once caching as SetLevelLabel, with a separate label and pool
            // per master.
            if (sm.materialLabel == null)
            {
                sm.materialLabel = UnityEngine.Object.Instantiate(main.uioPrefab);
                Image image = sm.materialLabel.GetComponent<Image>();
                // The icon sprite key uses UiManager.MATERIAL_STONE_INDEX.
                image.sprite = main.rscSprites["mainicon" + UiManager.MATERIAL_STONE_INDEX];
                RectTransform rectTrans = image.GetComponent<RectTransform>();
                rectTrans.SetParent(parent.transform);
                rectTrans.localScale = Vector3.one;
                rectTrans.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
                rectTrans.pivot = new Vector2(0, 0);
                rectTrans.localPosition = new Vector3(posX, posY, -0.01f);
            }
            if (sm.materialNumbers == null)
            {
                sm.materialNumbers = new List<GameObject>();
            }

            // The count comes from MaterialManager.GetLevelUpStoneNum(), which takes no staff or
            // level argument, so every type-2 staff shows the same figure.
            SetMateriallNumbers(sm.materialLabel, MaterialManager.GetLevelUpStoneNum(), sm.materialNumbers);

            sm.materialLabel.SetActive(true);
        }

        // 素材数字を表示
        public static void SetMateriallNumbers(GameObject parent, double number, List<GameObject> materialNumbers)
        {
            // Stone digits start 12 units to the right of the icon's origin.
            SetNumbers(parent, number, materialNumbers, 12, 0);
        }

        // タイムプレートのＺ位置を変えないようにする
        public static void SetTimePlatePos(GameObject tp, Vector3 gamePos)
        {
            // Converts game coordinates using the extra arguments 6 and 0 as given.
            Vector3 worldPos = Main.GameToWorld(gamePos.x, gamePos.y, gamePos.z, 6, 0);
            // Overrides Z after conversion so the plate's depth does not follow its game position.
            worldPos.z = TIME_PLATE_Z;
            tp.transform.position = worldPos;
        }

        // 境内社状態をクリア
        public static void Clear()
        {
            // Resets each record in place, so Init must have filled staffs first.
            for (int i = 0; i < STAFF_NUM; i++)
            {
                staffs[i].Clear();
            }
        }
        #endregion

        #region 保存・読込

        // ローカルからロード
        public static async UniTask LoadFromLocal()
        {
            // Reads "stf.bytes" in the persistent data folder and falls back to "stf_.bytes", the
            // file SaveToLocal writes first. The main file is accepted only at exactly
            // TMP_DATA_LEN bytes; the backup's length is not checked. If neither file can be read,
            // the state is reset and saved.
            string fname = Path.Combine(Application.persistentDataPath, "stf");
            string filePath = fname + ".bytes";
            long fileDataLen = 0;

            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Any other length counts as damaged and sends the read to the backup file.
                    if (fs.Length == TMP_DATA_LEN)
                    {
                        fileDataLen = fs.Length;
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                    }
                    else
                    {
                        Debug.Log("ファイル破損 : " + filePath);
                        // The backup is opened inside the outer try, so if it fails the catch
                        // block below tries the same backup once more.
                        filePath = fname + "_.bytes";
                        using (FileStream fs2 = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // The backup's real length becomes fileDataLen, which Deserialize uses
                            // to decide how many records to read.
                            fileDataLen = fs2.Length;
                            await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when the main file is missing or unreadable, or when the first backup
                // attempt failed.
                Debug.Log(e);

                try
                {
                    filePath = fname + "_.bytes";
                    using (FileStream fs3 = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        fileDataLen = fs3.Length;
                        await fs3.ReadAsync(tmpData, 0, (int)fs3.Length);
                    }
                }
                catch (Exception e2)
                {
                    Debug.Log(e2);

                    // 読めない場合は初期状態で保存
                    fileDataLen = TMP_DATA_LEN;
                    // Falls back to the default state and writes it out, so the next launch finds
                    // both files present.
                    Clear();
                    await SaveToLocal();
                    return;
                }
            }

            // Parses whatever was read; a short file leaves the later records cleared.
            Deserialize(tmpData, fileDataLen);
        }

        // バイナリから変換
        public static void Deserialize(byte[] data, long fileDataLen)
        {
            // Throws on null. Otherwise it copies one record of StaffInfo.TMP_DATA_LEN bytes at a
            // time into a local buffer and parses it into the matching staffs entry.
            if (data == null)
            {
                throw new Exception("staff data is null.");
            }
            // データ情報
            byte[] tmpData = new byte[StaffInfo.TMP_DATA_LEN];
            // A record's offset is its staff index times StaffInfo.TMP_DATA_LEN, matching the
            // layout Serialize writes.
            int offset = 0;

            for (int i = 0; i < STAFF_NUM; i++)
            {
                StaffInfo si = staffs[i];
                // Records that would start at or past fileDataLen are cleared instead of read. For
                // example, a length equal to two records reads staffs 0 and 1 and clears 2 and 3.
                if (offset < fileDataLen)
                {
                    // 情報のコピー
                    Buffer.BlockCopy(data, offset, tmpData, 0, StaffInfo.TMP_DATA_LEN);
                    // This local buffer hides the static tmpData, so each record is parsed from
                    // its own copy.
                    StaffInfo.Deserialize(tmpData, si);
                }
                else
                {
                    staffs[i].Clear();
                }
                // The offset advances even for cleared records, keeping every record aligned to
                // its staff index.
                offset += StaffInfo.TMP_DATA_LEN;
            }
        }

        // ローカルに保存
        public static async UniTask SaveToLocal()
        {
            // Serialize fills the static tmpData and returns the number of bytes to write.
            int size = Serialize();
            string fname = Path.Combine(Application.persistentDataPath, "stf");
            // The new data goes to the backup name first and is then copied over the main file, so
            // an interrupted save leaves the other file for LoadFromLocal to fall back on.
            string filePath = fname + "_.bytes";
            string dstPath = fname + ".bytes";
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                await fs.WriteAsync(tmpData, 0, size);
            }
            // ファイルのコピー
            await Util.FileCopyAsync(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        // バイナリ化
        public static int Serialize()
        {
            int ret = 0;

            // A single scratch buffer is reused for every staff and copied into tmpData at slot i
            // × StaffInfo.TMP_DATA_LEN.
            byte[] data = new byte[StaffInfo.TMP_DATA_LEN];
            for (int i = 0; i < STAFF_NUM; i++)
            {
                StaffInfo si = staffs[i];
                ret += StaffInfo.Serialize(si, data);

                // The returned sizes are summed into ret, which SaveToLocal uses as the write
                // length.
                Buffer.BlockCopy(data, 0, tmpData, StaffInfo.TMP_DATA_LEN * i, StaffInfo.TMP_DATA_LEN);
            }

            return ret;
        }
        #endregion

        #region 作業員情報表示用

        // レベルアップにかかる時間
        public static int GetLevelUpSec(int level)
        {
            // Table lookup. Levels 0 to 15 index levelUpSecs15 directly, and higher levels use the
            // last entry, 3600. OnClickStaffBtn1 passes the next level, so going from 7 to 8 takes
            // 300 seconds, and level 20 takes 3600. The level must not be negative.
            int ret = 0;

            // 15 is the last valid index of the 16-entry table.
            if (level <= 15)
            {
                ret = levelUpSecs15[level];
            }
            else
            {
                ret = levelUpSecs15[15];
            }

            return ret;
        }
        #endregion

        // パーツ表示開始
        public static void StartParts()
        {
            // Activates the panel and sets START. Update then grows the scale by 0.1 per call from
            // zero, clamping it to 1 after about ten calls.
            partsState = PARTS_STATE_START;
            main.staffListParts.SetActive(true);
        }

        // パーツ表示終了
        public static void EndParts()
        {
            // Sets END; Update shrinks the panel by 0.1 per call and deactivates it once the scale
            // reaches zero.
            partsState = PARTS_STATE_END;
            main.staffListParts.SetActive(true);
        }

        // パーツ状態を設定
        public static void SetState(int state)
        {
            partsState = state;
        }

        #region Update

        // 更新
        public static async UniTask Update(float dTime)
        {
            // The panel scale step is a fixed 0.1 per call, so the animation's speed depends on
            // how often Update runs.
            switch (partsState)
            {
                case PARTS_STATE_START:
                    {
                        GameObject gameObj = main.staffListParts;
                        RectTransform rectTrans = gameObj.GetComponent<RectTransform>();

                        rectTrans.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                        // Because of float rounding, ten steps of 0.1 can overshoot 1 slightly.
                        if (rectTrans.transform.localScale.x > 1.0f)
                        {
                            // Clamping to exactly 1 lets the equality check below end the
                            // animation.
                            rectTrans.localScale = Vector3.one;
                        }

                        // Stops after the clamp, so the panel's scale is left at exactly 1.
                        if (rectTrans.localScale.x == 1.0f)
                        {
                            SetState(PARTS_STATE_STOP);
                        }
                    }
                    break;
                case PARTS_STATE_END:
                    {
                        GameObject gameObj = main.staffListParts;
                        RectTransform rectTrans = gameObj.GetComponent<RectTransform>();

                        rectTrans.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                        // Going below zero is clamped to exactly zero so the next check can end
                        // the shrink.
                        if (rectTrans.transform.localScale.x < 0)
                        {
                            rectTrans.localScale = Vector3.zero;
                        }

                        // The panel is deactivated only once the shrink has fully finished.
                        if (rectTrans.localScale.x == 0)
                        {
                            SetState(PARTS_STATE_STOP);
                            // After STOP is set this branch no longer runs, so the panel stays
                            // inactive until StartParts.
                            gameObj.SetActive(false);
                        }
                    }
                    break;
            }

            // Every unlocked, displayed staff with a running level-up is checked each call,
            // whatever the panel state.
            for (int i = 0; i < staffs.Length; i++)
            {
                var stfInf = staffs[i];
                StaffMaster staffMaster = staffMasters[stfInf.staffNumber];
                // 境内社が解放されている場合
                if (staffMaster.isDisp && (stfInf.state != StaffInfo.STATE_NONE))
                {
                    // レベルアップ中の場合
                    if (stfInf.isLevelUp != StaffInfo.IS_NOT_LEVELUP)
                    {
                        // Looks up the staff's on-map character. A null result only skips the
                        // floating level-up label and the tapped-object refresh below.
                        int charaNumber = staffMasters[i].charaNumber;
                        Character chara = CharacterManager.GetChara(charaNumber);

                        // The countdown text only updates in staff mode; the completion check
                        // after this switch runs in every mode.
                        switch (main.currentMode)
                        {
                            case MainMode.staff:
                                // The text is refreshed at most once per second, with nextDispTime
                                // moved to the next whole second.
                                if (stfInf.nextDispTime <= DateTime.UtcNow)
                                {
                                    stfInf.nextDispTime = Util.TruncateMSec(DateTime.UtcNow + TimeSpan.FromSeconds(1));
                                    TimeSpan ts = stfInf.completeDateTime - DateTime.UtcNow;
                                    // Remaining time is clamped at zero and shown as minutes :
                                    // seconds, each padded to two digits. For example 125.7 s
                                    // becomes min 2, sec 5 and the text "02 : 05". Minutes are not
                                    // capped, so 3600 s shows "60 : 00".
                                    double totalSeconds = Math.Max(ts.TotalSeconds, 0);
                                    int sec = (int)totalSeconds % 60;
                                    int min = (int)totalSeconds / 60;
                                    stfInf.levelUpText.text = min.ToString().PadLeft(2, '0') + " : " + sec.ToString().PadLeft(2, '0');
                                }
                                break;
                        }
                        // 完了時刻チェック
                        if (stfInf.completeDateTime <= DateTime.UtcNow)
                        {
                            // レベルアップ
                            KanKikuchi.AudioManager.SingletonMonoBehaviour<KanKikuchi.AudioManager.SEManager>.Instance.Play(Main.seKeys[5], 1f, 0, 1, false);
                            // Restores the level-up caption in place of the countdown.
                            stfInf.levelUpText.text = TextManager.Get(TextManager.INDEX_BTN_LEVELUP);

                            // 境内社のレベル更新表示
                            if (chara != null)
                            {
                                // The label appears 2 units in front of the character in Z.
                                Vector3 pos = chara.gamePos;
                                pos.z += 2; // キャラクタのＺ位置
                                LabelManager.SetLabel(pos, LabelManager.TYPE_LEVELUP, 0);
                            }

                            // 境内社のレベル加算
                            stfInf.level++;
                            // Clamped so that level never exceeds maxLevel, which lets
                            // OnClickStaffBtn1 test for the maximum with equality.
                            if (stfInf.level > stfInf.maxLevel)
                            {
                                stfInf.level = stfInf.maxLevel;
                            }
                            // レベルアップ完了
                            stfInf.completeDateTime = DateTime.MaxValue.ToUniversalTime();
                            // Resetting both fields keeps the completion branch from firing again
                            // on the next call.
                            stfInf.isLevelUp = StaffInfo.IS_NOT_LEVELUP;

                            {
                                // 穴埋め作業員の解放
                                if (stfInf.staffNumber == STAFF_NUMBER_MIKO && WorkerManager.workers[WorkerManager.MIKO_WORKER_INDEX].unlock == 0)
                                {
                                    // 解放レベルを取得
                                    int unlockLevel = -1;
                                    // Finds the level at which this master's NUMBER_ADD_WORKER
                                    // skill unlocks; the value stays -1 when that skill is not
                                    // listed.
                                    for (int i2 = 0; i2 < staffMaster.skillNumbers.Length; i2++)
                                    {
                                        if (staffMaster.skillNumbers[i2] == SkillMaster.NUMBER_ADD_WORKER)
                                        {
                                            unlockLevel = staffMaster.skillUnlockLevels[i2];
                                            break;
                                        }
                                    }

                                    // The worker unlocks only when the new level equals that level
                                    // exactly and the worker is still locked, so this happens once
                                    // per save.
                                    if (unlockLevel != -1 && stfInf.level == unlockLevel)
                                    {
                                        WorkerManager.workers[WorkerManager.MIKO_WORKER_INDEX].unlock = 1;
                                        // Worker state is saved before the staff state further
                                        // down.
                                        await WorkerManager.SaveToLocal();

                                        // 作業員の最大数を取得
                                        int workerMaxNum = WorkerManager.GetMaxWorkerNum();
                                        BaseInfoManager.SetWorkerMax(workerMaxNum);
                                        BaseInfoManager.AddWorker(1);
                                    }
                                }
                            }

                            // The staff state is saved after every completed level-up, and Update
                            // waits for the write.
                            await SaveToLocal();

                            // レベル表示を更新
                            StaffManager.SetLevelNumbers(staffMaster.levelLabel, stfInf.level, staffMaster.levelNumbers);

                            // もしタップオブジェクトが表示中だったら
                            if (main.tapObjectInfo != null && main.tapObjectInfo.chara != null && chara != null && main.tapObjectInfo.chara.number == chara.number)
                            {
                                // レベル表示
                                UiManager.SetSelectedLevel(stfInf.level);
                                // 最大レベルに達していない場合
                                if (stfInf.maxLevel != stfInf.level)
                                {
                                    // 素材の表示
                                    main.levelUpMaxIcon.SetActive(false);
                                    // Type 1 needs no stones, so the stone icon is hidden; type 2
                                    // shows the current stone cost.
                                    if (staffMaster.staffType == STAFF_TYPE_1)
                                    {
                                        main.levelUpTypeIcon.SetActive(false);
                                    }
                                    else
                                    {
                                        main.levelUpTypeIcon.SetActive(true);
                                        // 素材の数
                                        double needStoneNum = MaterialManager.GetLevelUpStoneNum();
                                        // Current holdings are compared with the cost to choose
                                        // the number colour.
                                        int haveStoneType = FlagManager.GetStone();
                                        int iconKey = MaterialManager.TYPE_STONE;
                                        int color = -1;
                                        // For example, a cost of 5 with 3 held selects the
                                        // NUMBER_OFFSET_RED sprites, while 5 held keeps the
                                        // default of -1.
                                        if (needStoneNum > haveStoneType)
                                        {
                                            color = UiManager.NUMBER_OFFSET_RED;
                                        }
                                        UiManager.SetLevelUpMaterialNumber(needStoneNum, iconKey, color);
                                    }
                                }
                                else
                                {
                                    // レベルＭＡＸ表示
                                    main.levelUpMaxIcon.SetActive(true);
                                    // レベルアップ素材表示を消す
                                    main.levelUpTypeIcon.SetActive(false);
                                }
                            }

                            // パラメータ更新
                            MapManager.power = PutBuildingManager.GetTotalPower();
                            // Power is recomputed and pushed to the UI after every completed
                            // level-up.
                            UiManager.SetNumber(UiManager.NUMBER_TYPE_POWER, MapManager.power, -1);

                            // The other totals are recomputed at the same moment but are not
                            // displayed here.
                            MapManager.basePower = PutBuildingManager.GetTotalBasePower();
                            MapManager.addCoin = PutBuildingManager.GetTotalAddCoin();
                            MapManager.addPrayer = PutBuildingManager.GetTotalAddPrayer();
                        }
                    }
                }
            }
        }

        #endregion

        #region タイムプレート表示

        // 表示メモリを増減
        public static void SetTimeNumbers(int staffIndex, int min, int sec)
        {
            // Draws one staff's minutes and seconds on its time plate, each in its own pooled row
            // of digits.
            SetTimeNumber(staffIndex, NUMBER_TYPE_MIN, min); // タイプ0：分
            SetTimeNumber(staffIndex, NUMBER_TYPE_SEC, sec); // タイプ1：秒
        }

        // 表示メモリを増減
        public static float SetTimeNumber(int staffIndex, int numberType, double number, int keyOffset = -1)
        {
            {
                // World-space version of SetNumbers. It uses the same least-significant-first
                // digit split, gives glyph 1 a width of 0.5 and every other glyph 0.7, and draws
                // SpriteRenderers under the staff's time plate.
                bool minus = false;
                if (number < 0)
                {
                    minus = true;
                    number *= -1;
                }
                float totalWidth = 0;
                List<int> numList = new List<int>();
                if (number == 0)
                {
                    numList.Add(0);
                    // A lone zero counts 0.7, and the padding below then adds a second zero.
                    totalWidth = 0.7f;
                }
                else
                {
                    double i = number;
                    double digit = 0;
                    while (i >= 1)
                    {
                        // For 37 the remainders are 7 and then 3, giving numList [7,3] and a
                        // totalWidth of 1.4.
                        int r = (int)(i % 10);
                        numList.Add(r);
                        totalWidth += r == 1 ? 0.5f : 0.7f;
                        i = (i - r) / 10;
                        digit++;
                    }
                }
                // Minutes and seconds are always padded to at least two digits, so 5 shows as "05"
                // and 0 shows as "00". Each padded zero adds its 0.7 to totalWidth.
                if (numList.Count < 2)
                {
                    // Padding zeros go after the real digits, which puts them on the left once the
                    // list is read backwards: 5 becomes [5,0] and is drawn as 0 then 5.
                    for (int i = numList.Count; i < 2; i++) {
                        numList.Add(0);
                        totalWidth += 0.7f;
                    }
                }
                if (minus)
                {
                    // As in SetNumbers, value 10 is appended last so it is drawn first.
                    numList.Add(10);
                    totalWidth += 0.7f;
                }
                var pre = "numS";
                // The default of -1 means offset 0; a caller can pass another offset to select a
                // different sprite set.
                if (keyOffset == -1)
                {
                    keyOffset = 0;
                }

                float x = 0;

                // Needs the lists that Init created for this staff and number type.
                List<GameObject> numbers = numbersList[staffIndex][numberType];
                float posX = 0.5f;
                float posY = 0;
                // Minutes start at x -1.7 and seconds at 0.4, both at y 0.5. For example the
                // minute digits 1 and 2 span -1.7 to -0.5, that is 0.5 plus 0.7.
                if (numberType == NUMBER_TYPE_MIN)
                {
                    posX = -1.7f;
                }
                else
                {
                    posX = 0.4f;
                }
                posY = 0.5f;
                var parent = numbersParents[staffIndex];
                for (int i = 0; i < numList.Count; i++)
                {
                    int num = numList[numList.Count - i - 1];
                    GameObject obj;
                    if (i >= numbers.Count)
                    {
                        obj = UnityEngine.Object.Instantiate(main.numberPrefab);
                        obj.transform.SetParent(parent.transform, false);
                        numbers.Add(obj);
                    }
                    else
                    {
                        obj = numbers[i];
                    }
                    obj.SetActive(true);
                    // Unlike SetNumbers, only the advance differs for glyph 1; there is no pivot
                    // shift.
                    float charWidth = num == 1 ? 0.5f : 0.7f;
                    obj.GetComponent<SpriteRenderer>().sprite = main.rscSprites[pre + (keyOffset + num)];
                    obj.transform.localPosition = new Vector3(posX + x, posY, -0.001f);
                    x += charWidth;
                }
                // Extra pooled digits are hidden, so a shorter value does not leave old digits
                // showing.
                if (numList.Count < numbers.Count)
                {
                    for (int i = numList.Count; i < numbers.Count; i++)
                    {
                        numbers[i].SetActive(false);
                    }
                }

                // The returned width includes padding and sign; SetTimeNumbers does not use it.
                return totalWidth;
            }
        }
        #endregion

        // 時間表示を全て消す
        public static void ClearTimePlate()
        {
            // Only each staff's timePlate reference is hidden and set to null; the objects are not
            // destroyed here.
            for (int i = 0; i < STAFF_NUM; i++)
            {
                StaffInfo stf = staffs[i];
                // Null entries are skipped, so repeated calls do nothing extra.
                if (stf.timePlate != null)
                {
                    stf.timePlate.SetActive(false);
                    stf.timePlate = null;
                }
            }
        }

        /// <summary>
        /// キャラ番号から境内社の設定を取得する
        /// </summary>
        /// <param name="charaNumber"></param>
        /// <returns></returns>
        public static StaffMaster GetStaffMaster(int charaNumber)
        {
            // Linear scan by charaNumber that returns the first match. It returns null when
            // nothing matches, which GetStaffNumber turns into -1 and isStaff into false.
            for (int i = 0; i < staffMasters.Length; i++)
            {
                var master = staffMasters[i];
                if (master.charaNumber == charaNumber)
                {
                    return master;
                }
            }
            return null;
        }

        // キャラ番号から境内社番号を特定する
        public static int GetStaffNumber(int charaNumber)
        {
            StaffMaster sm = GetStaffMaster(charaNumber);

            // -1 tells callers that the character is not a staff entry.
            if (sm == null)
            {
                return -1;
            }

            return sm.staffNumber;
        }

        // 指定したキャラ番号の場合、境内社かどうか
        public static bool isStaff(int charaNumber)
        {
            StaffMaster sm = GetStaffMaster(charaNumber);

            // True exactly when GetStaffMaster finds a master.
            return (sm != null);
        }

        // 境内社がレベルアップ中かどうか
        public static bool isLevelUp(int staffNumber)
        {
            // staffNumber must be 0 to 3 because it indexes staffs directly.
            StaffInfo stfInfo = staffs[staffNumber];

            return (stfInfo.isLevelUp == StaffInfo.IS_LEVELUP);
        }

        //境内社のレベルアップ完了までの秒数
        public static int GetCompleteSec(int staffNumber)
        {
            StaffInfo stfInfo = staffs[staffNumber];

            // 解放されていない場合
            if (stfInfo.state == StaffInfo.STATE_NONE)
            {
                // int.MaxValue for locked staff, so GetDiamondForComplete also receives that value
                // for them.
                return int.MaxValue;
            }

            // レベルアップしていないの場合
            if (stfInfo.isLevelUp == StaffInfo.IS_NOT_LEVELUP)
            {
                // An idle staff needs no time.
                return 0;
            }

            // Whole seconds left, truncated toward zero. The value turns negative once completion
            // has passed but Update has not yet handled it; for example 1.5 s overdue gives -1.
            int sec = (int)((stfInfo).completeDateTime - DateTime.UtcNow).TotalSeconds;

            return sec;
        }

        //境内社のレベルアップ完了までにかかるダイヤの数
        public static int GetDiamondForComplete(int staffNumber)
        {
            StaffInfo stfInfo = staffs[staffNumber];

            // The diamond price is derived only from the seconds that GetCompleteSec returns.
            int ret = MaterialManager.GetDiamondForComplete(GetCompleteSec(staffNumber));

            return ret;
        }

        private static void SetPlateEvent(GameObject go, Func<byte, UniTask> func, byte staffNumber)
        {
            // The prefab must carry a StaffListPlateListener, which receives the handler and the
            // staff number to pass back on tap.
            var listener = go.GetComponent<StaffListPlateListener>();
            listener.func = func;
            listener.staffNumber = staffNumber;
        }

        // プレート１をタップした
        public static async UniTask OnClickStaffPlate(byte staffNumber)
        {
            // Opens the detail window for the tapped staff; staffNumber indexes staffs.
            Debug.Log("OnClickStaffPlate() staffNumber:" + staffNumber);
            var staff = staffs[staffNumber];
            var staffMaster = staffMasters[staff.staffNumber];

            StaffWindow.Disp(staff);
        }

        // ボタン１をタップした
        public static async UniTask OnClickStaffBtn1(byte staffNumber)
        {
            Debug.Log("OnClickStaffBtn2() staffNumber:" + staffNumber);

            // SE
            KanKikuchi.AudioManager.SingletonMonoBehaviour<KanKikuchi.AudioManager.SEManager>.Instance.Play(Main.seKeys[1], 1f, 0, 1, false);

            // Checks run in order: locked, at maximum level, already levelling (offer diamond
            // completion), and otherwise start a level-up.
            var staffInfo = staffs[staffNumber];
            var staffMaster = staffMasters[staffInfo.staffNumber];

            // 解放されていない場合
            if (staffInfo.state == StaffInfo.STATE_NONE)
            {
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_STAFF_LOCK), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);

                return;
            }

            // 最大レベルに達している場合
            if (staffInfo.level == staffInfo.maxLevel)
            {
                // Equality is enough because Update never lets the level exceed maxLevel.
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_STAFF_MAX_LEVEL), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);

                return;
            }

            // レベルアップ中の場合
            if (staffInfo.isLevelUp != StaffInfo.IS_NOT_LEVELUP)
            {
                // The remaining seconds are priced in diamonds and passed, together with
                // staffInfo, to a no/yes window.
                int sec = GetCompleteSec(staffInfo.staffNumber);
                var btn1Str = TextManager.Get(TextManager.INDEX_NO);
                var btn2Str = TextManager.Get(TextManager.INDEX_YES);
                var diamond = MaterialManager.GetDiamondForComplete(sec);
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_WORKING_TIME), btn1Str, MessageWindow.OnClickCancelBtn, btn2Str, MessageWindow.OnClickDiamondBtn, diamond, null, null, staffInfo);
            }
            else
            {
                // レベルアップを開始する
                int newLevel = staffInfo.level + 1;

                // 素材が必要な境内社の場合
                if (staffMaster.staffType == STAFF_TYPE_2)
                {
                    // 素材の数
                    double needStoneNum = MaterialManager.GetLevelUpStoneNum();
                    // The stone cost does not depend on the level. When it exceeds what is held,
                    // the message shows both numbers and nothing changes.
                    int haveStoneType = FlagManager.GetStone();

                    if (needStoneNum > haveStoneType)
                    {
                        MessageWindow.Disp(String.Format(TextManager.Get(TextManager.INDEX_SHORT_STONE), needStoneNum, haveStoneType), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);

                        return;
                    }

                    // 素材を消費
                    FlagManager.SetStone(haveStoneType - (int)MaterialManager.GetLevelUpStoneNum());

                    // Stones are deducted and flags saved before the level-up is recorded and the
                    // staff file is saved.
                    FlagManager.CheckAndSaveSync();
                }

                // Completion is now plus the duration for the next level, with milliseconds
                // truncated; for example at level 4, newLevel 5 gives 30 s.
                staffInfo.isLevelUp = StaffInfo.IS_LEVELUP;
                staffInfo.completeDateTime = Util.TruncateMSec(DateTime.UtcNow + TimeSpan.FromSeconds(GetLevelUpSec(newLevel)));
                // Setting nextDispTime to now makes Update draw the countdown on its next
                // staff-mode pass.
                staffInfo.nextDispTime = Util.TruncateMSec(DateTime.UtcNow);
                // The running level-up is saved so a restart keeps its completion time.
                await SaveToLocal();
            }
        }

        // ボタン２をタップした
        public static async UniTask OnClickStaffBtn2(byte staffNumber)
        {
            UnityEngine.Debug.Log("OnClickStaffBtn2() staffNumber:" + staffNumber);

            // SE選択
            int se = 1;

            // Sound index 1 is played before any checks, so a locked staff also plays it.
            KanKikuchi.AudioManager.SingletonMonoBehaviour<KanKikuchi.AudioManager.SEManager>.Instance.Play(Main.seKeys[se], 1f, 0, 1, false);

            // 境内社設定
            StaffInfo staffInfo = StaffManager.staffs[staffNumber];
            StaffMaster staffMaster = StaffManager.staffMasters[staffInfo.staffNumber];

            // 解放されていない場合
            if (staffInfo.state == StaffInfo.STATE_NONE)
            {
                // Locked staff only get a message; selection and mode stay unchanged.
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_STAFF_LOCK), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);

                return;
            }

            // Clears the other selections and selects this staff's map object, built from the same
            // key format as CreatePlate, with animation frame 0.
            main.selectedStorageInfo = null;

            main.selectedMapChipIndex = -1;

            // 位置を設定
            string mapKey = 5 + "_" + staffMaster.charaNumber + "_0";
            main.selectedMapObject = MapObjects.mapObjects[mapKey];
            main.selectedMapObjectAnim = 0;

            // 境内社モードの場合
            if (main.currentMode == MainMode.staff)
            {
                // Staff mode is ended before edit mode starts; outside staff mode the selection is
                // made but the mode stays as it is.
                main.EndStaffMode();
                main.StartEditMode();
            }
        }

        public static List<SkillMaster> GetBattleSkill(StaffInfo si)
        {
            // Collects TYPE_BATTLE skills in master order whose unlock level is not -1 and not
            // above the staff's level. NUMBER_NONE entries are skipped before they index
            // skillMasters.
            List<SkillMaster> skills = new List<SkillMaster>();

            StaffMaster staffMaster = StaffManager.staffMasters[si.staffNumber];
            for (int i = 0; i < staffMaster.skillNumbers.Length; i++)
            {
                int id = staffMaster.skillNumbers[i];
                if (id != SkillMaster.NUMBER_NONE)
                {
                    // A skill number indexes skillMasters, whose entries are listed in number
                    // order.
                    SkillMaster skill = skillMasters[id];
                    if (skill.skillType == SkillMaster.TYPE_BATTLE)
                    {
                        int unlockLevel = staffMaster.skillUnlockLevels[i];
                        // 解放スキルかどうか
                        if (unlockLevel != -1 && si.level >= unlockLevel)
                        {
                            skills.Add(skill);
                        }
                    }
                }
            }
            return skills;
        }

        // スキルが解放されているかどうか
        public static bool isSkillUnlocked(int staffNumber, int skillNumber)
        {
            // Uses staffNumber as the index into both arrays and lets the first matching slot
            // decide. A skill that is not listed returns false.
            StaffInfo staffInfo = StaffManager.staffs[staffNumber];

            // マスターデータ
            StaffMaster staffMaster = StaffManager.staffMasters[staffNumber];

            for (int i = 0; i < staffMaster.skillNumbers.Length; i++)
            {
                if (staffMaster.skillNumbers[i] == skillNumber)
                {
                    SkillMaster skill = skillMasters[skillNumber];
                    int unlockLevel = staffMaster.skillUnlockLevels[i];
                    // An unlock level of -1, or a staff level below it, counts as locked. For
                    // example Dog at level 12 has skill 11 (needs 11) but not skill 7 (needs 40).
                    if (unlockLevel == -1 || staffInfo.level < unlockLevel)
                    {
                        return false;
                    }

                    return true;
                }
            }

            // スキルが見つからなかった場合
            return false;
        }

        // 神社のレベルに応じて解放
        public static async UniTask UnlockByJinjaLevel(int level)
        {
            // Unlocks each displayed, still-locked staff whose master unlock level is at or below
            // the given level. It updates that staff's existing plate in place and saves once at
            // the end if anything changed.
            bool isUpdated = false;

            for (int i = 0; i < staffMasters.Length; i++)
            {
                StaffMaster staffMaster = staffMasters[i];

                // 解放レベルに到達している場合
                if (staffMaster.isDisp && level >= staffMaster.unlockLevel)
                {
                    // The master's staffNumber selects the matching record in staffs.
                    var stfInf = staffs[staffMaster.staffNumber];
                    if (stfInf.state == StaffInfo.STATE_NONE)
                    {
                        isUpdated = true;
                        // STATE_NEW takes the staff out of STATE_NONE, so Update and the buttons
                        // treat it as unlocked from now on.
                        stfInf.state = StaffInfo.STATE_NEW;

                        // レベル表示の更新
                        StaffManager.SetLevelLabel(staffMaster.plate, stfInf.level, staffMaster, 8, 89);

                        // ボタンテキストの更新
                        stfInf.levelUpText.text = TextManager.Get(TextManager.INDEX_BTN_LEVELUP);

                        // 素材表示
                        if (staffMaster.staffType == STAFF_TYPE_2)
                        {
                            // Attaches the stone count to the level-up button that CreatePlate
                            // stored on the record.
                            SetMaterialLabel(stfInf.levelUpBtnPlate, stfInf, staffMaster, 44, -12);
                        }
                    }
                }
            }

            // Saves only when at least one staff changed, so calls that unlock nothing do not
            // write files.
            if (isUpdated)
            {
                await SaveToLocal();
            }
        }
    }
}
