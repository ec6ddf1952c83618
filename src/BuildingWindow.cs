/*
 * Shows an animated window with a map building's chip images, grade icon, name, level, max level,
 * power, coin and prayer figures, plus a click handler that starts sharing. Init stores the Main
 * reference that every other method reads, so it must run first. Disp fills the window from a
 * MapObjectGroup and an optional PutBuilding, then calls SetState(STATE_START). It creates each
 * plate, chip image and text the first time and only rewrites sprites and strings after that.
 * Update then grows the window from zero scale to full size. In STATE_END it shrinks the window
 * back and hides it together with buildingBlockPlate.
 */
using UnityEngine;
using UFrame;
using UnityEngine.UI;
using System;
using KanKikuchi.AudioManager;

namespace LanreBex {
	/// <summary>
	/// All fields are static, so there is one shared window, and the plates and texts built by the
	/// first Disp are reused by every later call.
	/// </summary>
	public sealed class BuildingWindow {
		/// <summary>
		/// STOP means fully open and idle, DELETED means hidden, START means opening and END means
		/// closing; Update does nothing in STOP or DELETED.
		/// </summary>
		public const int STATE_STOP = 0;
		public const int STATE_DELETED = 1;
		public const int STATE_START = 2;
		public const int STATE_END = 3;
		/// <summary>
		/// Scale step per Update call, applied regardless of dTime, so opening from zero takes
		/// about ten calls.
		/// </summary>
		public const float SCALE_SPEED = 0.1f;
		/// <summary>
		/// Window size; each PLATEn_POS has half of this size subtracted before use, e.g. plate2
		/// goes to (172 - 220, 130 - 88) = (-48, 42) within the window's transform.
		/// </summary>
		public const int WINDOW_WIDTH = 440;
		public const int WINDOW_HEIGHT = 176;
		public const int PLATE1_WIDTH = 144;
		public const int PLATE1_HEIGHT = 144;
		public const int PLATE1_POS_X = 16;
		public const int PLATE1_POS_Y = 16;
		public const int PLATE2_WIDTH = 252;
		public const int PLATE2_HEIGHT = 30;
		public const int PLATE2_POS_X = 172;
		public const int PLATE2_POS_Y = 130;
		public const int PLATE3_WIDTH = 110;
		public const int PLATE3_HEIGHT = 30;
		public const int PLATE3_POS_X = 172;
		public const int PLATE3_POS_Y = 92;
		public const int PLATE4_WIDTH = 110;
		public const int PLATE4_HEIGHT = 30;
		public const int PLATE4_POS_X = 292;
		public const int PLATE4_POS_Y = 92;
		public const int PLATE5_WIDTH = 252;
		public const int PLATE5_HEIGHT = 30;
		public const int PLATE5_POS_X = 172;
		public const int PLATE5_POS_Y = 54;
		public const int PLATE6_WIDTH = 252;
		public const int PLATE6_HEIGHT = 30;
		public const int PLATE6_POS_X = 172;
		public const int PLATE6_POS_Y = 16;

		/// <summary>
		/// Plate7 uses the same position as plate6; Disp hides each of them whenever its floored
		/// value is zero.
		/// </summary>
		public const int PLATE7_WIDTH = 252;
		public const int PLATE7_HEIGHT = 30;
		public const int PLATE7_POS_X = 172;
		public const int PLATE7_POS_Y = 16;

		/// <summary>
		/// Starts hidden; Init also resets to this state.
		/// </summary>
		public static int state = STATE_DELETED;
		public static Main main = null;
		/// <summary>
		/// Created by the first Disp and reused afterwards; null means the plate has not been built
		/// yet.
		/// </summary>
		public static GameObject plate1 = null;
		public static GameObject plate2 = null;
		public static GameObject plate3 = null;
		public static GameObject plate4 = null;
		public static GameObject plate5 = null;
		public static GameObject plate6 = null;
		public static GameObject plate7 = null;
		public static GameObject chipImg = null;
		public static GameObject gradeImg = null;
		/// <summary>
		/// Cached Text children of plates 2 to 7, so later Disp calls only replace their strings.
		/// </summary>
		public static Text nameText = null;
		public static Text maxLevelText = null;
		public static Text levelText = null;
		public static Text powerText = null;
		public static Text addPrayerText = null;
		public static Text addCoinText = null;

		/// <summary>
		/// Pool of chip images reused across Disp calls; at most this many chips can be placed, or
		/// the index runs past the array and throws.
		/// </summary>
		public static GameObject[] chipImgs = new GameObject[16];

