/*
 * Builds and drives the storage panel: a strip of five tabbed scroll views whose plates show map
 * objects the player can pick for placement. Init must run first, because every method reads the
 * static main reference. Init sizes the panel, then InitStorageView lays out each tab's plates
 * from the fixed StorageDisp tables and keeps each entry's StorageInfo, plate and label objects on
 * the entry. Later, UnlockByJinjaLevel and AddObject patch that layout in place instead of
 * rebuilding it, and SelectTab switches views and clears new marks. Update animates the panel's
 * scale between the states set by StartParts and EndParts, and a plate click runs
 * OnClickChipPlate, which records a selection on main.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx.Async;
using Newtonsoft.Json;
using KanKikuchi.AudioManager;

namespace LanreBex
{
    /// <summary>
    /// Every member is static, so the panel exists once per run and the tables keep their plate
    /// references between calls.
    /// </summary>
    public sealed class StorageManager
    {
        /// <summary>
        /// Set by Init. All layout and click methods dereference it, so none of them may run before
        /// Init.
        /// </summary>
        private static Main main = null;
        /// <summary>
        /// Holds one of the PARTS_STATE_ values. Update reads it on each call to decide whether to
        /// grow the panel, shrink it or leave it alone.
        /// </summary>
        private static int partsState = 0;

        /// <summary>
        /// LIST_TYPE1 lays plates out in two rows, filled column by column. LIST_TYPE2 lays them
        /// out in a single row with count digits. TabIndexToListType picks one of these per tab.
        /// </summary>
        private const int LIST_TYPE1 = 1;
        private const int LIST_TYPE2 = 2;
        /// <summary>
        /// Panel height in UI units. It is also used as the content height of each scroll view.
        /// </summary>
        private const int PARTS_HEIGHT = 200;
        /// <summary>
        /// Height of each scroll view and of its backdrop, which is less than PARTS_HEIGHT.
        /// </summary>
        private const int VIEW_HEIGHT = 170;
        /// <summary>
        /// Horizontal insets of each view inside the panel. The view is narrowed by both and
        /// shifted right by VIEW_MARGIN_L.
        /// </summary>
        private const int VIEW_MARGIN_L = 12;
        private const int VIEW_MARGIN_R = 12;
        private const int VIEW_MARGIN_T = 12;
        /// <summary>
        /// VIEW_MARGIN_B also serves as the y of the bottom row of plates; the top row sits at y
        /// 94.
        /// </summary>
        private const int VIEW_MARGIN_B = 20;
        private const int PLATE_PADDING = 8;
        /// <summary>
        /// Gap between neighbouring plates. Each plate advances the layout by its width plus this
        /// gap.
        /// </summary>
        private const int PLATE_MARGIN = 10;
        /// <summary>
        /// Plate size in the two-row lists. CreatePlate's width formula gives 64 for a one-by-one
        /// object, and UnlockByJinjaLevel assumes this width for every plate.
        /// </summary>
        private const int PLATE1_WIDTH = 64;
        private const int PLATE1_HEIGHT = 64;
        /// <summary>
        /// Height of plates in the single-row lists, which leaves room for the count digits drawn
        /// at y 122.
        /// </summary>
        private const int PLATE2_HEIGHT = 138;

        /// <summary>
        /// Scale change per Update call while opening or closing. Starting from 0, the scale
        /// reaches 1 after about ten calls, whatever the frame time.
        /// </summary>
        private const float SCALE_SPEED = 0.1f;
        
		/// <summary>
		/// partsState values. STOP leaves the scale alone, START grows it toward 1, and END shrinks
		/// it toward 0 and then hides the panel.
		/// </summary>
		private const int PARTS_STATE_STOP = 0;
		private const int PARTS_STATE_START = 1;
		private const int PARTS_STATE_END = 2;

        /// <summary>
        /// Indexes into the mainicon sprite set. Each is appended to "mainicon" to form the key
        /// looked up in main.rscSprites.
        /// </summary>
        private const int LOCK_ICON_INDEX = 34;
        private const int ACTIVE_TAB_ICON_INDEX = 35;
        private const int INACTIVE_TAB_ICON_INDEX = 36;
        private const int NEW_ICON_INDEX = 49;
        /// <summary>
        /// Values above this are clamped before their digits are split, so the digit loop yields at
        /// most twelve glyphs.
        /// </summary>
        private const double MAX_NUM = 999999999999d;
        /// <summary>
        /// Display caps for the level and count labels; any larger value is shown as 99999.
        /// </summary>
        private const int MAX_DISP_LEVEL = 99999;
        private const int MAX_DISP_COUNT = 99999;

        /// <summary>
        /// The value -1 means no tab has been shown yet, which lets the first SelectTab skip the
        /// deactivation step.
        /// </summary>
        public static int selectedTabIndex = -1;

        /// <summary>
        /// Tab indexes. They index storageViews, storageTabs, storageDispsList and
        /// storageViewContents alike.
        /// </summary>
        public const int TAB_GROUND = 0; // 地面
        public const int TAB_STEP = 1; // 階段
        public const int TAB_TREE = 2; // 樹木
        public const int TAB_BUILDING = 3; // 建物
        public const int TAB_ETC = 4; // その他

        /// <summary>
        /// Both arrays are filled from main in InitStorageViews, in tab order.
        /// </summary>
        private static GameObject[] storageViews = null;
        private static GameObject[] storageTabs = null;

        /// <summary>
        /// Entries of tab GROUND in display order. The four numbers in each row are the entry's
        /// type, number, direction and unlock level, and the null slots are filled with plates and
        /// labels as they are built. Unlock levels never decrease down a table, and the lock logic
        /// in InitStorageView and UnlockByJinjaLevel depends on that order.
        /// </summary>
        private static StorageDisp[] storageDisps0 = new StorageDisp[] {
            new StorageDisp(1, 1, 0, 0, null, null, null, null, null, null, null), 
            new StorageDisp(1, 3, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(1, 7, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(1, 5, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(1, 4, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(1, 15, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(1, 11, 0, 25, null, null, null, null, null, null, null),
            new StorageDisp(1, 14, 0, 25, null, null, null, null, null, null, null),
            new StorageDisp(1, 2, 0, 75, null, null, null, null, null, null, null),
            new StorageDisp(1, 6, 0, 75, null, null, null, null, null, null, null),
            new StorageDisp(1, 9, 0, 125, null, null, null, null, null, null, null),
            new StorageDisp(1, 10, 0, 125, null, null, null, null, null, null, null),
            new StorageDisp(1, 12, 0, 325, null, null, null, null, null, null, null)};
        /// <summary>
        /// Tab STEP. Each object number appears four times, once per direction, so every direction
        /// gets its own plate.
        /// </summary>
        private static StorageDisp[] storageDisps1 = new StorageDisp[] {
            new StorageDisp(2, 1, 3, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 1, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 1, 2, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 1, 1, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 5, 3, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 5, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 5, 2, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 5, 1, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 3, 3, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 3, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 3, 2, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 3, 1, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 2, 3, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 2, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 2, 2, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 2, 1, 0, null, null, null, null, null, null, null),
            new StorageDisp(2, 4, 3, 25, null, null, null, null, null, null, null),
            new StorageDisp(2, 4, 0, 25, null, null, null, null, null, null, null),
            new StorageDisp(2, 4, 2, 25, null, null, null, null, null, null, null),
            new StorageDisp(2, 4, 1, 25, null, null, null, null, null, null, null),
            new StorageDisp(2, 6, 3, 75, null, null, null, null, null, null, null),
            new StorageDisp(2, 6, 0, 75, null, null, null, null, null, null, null),
            new StorageDisp(2, 6, 2, 75, null, null, null, null, null, null, null),
            new StorageDisp(2, 6, 1, 75, null, null, null, null, null, null, null),
            new StorageDisp(2, 7, 3, 75, null, null, null, null, null, null, null),
            new StorageDisp(2, 7, 0, 75, null, null, null, null, null, null, null),
            new StorageDisp(2, 7, 2, 75, null, null, null, null, null, null, null),
            new StorageDisp(2, 7, 1, 75, null, null, null, null, null, null, null)};
        /// <summary>
        /// Tab TREE holds type 4 entries, which matches TypeToTabIndex. All of them unlock at level
        /// 0, and each is shown only once its total is above zero, because this tab uses
        /// LIST_TYPE2.
        /// </summary>
        private static StorageDisp[] storageDisps2 = new StorageDisp[] {
            new StorageDisp(4, 28, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 1, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 31, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 32, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 2, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 7, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 5, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 6, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 27, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 29, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 33, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 34, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 19, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 18, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 20, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 21, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(4, 17, 0, 0, null, null, null, null, null, null, null)};
        /// <summary>
        /// Tab BUILDING holds type 3 entries. Like TREE, they all unlock at level 0 and are shown
        /// only once their total is above zero.
        /// </summary>
        private static StorageDisp[] storageDisps3 = new StorageDisp[] {
            new StorageDisp(3, 24, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 23, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 15, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 16, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 21, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 20, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 18, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 19, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 34, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 25, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 13, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 31, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 37, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 17, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 44, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 35, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 36, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 27, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 22, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 14, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 3, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 2, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 29, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(3, 28, 0, 0, null, null, null, null, null, null, null)};
        /// <summary>
        /// Tab ETC holds type 6 entries. CreatePlate chooses each plate's icon from the object
        /// number.
        /// </summary>
        private static StorageDisp[] storageDisps4 = new StorageDisp[] {
            new StorageDisp(6, 5, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(6, 6, 0, 0, null, null, null, null, null, null, null),
            new StorageDisp(6, 1, 2, 0, null, null, null, null, null, null, null),
            new StorageDisp(6, 2, 0, 25, null, null, null, null, null, null, null),
            new StorageDisp(6, 2, 1, 175, null, null, null, null, null, null, null),
            new StorageDisp(6, 2, 2, 225, null, null, null, null, null, null, null),
            new StorageDisp(6, 2, 3, 275, null, null, null, null, null, null, null),
            new StorageDisp(6, 7, 0, 285, null, null, null, null, null, null, null),
            new StorageDisp(6, 8, 0, 325, null, null, null, null, null, null, null),
            new StorageDisp(6, 9, 0, 375, null, null, null, null, null, null, null),
            new StorageDisp(6, 10, 0, 425, null, null, null, null, null, null, null)};

        /// <summary>
        /// Indexed by tab and filled in InitStorageViews, so every slot is null until Init runs.
        /// </summary>
        public static StorageDisp[][] storageDispsList = new StorageDisp[5][];
        /// <summary>
        /// The scroll content transform of each tab, which becomes the parent of that tab's plates.
        /// </summary>
        public static Transform[] storageViewContents = new Transform[5];

        /// <summary>
        /// Stores main before anything else, because each step below reads it. The views are built
        /// before the button and tab listeners are initialised.
        /// </summary>
        public static async UniTask Init(Main main)
        {
            StorageManager.main = main;
            InitStorageParts();
            InitStorageViewBack();
            InitStorageViews();
            StorageCloseBtnListener.Init(main);
            StorageBtnListener.Init(main);
            StorageBtnListener2.Init(main);
            StorageTabListener.Init(main);
        }

        public static void InitStorageParts()
        {
            var part = main.storageParts.GetComponent<RectTransform>();
            // The panel starts at zero scale, so it stays invisible until StartParts and Update
            // grow it.
            part.localScale = Vector3.zero;
            // The width is the screen width in UI units minus the side margins, and the cast
            // truncates it. For a 1080 px screen at scaleUI 1.5 with 20 units of margin in total,
            // the width is 720 - 20 = 700.
            part.sizeDelta = new Vector2((int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR), PARTS_HEIGHT);
            // The position is measured from the centre and places the panel against the
            // bottom-left corner inside the margins. With 720 x 1280 UI units, x = -360 + marginL
            // and y = -640 + marginB.
            part.localPosition = new Vector3(-((int)(Screen.width / UiManager.scaleUI) / 2) + UiManager.marginL, -((int)(Screen.height / UiManager.scaleUI) / 2) + UiManager.marginB, 0.0f);
        }

        public static void InitStorageViewBack()
        {
            // The backdrop spans the panel's width at VIEW_HEIGHT and stays at full scale at its
            // parent's origin.
            var backObj = main.storageViewBack.GetComponent<RectTransform>();
            backObj.localScale = Vector3.one;
            backObj.sizeDelta = new Vector2((int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR), VIEW_HEIGHT);
            backObj.localPosition = Vector3.zero;
        }

		public static void SetNewLabel(GameObject parent, StorageDisp sd, float posX, float posY)
		{
			// The label is created once per entry and then reused. Its position is applied only at
			// creation, so later calls with other coordinates keep the first position.
			if (sd.newLabel == null)
			{
				sd.newLabel = GameObject.Instantiate<GameObject>(main.uioPrefab);
				var image = sd.newLabel.GetComponent<Image>();
				image.sprite = main.rscSprites["mainicon" + NEW_ICON_INDEX];

				var rect = image.GetComponent<RectTransform>();
				rect.SetParent(parent.transform);
				rect.localScale = Vector3.one;
				rect.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
				rect.pivot = new Vector2(0.0f, 0.0f);
				rect.localPosition = new Vector3(posX, posY, -0.01f);
			}
			// Shown on every call, because SetLooked hides it.
			sd.newLabel.SetActive(true);
		}

        public static void SetLevelLabel(GameObject parent, int level, StorageDisp sd, float posX, float posY)
        {
            // Builds the level badge for a locked plate only once, but redraws its digits on every
            // call. The digits are children of the badge, drawn 15 units in from its left edge.
            if (sd.levelLabel == null)
            {
                sd.levelLabel = GameObject.Instantiate<GameObject>(main.uioPrefab);
                var image = sd.levelLabel.GetComponent<Image>();
                image.sprite = main.rscSprites["mainicon" + 3];

                var rect = image.GetComponent<RectTransform>();
                rect.SetParent(parent.transform);
                rect.localScale = Vector3.one; 
                rect.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
                rect.pivot = new Vector2(0.0f, 0.0f);
                rect.localPosition = new Vector3(posX, posY, -0.01f);
            }
            // The digit pool is created lazily and kept on the entry, so SetNumbers can reuse its
            // glyph objects.
            if (sd.levelNumbers == null)
            {
                sd.levelNumbers = new List<GameObject>();
            }
            SetLevelNumbers(sd.levelLabel, level, sd.levelNumbers);
            sd.levelLabel.SetActive(true);
        }

        /// <summary>
        /// Caps the level at MAX_DISP_LEVEL and draws it at (15, 0) inside the badge.
        /// </summary>
        public static void SetLevelNumbers(GameObject parent, double number, List <GameObject> levelNumbers)
        {
            if (number > MAX_DISP_LEVEL)
            {
                number = MAX_DISP_LEVEL;
            }
            SetNumbers(parent, number, levelNumbers, 15, 0);
        }

        public static void SetNumbers(GameObject parent, double number, List<GameObject> numbers, float posX, float posY)
        {
            // Draws a number as a row of digit sprites under parent. The glyph objects in numbers
            // act as a pool: extra objects are created when needed and surplus ones are hidden.
            bool minus = false;
            // The sign is removed first, so the digit loop only sees a value that is not negative.
            if (number < 0)
            {
                minus = true;
                number = number * - 1;
            }
            if (number > MAX_NUM)
            {
                number = MAX_NUM;
            }
            float wSum = 0;
            List<int> ls = new List<int>();
            // For zero the digit loop would run no times, so zero gets a single 0 glyph.
            if (number == 0)
            {
                ls.Add(0);
                wSum = 7;
            }
            else
            {
                double temp2 = number, temp3 = 0;
                // Splits off digits from the least significant end. For 305, 305 % 10 = 5 and (305
                // - 5) / 10 = 30, then 0, then 3, giving ls = [5, 0, 3]. Any fractional part is
                // dropped along the way. A value between 0 and 1 yields no digits at all, so every
                // glyph in the pool ends up hidden.
                while (temp2 >= 1)
                {
                    double temp4 = temp2 % 10;
                    ls.Add((int)temp4);
                    wSum += temp4 == 1 ? 4 : 7;
                    temp2 = (temp2 - temp4) / 10;
                    temp3++;
                }
            }
            if (minus)
            {
                // The minus sign uses glyph index 10. It is added last, so
                // the reversed read draws it first.
                ls.Add(10); // マイナス.
                wSum += 7;
            }
            string numS = "numS";
            // Zero is drawn from the sprite set shifted by UiManager.NUMBER_OFFSET_RED; every
            // other value uses the base numS sprites.
            int add = number == 0 ? UiManager.NUMBER_OFFSET_RED : 0;
            float x = 0;
            RectTransform parentRect = parent.GetComponent<RectTransform>();
            for (int i = 0; i < ls.Count; i++)
            {
                // Reads ls from the end, so the most significant digit, or the minus sign, is
                // drawn leftmost. With ls = [5, 0, 3], the glyphs 3, 0 and 5 go to x = 0, 7 and
                // 14.
                int n = ls[ls.Count - i - 1];
                GameObject numObj;
                // Pool slot i is reused when it exists. Otherwise a new glyph is created and
                // appended, so the pool only ever grows.
                if (i >= numbers.Count)
                {
                    numObj = GameObject.Instantiate(main.uioPrefab);
                    numObj.transform.SetParent(parent.transform, false);
                    numbers.Add(numObj);
                }
                else
                {
                    numObj = numbers[i];
                }
                numObj.SetActive(true);
                // A 1 advances the pen by 5 instead of 7, and its pivot sits 1 unit (1/7 of the
                // 7-unit width) in from the left, which pulls the narrow glyph left. For 12, the 1
                // sits at x = 0 and the 2 at x = 5.
                int addX = n == 1 ? 5 : 7;
                var image = numObj.GetComponent<Image>();
                image.sprite = main.rscSprites[numS + (add + n)];
                var rect = image.GetComponent<RectTransform>();
                rect.localScale = Vector3.one;
                rect.sizeDelta = new Vector2(7.0f, 10.0f);
                rect.pivot = n == 1 ? new Vector2(0.14285715f, 0) : new Vector2(0, 0);
                rect.localPosition = new Vector3(posX + x, posY, -0.001f);
                x += addX;
            }
            // Hides pool glyphs left over from a longer earlier number. After drawing 305 and then
            // 7, slots 1 and 2 are hidden.
            if (ls.Count < numbers.Count)
            {
                for (int i = ls.Count; i < numbers.Count; i++)
                {
                    numbers[i].SetActive(false);
                }
            }
        }

        public static void SetCountNumbers(GameObject parent, double number, List<GameObject> countNumbers)
        {
            // Caps the count at MAX_DISP_COUNT and draws it at (6, 122), near the top of a
            // PLATE2_HEIGHT plate.
            if (number > MAX_DISP_COUNT)
            {
                number = MAX_DISP_COUNT;
            }
            SetNumbers(parent, number, countNumbers, 6, 122);
        }

        public static void InitStorageViews()
        {
            // Both arrays follow tab order, so index i in each refers to the same tab as
            // storageDispsList[i].
            storageViews = new GameObject[] { main.storageView0, main.storageView1, main.storageView2, main.storageView3, main.storageView4 };
            storageTabs = new GameObject[] { main.storageTab0, main.storageTab1, main.storageTab2, main.storageTab3, main.storageTab4 };

            storageDispsList[0] = storageDisps0;
            storageDispsList[1] = storageDisps1;
            storageDispsList[2] = storageDisps2;
            storageDispsList[3] = storageDisps3;
            storageDispsList[4] = storageDisps4;

            // InitStorageView builds each view and then hides it, and each tab listener is given
            // its own index here.
            for (int i = 0; i < storageViews.Length; i++)
            {
                InitStorageView(i);
                storageTabs[i].GetComponent<StorageTabListener>().tabIndex = i;
            }
            // While selectedTabIndex is still -1, this call only activates view 0 and its tab
            // icon.
            SelectTab(0);
        }

        public static void SelectTab(int tabIndex)
        {
            // Reselecting the current tab does nothing. Leaving a tab marks all of its entries as
            // looked, so their new labels disappear when the player switches away, not when the
            // tab is opened.
            if (tabIndex == selectedTabIndex)
            {
                return;
            }
            if (selectedTabIndex >= 0)
            {
                storageTabs[selectedTabIndex].GetComponent<Image>().sprite = main.rscSprites["mainicon" + INACTIVE_TAB_ICON_INDEX];
                storageViews[selectedTabIndex].SetActive(false);

                // Runs on the tab being left, after that tab's view has been hidden.
                SetLooked(selectedTabIndex);
            }
            selectedTabIndex = tabIndex;
            storageViews[tabIndex].SetActive(true);

            storageTabs[selectedTabIndex].GetComponent<Image>().sprite = main.rscSprites["mainicon" + ACTIVE_TAB_ICON_INDEX];
        }
        public static void SetLooked(int tabIndex)
        {
            // Turns every NEW entry of the tab into LOOKED and hides any new label; entries in
            // other states keep their state. It reads sd.storageInfo, so InitStorageView must have
            // set that first.
            foreach (StorageDisp sd in storageDispsList[tabIndex])
            {
                var si = sd.storageInfo;
                if (si.state == StorageInfo.STATE_NEW)
                {
                    si.state = StorageInfo.STATE_LOOKED;
                }
                if (sd.newLabel != null)
                {
                    sd.newLabel.SetActive(false);
                }
            }
        }

        public static void InitStorageView(int tabIndex)
        {
            var view = storageViews[tabIndex];
            var viewRect = view.GetComponent<RectTransform>();
            viewRect.localScale = Vector3.one;
            // The view is the panel's width minus its own left and right insets. Shifting it right
            // by VIEW_MARGIN_L centres it, because the two insets are equal.
            viewRect.sizeDelta = new Vector2((int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR) - (VIEW_MARGIN_L + VIEW_MARGIN_R), VIEW_HEIGHT);
            viewRect.localPosition = new Vector3(VIEW_MARGIN_L, 0.0f, 0.0f);

            // リスト内のプレート設定
            var content = view.transform.Find("Viewport/Content");
            // The scroll content found at Viewport/Content receives the plates as children, and
            // its width is set from the layout at the end.
            var contentRect = content.GetComponent<RectTransform>();
            contentRect.localScale = Vector3.one;
            contentRect.localPosition = new Vector3(0, 0, 0);
            storageViewContents[tabIndex] = content.transform;

            var listType = TabIndexToListType(tabIndex);
            var disp = storageDispsList[tabIndex];
            float x = 0;
            // Two-row lists start on the top row at y 94; single-row lists start at VIEW_MARGIN_B.
            float y = listType == LIST_TYPE1 ? 94 : VIEW_MARGIN_B;
            float w = 0;
            int count = 0;
            // unlockLevel stays -1 while entries are within BaseInfoManager.jinjaLv. The first
            // entry above that level sets the cutoff: it and every later entry at the same or a
            // lower level are built locked, and entries beyond the cutoff get no plate. Because
            // levels ascend, this shows every reachable entry plus the next tier locked.
            int unlockLevel = -1;
            for (int i = 0; i < disp.Length; i++)
            {
                var sd = disp[i];
                // The entry keeps its StorageInfo, so SetLooked and UnlockByJinjaLevel can change
                // its state later.
                var info = StorageInfoManager.Get(sd.type, sd.number);
                sd.storageInfo = info;
                // With jinjaLv 30 on tab GROUND, the eight entries at levels 0 and 25 are
                // unlocked, the two at 75 are built locked, and the entries at 125 and 325 are
                // skipped.
                if (unlockLevel == -1 || sd.unlockLevel <= unlockLevel)
                {
                    if (unlockLevel == -1 && BaseInfoManager.jinjaLv < sd.unlockLevel)
                    {
                        unlockLevel = sd.unlockLevel;
                    }
                    var isLock = unlockLevel == -1 ? false : true;
                    var width = CreatePlate(sd, isLock, tabIndex, x, y);
                    // A width of -1 means CreatePlate built nothing, so the position does not
                    // advance.
                    if (width != -1)
                    {
                        // The two-row layout fills each column top then bottom. An even count
                        // moves to the bottom row and adds a column to the width; an odd count
                        // moves x to the next column and back to the top. With 64-wide plates,
                        // entry 0 goes to (0, 94), entry 1 to (0, 20) and entry 2 to (74, 94).
                        if (listType == LIST_TYPE1)
                        {
                            if (count % 2 == 0)
                            {
                                y = VIEW_MARGIN_B;
                                w += width + PLATE_MARGIN;
                            }
                            else
                            {
                                x += width + PLATE_MARGIN;
                                y = 94;
                            }
                            count++;
                        }
                        else
                        {
                            x += width + PLATE_MARGIN;
                            w += width + PLATE_MARGIN;
                        }
                    }
                }
            }
            // Drops the gap after the last column; an empty tab keeps a width of 0.
            if (w >= PLATE_MARGIN)
            {
                w -= PLATE_MARGIN;
            }
            contentRect.localScale = Vector3.one;
            contentRect.sizeDelta = new Vector2(w, PARTS_HEIGHT);
            contentRect.localPosition = new Vector3(0, 0, 0);

            // Every view starts hidden, and SelectTab shows one.
            view.SetActive(false);
        }

        public static int TabIndexToListType(int tabIndex)
        {
            // TREE and BUILDING use the single-row list with counts; every other tab uses the
            // two-row list.
            if (tabIndex == TAB_TREE || tabIndex == TAB_BUILDING)
            {
                return LIST_TYPE2;
            }
            return LIST_TYPE1;
        }

        /// <summary>
        /// プレート生成.
        /// </summary>
        public static float CreatePlate(StorageDisp sd, bool isLock, int tabIndex, float x, float y)
        {
            // Returns the plate width, or -1 when a single-row tab's entry has a total of 0, in
            // which case no plate is made.
            var listType = TabIndexToListType(tabIndex);
            var info = StorageInfoManager.Get(sd.type, sd.number);
            if (listType == LIST_TYPE2 && info.total == 0)
            {
                return -1;
            }

            var h = listType == LIST_TYPE1 ? PLATE1_HEIGHT : PLATE2_HEIGHT;
            var key = sd.type + "_" + sd.number + "_" + sd.direction;
            var mo = MapObjects.mapObjects[key];
            // The width grows by 24 for each extra cell in x or y, plus 8 of padding on each side.
            // A 1x1 object gives 48 + 16 = 64, and a 2x1 object gives 88.
            var w = 48 + (mo.wx - 1) * 24 + (mo.wy - 1) * 24 + 2 * 8;
            var content = storageViewContents[tabIndex];
            var plate = GameObject.Instantiate(main.platePrefab);
            var plateRect = plate.GetComponent<RectTransform>();
            plateRect.SetParent(content);
            plateRect.localScale = Vector3.one;
            plateRect.sizeDelta = new Vector2(w, h);
            plateRect.localPosition = new Vector3(x, y, 0);

            // Locked plates are bound with type 0, which OnClickChipPlate ignores.
            // UnlockByJinjaLevel later rebinds them with the real type.
            SetPlateEvent(plate, OnClickChipPlate, isLock ? (byte)0 : mo.type, mo.number, mo.direction);

            // The sprite is set on the prefab's own Image and the prefab is then cloned, so each
            // chip starts with the sprite chosen just before it is instantiated.
            var selector = main.selectorPrefab.GetComponent<Image>();

            if (isLock)
            {
                var sprite = main.rscSprites["mainicon" + LOCK_ICON_INDEX];
                selector.sprite = sprite;

                var chip = GameObject.Instantiate(main.selectorPrefab);
                var chipRect = chip.GetComponent<RectTransform>();
                chipRect.SetParent(plateRect);
                chipRect.localScale = Vector3.one;
                chipRect.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                // Centres the lock icon within the first 64 units of the plate and places it 22
                // units up, below the level badge at y 48.
                var cx = 32.0f - sprite.rect.width / 2.0f;
                var cy = 22.0f;
                chipRect.localPosition = new Vector3(cx, cy, 0);

                sd.rockObj = chip;

                SetLevelLabel(plate, sd.unlockLevel, sd, 6, 48.0f);
            }
            else if (tabIndex == TAB_ETC)
            {
                // Chooses the icon from the object number. For number 2 the direction is added, so
                // each direction shows its own icon.
                string spriteKey = "";
                if (mo.number == 5)
                {
                    spriteKey = "etcicon" + 0;
                }
                else if (mo.number == 1)
                {
                    spriteKey = "etcicon" + 1;
                }
                else if (mo.number == 2)
                {
                    spriteKey = "etcicon" + (2 + mo.direction);
                }
                else if (mo.number == 6)
                {
                    spriteKey = "etcicon" + 6;
                }
                else if (mo.number == 7)
                {
                    spriteKey = "etcicon" + 7;
                }
                else if (mo.number == 8)
                {
                    spriteKey = "etcicon" + 8;
                }
                else if (mo.number == 9)
                {
                    spriteKey = "etcicon" + 9;
                }
                else if (mo.number == 10)
                {
                    spriteKey = "etcicon" + 10;
                }
                var sprite = main.rscSprites[spriteKey];
                selector.sprite = sprite;

                var chip = GameObject.Instantiate(main.selectorPrefab);
                var chipRect = chip.GetComponent<RectTransform>();
                chipRect.SetParent(plateRect);
                chipRect.localScale = Vector3.one;
                chipRect.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                // Centres the icon in a 64 x 64 square at the plate's left edge.
                var cx = 32.0f - sprite.rect.width / 2.0f;
                var cy = 32.0f - sprite.rect.height / 2.0f;
                chipRect.localPosition = new Vector3(cx, cy, 0);
            }
            else
            {
                // w1 and h1 centre the assembled chips. w1 is half the plate width minus 24, and
                // h1 halves the space left after a stack of 36 plus 12 per extra cell in x, y and
                // z, using integer division. For a 1x1x1 object in a 64 x 64 plate, w1 = 8 and h1
                // = (64 - 36) / 2 = 14, the spot UnlockByJinjaLevel also uses.
                var w1 = w / 2.0f - 24.0f;
                var h1 = (h - (36 + (mo.wx - 1) * 12 + (mo.wy - 1) * 12 + (mo.wz - 1) * 12)) / 2;
                // Walks the object's cells layer by layer. Main.CheckChipImg decides which cells
                // get a chip, whose sprite is looked up by the key plus "_0_" and the cell
                // coordinates.
                for (int i1 = 0; i1 < mo.wz; i1++)
                {
                    for (int i2 = 0; i2 < mo.wy; i2++)
                    {
                        for (int i3 = 0; i3 < mo.wx; i3++)
                        {
                            if (Main.CheckChipImg(i3, i2, i1, mo.wz))
                            {
                                var mapKeyShared = key + "_0_" + i3 + "_" + i2 + "_" + i1;
                                var sprite = main.mapSprites[mapKeyShared];
                                selector.sprite = sprite;
                                var chip = GameObject.Instantiate(main.selectorPrefab);
                                var chipRect = chip.GetComponent<RectTransform>();
                                chipRect.SetParent(plateRect);
                                chipRect.localScale = Vector3.one;
                                chipRect.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                                // Isometric placement: each step in x moves 24 right and 12 up,
                                // and each step in y moves 24 left and 12 up. Each layer adds 12,
                                // plus 12 more for any layer above the ground. For cell (1, 0, 1)
                                // of a 2x1x2 object, cx = w1 + 12 and cy = h1 + 36.
                                var cx = w1 + i3 * 24 - i2 * 24 - (mo.wx - mo.wy) * 12;
                                var cy = h1 + i3 * 12 + i2 * 12 + i1 * 12 + (i1 > 0 ? 12 : 0);
                                chipRect.localPosition = new Vector3(cx, cy, 0);
                            }
                        }
                    }
                }
            }

            // Single-row plates show how many of the object are held. The digit pool lives on the
            // entry, so AddObject can redraw it later.
            if (listType == LIST_TYPE2)
            {
                if (sd.countNumbers == null)
                {
                    sd.countNumbers = new List<GameObject>();
                }
                SetCountNumbers(plate, info.count, sd.countNumbers);
            }

            // An unlocked plate for an unseen entry gets the new label near its top-right corner,
            // 30 units in from the right and 16 below the top.
            if (info.state == StorageInfo.STATE_NEW && !isLock)
            {
                SetNewLabel(plate, sd, w - 30, h - 16);
            }

            // The entry keeps its plate, so later unlocks and count changes update it in place.
            sd.plate = plate;
            return w;
        }

        public static int TypeToTabIndex(int type)
        {
            // Maps an object type to its tab by position: types 0, 1 and 5 go to GROUND, 2 to
            // STEP, 3 to BUILDING, 4 to TREE and 6 to ETC. A type outside 0 to 6 throws
            // IndexOutOfRangeException.
            int[] convs = new int[] { TAB_GROUND, TAB_GROUND, TAB_STEP, TAB_BUILDING, TAB_TREE, TAB_GROUND, TAB_ETC };
            return convs[type];
        }

        public static void UnlockByJinjaLevel(int level)
        {
            // Applies a newly reached level to the two-row tabs without rebuilding them. Entries
            // at exactly this level lose their lock and gain a chip, a click binding and a new
            // label. Entries on the next higher tier get locked plates if they have none, and
            // entries below the level are left unchanged but still keep their place in the layout.
            for (int tabIndex = 0; tabIndex < storageDispsList.Length; tabIndex++)
            {
                // TREE and BUILDING are skipped.
                if (tabIndex != TAB_GROUND && tabIndex != TAB_STEP && tabIndex != TAB_ETC)
                {
                    continue;
                }
                var disp = storageDispsList[tabIndex];
                float x = 0;
                float y = 94;
                float w = 0;
                int count = 0;
                int unlockLevel = -1;
                // Follows the same two-row pattern as InitStorageView, but it advances for every
                // entry and assumes each plate is PLATE1_WIDTH wide. Entry i therefore sits at x =
                // (i / 2) * 74, with y = 94 for even i and y = 20 for odd i.
                for (int i = 0; i < disp.Length; i++)
                {
                    var sd = disp[i];
                    if (sd.unlockLevel >= level)
                    {
                        // An entry at exactly this level expects its plate to exist already, built
                        // locked as the next tier by InitStorageView or by an earlier call.
                        if (sd.unlockLevel == level)
                        {
                            // Only an entry in state NONE becomes NEW; an entry already looked at
                            // keeps its state.
                            if (sd.storageInfo.state == StorageInfo.STATE_NONE)
                            {
                                sd.storageInfo.state = StorageInfo.STATE_NEW;
                            }

                            if (sd.rockObj != null)
                            {
                                sd.rockObj.SetActive(false);
                            }

                            if (sd.levelLabel != null)
                            {
                                sd.levelLabel.SetActive(false);
                            }

                            var key = sd.type + "_" + sd.number + "_" + sd.direction;
                            var mo = MapObjects.mapObjects[key];
                            // Replaces the locked plate's type 0 binding, so clicks now select the
                            // object.
                            SetPlateEvent(sd.plate, OnClickChipPlate, mo.type, mo.number, mo.direction);

                            var selector = main.selectorPrefab.GetComponent<Image>();
                            var plateRect = sd.plate.GetComponent<RectTransform>();
                            Sprite sprite;
                            float cx, cy;
                            if (tabIndex == TAB_ETC)
                            {
                                string spriteKey = "";
                                if (mo.number == 5)
                                {
                                    spriteKey = "etcicon" + 0;
                                }
                                else if (mo.number == 1)
                                {
                                    spriteKey = "etcicon" + 1;
                                }
                                else if (mo.number == 2)
                                {
                                    spriteKey = "etcicon" + (2 + mo.direction);
                                }
                                else if (mo.number == 6)
                                {
                                    spriteKey = "etcicon" + 6;
                                }
                                else if (mo.number >= 7 && mo.number <= 10)
                                {
                                    // Numbers 7 to 10 map to etcicon7 through etcicon10, the same
                                    // keys that CreatePlate picks one by one.
                                    spriteKey = "etcicon" + (7 + (mo.number - 7));
                                }
                                sprite = main.rscSprites[spriteKey];
                                // Uses the same centring as CreatePlate, written with PLATE1_WIDTH
                                // and PLATE1_HEIGHT: a 40-wide sprite lands at x = 12.
                                cx = (PLATE1_WIDTH - sprite.rect.width) / 2.0f;
                                cy = (PLATE1_HEIGHT - sprite.rect.height) / 2.0f;
                            }
                            else
                            {
                                // Only the chip of cell (0, 0, 0) is drawn, at (8, 14). That
                                // matches CreatePlate's layout for a 1x1x1 object in a 64 x 64
                                // plate.
                                var mapKeyShared = key + "_0_0_0_0";
                                sprite = main.mapSprites[mapKeyShared];
                                cx = 8;
                                cy = 14;
                            }
                            selector.sprite = sprite;
                            var chip = GameObject.Instantiate(main.selectorPrefab);
                            var chipRect = chip.GetComponent<RectTransform>();
                            chipRect.SetParent(plateRect);
                            chipRect.localScale = Vector3.one;
                            chipRect.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                            chipRect.localPosition = new Vector3(cx, cy, 0);

                            // A fixed spot that equals CreatePlate's w - 30 and h - 16 for a 64 x
                            // 64 plate.
                            SetNewLabel(sd.plate, sd, 34.0f, 48.0f);
                        }
                        else if (unlockLevel == -1 || unlockLevel == sd.unlockLevel)
                        {
                            unlockLevel = sd.unlockLevel;
                            if (sd.plate == null)
                            {
                                var isLock = true;
                                CreatePlate(sd, isLock, tabIndex, x, y);
                            }
                        }
                    }
                    if (count % 2 == 0)
                    {
                        y = VIEW_MARGIN_B;
                        w += PLATE1_WIDTH + PLATE_MARGIN;
                    }
                    else
                    {
                        x += PLATE1_WIDTH + PLATE_MARGIN;
                        y = 94;
                    }
                    count++;
                }
                // The content width covers one column for every two entries in the whole table,
                // including entries that have no plate yet.
                var contentRect = storageViewContents[tabIndex].GetComponent<RectTransform>();
                contentRect.localScale = Vector3.one;
                contentRect.sizeDelta = new Vector2(w, PARTS_HEIGHT);
                contentRect.localPosition = new Vector3(0, 0, 0);
            }
        }

        public static void AddObject(int type, int number, int add, bool isTotal = false)
        {
            // Adds to an object's stored amount and updates the matching plate. The entry is found
            // by number alone, so in STEP, where each number has four direction entries, the first
            // one in the table is used. An unknown number still updates the StorageInfo but
            // changes no plate.
            StorageInfo si = StorageInfoManager.Get(type, number);
            si.Add(add, isTotal);
            var tabIndex = TypeToTabIndex(type);
            var disp = storageDispsList[tabIndex];
            int nIndex = -1;
            int preIndex = -1;
            for (int i = 0; i < disp.Length; i++)
            {
                var sd = disp[i];
                if (sd.number == number)
                {
                    nIndex = i;
                    break;
                }
                else if (sd.plate != null)
                {
                    preIndex = i;
                }
            }
            if (nIndex == -1)
            {
                return;
            }
            GameObject plate = null;
            var newSd = disp[nIndex];
            // When no plate exists yet and the call was not a total-only one, Add is repeated with
            // isTotal set, and add is then taken back off count.
            if (newSd.plate == null && !isTotal)
            {
                si.Add(add, true);
                si.count -= add;
            }
            // A plate is built when the entry has none, or when the entry is NEW and this
            // total-only call brought its total to 1.
            if ((si.state == StorageInfo.STATE_NEW && isTotal && si.total == 1) || newSd.plate == null)
            {
                // Only single-row tabs get a plate here. For two-row tabs the width stays -1 and
                // the layout is untouched.
                var width = -1f;
                var listType = TabIndexToListType(tabIndex);
                if (listType == LIST_TYPE2)
                {
                    float x, y;
                    if (preIndex == -1)
                    {
                        x = 0;
                        y = VIEW_MARGIN_B;
                    }
                    else
                    {
                        var preSd = disp[preIndex];
                        var preRect = preSd.plate.GetComponent<RectTransform>();
                        // Places the plate one gap after the previous plate's right edge, on the
                        // same row: a previous plate at x 0 with width 64 gives x 74.
                        x = preRect.localPosition.x + preRect.sizeDelta.x + PLATE_MARGIN;
                        y = preRect.localPosition.y;
                    }
                    width = CreatePlate(newSd, false, tabIndex, x, y);
                    // Later plates move right by the new plate's width plus one gap to make room,
                    // and the content widens by the same amount.
                    for (int i = nIndex + 1; i < disp.Length; i++)
                    {
                        plate = disp[i].plate;
                        if (plate != null)
                        {
                            plate.transform.localPosition += new Vector3(width + PLATE_MARGIN, 0, 0);
                        }
                    }
                }
                if (width != -1)
                {
                    var contentRect = storageViewContents[tabIndex].GetComponent<RectTransform>();
                    contentRect.localScale = Vector3.one;
                    contentRect.sizeDelta += new Vector2(width + PLATE_MARGIN, 0);
                    contentRect.localPosition = new Vector3(0, 0, 0);
                }
            }
            else
            {
                // An existing plate only needs its count digits redrawn.
                SetCountNumbers(newSd.plate, si.count, newSd.countNumbers);
            }
        }

        /// <summary>
        /// パーツを出現させます.
        /// </summary>
        public static void StartParts()
        {
			// Activates the panel and starts the grow animation; Update does the actual scaling.
			StorageManager.partsState = PARTS_STATE_START;

			main.storageParts.SetActive(true);
        }

        /// <summary>
        /// パーツを非表示にします.
        /// </summary>
        public static void EndParts()
        {
			// Update then shrinks the panel and deactivates it once its scale reaches zero.
			StorageManager.partsState = PARTS_STATE_END;

			main.storageParts.SetActive(true);
        }

        /// <summary>
        /// アップデート.
        /// </summary>
        public static void Update(float dtime)
        {
			// The state is read once per call, and each branch performs a single step.
			var state = StorageManager.partsState;

			GameObject partsObj = main.storageParts;
            if (state == PARTS_STATE_START)
            {
                RectTransform partsRect = partsObj.GetComponent<RectTransform>();
                // Grows by SCALE_SPEED per call. Float steps can overshoot 1, so the scale is
                // clamped to exactly 1; the equality test below needs that exact value to stop the
                // animation.
                partsRect.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                if (partsRect.transform.localScale.x > 1.0f)
                {
                    partsRect.localScale = Vector3.one;
                }
                if (partsRect.localScale.x == 1.0f)
                {
                    SetState(PARTS_STATE_STOP);
                }
            }
			if (state == PARTS_STATE_END)
			{
                RectTransform partsRect = partsObj.GetComponent<RectTransform>();
                // Shrinks in the same way. The clamp to zero lets the equality test stop the
                // animation and hide the panel.
                partsRect.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
                if (partsRect.transform.localScale.x < 0.0f)
                {
                    partsRect.localScale = Vector3.zero;
                }
                if (partsRect.localScale.x == 0.0f)
                {
                    SetState(PARTS_STATE_STOP);
					partsObj.SetActive(false);
				}
			}
        }

        public static void SetState(int state)
        {
            // Writes partsState directly. STOP leaves the current scale as it is.
            StorageManager.partsState = state;
        }

        private static void SetPlateEvent(GameObject go, Func<byte, byte, byte, byte, UniTask> func, byte type, byte number, byte direction, byte anim = 0)
        {
            // Stores on the plate's PlateListener the click callback and the object it should
            // select; anim defaults to 0.
            var panel = go.GetComponent<PlateListener>();
            panel.func = func;
            panel.type = type;
            panel.number = number;
            panel.direction = direction;
            panel.anim = anim;
        }

        public static async UniTask OnClickChipPlate(byte type, byte number, byte direction, byte anim)
        {
            // Handles a plate click. It ignores locked plates, turns two special type 6 objects
            // into their placeable forms, and refuses types 3 and 4 when none are held. It then
            // records the selection on main and awaits InitPutLevel. Type 0 is the value
            // SetPlateEvent receives for locked plates.
            if (type == 0)
            {
                return;
            }
            // Type 6 number 5 is placed as the shrine-type object stored in slot
            // MapManager.shrineIndex, and it takes that slot's number and direction from the map.
            bool orientalCarpet = type == 6 && number == 5;
            if (orientalCarpet)
            {
                // オリエンタルカーペットはタイルの姿で置く.
                type = MapManager.OBJ_TYPE_SHRINE;
                number = MapManager.objNumbers[MapManager.shrineIndex];
                direction = MapManager.objDirections[MapManager.shrineIndex];
                if (MapManager.objTypes[MapManager.shrineIndex] != MapManager.OBJ_TYPE_NONE)
                {
                    // If the slot holds an object, its position becomes the selected chip index x
                    // + y * 32 + z * 1024; for (3, 2, 1) that is 3 + 64 + 1024 = 1091.
                    // PutBuildingManager.putBuildings[1] gets the same index.
                    main.selectedMapChipIndex = (int)(MapManager.xs[MapManager.shrineIndex] + MapManager.ys[MapManager.shrineIndex] * 32f + MapManager.zs[MapManager.shrineIndex] * 1024f);
                    PutBuildingManager.putBuildings[1].mci = main.selectedMapChipIndex;
                }
                else
                {
                    // If the slot is empty, a number outside 4 to 9 falls back to 4 with direction
                    // 0, and no chip is selected.
                    if (number < 4 || 9 < number)
                    {
                        number = 4;
                        direction = 0;
                    }
                    main.selectedMapChipIndex = -1;
                }
            }
            // Type 6 numbers 7 to 10 become type 3 numbers 38 to 41, each tied to slot
            // INDEX_MIRROR_START plus 0 to 3. For number 9, the slot is INDEX_MIRROR_START + 2 and
            // the number becomes 40.
            bool linkFence = type == 6 && (7 <= number && number <= 10);
            if (linkFence)
            {
                // リンク柵はリンクフェンスの姿で置く.
                type = 3;
                var objnum = MapManager.INDEX_MIRROR_START + (number - 7);
                number = (byte)(38 + (number - 7));
                // A placed fence keeps its direction and location. An unplaced one starts at
                // direction 0, which is also written back to its slot.
                if (MapManager.objTypes[objnum] != MapManager.OBJ_TYPE_NONE)
                {
                    direction = MapManager.objDirections[objnum];
                    main.selectedMapChipIndex = (int)(MapManager.xs[objnum] + MapManager.ys[objnum] * 32f + MapManager.zs[objnum] * 1024f);
                }
                else
                {
                    direction = 0; // 方向は 北西.
                    MapManager.objDirections[objnum] = direction;
                    main.selectedMapChipIndex = -1;
                }
            }
            var storageInfosWithType = StorageInfoManager.storageInfosList[type];
            // storageInfosList[type] can be null, and in that case storageInfo is left null.
            StorageInfo storageInfo = storageInfosWithType == null ? null : storageInfosWithType[number];
            // Types 3 and 4 need at least one held. The two converted objects skip this test even
            // though they now have type 3.
            if ((type == 4 || (type == 3 && !orientalCarpet && !linkFence)) && storageInfo.count <= 0)
            {
                // 対象レベルでかつ数が 0 以下の場合.
                return;
            }
            SEManager.Instance.Play(Main.seKeys[1]); // 区画パネルを選択する音.
            // Ordinary selections clear the chip index; the two converted objects keep the index
            // computed above.
            if (!orientalCarpet && !linkFence)
            {
                main.selectedMapChipIndex = -1;
            }
            main.selectedStorageInfo = storageInfo;
            // The selected StorageInfo is set before InitPutLevel is awaited, while the map object
            // and anim are set after it returns.
            await main.InitPutLevel();
            // The key is built from the converted type, number and direction, so the special
            // objects resolve to their placeable form.
            var mapObjKey = type + "_" + number + "_" + direction;
            main.selectedMapObject = MapObjects.mapObjects[mapObjKey];
            main.selectedMapObjectAnim = anim;
			// Only in mode 7 does the click also clear the current tab's new marks and switch from
			// storage mode to edit mode.
			if (main.currentMode == 7)
			{
                SetLooked(selectedTabIndex);
				main.EndStorageMode();
				main.StartEditMode();
			}
        }

    }
}
