/*
 * Collects mouse, touch, keyboard and on-screen button input into a shared fixed-size buffer of
 * InputData events, each tagged with an integer code. Other code then queries the buffer with
 * Check. ReadInput only appends to the buffer, so it holds a single frame's events only if
 * ClearInputs runs before each ReadInput. Init sets the pinch threshold from the screen size, and
 * WaitInputs suspends reading for a while. startPos and msPos feed the tap and drag tests isDrag
 * and isNotDragOrPinchDone.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace LanreBex {
	// 入力関連 (static)
	public sealed class InputManager {


		/// <summary>
		/// Half-width in pixels of the square around startPos inside which pointer movement still
		/// counts as a tap.
		/// </summary>
		public const int TAP_BLUR = 6;
		/// <summary>
		/// Capacity of inputs; once this many events are stored, SetInput drops any further ones
		/// until ClearInputs.
		/// </summary>
		public const int MAX_INPUT_SIZE = 128;


		/// <summary>
		/// Pinch codes carry no position; one is recorded each time the finger spacing changes by
		/// more than pinchEnableDistance.
		/// </summary>
		public const int PINCH_IN = 10000;
		public const int PINCH_OUT = 10100;


		/// <summary>
		/// Check compares codes by equality only, so only their uniqueness matters, not their
		/// values.
		/// </summary>
		public const int KEY_DOWN_1 = 100;
		public const int KEY_DOWN_2 = 200;
		public const int KEY_DOWN_3 = 300;
		public const int KEY_DOWN_4 = 400;
		public const int KEY_DOWN_5 = 500;
		public const int KEY_DOWN_6 = 600;
		public const int KEY_DOWN_7 = 700;
		public const int KEY_DOWN_8 = 800;
		public const int KEY_DOWN_9 = 900;
		public const int KEY_DOWN_0 = 1000;


		/// <summary>
		/// PUSH codes are the matching DOWN code plus one; DOWN fires on the press frame and PUSH
		/// on every held frame, the press frame included.
		/// </summary>
		public const int KEY_DOWN_U_ARROW = 1100;
		public const int KEY_PUSH_U_ARROW = 1101;
		public const int KEY_DOWN_D_ARROW = 1200;
		public const int KEY_PUSH_D_ARROW = 1201;
		public const int KEY_DOWN_L_ARROW = 1300;
		public const int KEY_DOWN_R_ARROW = 1400;


		/// <summary>
		/// DOWN, PUSH and UP for one button can all be recorded in the same frame.
		/// </summary>
		public const int MOUSE_DOWN_L = 1500;
		public const int MOUSE_PUSH_L = 1501;
		public const int MOUSE_UP_L = 1502;
		public const int MOUSE_DOWN_R = 1600;
		public const int MOUSE_PUSH_R = 1601;
		public const int MOUSE_UP_R = 1602;


		public const int KEY_DOWN_L_SHIFT = 1650;
		public const int KEY_PUSH_L_SHIFT = 1651;


		public const int KEY_DOWN_A = 1700;
		public const int KEY_DOWN_C = 1730;
		public const int KEY_DOWN_E = 1750;
		public const int KEY_DOWN_I = 1790;
		public const int KEY_DOWN_J = 1800;
		public const int KEY_DOWN_K = 1900;
		public const int KEY_DOWN_L = 2000;
		public const int KEY_DOWN_M = 2100;
		public const int KEY_DOWN_N = 2110;
		public const int KEY_DOWN_O = 2200;
		public const int KEY_DOWN_P = 2300;
		public const int KEY_DOWN_S = 2400;
		public const int KEY_DOWN_U = 2480;
		public const int KEY_DOWN_V = 2490;
		public const int KEY_DOWN_W = 2500;
		public const int KEY_DOWN_X = 2600;
		public const int KEY_DOWN_Z = 2700;


		/// <summary>
		/// msPos and msPosPre are the pointer positions of this and the previous read; neither
		/// changes while ReadInput is waiting.
		/// </summary>
		public static Vector2 msPos;
		public static Vector2 msPosPre;
		/// <summary>
		/// Screen position of the last left-button press; x = -1 means no tap is in progress, which
		/// makes both tap tests return false.
		/// </summary>
		public static Vector2 startPos;
		/// <summary>
		/// Finger spacing used as the pinch baseline; it is reset when a touch begins and moved to
		/// the current spacing whenever a pinch event fires, so pinches are reported in steps.
		/// </summary>
		public static float startPinchDistance;
		/// <summary>
		/// The default matches the smallest-screen tier chosen by Init.
		/// </summary>
		public static float pinchEnableDistance = 24.0f;


		/// <summary>
		/// Seconds left during which ReadInput returns early; ReadInput counts it down by
		/// deltaTime.
		/// </summary>
		public static float waitTime;

		/// <summary>
		/// Only the first nextIndex entries are current; later slots keep stale events that Check
		/// never reads.
		/// </summary>
		public static InputData[] inputs = new InputData[MAX_INPUT_SIZE];
		public static int nextIndex = 0;


		/// <summary>
		/// Uses the shorter screen side: 1080x1920 gives 1080, not below 1000, so 64 pixels; a
		/// short side of 720 gives 48 and 480 gives 24.
		/// </summary>
		public static void Init() {

			int size = Screen.height <= Screen.width ? Screen.height : Screen.width;
			if (size < 600) {
				pinchEnableDistance = 24.0f;
			}
			else if (size < 1000) {
				pinchEnableDistance = 48.0f;
			}
			else {
				pinchEnableDistance = 64.0f;
			}

		}


		/// <summary>
		/// Only the count is reset; old entries stay in the array but fall outside Check's scan.
		/// </summary>
		public static void ClearInputs() {
			nextIndex = 0;
		}


		public static void SetInput(InputData data) {
			if (nextIndex < MAX_INPUT_SIZE) {
				inputs[nextIndex] = data;
				nextIndex++;
			}
		}


		/// <summary>
		/// time is stamped on each event; deltaTime is used only for the wait countdown.
		/// </summary>
		public static void ReadInput(float time, float deltaTime) {

			// With waitTime 0.1 and deltaTime 0.016, six calls return early; the seventh drives it
			// below zero and reads input normally on that same call.
			if (waitTime > 0.0f) {
				waitTime -= deltaTime;
				if (waitTime > 0.0f) {
					return;
				}
			}

			msPosPre = msPos;
			msPos = Input.mousePosition;

			// Zero or one touch goes through the mouse button API; two or more go to pinch
			// detection.
			if (Input.touchCount <= 1) {
				// マウス
				bool rc = false;
				// With exactly one touch over a UI element of the current EventSystem, all
				// left-button events are suppressed; with no touches rc stays false, so mouse
				// input is not filtered.
				if (Input.touchCount == 1)
				{
					rc = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
				}
				if (!rc && Input.GetMouseButtonDown(0)) {
					SetInput(new InputData(MOUSE_DOWN_L, time, Input.mousePosition));
					// Records the press position for the tap and drag tests.
					startPos = Input.mousePosition;
				}
				if (!rc && Input.GetMouseButtonUp(0)) {
					SetInput(new InputData(MOUSE_UP_L, time, Input.mousePosition));
				}
				if (!rc && Input.GetMouseButton(0)) {
					SetInput(new InputData(MOUSE_PUSH_L, time, Input.mousePosition));
				}
			}
			else {
				// Two-finger input cancels any tap in progress.
				startPos.x = -1.0f;

				Touch touch0 = Input.GetTouch(0);
				Touch touch1 = Input.GetTouch(1);

				// A newly placed finger sets a fresh baseline instead of being compared against an
				// old spacing.
				if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began) {

					// タッチ開始
					startPinchDistance = Vector2.Distance(touch0.position, touch1.position);

				}
				else if (touch0.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Moved) {

					// ピンチ開始から pinchEnableDistance より多く動いたらピンチ
					float currentDistance = Vector2.Distance(touch0.position, touch1.position);
					// With a threshold of 24: baseline 200 and fingers now 230 apart gives 30, so
					// PINCH_OUT fires and the baseline moves to 230; spreading further to 250
					// gives 20 and records nothing.
					float distance = currentDistance - startPinchDistance;
					if (distance > pinchEnableDistance) {
						SetInput(new InputData(PINCH_OUT, time));
						startPinchDistance = currentDistance;
					}
					else if (distance < -pinchEnableDistance) {
						SetInput(new InputData(PINCH_IN, time));
						startPinchDistance = currentDistance;
					}

				}

			}

			// キー入力
			if (Input.GetKeyDown("1")) {
				// Each key is checked independently, so several codes can be recorded in one
				// frame.
				SetInput(new InputData(KEY_DOWN_1, time));
			}
			if (Input.GetKeyDown("2")) {
				SetInput(new InputData(KEY_DOWN_2, time));
			}
			if (Input.GetKeyDown("3")) {
				SetInput(new InputData(KEY_DOWN_3, time));
			}
			if (Input.GetKeyDown("4")) {
				SetInput(new InputData(KEY_DOWN_4, time));
			}
			if (Input.GetKeyDown("5")) {
				SetInput(new InputData(KEY_DOWN_5, time));
			}
			if (Input.GetKeyDown("6")) {
				SetInput(new InputData(KEY_DOWN_6, time));
			}
			if (Input.GetKeyDown("7")) {
				SetInput(new InputData(KEY_DOWN_7, time));
			}
			if (Input.GetKeyDown("8")) {
				SetInput(new InputData(KEY_DOWN_8, time));
			}
			if (Input.GetKeyDown("9")) {
				SetInput(new InputData(KEY_DOWN_9, time));
			}
			if (Input.GetKeyDown("0")) {
				SetInput(new InputData(KEY_DOWN_0, time));
			}

			// ボタン入力
			if (Input.GetKeyDown(KeyCode.UpArrow) || UpBtnListener.isClick) {
				// Clearing the click flag here makes one on-screen click yield one
				// KEY_DOWN_U_ARROW; isPush is only read.
				UpBtnListener.isClick = false;
				SetInput(new InputData(KEY_DOWN_U_ARROW, time));
			}
			if (Input.GetKey(KeyCode.UpArrow) || UpBtnListener.isPush) {
				SetInput(new InputData(KEY_PUSH_U_ARROW, time));
			}
			if (Input.GetKeyDown(KeyCode.DownArrow) || DownBtnListener.isClick) {
				DownBtnListener.isClick = false;
				SetInput(new InputData(KEY_DOWN_D_ARROW, time));
			}
			if (Input.GetKey(KeyCode.DownArrow) || DownBtnListener.isPush) {
				SetInput(new InputData(KEY_PUSH_D_ARROW, time));
			}
			// Left and right arrows have press events only and no on-screen button.
			if (Input.GetKeyDown(KeyCode.RightArrow)) {
				SetInput(new InputData(KEY_DOWN_R_ARROW, time));
			}
			if (Input.GetKeyDown(KeyCode.LeftArrow)) {
				SetInput(new InputData(KEY_DOWN_L_ARROW, time));
			}

			if (Input.GetKeyDown(KeyCode.LeftShift)) {
				// SHIFT 押したら Up ボタンキャンセル
				UpBtnListener.isClick = false;
				SetInput(new InputData(KEY_DOWN_L_SHIFT, time));
			}
			if (Input.GetKey(KeyCode.LeftShift)) {
				SetInput(new InputData(KEY_PUSH_L_SHIFT, time));
			}

			if (Input.GetKeyDown("a")) {
				SetInput(new InputData(KEY_DOWN_A, time));
			}
			if (Input.GetKeyDown("c")) {
				SetInput(new InputData(KEY_DOWN_C, time));
			}
			if (Input.GetKeyDown("e")) {
				SetInput(new InputData(KEY_DOWN_E, time));
			}
			if (Input.GetKeyDown("i")) {
				SetInput(new InputData(KEY_DOWN_I, time));
			}
			if (Input.GetKeyDown("j")) {
				SetInput(new InputData(KEY_DOWN_J, time));
			}
			if (Input.GetKeyDown("k")) {
				SetInput(new InputData(KEY_DOWN_K, time));
			}
			if (Input.GetKeyDown("l")) {
				SetInput(new InputData(KEY_DOWN_L, time));
			}
			if (Input.GetKeyDown("m")) {
				SetInput(new InputData(KEY_DOWN_M, time));
			}
			if (Input.GetKeyDown("n")) {
				SetInput(new InputData(KEY_DOWN_N, time));
			}
			if (Input.GetKeyDown("o")) {
				SetInput(new InputData(KEY_DOWN_O, time));
			}
			if (Input.GetKeyDown("p")) {
				SetInput(new InputData(KEY_DOWN_P, time));
			}
			if (Input.GetKeyDown("s")) {
				SetInput(new InputData(KEY_DOWN_S, time));
			}
			if (Input.GetKeyDown("u")) {
				SetInput(new InputData(KEY_DOWN_U, time));
			}
			if (Input.GetKeyDown("v")) {
				SetInput(new InputData(KEY_DOWN_V, time));
			}
			if (Input.GetKeyDown("w")) {
				SetInput(new InputData(KEY_DOWN_W, time));
			}
			if (Input.GetKeyDown("x")) {
				SetInput(new InputData(KEY_DOWN_X, time));
			}
			if (Input.GetKeyDown("z")) {
				SetInput(new InputData(KEY_DOWN_Z, time));
			}

		}


		/// <summary>
		/// Linear scan of the current events that returns on the first match, so duplicates and
		/// order make no difference.
		/// </summary>
		public static bool Check(int type) {
			for (int i = 0; i < nextIndex; i++) {
				if (inputs[i].type == type) {
					return true;
				}
			}
			return false;
		}


		// 指定時間の間、入力を無効にする
		public static void WaitInputs(float time) {
			// Replaces any remaining wait instead of adding to it.
			waitTime = time;
		}


		// startPosが設定されている(クリックした直後(1フレーム内にreleaseしない))、かつ
		// クリックした場所から TAP_BLUR の距離まで移動している時
		public static bool isDrag() {
			// The bounds use <= and >=, the exact complement of the strict bounds in
			// isNotDragOrPinchDone. With startPos.x 100 and msPos.x 106, the pointer already
			// counts as dragged. The left button must also be held this frame.
			if (startPos.x != -1.0f) {
				if (msPos.x <= startPos.x - TAP_BLUR ||
					 startPos.x + TAP_BLUR <= msPos.x ||
					 msPos.y <= startPos.y - TAP_BLUR ||
					 startPos.y + TAP_BLUR <= msPos.y) {
					return Check(MOUSE_PUSH_L);
				}
			}
			return false;
		}


		// クリックした直後 && （TAP_BLUR の範囲内 || マウスが離されていない）
		public static bool isNotDragOrPinchDone() {
			// A two-finger frame sets startPos.x to -1, which makes this false.
			if (startPos.x != -1.0f) {
				if ((startPos.x - TAP_BLUR < msPos.x &&
					 msPos.x < startPos.x + TAP_BLUR &&
					 startPos.y - TAP_BLUR < msPos.y &&
					 msPos.y < startPos.y + TAP_BLUR) ||
					 !Check(MOUSE_UP_L)) {
					return true;
				}
			}
			return false;
		}


	}


}
