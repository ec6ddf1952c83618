/*
 * Keeps the in-app product catalogue as a static, mutable list of IAPProdcutItem entries with
 * default CNY prices, and lets callers look entries up by game enum or by purchase ID. UpdatePrice
 * overwrites price, localized price and currency in place from a table keyed by purchase ID, so
 * lookups made afterwards see those prices. GetCurrencyTag forwards to GameworkPaymentMgr.
 */
using System.Collections.Generic;
using com.moogle.gameworks;

namespace Game.Managers
{
    /// <summary>
    /// Data holds eight entries; the ITEMTEST entry reuses E_ITEMIAPType.ITEM9600 and is the only
    /// one with IsConsumable false.
    /// </summary>
    public class IAPProductstTable
    {
        //道具列表
        public static List<IAPProdcutItem> Data = new List<IAPProdcutItem>()
        {
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM0,IconPath="ITEM0",PurchaseID=GameProducts.ITEM0,IsConsumable = true,ItemName="新手优惠礼包",ItemDesc="新手优惠礼包",Price="18",LocalizedPrice="18",CurrencyType="CNY"},
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM120,IconPath="ITEM120",PurchaseID=GameProducts.ITEM120,IsConsumable = true,ItemName="公主石100个",ItemDesc="公主石100个",Price="3",LocalizedPrice="3",CurrencyType="CNY"},
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM600,IconPath="ITEM600",PurchaseID=GameProducts.ITEM600,IsConsumable = true,ItemName="公主石550个",ItemDesc="公主石550个",Price="18",LocalizedPrice="18",CurrencyType="CNY"},
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM1200,IconPath="ITEM1200",PurchaseID=GameProducts.ITEM1200,IsConsumable = true,ItemName="公主石1150个",ItemDesc="公主石1150个",Price="30",LocalizedPrice="30",CurrencyType="CNY"},
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM2400,IconPath="ITEM2400",PurchaseID=GameProducts.ITEM2400,IsConsumable = true,ItemName="公主石2400个",ItemDesc="公主石2400个",Price="60",LocalizedPrice="60",CurrencyType="CNY"},
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM4800,IconPath="ITEM4800",PurchaseID=GameProducts.ITEM4800,IsConsumable = true,ItemName="公主石4800个",ItemDesc="公主石4800个",Price="118",LocalizedPrice="118",CurrencyType="CNY"},
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM9600,IconPath="ITEM9600",PurchaseID=GameProducts.ITEM9600,IsConsumable = true,ItemName="公主石10000个",ItemDesc="公主石10000个",Price="228",LocalizedPrice="228",CurrencyType="CNY"},
            new IAPProdcutItem(){GameIAPType=E_ITEMIAPType.ITEM9600,IconPath="ITEMTEST",PurchaseID=GameProducts.ITEMTEST,IsConsumable = false,ItemName="公主石TEST",ItemDesc="公主石TEST",Price="228",LocalizedPrice="228",CurrencyType="CNY"},
        };

        //获取指定道具
        public static IAPProdcutItem GetItem(E_ITEMIAPType iaptype)
        {
            // Linear scan that returns the first entry with the given enum, or null; because of
            // the shared enum value, ITEM9600 resolves to the entry whose PurchaseID is ITEM9600,
            // never to ITEMTEST.
            IAPProdcutItem iapitem = null;
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i].GameIAPType.Equals(iaptype))
                {
                    iapitem = Data[i];
                    break;
                }
            }
            return iapitem;
        }

        //获取指定道具2
        public static IAPProdcutItem GetItem(string key)
        {
            IAPProdcutItem iapitem = null;
            for (int i = 0; i < Data.Count; i++)
            {
                // Both sides are lowercased, so this match ignores case, unlike
                // GameProducts.IsNoncosumable and UpdatePrice; key must not be null, since ToLower
                // is called on it.
                if (Data[i].PurchaseID.ToLower().Equals(key.ToLower()))
                {
                    iapitem = Data[i];
                    break;
                }
            }
            return iapitem;
        }

        public static void UpdatePrice(Dictionary<string, GProductPrice> priceTable)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                IAPProdcutItem item = Data[i];
                // Keys are matched case-sensitively against PurchaseID; entries without a key keep
                // their current values, and keys with no entry are ignored.
                if(priceTable.ContainsKey(item.PurchaseID))
                {
                    item.Price = priceTable[item.PurchaseID].Price;
                    item.LocalizedPrice = priceTable[item.PurchaseID].LocalizedPrice;
                    item.CurrencyType = priceTable[item.PurchaseID].CurrencyType;
                    Data[i] = item;
                }
            }
        }

        public static string GetCurrencyTag(string c)
        {
            return GameworkPaymentMgr.GetCurrencyTag(c);
        }
    }
}
