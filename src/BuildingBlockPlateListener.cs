/*
 * Handles clicks on the building block plate, which starts hidden; a click sets the building
 * window to its end state, and the isWorking flag drops clicks that arrive while one is still
 * being handled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LanreBex
{
    // 建物ブロック
    public sealed class BuildingBlockPlateListener : MonoBehaviour, IPointerClickHandler
    {
        // 動作中フラグ
        public bool isWorking = false;

        // 変数
        public static Main main;

        //------------------------------------
        // ゲーム初期化
        //------------------------------------
        public static void Init(Main main)
        {
            // Stored statically so that every listener instance shares the Main reference.
            BuildingBlockPlateListener.main = main;

            // 初期OFF
            main.buildingBlockPlate.SetActive(false);
        }

        //------------------------------------
        // 押下イベント
        //------------------------------------
        public async void OnPointerClick(PointerEventData eventData)
        {
            // A click during an earlier click's handling is ignored.
            if (isWorking)
            {
                return;
            }

            Debug.Log("建物ブロックプレート 押下");
            isWorking = true;


            //----------------------------------------
            // 建物ウィンドウ
            //----------------------------------------
            BuildingWindow.SetState(BuildingWindow.STATE_END);

            // Cleared after the window call, so the next click is accepted.
            isWorking = false;
            Debug.Log("建物ブロックプレート --");
        }
    }
}
