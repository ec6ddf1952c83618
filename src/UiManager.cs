/*
 * Lays out and animates the game's screen UI and draws numbers as image digits, all through static
 * members that share one Main reference. Init must run first: it picks the canvas scale and the
 * safe-area margins that every later position is divided by or offset with. InitUiParts then
 * registers each UI part in partsList (indexed by the TYPE_ constants), zeroes its scale, places
 * it and calls the related button listeners' Init. StartParts and EndParts only set a state;
 * Update, called per frame, grows or shrinks each part until it reaches STOP or DELETED. SetNumber
 * renders values from pooled digit objects, and the material helpers centre an icon and its number
 * together.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace LanreBex {


public sealed class UiManager {
	private static Main main = null;

    /// <summary>
    /// Minimum margins in canvas units; InitMargin raises any smaller safe-area inset to these
    /// values.
    /// </summary>
    private const int MARGIN_L = 12;
    private const int MARGIN_R = 12;
    private const int MARGIN_T = 8;
    private const int MARGIN_B = 12;

	// actionのスケールの更新に使う速度
    private const float SCALE_SPEED = 0.1f;

    // ---------------------------------------------------------
    //   parts size

    private const float STATUS_PARTS_W = 84f;
    /// <summary>
    /// Part sizes are in canvas units, not pixels, since the CanvasScaler multiplies them by
    /// scaleUI.
    /// </summary>
    private const float STATUS_PARTS_H = 133f;

    private const int LEFT_PARTS_W = 32;
    private const int LEFT_PARTS_H = 114;

    private const int EDIT_RIGHT_UP_PARTS_W = 32;
    private const int EDIT_RIGHT_UP_PARTS_H = 32;

    private const int EDIT_LEFT_PARTS_W = 32;
    private const int EDIT_LEFT_PARTS_H = 73;

    private const int EDIT_RIGHT_PARTS_W = 32;
    private const int EDIT_RIGHT_PARTS_H = 73;

    private const int EDIT_OP_PARTS_W = 32;
    private const int EDIT_OP_PARTS_H = 32;

    private const int CENTER_PARTS_W = 240;
    private const int CENTER_PARTS_H = 70;

    private const int BATTLE_RIGHT_UP_PARTS_W = 240;
    private const int BATTLE_RIGHT_UP_PARTS_H = 32;

    private const int BATTLE_RIGHT_PARTS_W = 32;
    private const int BATTLE_RIGHT_PARTS_H = 73;

    // 0:status , 1:left , 2:right , 3:editRightUp , 4:editLeft , 5:editRight , 6:editOp , 7:center , 8:battleRightUp , 9:battleRight
    public static List<GameObject> partsList = null;

	// UIpartsの状態 = { state0, state1 , ...} (state     0=stop, 1=deleted, 2=start, 3=end)
    public static List<int> partsStateList = null;

    /// <summary>
    /// Canvas scale factor of 1, 2 or 3 set by InitScaleUI; pixel values from Screen are divided by
    /// it to get canvas units.
    /// </summary>
    public static float scaleUI;
    /// <summary>
    /// Margins in canvas units, each at least its MARGIN_ minimum; parts placed at a screen edge
    /// are offset inward by them.
    /// </summary>
    public static int marginL;
    public static int marginR;
    public static int marginT;
    public static int marginB;

    /// <summary>
    /// Part lifecycle: START grows the scale to one and then becomes STOP; END shrinks it to zero
    /// and then becomes DELETED with the object deactivated.
    /// </summary>
    public const int UI_STATE_STOP     = 0;
    public const int UI_STATE_DELETED  = 1;
    public const int UI_STATE_START    = 2;
    public const int UI_STATE_END      = 3;

    /// <summary>
    /// These values index both partsList and partsStateList, so the order in which InitUiParts
    /// fills those lists must match them.
    /// </summary>
    public const int TYPE_STATUS_PARTS              = 0;
    public const int TYPE_LEFT_PARTS                = 1;
    public const int TYPE_RIGHT_PARTS               = 2;
    public const int TYPE_EDIT_RIGHT_UP_PARTS       = 3;
    public const int TYPE_EDIT_LEFT_PARTS           = 4;
    public const int TYPE_EDIT_RIGHT_PARTS          = 5;
    public const int TYPE_EDIT_OP_PARTS             = 6;
    public const int TYPE_CENTER_PARTS              = 7;
    public const int TYPE_BATTLE_RIGHT_UP_PARTS     = 8;
    public const int TYPE_BATTLE_RIGHT_PARTS        = 9;


    // numbers
    public const int MAX_NUMBER = 999999999;
    public const int MAX_LEVEL_NUMBER = 99999;
    public const int MAX_HAMMER_NUMBER = 9;

    /// <summary>
    /// Highest NUMBER_TYPE index rather than a count, so there are 14 number types and the loops
    /// over them use &lt;=.
    /// </summary>
    public const int MAX_NUMBER_TYPE			= 13;

	public const int NUMBER_TYPE_LEVEL			= 0;
	public const int NUMBER_TYPE_POWER			= 1;
	public const int NUMBER_TYPE_COIN			= 2;
	public const int NUMBER_TYPE_PRAYER			= 3;
	public const int NUMBER_TYPE_ORB			= 4;
	public const int NUMBER_TYPE_DIAMOND		= 5;
    public const int NUMBER_TYPE_WORKER         = 6;
    public const int NUMBER_TYPE_WORKER_MAX     = 7;
    public const int NUMBER_TYPE_SELECTED_MAX_LEVEL  = 8;
    public const int NUMBER_TYPE_SELECTED_LEVEL      = 9;
    public const int NUMBER_TYPE_LEVELUP_RESOURCE    = 10;
    public const int NUMBER_TYPE_MESSAGE_RESOURCE    = 11;
    public const int NUMBER_TYPE_ENEMY_LIFE          = 12;
    public const int NUMBER_TYPE_STONE               = 13;

	/// <summary>
	/// Default sprite colour offset per number type, indexed by NUMBER_TYPE, used when SetNumber
	/// gets keyOffset -1; for example coin (2) gets yellow (12).
	/// </summary>
	private static int[] numberKeyOffsets = new int[] { 
		NUMBER_OFFSET_WHITE,	// white
		NUMBER_OFFSET_WHITE, // white
		NUMBER_OFFSET_YELLOW,	// yellow
		NUMBER_OFFSET_PURPLE,	// purple
        NUMBER_OFFSET_GREEN, // green
        NUMBER_OFFSET_BLUE, // blue
        NUMBER_OFFSET_WHITE, // white
        NUMBER_OFFSET_WHITE, // white
        NUMBER_OFFSET_WHITE, // white
        NUMBER_OFFSET_WHITE, // white
        NUMBER_OFFSET_WHITE, // white
        NUMBER_OFFSET_WHITE,  // white
        NUMBER_OFFSET_WHITE,  // white
        NUMBER_OFFSET_WHITE   // white
    };

    /// <summary>
    /// Each colour occupies a block of 12 consecutive "numS" sprite numbers; SetNumber adds a glyph
    /// index from 0 to 10 to the block start.
    /// </summary>
    public const int NUMBER_OFFSET_WHITE = 0;
    public const int NUMBER_OFFSET_YELLOW = 12;
    public const int NUMBER_OFFSET_PURPLE = 24;
    public const int NUMBER_OFFSET_GREEN = 36;
    public const int NUMBER_OFFSET_BLUE = 48;
    public const int NUMBER_OFFSET_RED = 60;

	/// <summary>
	/// One pool of digit GameObjects per number type, reused and grown by SetNumber and hidden by
	/// ClearNumber.
	/// </summary>
	private static List<List<GameObject>> numbersList = null;
	/// <summary>
	/// Parent panel for each number type's digits, indexed by NUMBER_TYPE.
	/// </summary>
	private static List<GameObject> numbersParents = null;

    /// <summary>
    /// Suffixes for "mainicon" keys in main.rscSprites.
    /// </summary>
    public const int EDIT_DELETE_BTN_OFF_INDEX = 42;
    public const int EDIT_DELETE_BTN_ON_INDEX = 43;

    public const int WATER_BTN_ON_INDEX = 15;
    public const int WATER_BTN_OFF_INDEX = 16;

	public const int MATERIAL_COIN_INDEX = 58;
	public const int MATERIAL_PRAYER_INDEX = 59;
	public const int MATERIAL_TIME_INDEX = 62;
	public const int MATERIAL_DIAMOND_INDEX = 63;
	public const int MATERIAL_ORB_INDEX = 64;
	public const int MATERIAL_NONE_INDEX = 67;
	public const int MATERIAL_STONE_INDEX = 79;


    // ======================================================================
	//	init


	public static void Init(Main main) {
		// The static main must be set before the scale and margin steps, which read main.canvas;
		// InitMargin must follow InitScaleUI because it divides by scaleUI.
		UiManager.main = main;

		InitScaleUI();
		InitMargin();
	}

	/// <summary>
	/// 最終的なUIのscaleをきめる
	/// </summary>
	public static void InitScaleUI() {
		// The shorter screen side picks the scale: below 600 px gives 1, below 1000 gives 2,
		// otherwise 3; a 750 x 1334 screen uses 750 and gets 2.
		int screenLen = Screen.height <= Screen.width ? Screen.height : Screen.width;
		if (screenLen < 600) {
			scaleUI = 1;	// iPhone5s:320
		} else if (screenLen < 1000) {
			scaleUI = 2;
		} else {
			scaleUI = 3;	// iPhone5s*2:640, iPhone6plus*3:736
		}
		// スケールを変更
		main.canvas.GetComponent<CanvasScaler>().scaleFactor = scaleUI;
	}

	/// <summary>
	/// 最終的なスクリーンのUIのmarginを設定する。
	/// </summary>
	public static void InitMargin () {
        
        // Screen.safeArea is in pixels with its origin at the bottom left, so each inset is
        // divided by scaleUI to get canvas units.
        Rect safeArea = Screen.safeArea;
		marginL = (int)(safeArea.x / scaleUI);
		if (marginL < MARGIN_L) {
			marginL = MARGIN_L;
		}
        // The right inset is the screen width minus the safe area's right edge; a 1125 px wide
        // screen with a full-width safe area gives 0, which is raised to 12.
        marginR = (int)((Screen.width - (safeArea.x + safeArea.width)) / scaleUI);
		if (marginR < MARGIN_R) {
            marginR = MARGIN_R;
        }
        marginB = (int)(safeArea.y / scaleUI);
		if (marginB < MARGIN_B) {
			marginB = MARGIN_B;
		}
        // Top inset example: height 2436, safeArea.y 102, safeArea.height 2202 gives 2436 - 2304 =
        // 132 px, which at scale 3 is 44 units.
        marginT = (int)((Screen.height - (safeArea.y + safeArea.height)) / scaleUI);
		if (marginT < MARGIN_T) {
			marginT = MARGIN_T;
		}
		// Logs the safe area and the resulting margins.
		Debug.Log ("-------------------------------");
		Debug.Log ("safeArea = " + safeArea);
		Debug.Log ("marginL = " + marginL);
		Debug.Log ("marginR = " + marginR);
		Debug.Log ("marginT = " + marginT);
		Debug.Log ("marginB = " + marginB);
	}



    // ======================================================================
    //   parts

    /// <summary>
    /// 各パーツのスケールを0にして位置を設定
    /// </summary>
    public static void InitUiParts()
    {

        
        // Lists are created only on the first call; later calls keep the same lists and states and
        // only reset positions, scales and listeners.
        if (UiManager.numbersList == null) {
			numbersList = new List<List<GameObject>> ();
            // Creates 14 empty pools, one for each number type from 0 to 13.
            for(int i = 0 ; i <= MAX_NUMBER_TYPE ; i++) {
                numbersList.Add(new List<GameObject> ());
            }
        }

		if (UiManager.numbersParents == null) {
			numbersParents = new List<GameObject> ();
			// The add order must follow NUMBER_TYPE_LEVEL through NUMBER_TYPE_STONE, since
			// SetNumber looks up panels by that index.
			numbersParents.Add (main.levelPanel);
			numbersParents.Add (main.powerPanel);
			numbersParents.Add (main.coinPanel);
			numbersParents.Add (main.prayerPanel);
			numbersParents.Add (main.orbPanel);
			numbersParents.Add (main.diamondPanel);
            // Worker and worker max both draw onto the hammer panel, kept apart by their start x
            // in SetNumber (19 and 35).
            numbersParents.Add (main.hammerPanel);
			numbersParents.Add (main.hammerPanel);
			numbersParents.Add (main.maxPanel);
			numbersParents.Add (main.opLevelPanel);
			numbersParents.Add (main.levelUpTypeIcon);
			numbersParents.Add (main.messageRscIcon);
			// Enemy life digits are drawn onto the battle right-up part.
			numbersParents.Add (main.battleRightUpParts);
			numbersParents.Add (main.stonePanel);
		}


        // The add order must match the TYPE_ constants used by StartParts, EndParts and
        // UpdateParts.
        if (partsList == null) {
			partsList = new List<GameObject>();
			partsList.Add(main.statusParts);
			partsList.Add(main.leftParts);
			partsList.Add(main.rightParts);
			partsList.Add(main.editRightUpParts);
			partsList.Add(main.editLeftParts);
			partsList.Add(main.editRightParts);
			partsList.Add(main.editOpParts);
			partsList.Add(main.centerParts);
			partsList.Add(main.battleRightUpParts);
			partsList.Add(main.battleRightParts);
		}



        // Every part starts in a resting state that UpdateParts skips, so with zero scale all stay
        // hidden until StartParts; only center starts as DELETED.
        if (partsStateList == null)
        {

            partsStateList = new List<int>();

            partsStateList.Add(UI_STATE_STOP);    // 0:status
            partsStateList.Add(UI_STATE_STOP);    // 1:left
            partsStateList.Add(UI_STATE_STOP);    // 2:right
            partsStateList.Add(UI_STATE_STOP);    // 3:editRightUp
            partsStateList.Add(UI_STATE_STOP);    // 4:editLeft
            partsStateList.Add(UI_STATE_STOP);    // 5:editRight
            partsStateList.Add(UI_STATE_STOP);    // 6:editOp
            partsStateList.Add(UI_STATE_DELETED); // 7:center
            partsStateList.Add(UI_STATE_STOP);    // 8:battleRightUp
            partsStateList.Add(UI_STATE_STOP);    // 9:battleRight

		}



		// initalize parts

		InitStatusParts();
		// Each InitXxxParts zeroes its part's scale, sets its size and position, and some also
		// call the Init of their buttons' listeners.
		InitLeftParts();
		InitRightParts();
		InitEditRightUpParts();
		InitEditLeftParts();
		InitEditRightParts();
		InitEditOpParts();
		InitCenterParts();
		InitBattleRightUpParts();
		InitBattleRightParts();
	}


    /// <summary>
    /// 各パーツのスケールを0にする
    /// </summary>
	public static void InitStatusParts()
{
        // set pos, scale

        RectTransform rectTransform = main.statusParts.GetComponent<RectTransform>();

        // Zero scale hides the part until StartParts and UpdateParts grow it.
        rectTransform.localScale = Vector3.zero;

        rectTransform.sizeDelta = new Vector2(STATUS_PARTS_W, STATUS_PARTS_H);
        // Places the pivot at the top-left inside the margins: half the screen width in canvas
        // units to the left, plus marginL; for example (-(1125/2))/3 + 12 = -175.33, which
        // truncates to -175.
        rectTransform.localPosition = new Vector3((int)(-(Screen.width / 2) / scaleUI + marginL), (int)(((Screen.height / 2) / scaleUI) - marginT), 0);


		// Gives the config button's listener the Main reference.
		ConfigBtnListener.Init(main);

	}

	public static void InitLeftParts()
	{
		// set pos, scale
		
		RectTransform rectTransform = main.leftParts.GetComponent<RectTransform>();

		rectTransform.localScale = Vector3.zero;
        
		rectTransform.sizeDelta = new Vector2(LEFT_PARTS_W, LEFT_PARTS_H);
        // Bottom-left corner: the x is the same as for the status part, and the y is half the
        // screen height below, plus marginB.
        rectTransform.localPosition = new Vector3((int)(-(Screen.width / 2) / scaleUI + marginL), (int)( -(Screen.height / 2) / scaleUI + marginB), 0);
		
		WaterBtnListener.Init(main);
	}

	public static void InitRightParts()
	{
		// set pos, scale
		
		RectTransform rectTransform = main.rightParts.GetComponent<RectTransform>();

		rectTransform.localScale = Vector3.zero;
        
		rectTransform.sizeDelta = new Vector2(32, 114);
        // Bottom-right corner: half the screen width to the right minus marginR, same y as the
        // left part.
        rectTransform.localPosition = new Vector3((int)(Screen.width / 2 / scaleUI - marginR), (int)( -(Screen.height / 2) / scaleUI + marginB), 0);
	}

    public static void InitEditRightUpParts()
    {
        // Listener setup comes before the layout here, unlike most other parts.
        EditCloseBtnListener.Init(main);

        // set pos, scale

        RectTransform rectTransform = main.editRightUpParts.GetComponent<RectTransform>();

        rectTransform.localScale = Vector3.zero;

        rectTransform.sizeDelta = new Vector2(EDIT_RIGHT_UP_PARTS_W, EDIT_RIGHT_UP_PARTS_H);
        // Top-right corner, the same point as the battle right-up part.
        rectTransform.localPosition = new Vector3((int)(Screen.width / 2 / scaleUI - marginR), (int)(((Screen.height / 2) / scaleUI) - marginT), 0);

    }

	public static void InitEditLeftParts()
	{
		EditDeleteBtnListener.Init (main);

		// set pos, scale
		
		RectTransform rectTransform = main.editLeftParts.GetComponent<RectTransform>();

		rectTransform.localScale = Vector3.zero;
        
		rectTransform.sizeDelta = new Vector2(EDIT_LEFT_PARTS_W, EDIT_LEFT_PARTS_H);
        rectTransform.localPosition = new Vector3((int)(-(Screen.width / 2) / scaleUI + marginL), (int)( -(Screen.height / 2) / scaleUI + marginB), 0);
	}

	public static void InitEditRightParts()
	{
		// set pos, scale
		
		RectTransform rectTransform = main.editRightParts.GetComponent<RectTransform>();

		rectTransform.localScale = Vector3.zero;
        
		rectTransform.sizeDelta = new Vector2(EDIT_RIGHT_PARTS_W, EDIT_RIGHT_PARTS_H);
        rectTransform.localPosition = new Vector3((int)(Screen.width / 2 / scaleUI - marginR), (int)( -(Screen.height / 2) / scaleUI + marginB), 0);
	}

    public static void InitEditOpParts()
    {
        // set pos, scale

        RectTransform rectTransform = main.editOpParts.GetComponent<RectTransform>();

        rectTransform.localScale = Vector3.zero;

        rectTransform.sizeDelta = new Vector2(EDIT_OP_PARTS_W, EDIT_OP_PARTS_H);
        // Placed at the parent's origin, not at a screen edge.
        rectTransform.localPosition = new Vector3(0, 0, 0);
        
        RollBtnListener.Init (main);
   }

	public static void InitCenterParts()
	{
		// set pos, scale
		
		RectTransform rectTransform = main.centerParts.GetComponent<RectTransform>();

		rectTransform.localScale = Vector3.zero;
        
		rectTransform.sizeDelta = new Vector2(CENTER_PARTS_W, CENTER_PARTS_H);
        // Horizontally centred (x 0) and resting on the bottom margin.
        rectTransform.localPosition = new Vector3(0, (int)( -(Screen.height / 2) / scaleUI + marginB), 0);

		MoveBtnListener.Init(main);
		SanpoBtnListener.Init(main);
		InitLevelUpBtn();
		InitInfoBtn();
	}

	public static void InitBattleRightUpParts()
	{
		// set pos, scale
		
		RectTransform rectTransform = main.battleRightUpParts.GetComponent<RectTransform>();

		rectTransform.localScale = Vector3.zero;
        
		rectTransform.sizeDelta = new Vector2(BATTLE_RIGHT_UP_PARTS_W, BATTLE_RIGHT_UP_PARTS_H);
        rectTransform.localPosition = new Vector3((int)(Screen.width / 2 / scaleUI - marginR), (int)(((Screen.height / 2) / scaleUI) - marginT), 0);

		BattleCloseBtnListener.Init (main);
		BattleBtnListener.Init (main);
	}

	public static void InitBattleRightParts()
	{
		// set pos, scale
		
		RectTransform rectTransform = main.battleRightParts.GetComponent<RectTransform>();

		rectTransform.localScale = Vector3.zero;
        
		rectTransform.sizeDelta = new Vector2(BATTLE_RIGHT_PARTS_W, BATTLE_RIGHT_PARTS_H);
        rectTransform.localPosition = new Vector3((int)(Screen.width / 2 / scaleUI - marginR), (int)( -(Screen.height / 2) / scaleUI + marginB), 0);

		SpeedBtnListener.Init(main);

		// Shows the current battle speed as "X" followed by the number, for example "X2".
		main.speedBtnText.text = "X" + main.battleSpeed;
	}


	/// <summary>
	/// 事前に作成しておいた Level up > 系のボタン
	/// </summary>
	public static void InitLevelUpBtn()
	{
		LevelUpBtnListener.Init(main);
		// Both level-up icons start hidden; SetLevelUpMaterialNumber fills in the type icon.
		main.levelUpMaxIcon.SetActive(false);
		main.levelUpTypeIcon.SetActive(false);
	}

	/// <summary>
	/// 建物click時の info ボタン
	/// </summary>
	public static void InitInfoBtn()
	{
		InfoBtnListener.Init(main);
	}


    // ======================================================================
    //   start, end


    /// <summary>
    /// パーツを表示する state = UI_STATE_START
    /// </summary>
    /// <param name="partsType">Parts種類</param>
	public static void StartParts(int partsType)
	{
		// The state is set first so the next UpdateParts call starts growing this part.
		partsStateList[partsType] = UI_STATE_START;

		GameObject obj = partsList[partsType];

		obj.SetActive(true);

        // Reset to zero so the grow animation starts from nothing even if the part was halfway
        // through shrinking.
        obj.GetComponent<RectTransform>().localScale = Vector3.zero;
	}

    /// <summary>
    /// パーツを閉じる state = UI_STATE_END
    /// </summary>
    /// <param name="partsType">Parts種類</param>
	public static void EndParts(int partsType)
	{
		partsStateList[partsType] = UI_STATE_END;

		GameObject obj = partsList[partsType];

		// The object stays active while it shrinks; a part already at zero scale becomes DELETED
		// and inactive again on its next update.
		obj.SetActive(true);
	}



    // ======================================================================
    //   update

    /// <summary>
    /// partsListの中にある全てのPartsのUI情報を更新する
    /// </summary>
    public static void Update(float dtime)
    {

        // partsList must already exist, so InitUiParts has to run before the first Update.
        for (int i = 0; i < partsList.Count; i++)
        {

            UpdateParts(i, dtime);

        }

    }


    /// <summary>
    /// 指定のPartsのUI情報を更新する。
    /// </summary>
    /// <param name="partsType">parts種類</param>
	public static void UpdateParts(int partsType, float dtime)
	{
		int state = partsStateList[partsType];

		// Resting states need no per-frame work.
		if(state == UI_STATE_STOP || state == UI_STATE_DELETED) {
			return;
		}

		// parts
		GameObject parts = partsList[partsType];

		if(state == UI_STATE_START) {
			RectTransform rect = parts.GetComponent< RectTransform>();

			// The scale grows by a fixed 0.1 per call, so a full grow or shrink takes about ten
			// calls.
			rect.localScale = rect.localScale + new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
			// Clamping to exactly one lets the equality check below end the animation even when
			// float rounding overshoots.
			if(rect.transform.localScale.x > 1.0f) {
				rect.localScale = Vector3.one;
			}
            if (rect.localScale.x == 1.0f)
            {
                SetState(partsType, UI_STATE_STOP);            
            }
		} else if(state == UI_STATE_END) {
			RectTransform rect = parts.GetComponent< RectTransform>();

			rect.localScale = rect.localScale - new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
			// The same clamp is used when shrinking, so the value lands on exactly zero.
			if(rect.transform.localScale.x < 0.0f) {
				rect.localScale = Vector3.zero;
			}
			if(rect.localScale.x == 0.0f) {
                SetState(partsType, UI_STATE_DELETED);
                // Deactivated only after it has fully shrunk, so the shrink stays visible.
                parts.SetActive(false);
			}
		}
	}


    /// <summary>
    /// 表示状態(state)を設定する
    /// </summary>
    /// <param name="partsType">parts種類</param>
    /// <param name="state">状態</param>
	public static void SetState(int partsType, int state)
	{
		partsStateList [partsType] = state;
	}

    /// <summary>
    /// 表示状態(state)を取得する。
    /// </summary>
    /// <param name="partsType">Parts種類</param>
    /// <returns>表示状態(state)</returns>
	public static int GetState(int partsType)
	{
		return partsStateList [partsType];
	}


    // ======================================================================
    //   number

    /// <summary>
    /// numberの数値を表示して、PartsのStatusに追加
    /// </summary>
    /// <param name="numberType">表示したい項目</param>
    /// <param name="number">数値</param>
    /// <param name="keyOffset">0:白, 12:黄, 24:紫, 36:緑, 48:青, 60:赤 の色付けがされている</param>
	public static float SetNumber(int numberType, double number, int keyOffset = -1) {

        // The sign is removed here and drawn as a separate glyph, so the digits come from the
        // absolute value.
        bool isNegaNumber = false;
        if(number < 0) {
            isNegaNumber = true;
            number *= -1;
        }

        float width = 0;

        List<int> intList = new List<int>();

        // Zero is special-cased because the extraction loop would produce no digits for it.
        if (number == 0) {
            intList.Add(0);
            width = 7;
        } else {

            int count = 0;
            double numberTemp = number;
            // Digits are collected least significant first: 1204 yields 4, 0, 2, 1 with width 7 +
            // 7 + 7 + 5 = 26.
            while(numberTemp >= 1) {
                int numTemp = (int)(numberTemp % 10);
                intList.Add(numTemp);

                // A "1" glyph advances 5 units and every other glyph 7; the same rule sets
                // yohakuWidh below, so the returned width matches the drawn length.
                width += numTemp == 1 ? 5 : 7;

                // Subtracting the digit before dividing keeps the integer part exact; a fraction
                // makes the loop stop, so 12.5 draws "12".
                numberTemp = (numberTemp - numTemp) / 10;

                count++;
            }

            // Only logs unusually long values of 30 or more digits.
            if(count >= 30) {
                Debug.Log("number = "+number);
            }
        }

        if(isNegaNumber) {
            // For negatives, sprite index 10 is pushed last, so it is drawn first as the sign
            // glyph.
            intList.Add(10);
            width = width+ 7;
        }

        // Digit sprites are looked up as "numS" plus keyOffset plus the glyph index.
        string numKey = "numS";

		if (keyOffset == -1) {
			keyOffset = numberKeyOffsets[numberType];
		}

        List<GameObject> numbers = numbersList[numberType];
        float firstWidth = 0;
        // numberTypeによって初期位置が変わる。
        float startPositionX;
        float startPositionY;
        // Start offsets within the parent panel are fixed per number type.
        if (numberType == NUMBER_TYPE_LEVEL) {
			startPositionX = 21;
			startPositionY = 2;
        } else if (numberType == NUMBER_TYPE_WORKER_MAX) {
			startPositionX = 35;
			startPositionY = 2;
		} else if(numberType == NUMBER_TYPE_SELECTED_MAX_LEVEL) {
			startPositionX = -3;
			startPositionY = 2;
		} else if(numberType == NUMBER_TYPE_SELECTED_LEVEL) {
			startPositionX = -17;
			startPositionY = 2;
		} else if(numberType == NUMBER_TYPE_LEVELUP_RESOURCE) {
			startPositionX = 11;
			startPositionY = 0;
		} else if(numberType == NUMBER_TYPE_MESSAGE_RESOURCE) {
			startPositionX = 13;
			startPositionY = 0;
		} else if(numberType == NUMBER_TYPE_ENEMY_LIFE) {
			// Subtracting the width right-aligns enemy life so the string ends at x = -52.
			startPositionX = -52-width;
			startPositionY = -6;
		} else {
			startPositionX = 19;
			startPositionY = 2;
		}
        GameObject panel = numbersParents[numberType];
        RectTransform panelParentRect = panel.GetComponent<RectTransform>();
        // Reading intList from its end draws the most significant glyph (or the sign) first, from
        // left to right.
        for(int i = 0 ; i < intList.Count ; i++) {
            int index = intList[intList.Count-i-1];

            GameObject numObj;
            // すでに数値分の gameObject がいなければ増やす
            if (i >= numbers.Count) {
                numObj = GameObject.Instantiate(main.uioPrefab);
				numObj.transform.SetParent(panel.transform, false);
				numbers.Add(numObj);
			} else {
				numObj = numbers[i];
			}
            numObj.SetActive(true);

            int yohakuWidh = index == 1 ? 5 : 7;

            Image numImage = numObj.GetComponent<Image>();
            // For example, a yellow 5 uses key "numS17" (12 + 5).
            Sprite sp = main.rscSprites[numKey + (keyOffset + index)];
			numImage.sprite = sp;

            RectTransform rectTrans = numImage.GetComponent<RectTransform>();
            // 親を変更
            rectTrans.SetParent(panelParentRect);
            rectTrans.localScale = Vector3.one;
            rectTrans.sizeDelta = new Vector2(7, 10);
            // A "1" keeps the 7-unit rect but moves its pivot to 1/7, so the rect starts one unit
            // left of the cursor.
            if (index == 1) {
                rectTrans.pivot = new Vector2(1 / 7.0f, 0);
            } else {
                rectTrans.pivot = new Vector2(0, 0);
            }
            // The small negative z keeps the digits slightly in front of the panel.
            rectTrans.localPosition = new Vector3(startPositionX + firstWidth, startPositionY, -0.001f);

            firstWidth = firstWidth + yohakuWidh;
        }
        // Pooled objects beyond this value's glyph count are hidden, not destroyed.
        if(intList.Count < numbers.Count) {
            for(int i = intList.Count ; i < numbers.Count ; i++) {
                numbers[i].SetActive(false);
            }
        }

        // Callers add this width to an icon's width to centre the pair.
        return width;
    }

    /// <summary>
    /// Hides every pooled digit of the type; they are reused by the next SetNumber.
    /// </summary>
    public static void ClearNumber(int numberType) {
        List<GameObject> numbers = numbersList[numberType];
        for (int i = 0; i < numbers.Count; i++)
        {
            numbers[i].SetActive(false);
        }
    }

    public static void ChangeEditDeleteBtnImage(int currentDrawMode) {

		int index;
        // Mode 1 shows the "on" delete icon; any other mode shows the "off" icon.
        if(currentDrawMode == 1) {
			index = EDIT_DELETE_BTN_ON_INDEX;
		} else {
			index = EDIT_DELETE_BTN_OFF_INDEX;
		}
		main.editDeleteBtnIcon.GetComponent<Image> ().sprite = main.rscSprites["mainicon"+index];
	}

	public static void ChangeWaterBtnImage(bool isOn) {
		int index = isOn ? WATER_BTN_ON_INDEX : WATER_BTN_OFF_INDEX;
		main.waterBtnIcon.GetComponent<Image> ().sprite = main.rscSprites["mainicon"+index];
	}


	public static void SetSelectedMaxLevel(int num) {
		SetNumber(NUMBER_TYPE_SELECTED_MAX_LEVEL, num);
	}

	public static void SetSelectedLevel(int num) {
		SetNumber(NUMBER_TYPE_SELECTED_LEVEL, num);
	}


	public static void SetLevelUpMaterialNumber(double num, int materialType, int keyOffset = -1){

		int index;
		// Each material picks its icon and, when no colour is given, a default colour: coin
		// yellow, prayer purple, stone white.
		if(materialType == MaterialManager.TYPE_COIN) {	// coin
			index = MATERIAL_COIN_INDEX;
			if(keyOffset == -1) {
				keyOffset = NUMBER_OFFSET_YELLOW;
			}
		} else if(materialType == MaterialManager.TYPE_PRAYER) {	// prayer
			index = MATERIAL_PRAYER_INDEX;
			if(keyOffset == -1) {
				keyOffset = NUMBER_OFFSET_PURPLE;
			}
		} else if(materialType == MaterialManager.TYPE_STONE) {	// stone
			index = MATERIAL_STONE_INDEX;
			if(keyOffset == -1) {
				keyOffset = NUMBER_OFFSET_WHITE;
			}
		} else {
			// Any other material type shows the time icon.
			index = MATERIAL_TIME_INDEX;
		}
		Image typeIconImage = main.levelUpTypeIcon.GetComponent<Image>();
		typeIconImage.sprite = main.rscSprites["mainicon"+index];
		float typeIconWidth = typeIconImage.sprite.rect.width;
		// Time shows only the icon; its digits are hidden.
		if(materialType == MaterialManager.TYPE_TIME) {	// time
			ClearNumber(NUMBER_TYPE_LEVELUP_RESOURCE);
		} else {
			// Any other type also draws the number, with keyOffset -1 falling back to the table
			// default.
			typeIconWidth += SetNumber(NUMBER_TYPE_LEVELUP_RESOURCE, num, keyOffset);
		}
		RectTransform typeIconRect = main.levelUpTypeIcon.GetComponent<RectTransform>();
		typeIconRect.sizeDelta = new Vector2 (typeIconImage.sprite.rect.width, typeIconImage.sprite.rect.height);
		// Centres icon and number together: a 12-wide icon plus "150" (5 + 7 + 7 = 19) gives 31,
		// so x = -15.
		typeIconRect.localPosition = new Vector3 (-(int)(typeIconWidth/2), 4, 0);
	}

	public static void SetMessageMaterialNumber(double num, int materialType, int keyOffset = -1){

		int index;
		if(materialType == MaterialManager.TYPE_COIN) {	// coin
			index = MATERIAL_COIN_INDEX;
			if(keyOffset == -1) {
				keyOffset = NUMBER_OFFSET_YELLOW;
			}
		} else if(materialType == MaterialManager.TYPE_PRAYER) {	// prayer
			index = MATERIAL_PRAYER_INDEX;
			if(keyOffset == -1) {
				keyOffset = NUMBER_OFFSET_PURPLE;
			}
		} else if(materialType == MaterialManager.TYPE_DIAMOND) {
			index = MATERIAL_DIAMOND_INDEX;
			if(keyOffset == -1) {
				keyOffset = NUMBER_OFFSET_BLUE;
			}
		} else if(materialType == MaterialManager.TYPE_ORB) {
			index = MATERIAL_ORB_INDEX;
			if(keyOffset == -1) {
				keyOffset = NUMBER_OFFSET_GREEN;
			}
        } else if (materialType == MaterialManager.TYPE_TIME) {	// time
            index = MATERIAL_TIME_INDEX;
        } else {
			index = MATERIAL_NONE_INDEX;
		}
		Image typeIconImage = main.messageRscIcon.GetComponent<Image>();
		typeIconImage.sprite = main.rscSprites["mainicon"+index];
		float typeIconWidth = typeIconImage.sprite.rect.width;
        // This switch needs MaterialManager.TYPE_TIME and TYPE_NONE to be constants; both show
        // only the icon.
        switch (materialType) {
        case MaterialManager.TYPE_TIME:
        case MaterialManager.TYPE_NONE:
			ClearNumber(NUMBER_TYPE_MESSAGE_RESOURCE);
            break;
        default:
            typeIconWidth += SetNumber(NUMBER_TYPE_MESSAGE_RESOURCE, num, keyOffset);
			break;
		}
		RectTransform typeIconRect = main.messageRscIcon.GetComponent<RectTransform>();
		typeIconRect.sizeDelta = new Vector2 (typeIconImage.sprite.rect.width, typeIconImage.sprite.rect.height);
		// Same centring as the level-up icon, but at y 12.
		typeIconRect.localPosition = new Vector3 (-(int)(typeIconWidth/2), 12, 0);
	}

	public static void SetEnemyLifeNum(double num) {
		SetNumber(NUMBER_TYPE_ENEMY_LIFE, num);
	}

}

}
