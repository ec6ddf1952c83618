/*
 * Tapping the shop's block plate closes the shop by moving ShopManager to STATE_END. Init stores
 * Main and hides the plate. The isWorking flag is set and cleared within one call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Async;

namespace LanreBex
{
    public sealed class ShopBlockPlateListener : MonoBehaviour, IPointerClickHandler
    {
        public bool isWorking;
        public static Main main;
        public static void Init(Main main)
        {
            ShopBlockPlateListener.main = main;
            main.shopBlockPlate.SetActive(false);
        }

        /// <summary>
        /// クリック検知
        /// </summary>
        public async void OnPointerClick(PointerEventData eventData)
        {
            if (isWorking)
            {
                return; //何もしない
            }

            Debug.Log("ショップブロックプレート 押下");
            isWorking = true;

            //ショップを閉じる
            ShopManager.SetState(ShopManager.STATE_END);

            isWorking = false;
            Debug.Log("ショップブロックプレート --");
        }
    }
}
