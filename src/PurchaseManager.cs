using System;

namespace LanreBex {
    /// <summary>課金マネージャー</summary>
    public static class PurchaseManager {
        /// <summary>初期化する</summary>
        public static void Init(Main main) {
            throw new NotImplementedException("issue 9: PurchaseManager.Init");
        }

        /// <summary>Buys the shop item (ShopManager.ITEM_NUMBER_*).</summary>
        public static void Purchase(int itemNumber) {
            throw new NotImplementedException("issue 9: PurchaseManager.Purchase");
        }

        /// <summary>Restores earlier purchases.</summary>
        public static void Restore() {
            throw new NotImplementedException("issue 9: PurchaseManager.Restore");
        }
    }
}
