/*
 * Runs the assigned func with this listener's number when the image is clicked, playing a sound
 * and showing a loading plate while it is awaited. The static isWorking flag is shared by every
 * listener, so clicks on any of them are ignored until the call finishes.
 */
using UniRx.Async;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

using KanKikuchi.AudioManager;

namespace LanreBex{
public sealed class MapNumberListener:MonoBehaviour, IPointerClickHandler{
    //--------変数
    //----publicはInspectorで表示
    //---インスタンス
    //--静的
    //クリック後参照出来ない間
    public static bool isWorking;
    //画像がクリックされたときの動作
    public Func<int, UniTask> func;
    //コンポーネント
    public int number;
    public async void OnPointerClick(PointerEventData eventData){
        if(isWorking)return;
        Debug.Log("MapNumberListener.OnPointerClick() 押下");

        isWorking = true;

        SEManager.Instance.Play(Main.seKeys[1]);
        SavePlate.Disp(TextManager.Get(TextManager.INDEX_LOADING));
        try {
            await func(number);
        } finally {
            SavePlate.SetState(SavePlate.STATE_END);
            isWorking = false;
        }

        Debug.Log("MapNumberListener.OnPointerClick() --");

    }
}
}