		/// <summary>
		/// Must run before Update, SetState or Disp, which all read main. Clearing chipImgs only
		/// drops the references without destroying existing chip objects, so the next Disp creates
		/// new ones.
		/// </summary>
		public static void Init(Main main) {
			BuildingWindow.main = main;
			state = STATE_DELETED;
			for (int i = 0; i < chipImgs.Length; i++) chipImgs[i] = null;
		}

		public static void Update(float dTime) {
			if (state == STATE_STOP || state == STATE_DELETED) return;
			GameObject plate = main.buildingPlate;
			RectTransform plateRT = plate.GetComponent<RectTransform>();
			if (state == STATE_START) {
				plateRT.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				// Repeated 0.1 additions rarely land exactly on 1, so any overshoot is clamped to
				// exactly 1; without the clamp the equality test below could miss and the window
				// would keep growing.
				if (plateRT.transform.localScale.x > 1f) plateRT.localScale = Vector3.one;
				if (plateRT.localScale.x == 1f) {
					SetState(STATE_STOP);
				}
			}
			else if (state == STATE_END) {
				plateRT.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				// Same clamp for shrinking, so the zero test can pass.
				if (plateRT.transform.localScale.x < 0f) plateRT.localScale = Vector3.zero;
				if (plateRT.localScale.x == 0f) {
					SetState(STATE_DELETED);
					// The window and buildingBlockPlate are hidden only once the shrink reaches
					// zero, undoing what SetState(STATE_START) switched on.
					plate.SetActive(false);
					main.buildingBlockPlate.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Only STATE_START has side effects: it resets the scale to zero and activates the window
		/// and block plate so that Update can grow it; other states are only stored.
		/// </summary>
		public static void SetState(int s) {
			state = s;
			if (state == STATE_START) {
				main.buildingPlate.GetComponent<RectTransform>().localScale = Vector3.zero;
				main.buildingPlate.SetActive(true);
				main.buildingBlockPlate.SetActive(true);
			}
		}

		/// <summary>
		/// With a placed building pb, its level, max level and tree-touch flag are used; without
		/// one, level 1, the default max level and no bonus are used. Only mog.mos[0] supplies the
		/// chip dimensions.
		/// </summary>
		public static void Disp(PutBuilding pb, MapObjectGroup mog) {
			MapObject mo = mog.mos[0];
			int level;
			int maxLevel;
			bool isTouchTree;
			if (pb != null) {
				level = pb.level;
				maxLevel = pb.maxLevel;
				isTouchTree = pb.isTouchTree;
			}
			else {
				level = 1;
				maxLevel = Grade.DEFAULT_MAX_LEVEL;
				isTouchTree = false;
			}

			Transform parent = main.buildingPlate.transform;
			RectTransform rt = parent.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(WINDOW_WIDTH, WINDOW_HEIGHT);
			//chip
			string imgName = 3 + "_" + mog.number + "_0";
			int width = PLATE1_WIDTH;
			int height = PLATE1_HEIGHT;
			RectTransform template1 = null;
			if (plate1 == null) {
				GameObject p1 = UnityEngine.Object.Instantiate(main.cmnPlate1Prefab);
				template1 = p1.GetComponent<RectTransform>();
				template1.SetParent(parent);
				template1.localScale = Vector3.one;
				template1.sizeDelta = new Vector2(width, height);
				// Corner offset converted to the window's frame: (16 - 220, 16 - 88) = (-204,
				// -72).
				template1.localPosition = new Vector3(PLATE1_POS_X - WINDOW_WIDTH / 2, PLATE1_POS_Y - WINDOW_HEIGHT / 2, 0);
				plate1 = p1;
			}
			else template1 = plate1.GetComponent<RectTransform>();

			// Start point for chip layout inside plate1: x = 144 / 2 - 24 = 48. y centres the
			// stack vertically, e.g. a 1x1x1 object gives (144 - 36) / 2 = 54 and a 2x2x1 object
			// gives (144 - 60) / 2 = 42, using integer division.
			float x = width / 2 - 24;
			float y = (height - (36 + (mo.wx - 1) * 12 + (mo.wy - 1) * 12 + (mo.wz - 1) * 12)) / 2;
			// Counts only the chips actually placed; it indexes chipImgs and later marks where
			// hiding starts.
			int ci = 0;
			for (int wz = 0; wz < mo.wz; wz++) {
				for (int wy = 0; wy < mo.wy; wy++) {
					for (int wx = 0; wx < mo.wx; wx++) {
						// Only chips accepted by Main.CheckChipImg get an image, so ci can end
						// below wx * wy * wz.
						if (Main.CheckChipImg(wx, wy, wz, mo.wz)) {
							GameObject img = null;
							string ik = imgName + "_0_" + wx + "_" + wy + "_" + wz;
							Sprite imgSprite = main.mapSprites[ik];
							if (chipImgs[ci] == null) {
								// The sprite is written onto the prefab before cloning so that the
								// new copy starts with it; the prefab keeps that sprite
								// afterwards.
								main.selectorPrefab.GetComponent<Image>().sprite = imgSprite;
								img = UnityEngine.Object.Instantiate(main.selectorPrefab);
								chipImgs[ci] = img;
								rt = img.GetComponent<RectTransform>();
								rt.SetParent(template1);
							}
							else {
								img = chipImgs[ci];
								img.GetComponent<Image>().sprite = imgSprite;
								rt = img.GetComponent<RectTransform>();
							}
							rt.localScale = Vector3.one;
							// The size follows the sprite's own pixel rect, so chips of different
							// sizes keep their proportions.
							rt.sizeDelta = new Vector2(imgSprite.rect.width, imgSprite.rect.height);
							// Each step in x moves 24 right and 12 up, and each step in y moves 24
							// left and 12 up; the last term centres the footprint. For example, a
							// 2x1 footprint puts wx=0 at 48 - 12 = 36 and wx=1 at 48 + 24 - 12 =
							// 60.
							float newCX = x + wx * 24 - wy * 24 - (mo.wx - mo.wy) * 12;
							// Layers above the ground rise 12 each plus a further 12 once, so wz=1
							// sits 24 above wz=0.
							float newCY = y + wx * 12 + wy * 12 + wz * 12 + (wz > 0 ? 12 : 0);
							// Shrines are lifted 18, numbers 7 and 8 a further 8, and a non-shrine
							// number 29 is lifted 12.
							if (ShrineManager.isShrine(mo)) {
								newCY += 18f;
								if (7 <= mo.number && mo.number <= 8) newCY += 8f;
							}
							else if (29 == mo.number) newCY += 12f;
							rt.localPosition = new Vector3(newCX, newCY, 0);
							chipImgs[ci].SetActive(true);
							ci++;
						}
					}
				}
			}
			//現在表示されていない分は非表示にする
			for (int i = ci; i < chipImgs.Length; i++) {
				// Slots that were never created are skipped.
				if (chipImgs[i] == null) continue;
				chipImgs[i].SetActive(false);
			}
			//grade
			if (gradeImg == null) {
				// Created once and left without a parent until a grade other than NONE or N is
				// first shown.
				gradeImg = UnityEngine.Object.Instantiate(main.uioPrefab);
			}
			if (mog.grade == Grade.NONE || mog.grade == Grade.N) gradeImg.SetActive(false);
			else {
				gradeImg.SetActive(true);
				// The sprite key derives from the grade value, e.g. grade 2 gives "mainicon71".
				int gn = 69 + mog.grade;
				Image gimg = gradeImg.GetComponent<Image>();
				gimg.sprite = main.rscSprites["mainicon" + gn];
				rt = gimg.GetComponent<RectTransform>();
				rt.SetParent(template1);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(gimg.sprite.rect.width, gimg.sprite.rect.height);
				// A top-left pivot makes (9, 135) the icon's top-left corner within plate1, and z
				// -1 sets it apart from the chips at 0.
				rt.pivot = new Vector2(0, 1);
				rt.localPosition = new Vector3(9, 135, -1);
			}
			// name
			string plateWord = TextManager.Get(TextManager.INDEX_TITLE_NAME) + TextManager.Get(mog.nameIndex) + " "
					+ (isTouchTree ? TextManager.Get(TextManager.INDEX_BONUS_MARK) : "")
					+ ((mog.addCoin > 0 && level >= MaterialManager.COIN_UP_LEVEL && FlagManager.isCoinUp()) ? TextManager.Get(TextManager.INDEX_COIN_BONUS_MARK) : "")
					+ ((mog.addPrayer > 0 && level >= MaterialManager.PRAYER_UP_LEVEL && FlagManager.isPrayerUp()) ? TextManager.Get(TextManager.INDEX_PRAYER_BONUS_MARK) : "");
			// The first call builds the plate and its text child and caches the Text; later calls
			// only replace the string. Plates 3 to 7 follow the same pattern.
			if (plate2 == null){
				width = PLATE2_WIDTH;
				height = PLATE2_HEIGHT;
				GameObject p2 = UnityEngine.Object.Instantiate(main.cmnPlate3Prefab);
				RectTransform newRT = p2.GetComponent<RectTransform>();
				newRT.SetParent(parent);
				newRT.localScale = Vector3.one;
				newRT.sizeDelta = new Vector2(width, height);
				newRT.localPosition = new Vector3(PLATE2_POS_X - WINDOW_WIDTH / 2, PLATE2_POS_Y - WINDOW_HEIGHT / 2, 0);
				plate2 = p2;
				GameObject t = UnityEngine.Object.Instantiate(main.plateTextLPrefab);
				Text textT = t.GetComponent<Text>();
				textT.text = plateWord;
				textT.fontSize = 15;
				rt = t.GetComponent<RectTransform>();
				rt.SetParent(p2.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
				rt.localPosition = new Vector3(8f, -1f, 0f);
				nameText = textT;
			}
			else {
				nameText.text = plateWord;
			}
			// max level
			string maxLevelWord = TextManager.Get(TextManager.INDEX_TITLE_MAX_LEVEL) + maxLevel;
			if (plate3 == null) {
				width = PLATE3_WIDTH;
				height = PLATE3_HEIGHT;
				GameObject p3 = UnityEngine.Object.Instantiate(main.cmnPlate1Prefab);
				RectTransform newRT = p3.GetComponent<RectTransform>();
				newRT.SetParent(parent);
				newRT.localScale = Vector3.one;
				newRT.sizeDelta = new Vector2(width, height);
				newRT.localPosition = new Vector3(PLATE3_POS_X - WINDOW_WIDTH / 2, PLATE3_POS_Y - WINDOW_HEIGHT / 2, 0);
				plate3 = p3;
				GameObject t = UnityEngine.Object.Instantiate(main.plateTextLPrefab);
				Text textT = t.GetComponent<Text>();
				textT.text = maxLevelWord;
				textT.fontSize = 17;
				rt = t.GetComponent<RectTransform>();
				rt.SetParent(p3.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
				rt.localPosition = new Vector3(8f, 0f, 0f);
				maxLevelText = textT;
			}
			else {
				maxLevelText.text = maxLevelWord;
			}
			// level
			string levelWord = TextManager.Get(TextManager.INDEX_TITLE_LEVEL) + level;
			if (plate4 == null) {
				width = PLATE4_WIDTH;
				height = PLATE4_HEIGHT;
				GameObject p4 = UnityEngine.Object.Instantiate(main.cmnPlate1Prefab);
				RectTransform newRT = p4.GetComponent<RectTransform>();
				newRT.SetParent(parent);
				newRT.localScale = Vector3.one;
				newRT.sizeDelta = new Vector2(width, height);
				newRT.localPosition = new Vector3(PLATE4_POS_X - WINDOW_WIDTH / 2, PLATE4_POS_Y - WINDOW_HEIGHT / 2, 0);
				plate4 = p4;
				GameObject t = UnityEngine.Object.Instantiate(main.plateTextLPrefab);
				Text textT = t.GetComponent<Text>();
				textT.text = levelWord;
				textT.fontSize = 17;
				rt = t.GetComponent<RectTransform>();
				rt.SetParent(p4.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
				rt.localPosition = new Vector3(8f, 0f, 0f);
				levelText = textT;
			}
			else {
				levelText.text = levelWord;
			}
			// power
			double power = MaterialManager.GetPower(mog, level, isTouchTree);
			// N0 prints group separators and no decimals; zero or negative power shows the
			// none-text instead.
			string powerWord = TextManager.Get(TextManager.INDEX_TITLE_POWER) + (power > 0 ? power.ToString("N0") : TextManager.Get(TextManager.INDEX_NUMBER_NONE));
			if (plate5 == null) {
				width = PLATE5_WIDTH;
				height = PLATE5_HEIGHT;
				GameObject p5 = UnityEngine.Object.Instantiate(main.cmnPlate6Prefab);
				RectTransform newRT = p5.GetComponent<RectTransform>();
				newRT.SetParent(parent);
				newRT.localScale = Vector3.one;
				newRT.sizeDelta = new Vector2(width, height);
				newRT.localPosition = new Vector3(PLATE5_POS_X - WINDOW_WIDTH / 2, PLATE5_POS_Y - WINDOW_HEIGHT / 2, 0);
				plate5 = p5;
				GameObject t = UnityEngine.Object.Instantiate(main.plateTextLPrefab);
				Text textT = t.GetComponent<Text>();
				textT.text = powerWord;
				textT.fontSize = 15;
				rt = t.GetComponent<RectTransform>();
				rt.SetParent(p5.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
				rt.localPosition = new Vector3(8f, -1f, 0f);
				powerText = textT;
			}
			else {
				powerText.text = powerWord;
			}
			// coin
			double coin = Math.Floor(MaterialManager.GetCoin(mog, level, 3600, isTouchTree));
			string coinWord = TextManager.Get(TextManager.INDEX_TITLE_ADD_COIN) + (coin > 0 ? coin.ToString("N0") : TextManager.Get(TextManager.INDEX_NUMBER_NONE));
			if (plate6 == null) {
				width = PLATE6_WIDTH;
				height = PLATE6_HEIGHT;
				GameObject p6 = UnityEngine.Object.Instantiate(main.cmnPlate4Prefab);
				RectTransform newRT = p6.GetComponent<RectTransform>();
				newRT.SetParent(parent);
				newRT.localScale = Vector3.one;
				newRT.sizeDelta = new Vector2(width, height);
				newRT.localPosition = new Vector3(PLATE6_POS_X - WINDOW_WIDTH / 2, PLATE6_POS_Y - WINDOW_HEIGHT / 2, 0);
				plate6 = p6;
				GameObject t = UnityEngine.Object.Instantiate(main.plateTextLPrefab);
				Text textT = t.GetComponent<Text>();
				textT.text = coinWord;
				textT.fontSize = 15;
				rt = t.GetComponent<RectTransform>();
				rt.SetParent(p6.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
				rt.localPosition = new Vector3(8f, -1f, 0f);
				addCoinText = textT;
			}
			else {
				addCoinText.text = coinWord;
			}
			if (coin == 0) plate6.SetActive(false);
			else plate6.SetActive(true);
			// prayer
			double prayer = Math.Floor(MaterialManager.GetPrayer(mog, level, 3600, isTouchTree));
			string prayerWord = TextManager.Get(TextManager.INDEX_TITLE_ADD_PRAYER) + (prayer > 0 ? prayer.ToString("N0") : TextManager.Get(TextManager.INDEX_NUMBER_NONE));
			if (plate7 == null) {
				width = PLATE7_WIDTH;
				height = PLATE7_HEIGHT;
				GameObject p7 = UnityEngine.Object.Instantiate(main.cmnPlate5Prefab);
				RectTransform newRT = p7.GetComponent<RectTransform>();
				newRT.SetParent(parent);
				newRT.localScale = Vector3.one;
				newRT.sizeDelta = new Vector2(width, height);
				newRT.localPosition = new Vector3(PLATE7_POS_X - WINDOW_WIDTH / 2, PLATE7_POS_Y - WINDOW_HEIGHT / 2, 0);
				plate7 = p7;
				GameObject t = UnityEngine.Object.Instantiate(main.plateTextLPrefab);
				Text textT = t.GetComponent<Text>();
				textT.text = prayerWord;
				textT.fontSize = 15;
				rt = t.GetComponent<RectTransform>();
				rt.SetParent(p7.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
				rt.localPosition = new Vector3(8f, -1f, 0f);
				addPrayerText = textT;
			}
			else {
				addPrayerText.text = prayerWord;
			}
			if (prayer == 0) plate7.SetActive(false);
			else plate7.SetActive(true);

			// Started last, so every plate is filled before the window begins to grow.
			SetState(STATE_START);

		}

		/// <summary>
		/// Sets the callback and text index on the object's CmnListener, which must already be
		/// attached.
		/// </summary>
		private static void SetEvent(GameObject go, Action<int> func, int textIndex) {
			CmnListener cl = go.GetComponent<CmnListener>();
			cl.func = func;
			cl.textIndex = textIndex;
		}

	}

	/// <summary>
	/// Because isWorking is static, every instance ignores clicks while any share is still being
	/// awaited.
	/// </summary>
	public sealed class CameraBtnListener : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler {
		private static bool isWorking = false;
		async public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
			if (isWorking) return;
			isWorking = true;
			SEManager.Instance.Play(Main.seKeys[1]); //ボタン音
			// Until the tutorial is fully finished, the button only shows a locked message and
			// releases the guard.
			if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED) {
				MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
				isWorking = false;
				return;
			}
			// The guard is cleared only after the share completes.
			await ShareManager.Share();
			isWorking = false;
		}
	}

}
