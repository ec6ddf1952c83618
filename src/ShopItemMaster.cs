/*
 * Holds the fixed data for one shop item: whether it is on sale, its Unity IAP product type, its
 * total and daily limits, its plate layout, and text indices with optional images. The constructor
 * copies each argument into the field of the same name. Note that its parameter order puts
 * titleTextIndex before topLeftTextIndex, which differs from the field order, so positional calls
 * must follow the constructor's order.
 */
using UnityEngine;
using UnityEngine.Purchasing;


namespace LanreBex
{
    public sealed class ShopItemMaster
    {
        public int itemNumber;
        public bool isSale;
        public ProductType productType;
        public int totalLimit;
        public int todayLimit;
        public bool isDispLimit;
        public bool isReset;
        public int plateType;
        public int plateWidth;
        public int topLeftTextIndex;
        public int topRightTextIndex1;
        public int topRightTextIndex2;
        public int titleTextIndex;
        public int priceTextIndex;
        public int subTextIndex;
        public GameObject centerImg, strikethroughImg;

        //コンストラクタ
        public ShopItemMaster(int itemNumber, bool isSale, ProductType productType, int totalLimit,
            int todayLimit, bool isDispLimit, bool isReset, int plateType,
            int plateWidth, int titleTextIndex, int topLeftTextIndex, int topRightTextIndex1, int topRightTextIndex2,
            int priceTextIndex, int subTextIndex, GameObject centerImg = null, GameObject strikethroughImg = null
            )
        {
            this.itemNumber = itemNumber;
            this.isSale = isSale;
            this.productType = productType;
            this.totalLimit = totalLimit;
            this.todayLimit = todayLimit;
            this.isDispLimit = isDispLimit;
            this.isReset = isReset;
            this.plateType = plateType;
            this.plateWidth = plateWidth;
            this.titleTextIndex = titleTextIndex;
            this.topLeftTextIndex = topLeftTextIndex;
            this.topRightTextIndex1 = topRightTextIndex1;
            this.topRightTextIndex2 = topRightTextIndex2;
            this.priceTextIndex = priceTextIndex;
            this.subTextIndex = subTextIndex;
            this.centerImg = centerImg;
            this.strikethroughImg = strikethroughImg;
        }
    }
}
