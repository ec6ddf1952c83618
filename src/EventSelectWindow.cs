/*
 * Runs the event selection dialog. Disp fills in the title, the ticket count and two buttons, then
 * opens the window with a scale animation that Update drives. Button 1 requests a rewarded ad and
 * sets the mode to wait. Update then polls Main.adMovieState: on success it grants one event
 * ticket and records the view, and on skip it returns to the start mode. Button 2 starts battle
 * mode when tickets exist and the event level is 100 or less. A static flag stops button handlers
 * from overlapping, and Init must set main first.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.RectTransform;

//レッツゴーウォーズのダイアログ表示

namespace LanreBex
{
  public sealed class EventSelectWindow
  {
    public const int STATE_STOP = 0;
    public const int STATE_DELETED = 1;
    public const int STATE_START = 2;
    public const int STATE_END = 3;

    public const int MODE_PRE = 0;
    public const int MODE_WAIT = 1;
    public const int MODE_RESULT = 2;

    public const float SCALE_SPEED = 0.1f;

    public static int state = STATE_DELETED;
    /// <summary>
    /// The ad flow goes MODE_PRE before a request, MODE_WAIT while the ad plays, and MODE_RESULT
    /// once it has been rewarded.
    /// </summary>
    public static int mode = MODE_PRE;

    public static Main main = null;

    public static bool isBtnPushed = false;

    public static double addCoin = 0;
    public static double addPrayer = 0;

    //---
    
    public static void Init(Main main)
    {
      EventSelectWindow.main = main;

      //状態をリセットしておく
      state = STATE_DELETED;
      mode = MODE_PRE;
      isBtnPushed = false;
    }
    
    public static void Update(float dTime)
    {
      // Runs on every call, even when the window is hidden.
      LabelManager.Update(dTime, main);

      //---
      
      if (mode == MODE_WAIT)
      {
        // Resetting adMovieState consumes the result, so it is handled only once. The early return
        // skips the scale animation for this call.
        if (Main.adMovieState == Main.AD_STATE_SUCCESS)
        {
          Debug.Log("動画視聴完了！");
          
          Main.adMovieState = Main.AD_STATE_NONE;
          
          mode = MODE_RESULT;

          main.eventSelectBtn1Text.text = TextManager.Get(TextManager.INDEX_MOVIE_TODAY_BTN);

          // Marks the ad as watched, so OnClickBtn1 refuses another and Disp shows the used label.
          FlagManager.SetEventMovieCount(1);

          //チケットを加算
          FlagManager.AddEventTicketM(1);
          FlagManager.CheckAndSaveSync();
          
          // Free and ad tickets are summed for display, so 2 + 1 shows 3.
          int num = FlagManager.GetEventTicketF() + FlagManager.GetEventTicketM();
          main.eventSelectText2.text = string.Format(TextManager.Get(TextManager.INDEX_EVENT_TICKET_NUM), num);
          return;
        }
        else if (Main.adMovieState == Main.AD_STATE_SKIP)
        {
          Debug.Log("動画途中中断");

          Main.adMovieState = Main.AD_STATE_NONE;
          mode = MODE_PRE;
          return;
        }
      }

      if (state == STATE_STOP || state == STATE_DELETED)
      {
        return;
      }

      GameObject go = main.eventSelectPlate;
      RectTransform rectTransform  = go.GetComponent<RectTransform>();

      if (state == STATE_START)
      {
        // Uses the same fixed 0.1 step and clamps as the closing branch, so the scale ends at
        // exactly 1 or 0 before the state changes.
        rectTransform.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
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
        if (rectTransform.transform.localScale.x < 0)
        {
          rectTransform.localScale = Vector3.zero;
        }

        if (rectTransform.localScale.x == 0)
        {
          SetState(STATE_DELETED);
          go.SetActive(false);
          main.eventSelectBlockPlate.SetActive(false);

        }

      }
    }

    /// <summary>
    /// 状態を変更する
    /// </summary>
    /// <param name="s"></param>
    public static void SetState(int s)
    {
      state = s;

      if (state == STATE_START)
      {
        //---
        //サイズを初期化する

        GameObject go = main.eventSelectPlate;
        RectTransform rectTransform = go.GetComponent<RectTransform>();
        // Opening begins from zero scale; other states only store the value.
        rectTransform.localScale = Vector3.zero;


        //表示する
        go.SetActive(true);
        main.eventSelectBlockPlate.SetActive(true);
      }
    }

    public static void Disp()
    {
      int eventLv = FlagManager.GetEventLevel(FlagManager.GetEventNumber());
      int tickets = FlagManager.GetEventTicketF() + FlagManager.GetEventTicketM();
      int movieCount = FlagManager.GetEventMovieCount();
      

      //レッツゴー神社ウォーズは、日付を跨いだら動画が見れるようになるため
      {
        main.eventSelectPlate.SetActive(true);
        string s = "";
        // Levels above 100 mean the event is complete, so the completed title replaces the level
        // number; level 100 itself still shows its number.
        if (eventLv > 100)
        {
          s = TextManager.Get(TextManager.INDEX_EVENT_TITLE_1) + TextManager.Get(TextManager.INDEX_EVENT_TITLE_C);
          
        }
        else
        {
          s = TextManager.Get(TextManager.INDEX_EVENT_TITLE_1) + string.Format(TextManager.Get(TextManager.INDEX_EVENT_TITLE_L), eventLv);
        }
        main.eventSelectText1.text = s;
        main.eventSelectText2.text = string.Format(TextManager.Get(TextManager.INDEX_EVENT_TICKET_NUM), tickets);
        main.eventSelectBtn2Text.text = TextManager.Get(TextManager.INDEX_TRY_BTN);
        // The button text shows whether the ad has already been watched; a count of 0 still allows
        // one.
        if (movieCount < 1)
        {
          main.eventSelectBtn1Text.text = TextManager.Get(TextManager.INDEX_MOVIE_PLUS_BTN);
        }
        else
        {
          main.eventSelectBtn1Text.text = TextManager.Get(TextManager.INDEX_MOVIE_TODAY_BTN);
        }

        // Clears any flag left by a previous OnClickBtn2, so the buttons respond again.
        isBtnPushed = false;
        mode = MODE_PRE;

        //動画視聴
        main.eventSelectBtn1.SetActive(true);
        // Both buttons go through CmnAsyncListener, which holds the callback and a number that
        // these callbacks do not use.
        SetBtnEvent(main.eventSelectBtn1, OnClickBtn1);

        //スタート
        main.eventSelectBtn2.SetActive(true);
        SetBtnEvent(main.eventSelectBtn2, OnClickBtn2);
        
      }

      //状態を変更する
      SetState(STATE_START);

    }

    /// <summary>
    /// イベントをセットする(void)
    /// </summary>
    /// <param name="go"></param>
    /// <param name="func"></param>
    private static void SetBtnEvent(GameObject go, Func<double, UniRx.Async.UniTask> func, double num = 0)
    {
      CmnAsyncListener cmnListener = go.GetComponent<CmnAsyncListener>();
      cmnListener.func = func;
      cmnListener.num = num;
    }

    public static async UniRx.Async.UniTask OnClickBtn1(double num)
    {
      Debug.Log("OnClickBtn1()");

      if (isBtnPushed)
      {
        return;
      }

      isBtnPushed = true;

      //---

      if (FlagManager.GetEventMovieCount() > 0)
      {
        //もし１以上ならば何もしない
        isBtnPushed = false;
        return;
      }

      KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

      //---
      
      mode = MODE_WAIT;
      
      // Clears any stale result before requesting the ad, so Update reacts only to the outcome of
      // this request.
      Main.adMovieState = Main.AD_STATE_NONE;

      main.UserChoseToWatchAd();

      // The flag is released right after the request, and the mode stays MODE_WAIT until Update
      // sees the result.
      isBtnPushed = false;
    }

    public static async UniRx.Async.UniTask OnClickBtn2(double num)
    {
      Debug.Log("OnClickBtn2()");

      if (isBtnPushed)
      {
        return;
      }

      isBtnPushed = true;

      KanKikuchi.AudioManager.SEManager.Instance.Play(Main.seKeys[1]);

      int eventNumber = FlagManager.GetEventNumber();
      int eventLevel = FlagManager.GetEventLevel(eventNumber);

      //---
      //チケットが足りていなければ何もしない

      if (
        FlagManager.GetEventTicketF() + FlagManager.GetEventTicketM() == 0
        )
      {
        // With no tickets, the wait until the next UTC midnight is shown; at 22:30:00 UTC that is
        // 5400 seconds, printed as 01:30:00.
        TimeSpan time = TimeSpan.FromSeconds(GetEventSelectWait());
        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SHORT_EVENT_TICKET) + time.ToString(@"hh\:mm\:ss"), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
        isBtnPushed = false;
        return;
      }

      //---
      //神社のレベルが高すぎれば何もしない

      if (eventLevel > 100)
      {
        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_EVENT_COMPLETED), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
        isBtnPushed = false;
        return;
      }

      //---

      //状態を変更する
      SetState(STATE_END);

      //バトルモードスタートのタイミングで、イベント指定を行う
      main.StartBattleMode(eventNumber);
      
      // isBtnPushed stays true on this path, so taps are ignored until Disp resets it. Background
      // music 3 starts along with the battle.
      Main.bgmIndex = 3;
      KanKikuchi.AudioManager.BGMManager.Instance.Play(Main.bgmKeys[Main.bgmIndex]);


    }

    /// <summary>
    /// イベントの次の挑戦が可能になるまでの待ち時間を取得する
    /// </summary>
    public static double GetEventSelectWait()
    {
      double moreTime;

      //---

      // 今の時刻を取得（UTC）
      DateTime now = DateTime.UtcNow;

      // 今日の "00:00:00" を temp に格納
      DateTime temp = now.Date;

      // 明日の 0 時 0 分 0 秒から今の時間を引く
      TimeSpan timeRemaining = temp.AddDays(1) - DateTime.UtcNow;

      // 取得した予想残り時間から残り秒を取得する
      moreTime = timeRemaining.TotalSeconds;

      //時間超えてたら０に
      if (moreTime < 0)
      {
        // The current time is read twice, so a negative result is possible only if midnight passes
        // between the two reads. At 23:59:30 the result is 30 seconds.
        moreTime = 0;
      }

      return moreTime;
    }

  }

}
