/*
 * Shows a small dialog with an object's image, name and note, and animates it open and closed.
 * Disp fills three child plates, creating them on first use and afterwards only updating the image
 * and text, then calls SetState(STATE_START). SetState resets the scale to zero and shows the
 * plate and its backdrop. Update then grows the scale on each call until it reaches 1 and stops;
 * after STATE_END it shrinks the scale to 0, hides both objects and marks the window deleted. Init
 * must supply main before any other call.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//エリアオブジェクトの情報を表示するダイアログ
namespace LanreBex
{
  public sealed class EtcWindow
  {
    public const int STATE_STOP = 0;
    public const int STATE_DELETED = 1;
    public const int STATE_START = 2;
    public const int STATE_END = 3;

    /// <summary>
    /// Starts as deleted, so Update does nothing until a window is shown.
    /// </summary>
    public static int state = STATE_DELETED;

    public static Main main = null;

    
    public static GameObject plate1 = null;
    public static GameObject plate2 = null;
    public static GameObject plate3 = null;
    public static GameObject chipImg = null;
    
    public static Text nameText = null;
    public static Text noteText = null;

    public const float SCALE_SPEED = 0.1f;
    public const int WINDOW_WIDTH = 382;
    public const int WINDOW_HEIGHT = 138;

    public const int PLATE1_WIDTH = 106;
    public const int PLATE1_HEIGHT = 106;
    public const int PLATE1_POS_X = 16;
    public const int PLATE1_POS_Y = 16;

    public const int PLATE2_WIDTH = 232;
    public const int PLATE2_HEIGHT = 30;
    public const int PLATE2_POS_X = 134;
    public const int PLATE2_POS_Y = 92;

    public const int PLATE3_WIDTH = 232;
    public const int PLATE3_HEIGHT = 68;
    public const int PLATE3_POS_X = 134;
    public const int PLATE3_POS_Y = 16;

    /// <summary>
    /// 初期化処理
    /// </summary>
    public static void Init(Main main)
    {
      EtcWindow.main = main;
      state = STATE_DELETED;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    /// <param name="dTime"></param>
    public static void Update(float dTime)
    {
      // Stopped and deleted windows are left as they are; only opening and closing animate.
      if (state == STATE_STOP || state == STATE_DELETED)
      {
        return;
      }

      GameObject go = main.etcPlate;
      RectTransform rectTransform = go.GetComponent<RectTransform>();

      if (state == STATE_START)
      {
        // The step is fixed per call and is not scaled by dTime, so opening takes about ten calls.
        rectTransform.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
        // Repeated additions of 0.1 may not land exactly on 1. A value just under 1 overshoots on
        // the next call and is snapped to 1, so the equality test below is eventually met.
        if (rectTransform.transform.localScale.x > 1)
        {
          rectTransform.localScale = Vector3.one;
        }

        if (rectTransform.localScale.x == 1)
        {
          SetState(STATE_STOP);
        }
      }
      else if (state == STATE_END)
      {
        rectTransform.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
        // The same clamp applies while closing, so the scale reaches exactly 0 and the window is
        // then hidden along with its backdrop.
        if (rectTransform.transform.localScale.x < 0)
        {
          rectTransform.localScale = Vector3.zero;
        }
        if (rectTransform.localScale.x == 0)
        {
          SetState(STATE_DELETED);
          go.SetActive(false);
          main.etcBlockPlate.SetActive(false);

        }

      }
    }

    public static void SetState(int s)
    {
      state = s;
      if (state == STATE_START)
      {
        GameObject go = main.etcPlate;
        RectTransform rectTransform = go.GetComponent<RectTransform>();
        // Starting from zero scale lets Update grow the window from nothing; other states only
        // store the value.
        rectTransform.localScale = Vector3.zero;
        go.SetActive(true);
        main.etcBlockPlate.SetActive(true);

      }
    }


    /// <summary>
    /// ダイアログ表示用のデータセットを行う
    /// </summary>
    /// <param name="mog"></param>
    public static void Disp
      (
      MapObjectGroup mog,
      int direction = 0
      )
    {
      //---
      //土台
      RectTransform rectTransform;
      {
        Transform parentTransform = main.etcPlate.transform;
        rectTransform = parentTransform.GetComponent<RectTransform>();

        //大きさを変更
        rectTransform.sizeDelta = new Vector2(WINDOW_WIDTH, WINDOW_HEIGHT);

      }

      //---
      //白い物を表示
      {
        // The image key always uses direction 0, while the texts below are offset by direction.
        // For example, type 3 and number 5 give 3_5_0_0_0_0_0.
        string key = mog.type + "_" + mog.number + "_" + 0 + "_0_0_0_0";

        int width = PLATE1_WIDTH;
        int height = PLATE1_HEIGHT;
        Sprite sprite = main.mapSprites[key];

        // Child plates are built once and kept in static fields, and later calls reuse them.
        if (plate1 == null)
        {
          Transform parentTransform = main.etcPlate.transform;
          
          GameObject go = GameObject.Instantiate(main.cmnPlate1Prefab);
          RectTransform rectTransform2 = go.GetComponent<RectTransform>();

          //親要素に移動
          rectTransform2.SetParent(parentTransform);
          rectTransform2.localScale = Vector3.one;

          //大きさを変更
          rectTransform2.sizeDelta = new Vector2(width, height);
          // Offsets are measured from the window's lower left and shifted by integer halves of 382
          // and 138: 16 - 191 = -175 and 16 - 69 = -53.
          rectTransform2.localPosition = new Vector3(PLATE1_POS_X - (WINDOW_WIDTH / 2), PLATE1_POS_Y - (WINDOW_HEIGHT / 2), 0);
          plate1 = go;
          
          //===
          //設置されるブロック
          main.selectorPrefab.GetComponent<Image>().sprite = sprite;

          // The sprite is put on the prefab before instantiating, so the new chip starts with the
          // block's image.
          GameObject chip = GameObject.Instantiate(main.selectorPrefab);
          rectTransform = chip.GetComponent<RectTransform>();
          // From here rectTransform refers to the chip rather than the window base, and the shared
          // block below sizes and places the chip.
          rectTransform.SetParent(rectTransform2);

          chipImg = chip;
        }
        else
        {
          // On reuse only the sprite changes; the size and position are recomputed below.
          chipImg.GetComponent<Image>().sprite = sprite;
          rectTransform = chipImg.GetComponent<RectTransform>();
        }

        //===
        //共通

        {
          rectTransform.localScale = Vector3.one;

          //大きさを変更
          rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);

          // Centres the chip in the 106 by 106 plate, truncated to whole units; a sprite 64 wide
          // gives (106 - 64) / 2 = 21.
          float x = (int)((width - sprite.rect.width) / 2);
          float y = (int)((height - sprite.rect.height) / 2);

          rectTransform.localPosition = new Vector3(x, y, 0);
        }

      }

      //---
      //名前の表示
      {
        if (plate2 == null)
        {
          int width = PLATE2_WIDTH;
          int height = PLATE2_HEIGHT;

          Transform parentTransform = main.etcPlate.transform;

          GameObject go = GameObject.Instantiate(main.cmnPlate3Prefab);
          RectTransform rectTransform2 = go.GetComponent<RectTransform>();

          //2を子要素に移動
          rectTransform2.SetParent(parentTransform);
          rectTransform2.localScale = Vector3.one;

          //大きさを変更
          rectTransform2.sizeDelta = new Vector2(width, height);
          // Gives (134 - 191, 92 - 69) = (-57, 23), which places the name plate to the right of
          // the image, near the top.
          rectTransform2.localPosition = new Vector3(PLATE2_POS_X - (WINDOW_WIDTH / 2), PLATE2_POS_Y - (WINDOW_HEIGHT / 2), 0);
          plate2 = go;

          GameObject go3 = GameObject.Instantiate(main.plateTextLPrefab);
          Text text = go3.GetComponent<Text>();

          // The name text index is nameIndex plus twice the direction, so direction 1 reads
          // nameIndex + 2.
          text.text = TextManager.Get(TextManager.INDEX_TITLE_NAME) + TextManager.Get(mog.nameIndex + (direction * 2));
          text.fontSize = 15;

          //子要素に設定
          RectTransform rectTransform3 = go3.GetComponent<RectTransform>();
          rectTransform3.SetParent(rectTransform2);
          rectTransform3.localScale = Vector3.one;

          rectTransform3.sizeDelta = new Vector2(width, height);
          rectTransform3.localPosition = new Vector3(8f, -1, 0);

          nameText = text;
        }
        else
        {
          //文字を更新
          nameText.text = TextManager.Get(TextManager.INDEX_TITLE_NAME) + TextManager.Get(mog.nameIndex + (direction * 2));
        }
      }

      //---
      //説明文を表示
      {
        if (plate3 == null)
        {
          int width = PLATE3_WIDTH;
          int height = PLATE3_HEIGHT;

          Transform parentTransform = main.etcPlate.transform;

          GameObject go =  GameObject.Instantiate(main.cmnPlate6Prefab);
          RectTransform rectTransform2 = go.GetComponent<RectTransform>();

          //2を子要素に移動
          rectTransform2.SetParent(parentTransform);
          rectTransform2.localScale = Vector3.one;

          //大きさを変更
          rectTransform2.sizeDelta = new Vector2(width, height);
          // Gives (-57, -53), which places the note plate under the name plate, with its bottom
          // level with the image plate.
          rectTransform2.localPosition = new Vector3(PLATE3_POS_X - (WINDOW_WIDTH / 2), PLATE3_POS_Y - (WINDOW_HEIGHT / 2), 0);
          plate3 = go;

          GameObject go3 = GameObject.Instantiate(main.plateTextLPrefab);
          Text text = go3.GetComponent<Text>();

          // The note index uses the same direction offset as the name.
          text.text = TextManager.Get(mog.noteIndex + (direction * 2));
          text.fontSize = 14;

          //子要素に設定
          RectTransform rectTransform3 = go3.GetComponent<RectTransform>();
          rectTransform3.SetParent(rectTransform2);
          rectTransform3.localScale = Vector3.one;

          rectTransform3.sizeDelta = new Vector2(width, height);
          rectTransform3.localPosition = new Vector3(8f, 0, 0);

          noteText = text;
        }
        else
        {
          noteText.text = TextManager.Get(mog.noteIndex + (direction * 2));
        }
      }

      // Starts the grow animation once the content is in place.
      SetState(STATE_START);
    }

    /// <summary>
    /// イベントをセットする
    /// </summary>
    /// <param name="go"></param>
    /// <param name="func"></param>
    private static void SetEvent(GameObject go, Action<int> func, int textIndex)
    {
      // Hands the listener a callback and a text index to use on its next tap.
      CmnListener cmnListener = go.GetComponent<CmnListener>();
      cmnListener.func = func;
      cmnListener.textIndex = textIndex;
    }

  }
}
