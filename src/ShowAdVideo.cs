/*
 * Runs a rewarded-ad cooldown panel. Watching an ad grants one diamond and stores an end time 900
 * seconds (15 minutes) later in PlayerPrefs under fishTime, where 0 means no cooldown is pending.
 * onShowUi and OnVideoWatched start the TimeCountDown coroutine with the remaining seconds from
 * updataTime. The coroutine ticks once per second and keeps the button disabled; when it reaches
 * zero, it clears the stored times and re-enables the button.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;


public class ShowAdVideo : MonoBehaviour
{
    //UiText
    public Text TimeInfo;
    //Ui(失败)
    public GameObject Watchprint;
    //NewUi
    public GameObject NewUi;
    public Text UiInfo;
    //获取通知btn
    public Button btn;
    //失败可获得倒计时的Ui
    public GameObject obj;
    //MainUi的checkbtn
    public Button mainBtn;


    // Start is called before the first frame update
    void Start()
    {
        // GetInt returns 0 for a missing key, so a first launch shows the watch prompt.
        if (PlayerPrefs.GetInt("fishTime") == 0)
        {
            Watchprint.SetActive(true);
        }
        else
        {
            Watchprint.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void onShowUi()
    {
        NewUi.SetActive(true);
        mainBtn.enabled = false;
        // A stored end time already in the past gives a negative remainder, which the coroutine
        // treats like zero and resets.
        StartCoroutine("TimeCountDown", updataTime(GetTimeStamp()));
    }

    public void onCloseUi()
    {
        NewUi.SetActive(false);
        mainBtn.enabled = true;
    }

    public void onBtnClick()
    {
        GameAdManager.Instance.ShowVideo(OnVideoWatched, null);
    }


    public int updataTime(int nowTime)
    {
        var fishTime = PlayerPrefs.GetInt("fishTime");
        if (fishTime == 0)
        {
            TimeInfo.text = "（15分钟一次）";
            UiInfo.text = "观看广告可以获得1个【钻石】";
            return 0;
        }
        else
        {
            return fishTime - nowTime;
        }
    }

    void OnVideoWatched()
    {
        int getTime = GetTimeStamp();
        PlayerPrefs.SetInt("getTime", getTime);

        PlayerPrefs.SetInt("fishTime", getTime + 900);
        GetReward();
        StartCoroutine("TimeCountDown", updataTime(getTime));
    }

    private async void GetReward()
    {
        LanreBex.BaseInfoManager.AddDiamond(1);
        await LanreBex.BaseInfoManager.CheckAndSave();
    }


    public int GetTimeStamp()
    {
        // Counts seconds since 1970 using local DateTime.Now, not UTC; stored and current values
        // share that basis, so only their difference matters.
        return Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
    }


    private IEnumerator TimeCountDown(int time)
    {
        while (true)
        {
            var minute = time/60;
            // Example: time 125 gives minute 2 and second 5, shown as 2:05.
            float second = time % 60;
            TimeInfo.text = "剩余时间：" + minute + ":" + string.Format("{0:00}", second);
            UiInfo.text = "观看广告可以获得1个【钻石】";
            if (time <= 0)
            {
                TimeInfo.text = "（15分钟一次）";
                UiInfo.text = "观看广告可以获得1个【钻石】";
                PlayerPrefs.SetInt("getTime",0);
                PlayerPrefs.SetInt("fishTime", 0);
                Watchprint.gameObject.SetActive(true);
                btn.enabled = true;
                obj.SetActive(false);
                yield break;
            }
            else
            {
                Watchprint.gameObject.SetActive(false);
                btn.enabled = false;
                obj.SetActive(true);
            }
            yield return new WaitForSeconds(1f);
            time--;
        }
    }
}
