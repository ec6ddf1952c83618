// Stands in for the payment SDK (com.moogle.gameworks) that src/Game/Managers talks to:
// the currency sign for a code, the store's price record, and the product enum (namespace
// Game.Managers, where IAPProdcutItem.cs finds it). No store is here: nothing is bought.
using System.Collections.Generic;

namespace com.moogle.gameworks {
    public class GProductPrice {
        public string Price;
        public string LocalizedPrice;
        public string CurrencyType;
    }

    public static class GameworkPaymentMgr {
        static readonly Dictionary<string, string> signs = new Dictionary<string, string> {
            { "CNY", "¥" }, { "JPY", "¥" }, { "USD", "$" }, { "EUR", "€" }, { "GBP", "£" },
            { "KRW", "₩" }, { "TWD", "NT$" }, { "HKD", "HK$" }, { "CAD", "CA$" }, { "AUD", "A$" },
            { "INR", "₹" }, { "RUB", "₽" },
        };

        // The sign of an ISO 4217 code; an unknown code is returned as it is.
        public static string GetCurrencyTag(string currencyCode) {
            return currencyCode != null && signs.TryGetValue(currencyCode, out string sign) ? sign : currencyCode;
        }
    }
}

namespace Game.Managers {
    public enum E_ITEMIAPType {
        ITEM0, ITEM120, ITEM600, ITEM1200, ITEM2400, ITEM4800, ITEM9600,
    }
}
