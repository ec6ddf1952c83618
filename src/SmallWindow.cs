/*
 * Shows a small popup. Disp sizes the plate, sets its text and starts it, and the start zeroes the
 * scale and shows the plate and its blocker. Update runs each frame: it grows the scale by
 * SCALE_SPEED up to 1 and stops, or under STATE_END shrinks it to 0, then hides both objects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;

namespace LanreBex {
public sealed class SmallWindow
{
  /// <summary>
  /// Starts as DELETED, so Update does nothing until Disp is called.
  /// </summary>
  public static int state = STATE_DELETED;

  public const int STATE_STOP = 0;
  public const int STATE_DELETED = 1;
  public const int STATE_START = 2;
  public const int STATE_END = 3;

  public const float SCALE_SPEED = 0.1f;
  public const float DARK_COLOR_VAL = 0.6f;
  public const int WINDOW_WIDTH = 320;
  public const int WINDOW_HEIGHT = 180;


  public static Main main = null;

  public static void Init(Main main) {
    SmallWindow.main = main;
    state = STATE_DELETED;
  }


  public static void Update(float dTime) {
    if (state == STATE_STOP || state == STATE_DELETED) {
      return;
    }

    var go = main.smallPlate;

    var rect = go.GetComponent<RectTransform>();


    if (state == STATE_START) {
      rect.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

      // Float steps of 0.1 can overshoot 1, so the scale is clamped to exactly 1, letting the
      // equality test below end the animation.
      if (rect.transform.localScale.x > 1f) {
        rect.localScale = Vector3.one;
      }

      if (rect.localScale.x == 1f) {
        SetState(STATE_STOP);
      }
    }
    else if (state == STATE_END) {
      rect.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);

      // Same clamp at 0, so the close animation can finish and hide the plates.
      if (rect.transform.localScale.x < 0f) {
        rect.localScale = Vector3.zero;
      }

      if (rect.localScale.x == 0f) {
        SetState(STATE_DELETED);
        go.SetActive(false);
        main.smallBlockPlate.SetActive(false);
      }
    }
  }

  
  public static void SetState(int s) {
    state = s;

    if (state == STATE_START) {
      // The scale is zeroed before showing, so the grow animation starts from nothing.
      main.smallPlate.GetComponent<RectTransform>().localScale = Vector3.zero;
      main.smallPlate.SetActive(true);
      main.smallBlockPlate.SetActive(true);
    }
  }


  public static void Disp(string str) {
    main.smallPlate.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(WINDOW_WIDTH, WINDOW_HEIGHT);

    main.smallPlateText.GetComponent<Text>().text = str;

    SetState(STATE_START);
  }

  
  private static void SetEvent(GameObject go, Action<int> func, int textIndex) {
    var cmnListener = go.GetComponent<CmnListener>();
    cmnListener.func = func;
    cmnListener.textIndex = textIndex;
  }


  public static void OnClick(int textIndex) {
    Debug.Log("OnClick()");
  }
  
}
}
