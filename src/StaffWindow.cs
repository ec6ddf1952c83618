/*
 * Holds master data for staff members and drives a single static popup that shows one staff
 * member's chip image, name, max level, current level, prayer figure and four skill rows. Init
 * must run first, since every other method reads the stored Main. Disp builds the child widgets on
 * its first call and caches them in static fields; later calls only rewrite their sprite, texts,
 * colors and click targets. Disp ends with SetState(STATE_START), which zeroes the panel's scale
 * and shows it, and Update then grows it each call; STATE_END shrinks it back and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using System;

using KanKikuchi.AudioManager;

namespace LanreBex
{

    /// <summary>
    /// Per-staff master record: ids, unlock level and display flag, the skill tables StaffWindow
    /// reads, the resolved map object group, and optional UI objects for a list plate.
    /// </summary>
    public sealed class StaffMaster
    {
        public int staffNumber;
        public int charaNumber;
        public int staffType;

        public int unlockLevel;


        public bool isDisp;

        //	link start
        public int[] skillNumbers;
        /// <summary>
        /// Parallel to skillNumbers: entry i is the level at which skill i unlocks, and -1 marks a
        /// slot shown as no skill and dimmed. StaffWindow reads indexes 0 to 3 of both arrays, so
        /// each needs at least four entries when that staff is displayed.
        /// </summary>
        public int[] skillUnlockLevels;
        /// <summary>
        /// StaffWindow takes the staff's displayed name from this group's nameIndex.
        /// </summary>
        public MapObjectGroup mog;
        //	link end

        //	pieces start
        //	plates
        public GameObject plate;

        public GameObject levelLabel;
        public List<GameObject> levelNumbers;
        public GameObject materialLabel;
        public List<GameObject> materialNumbers;
        //	pieces end

        public StaffMaster(int staffNumber,
                           int charaNumber,
                           int staffType,
                           int unlockLevel,
                           bool isDisp,
                           int[] skillNumbers = null,
                           int[] skillUnlockLevels = null,
                           GameObject plate = null,
                           GameObject levelLabel = null,
                           List<GameObject> levelNumbers = null,
                           GameObject materialLabel = null,
                           List<GameObject> materialNumbers = null
                          )
        {
            this.staffNumber = staffNumber;
            this.charaNumber = charaNumber;
            this.staffType = staffType;
            this.isDisp = isDisp;
            this.unlockLevel = unlockLevel;
            this.skillNumbers = skillNumbers;
            this.skillUnlockLevels = skillUnlockLevels;
            // Resolved once at construction, so the group lookup does not run on every popup.
            mog = MapObjectGroups.Get(5, charaNumber);

            this.plate = plate;
            this.levelLabel = levelLabel;
            this.levelNumbers = levelNumbers;
            this.materialLabel = materialLabel;
            this.materialNumbers = materialNumbers;
        }
    }

    public sealed class StaffWindow
    {
        /// <summary>
        /// Window states: STOP is fully open and idle, DELETED is hidden, START is growing and END
        /// is shrinking. Update does nothing in STOP or DELETED.
        /// </summary>
        public const int STATE_STOP = 0;
        public const int STATE_DELETED = 1;
        public const int STATE_START = 2;
        public const int STATE_END = 3;
        /// <summary>
        /// Scale change per Update call, not multiplied by the frame time, so opening from 0 to 1
        /// takes about ten calls.
        /// </summary>
        public const float SCALE_SPEED = 0.1f;
        /// <summary>
        /// RGB multiplier used to dim skill plates whose skill is locked or never unlocks.
        /// </summary>
        public const float DARK_COLOR_VAL = 0.6f;

        /// <summary>
        /// Window size in pixels. The plate offsets below become parent-local positions by
        /// subtracting half of these, 191 and 145, using integer division.
        /// </summary>
        public const int WINDOW_WIDTH = 382;
        public const int WINDOW_HEIGHT = 290;

        /// <summary>
        /// Chip plate, 106 pixels square. Disp places it at (-175, 23), which equals PLATE1_POS_X -
        /// 191 and PLATE1_POS_Y - 145.
        /// </summary>
        public const int PLATE1_WIDTH = 106;
        public const int PLATE1_HEIGHT = 106;
        public const int PLATE1_POS_X = 16;
        public const int PLATE1_POS_Y = 168;

        public const int PLATE2_WIDTH = 232;
        public const int PLATE2_HEIGHT = 30;
        public const int PLATE2_POS_X = 134;
        public const int PLATE2_POS_Y = 244;

        public const int PLATE3_WIDTH = 100;
        public const int PLATE3_HEIGHT = 30;
        public const int PLATE3_POS_X = 134;
        public const int PLATE3_POS_Y = 206;

        public const int PLATE4_WIDTH = 100;
        public const int PLATE4_HEIGHT = 30;
        public const int PLATE4_POS_X = 244;
        public const int PLATE4_POS_Y = 206;

        public const int PLATE5_WIDTH = 232;
        public const int PLATE5_HEIGHT = 30;
        public const int PLATE5_POS_X = 134;
        public const int PLATE5_POS_Y = 168;

        /// <summary>
        /// Size of a skill row and the position of the first row. Each later row sits PLATE6_HEIGHT
        /// + 8 = 38 pixels lower.
        /// </summary>
        public const int PLATE6_WIDTH = 350;
        public const int PLATE6_HEIGHT = 30;
        public const int PLATE6_POS_X = 16;
        public const int PLATE6_POS_Y = 130;

        /// <summary>
        /// Starts hidden, so Update is a no-op until Disp or SetState(STATE_START) runs.
        /// </summary>
        public static int state = StaffWindow.STATE_DELETED;
        public static Main main = null;

        /// <summary>
        /// Cached widgets: null until the first Disp creates them, then reused by every later Disp.
        /// </summary>
        public static GameObject plate1 = null;
        public static GameObject plate2 = null;
        public static GameObject plate3 = null;
        public static GameObject plate4 = null;
        public static GameObject plate5 = null;

        /// <summary>
        /// Child of plate1 whose Image sprite Disp swaps for each staff member.
        /// </summary>
        public static GameObject chipImg = null;
        public static Text nameText = null;
        public static Text maxLevelText = null;
        public static Text levelText = null;
        public static Text addPrayerText = null;

        /// <summary>
        /// One plate and one text per skill slot, filled by the Disp loop at indexes 0 to 3.
        /// </summary>
        public static GameObject[] skillPlates = new GameObject[4];
        public static Text[] skillPlateTexts = new Text[4];

        /// <summary>
        /// Stores the Main whose staffPlate, staffBlockPlate, prefabs and sprites the other methods
        /// use. Call it before Disp or Update.
        /// </summary>
        public static void Init(Main main)
        {
            StaffWindow.main = main;
            state = STATE_DELETED;
        }

        /// <summary>
        /// Animates the panel's uniform scale by SCALE_SPEED per call while in STATE_START or
        /// STATE_END.
        /// </summary>
        public static void Update(float dTime)
        {
            if (state == STATE_STOP || state == STATE_DELETED)
            {
                return;
            }

            GameObject parent = main.staffPlate;
            RectTransform parent_rt = parent.GetComponent<RectTransform>();

            if (state == STATE_START)
            {
                parent_rt.localScale += new Vector3(SCALE_SPEED,
                                                     SCALE_SPEED,
                                                     SCALE_SPEED);
                // Float steps can overshoot: 0.1f added ten times may land just above 1. Clamping
                // lets the exact equality test below succeed, so opening ends after ten or eleven
                // calls.
                if (parent_rt.transform.localScale.x > 1)
                {
                    parent_rt.localScale = Vector3.one;
                }

                if (parent_rt.localScale.x == 1)
                {
                    SetState(STATE_STOP);
                }
            }
            else if (state == STATE_END)
            {
                parent_rt.localScale -= new Vector3(SCALE_SPEED,
                                                     SCALE_SPEED,
                                                     SCALE_SPEED);
                // Mirrors the open case so that the == 0 test can end the close.
                if (parent_rt.transform.localScale.x < 0)
                {
                    parent_rt.localScale = Vector3.zero;
                }

                // Once fully shrunk, the window is marked deleted and both the panel and
                // staffBlockPlate are deactivated, undoing what SetState(STATE_START) enabled.
                if (parent_rt.localScale.x == 0)
                {
                    SetState(STATE_DELETED);
                    parent.SetActive(false);
					main.staffBlockPlate.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only STATE_START has side effects. It resets the panel scale to zero and activates the
        /// panel and staffBlockPlate so Update can grow it from nothing. Other states only change
        /// what Update does.
        /// </summary>
        public static void SetState(int s)
        {
            state = s;
            if (state == STATE_START)
            {
                main.staffPlate.GetComponent<RectTransform>().localScale = Vector3.zero;
                main.staffPlate.SetActive(true);
                main.staffBlockPlate.SetActive(true);
            }
        }

		
		/// <summary>
		/// Fills the popup for one staff member and starts the open animation. si.staffNumber must
		/// index StaffManager.staffMasters. Each section is created on first use and only refreshed
		/// afterwards, so widgets are built once however many staff members are shown.
		/// </summary>
		public static void Disp(StaffInfo si)
        {
            RectTransform rt;

            Transform parentTransform = main.staffPlate.transform;
            rt = parentTransform.GetComponent<RectTransform>();
            // Resets the panel to its fixed size on every call before the children are placed.
            rt.sizeDelta = new Vector2(WINDOW_WIDTH, WINDOW_HEIGHT);

            StaffMaster sm = StaffManager.staffMasters[si.staffNumber];
            // Sprite key for the staff member's chip. Only charaNumber varies between staff
            // members; the other parts are fixed.
            string chipKey = 5 + "_" + sm.charaNumber + "_0" + "_0" + "_0" + "_0" + "_0";

            if (plate1 == null)
            {
                int width = PLATE1_WIDTH;
                int height = PLATE1_HEIGHT;
                // This local plate1 shadows the static field until it is stored below.
                GameObject plate1 = GameObject.Instantiate(main.cmnPlate1Prefab);
                rt = plate1.GetComponent<RectTransform>();
                rt.SetParent(parentTransform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(width, height);
                rt.localPosition = new Vector3(-175, 23, 0);
                StaffWindow.plate1 = plate1;

                // The sprite is set on the prefab's Image before instantiating, so the clone
                // starts with it. This also leaves the prefab holding that sprite.
                Image image = main.selectorPrefab.GetComponent<Image>();
                Sprite sprite = main.mapSprites[chipKey];
                image.sprite = sprite;
                GameObject gobj = GameObject.Instantiate(main.selectorPrefab);
                rt = gobj.GetComponent<RectTransform>();
                rt.SetParent(plate1.transform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                // Centers the chip in the 106-pixel plate, truncated to whole pixels. A 64x48
                // sprite gets (21, 29).
                float posX = (int)((width - sprite.rect.width) / 2);
                float posY = (int)((height - sprite.rect.height) / 2);
                rt.localPosition = new Vector3(posX, posY, 0);
                StaffWindow.chipImg = gobj;
            }
            else
            {
                // Reuse path: only the sprite changes. The chip object keeps the size and position
                // set for the first staff member shown.
                Sprite sprite = main.mapSprites[chipKey];
                chipImg.GetComponent<Image>().sprite = sprite;
            }

            if (plate2 == null)
            {
                int width = PLATE2_WIDTH;
                int height = PLATE2_HEIGHT;
                GameObject plate2 = GameObject.Instantiate(main.cmnPlate3Prefab);
                rt = plate2.GetComponent<RectTransform>();
                rt.SetParent(parentTransform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(width, height);
                // Converts the offset to a parent-local position: (134 - 191, 244 - 145) = (-57,
                // 99).
                rt.localPosition = new Vector3(PLATE2_POS_X - WINDOW_WIDTH / 2,
                                                PLATE2_POS_Y - WINDOW_HEIGHT / 2,
                                                0);
                StaffWindow.plate2 = plate2;
                GameObject tmpObj = GameObject.Instantiate(main.plateTextLPrefab);
                Text tmpText = tmpObj.GetComponent<Text>();
                // The name row is the name title followed by the staff member's name from its map
                // object group.
                tmpText.text = TextManager.Get(TextManager.INDEX_TITLE_NAME) + TextManager.Get(sm.mog.nameIndex);
                tmpText.fontSize = 15;
                rt = tmpObj.GetComponent<RectTransform>();
                rt.SetParent(plate2.transform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
                rt.localPosition = new Vector3(8, -1, 0);
                StaffWindow.nameText = tmpText;
            }
            else
            {
                nameText.text = TextManager.Get(TextManager.INDEX_TITLE_NAME) + TextManager.Get(sm.mog.nameIndex);
            }

            if (plate3 == null)
            {
                int width = PLATE3_WIDTH;
                int height = PLATE3_HEIGHT;
                GameObject plate3 = GameObject.Instantiate(main.cmnPlate1Prefab);
                rt = plate3.GetComponent<RectTransform>();
                rt.SetParent(parentTransform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(width, height);
                rt.localPosition = new Vector3(PLATE3_POS_X - WINDOW_WIDTH / 2,
                                                PLATE3_POS_Y - WINDOW_HEIGHT / 2,
                                                0);
                StaffWindow.plate3 = plate3;
                GameObject tmpObj = GameObject.Instantiate(main.plateTextLPrefab);
                Text tmpText = tmpObj.GetComponent<Text>();
                // The max level row is the title text followed by si.maxLevel.
                tmpText.text = TextManager.Get(TextManager.INDEX_TITLE_MAX_LEVEL) + si.maxLevel;
                tmpText.fontSize = 17;
                rt = tmpObj.GetComponent<RectTransform>();
                rt.SetParent(plate3.transform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
                rt.localPosition = new Vector3(8, 0, 0);
                StaffWindow.maxLevelText = tmpText;
            }
            else
            {
                maxLevelText.text = TextManager.Get(TextManager.INDEX_TITLE_MAX_LEVEL) + si.maxLevel;
            }

            // The current level row sits beside the max level row, at (244 - 191, 206 - 145) =
            // (53, 61).
            if (plate4 == null)
            {
                int width = PLATE4_WIDTH;
                int height = PLATE4_HEIGHT;
                GameObject plate4 = GameObject.Instantiate(main.cmnPlate1Prefab);
                rt = plate4.GetComponent<RectTransform>();
                rt.SetParent(parentTransform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(width, height);
                rt.localPosition = new Vector3(PLATE4_POS_X - WINDOW_WIDTH / 2,
                                                PLATE4_POS_Y - WINDOW_HEIGHT / 2,
                                                0);
                StaffWindow.plate4 = plate4;
                GameObject tmpObj = GameObject.Instantiate(main.plateTextLPrefab);
                Text tmpText = tmpObj.GetComponent<Text>();
                tmpText.text = TextManager.Get(TextManager.INDEX_TITLE_LEVEL) + si.level;
                tmpText.fontSize = 17;
                rt = tmpObj.GetComponent<RectTransform>();
                rt.SetParent(plate4.transform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
                rt.localPosition = new Vector3(8, 0, 0);
                StaffWindow.levelText = tmpText;
            }
            else
            {
                levelText.text = TextManager.Get(TextManager.INDEX_TITLE_LEVEL) + si.level;
            }

            if (plate5 == null)
            {
                int width = PLATE5_WIDTH;
                int height = PLATE5_HEIGHT;
                GameObject plate5 = GameObject.Instantiate(main.cmnPlate5Prefab);
                rt = plate5.GetComponent<RectTransform>();
                rt.SetParent(parentTransform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(width, height);
                rt.localPosition = new Vector3(PLATE5_POS_X - WINDOW_WIDTH / 2,
                                                PLATE5_POS_Y - WINDOW_HEIGHT / 2,
                                                0);

                StaffWindow.plate5 = plate5;
                GameObject tmpObj = GameObject.Instantiate(main.plateTextLPrefab);
                Text tmpText = tmpObj.GetComponent<Text>();
                // Shows MaterialManager.GetStaffPrayer for the current level, with 3600 passed as
                // its third argument. The N0 format adds group separators and no decimals.
                tmpText.text = TextManager.Get(TextManager.INDEX_TITLE_ADD_PRAYER) + MaterialManager.GetStaffPrayer(sm, si.level, 3600d).ToString("N0");
                tmpText.fontSize = 15;
                rt = tmpObj.GetComponent<RectTransform>();
                rt.SetParent(plate5.transform);
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
                rt.localPosition = new Vector3(8, -1, 0);
                StaffWindow.addPrayerText = tmpText;
            }
            else
            {
                addPrayerText.text = TextManager.Get(TextManager.INDEX_TITLE_ADD_PRAYER) + MaterialManager.GetStaffPrayer(sm, si.level, 3600d).ToString("N0");
            }


            // Builds or refreshes the four skill rows. skillIndex is a copy of i that is passed to
            // the calls below.
            for (int i = 0; i < 4; i++)
            {
                int skillIndex = i;
                // An unlock level of -1 is drawn dimmed, the same as a level the staff member has
                // not reached yet.
                int tmpLevel = sm.skillUnlockLevels[skillIndex];
                SkillMaster skillMaster = StaffManager.skillMasters[sm.skillNumbers[skillIndex]];
                if (skillPlates[i] == null)
                {
                    int width = PLATE6_WIDTH;
                    int height = PLATE6_HEIGHT;
                    GameObject tmpPlate = GameObject.Instantiate(main.cmnPlate6Prefab);
                    Image tmpImg = tmpPlate.GetComponent<Image>();
                    // New plates are only dimmed here; an unlocked one keeps the prefab's color.
                    if (tmpLevel == -1 || si.level < tmpLevel)
                    {
                        tmpImg.color = new Color(DARK_COLOR_VAL, DARK_COLOR_VAL, DARK_COLOR_VAL, 1);
                    }

                    rt = tmpPlate.GetComponent<RectTransform>();
                    rt.SetParent(parentTransform);
                    rt.localScale = Vector3.one;
                    rt.sizeDelta = new Vector2(width, height);
                    // Rows step down by 38 pixels: y is -15, -53, -91 and -129 for slots 0 to 3.
                    rt.localPosition = new Vector3(PLATE6_POS_X - WINDOW_WIDTH / 2,
                                                     PLATE6_POS_Y - WINDOW_HEIGHT / 2 - (PLATE6_HEIGHT + 8) * i,
                                                    0);
                    // Clicking the row passes this skill's note text index to OnClickSkillPlate.
                    SetEvent(tmpPlate, OnClickSkillPlate, skillMaster.noteTextIndex);
                    StaffWindow.skillPlates[i] = tmpPlate;
                    GameObject tmpObj = GameObject.Instantiate(main.plateTextPrefab);
                    Text tmpText = tmpObj.GetComponent<Text>();
                    tmpText.text = MakeSkillPlateText(si, skillIndex);
                    tmpText.fontSize = 15;
                    rt = tmpObj.GetComponent<RectTransform>();
                    rt.SetParent(tmpPlate.transform);
                    rt.localScale = Vector3.one;
                    rt.sizeDelta = new Vector2(width, height);
                    rt.localPosition = new Vector3(0, 0, 0);
                    StaffWindow.skillPlateTexts[i] = tmpText;
                }
                else
                {
                    // A cached plate may still be dimmed from an earlier staff member, so its
                    // color is set both ways here.
                    Image tmpImg = skillPlates[i].GetComponent<Image>();
                    if (tmpLevel == -1 || si.level < tmpLevel)
                    {
                        tmpImg.color = new Color(DARK_COLOR_VAL, DARK_COLOR_VAL, DARK_COLOR_VAL, 1);
                    }
                    else
                    {
                        tmpImg.color = new Color(1, 1, 1, 1);
                    }

                    Text tmpText = skillPlateTexts[i];
                    tmpText.text = MakeSkillPlateText(si, skillIndex);
                    // Rebinds the click target so the row shows the current staff member's skill
                    // note, not the previous one's.
                    SetEvent(skillPlates[i], OnClickSkillPlate, skillMaster.noteTextIndex);
                }
            }

            // Every Disp replays the open animation from zero scale, even if the window was
            // already open.
            SetState(STATE_START);
        }

        /// <summary>
        /// Builds the label for one skill slot. A slot with no skill, or with an unlock level of
        /// -1, shows the no-skill text. Otherwise the label depends on whether si.level has reached
        /// the unlock level.
        /// </summary>
        private static string MakeSkillPlateText(StaffInfo si, int skillIndex)
        {
            StaffMaster sm = StaffManager.staffMasters[si.staffNumber];
            if (sm.skillNumbers[skillIndex] == SkillMaster.NUMBER_NONE)
            {
                return TextManager.Get(TextManager.INDEX_SKILL_NAME_NONE);
            }

            SkillMaster skillMaster = StaffManager.skillMasters[sm.skillNumbers[skillIndex]];

            int tmpLevel = sm.skillUnlockLevels[skillIndex];
            if (tmpLevel == -1)
            {
                return TextManager.Get(TextManager.INDEX_SKILL_NAME_NONE);
            }
            else
            {
                // Unlocked rows number slots from 1, so slot index 1 reads as skill 2 plus its
                // name. Locked rows show the unlock level instead: slot 1 with unlock level 5 at
                // staff level 3 shows 5 and the name.
                if (si.level >= tmpLevel)
                {
                    return TextManager.Get(TextManager.INDEX_TITLE_SKILL_1) + (skillIndex + 1) + TextManager.Get(TextManager.INDEX_TITLE_SKILL_2) + TextManager.Get(skillMaster.nameTextIndex);
                }
                else
                {
                    return TextManager.Get(TextManager.INDEX_TITLE_SKILL_UNLOCK_1) + tmpLevel + TextManager.Get(TextManager.INDEX_TITLE_SKILL_UNLOCK_2) + TextManager.Get(skillMaster.nameTextIndex);
                }
            }
        }

        /// <summary>
        /// Points the object's CmnListener at func and at the text index it will pass. The object
        /// needs a CmnListener component for the click to reach func.
        /// </summary>
        private static void SetEvent(GameObject go, Action<int> func, int textIndex)
        {
            CmnListener cmnListener = go.GetComponent<CmnListener>();
            cmnListener.func = func;
            cmnListener.textIndex = textIndex;
        }

        /// <summary>
        /// Click handler for skill rows. It plays the click sound and opens SmallWindow with the
        /// bound note text.
        /// </summary>
        public static void OnClickSkillPlate(int textIndex)
        {
            Debug.Log("OnClickSkillPlate()");
            SEManager.Instance.Play(Main.seKeys[1]);
            SmallWindow.Disp(TextManager.Get(textIndex));
        }
    }
}
