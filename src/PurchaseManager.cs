/*
 * Connects the shop to Unity IAP. Init registers one product per ShopManager.shopItemMasters
 * entry, and the nested StoreListener keeps the controller and extensions once the store reports
 * ready. Purchase then starts a buy through that controller. Each delivered product reaches
 * ProcessPurchase, which turns the product id back into an item number and hands it to Grant;
 * Grant applies the item's flags, currency or buildings and saves. Restore replays earlier
 * transactions through the same ProcessPurchase path and counts grants in restoredNum, so
 * OnRestored can record that something came back.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace LanreBex {
    /// <summary>課金マネージャー</summary>
    public static class PurchaseManager {
        /// <summary>ストアの商品ID: 接頭辞 + 商品番号 (ShopManager.ITEM_NUMBER_*)</summary>
        public const string PRODUCT_ID_PREFIX = "jinja.item";

        // 購入パックで貰える建物 (type 3: 御神木 2, おみくじ屋 37; MapObjectGroups)
        const int BUILDING_TYPE = 3;
        const int BUILDING_NUMBER_GOSHINBOKU = 2;
        const int BUILDING_NUMBER_OMIKUJIYA = 37;

        /// <summary>
        /// Set only by StoreListener.OnInitialized, so null means the store has not answered yet;
        /// Init and Purchase both test it.
        /// </summary>
        static IStoreController controller = null;
        static IExtensionProvider extensions = null;
        /// <summary>
        /// Reset by Restore and raised once per grant in ProcessPurchase; OnRestored reads it to
        /// see whether the restore granted anything.
        /// </summary>
        static int restoredNum = 0;

        /// <summary>初期化する (商店を開くたびに呼ばれる。二回目からは何もしない)</summary>
        public static void Init(Main main) {
            // controller is filled in asynchronously by the listener, so this early return takes
            // effect only after the store has reported ready.
            if (controller != null) {
                return;
            }
            ConfigurationBuilder builder = ConfigurationBuilder.Instance();
            foreach (ShopItemMaster sim in ShopManager.shopItemMasters) {
                builder.AddProduct(GetProductId(sim.itemNumber), sim.productType);
            }
            UnityPurchasing.Initialize(new StoreListener(), builder);
        }

        public static string GetProductId(int itemNumber) {
            // For example, item number 12 gives "jinja.item12"; ProcessPurchase strips the prefix
            // and parses the rest, so ids must stay prefix plus a decimal number.
            return PRODUCT_ID_PREFIX + itemNumber;
        }

        /// <summary>Buys the shop item (ShopManager.ITEM_NUMBER_*).</summary>
        public static void Purchase(int itemNumber) {
            if (controller == null) {
                // Without a controller the user sees the same cancel message as a failed purchase,
                // and nothing is granted.
                OnFailed();
                return;
            }
            controller.InitiatePurchase(GetProductId(itemNumber));
        }

        /// <summary>Restores earlier purchases.</summary>
        public static void Restore() {
            if (extensions == null) {
                return;
            }
            restoredNum = 0;
            // Restored products are delivered through StoreListener.ProcessPurchase, which counts
            // each grant in restoredNum.
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions(OnRestored);
        }

        static void OnRestored(bool result) {
            Debug.Log("OnRestored() result:" + result + " restoredNum:" + restoredNum);
            // The restore flag is set only when the store reports success and at least one product
            // was actually granted.
            if (result && restoredNum > 0) {
                BaseInfoManager.SetRestore(1);
                BaseInfoManager.CheckAndSaveSync();
            }
        }

        // 購入失敗・キャンセル: 何も変えずにメッセージだけ出す
        static void OnFailed() {
            MessageWindow.Disp(TextManager.Get(TextManager.INDEX_CANCEL), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
        }

        // 購入完了 (復元も): 商品を付与して保存する
        static void Grant(int itemNumber) {
            switch (itemNumber) {
            case ShopManager.ITEM_NUMBER_3PACK:         // 大工＋1、鳳凰UP、高レア確率UP
                FlagManager.Set3Pack(1);
                // AddWorker4 returns early once the fourth worker is unlocked, so buying both this
                // pack and the single worker item opens only one extra slot.
                AddWorker4();
                FlagManager.SetGeneUp(1);
                FlagManager.SetHoohUp(1);
                break;
            case ShopManager.ITEM_NUMBER_WORKER:        // 大工＋1
                AddWorker4();
                break;
            case ShopManager.ITEM_NUMBER_GENEUP:        // 高レア確率UP
                FlagManager.SetGeneUp(1);
                break;
            case ShopManager.ITEM_NUMBER_HOOHUP:        // 鳳凰UP
                FlagManager.SetHoohUp(1);
                break;
            case ShopManager.ITEM_NUMBER_ORB_5:         // 宝玉3個 (1日1回、Dispで戻る)
                BaseInfoManager.AddOrb(3);
                FlagManager.SetOrb(1);
                break;
            case ShopManager.ITEM_NUMBER_DIAMOND_10:
                BaseInfoManager.AddDiamond(10);
                break;
            case ShopManager.ITEM_NUMBER_DIAMOND_50:
                BaseInfoManager.AddDiamond(50);
                break;
            case ShopManager.ITEM_NUMBER_DIAMOND_110:
                BaseInfoManager.AddDiamond(110);
                break;
            case ShopManager.ITEM_NUMBER_DIAMOND_250:
                BaseInfoManager.AddDiamond(250);
                break;
            case ShopManager.ITEM_NUMBER_BUILDINGPACK:  // [SSR]御神木、[SR]おみくじ屋、おまけダイヤ×20
                FlagManager.SetBuildingPack(1);
                FlagManager.SetGoshinboku(1);
                FlagManager.SetOmikujiya(1);
                AddBuilding(BUILDING_NUMBER_GOSHINBOKU);
                AddBuilding(BUILDING_NUMBER_OMIKUJIYA);
                BaseInfoManager.AddDiamond(20);
                break;
            case ShopManager.ITEM_NUMBER_GOSHINBOKU:
                FlagManager.SetGoshinboku(1);
                AddBuilding(BUILDING_NUMBER_GOSHINBOKU);
                break;
            case ShopManager.ITEM_NUMBER_OMIKUJIYA:
                FlagManager.SetOmikujiya(1);
                AddBuilding(BUILDING_NUMBER_OMIKUJIYA);
                break;
            case ShopManager.ITEM_NUMBER_3PACK_2:       // 戦闘10倍速、金貨UP、祈りUP
                FlagManager.Set3Pack2(1);
                FlagManager.SetSpeed10(1);
                FlagManager.SetCoinUp(1);
                FlagManager.SetPrayerUp(1);
                break;
            case ShopManager.ITEM_NUMBER_SPEED_10:
                FlagManager.SetSpeed10(1);
                break;
            case ShopManager.ITEM_NUMBER_COINUP:
                FlagManager.SetCoinUp(1);
                break;
            case ShopManager.ITEM_NUMBER_PRAYERUP:
                FlagManager.SetPrayerUp(1);
                break;
            case ShopManager.ITEM_NUMBER_TICKET_12:     // イベントチケット12枚 (一度のみ)
                FlagManager.SetTicket12(1);
                FlagManager.AddEventTicketM(12);
                break;
            }
            // Runs for every item number, including one matched by no case, so the purchase record
            // is updated even when nothing is granted.
            ShopManager.BuyItem(itemNumber);
            ShopManager.SetTrText(itemNumber);

            ShopManager.SaveToLocalSync();
            FlagManager.CheckAndSaveSync();
            BaseInfoManager.CheckAndSaveSync();
        }

        // 4人目の大工を解放する (StaffManager の3人目の解放と同じ手順)
        static void AddWorker4() {
            // The flag guards against a second unlock; without it, workerMax and the worker count
            // would grow by one on each grant.
            if (FlagManager.isWorker4()) {
                return;
            }
            FlagManager.SetWorker4(1);
            WorkerManager.workers[4].unlock = 1;
            WorkerManager.SaveToLocalSync();
            BaseInfoManager.AddWorkerMax(1);
            BaseInfoManager.AddWorker(1);
        }

        // 建物を倉庫に入れる (GeneWindow の召喚結果と同じ)
        static void AddBuilding(int number) {
            StorageManager.AddObject(BUILDING_TYPE, number, 1, true);
            StorageInfoManager.SaveToLocalSync(BUILDING_TYPE);
        }

        sealed class StoreListener : IStoreListener {
            public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
                PurchaseManager.controller = controller;
                PurchaseManager.extensions = extensions;
            }

            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
                string id = e.purchasedProduct.definition.id;
                // A product id without this prefix or with a non-numeric tail throws from
                // Substring or int.Parse.
                int itemNumber = int.Parse(id.Substring(PRODUCT_ID_PREFIX.Length));
                Debug.Log("ProcessPurchase() " + id);
                // 復元: 記録のある非消耗品は付与済み
                if (e.purchasedProduct.definition.type == ProductType.NonConsumable && ShopManager.shopItemPurchases[itemNumber].totalCount > 0) {
                    return PurchaseProcessingResult.Complete;
                }
                Grant(itemNumber);
                restoredNum++;
                // Grant has already saved everything it changed before the store is told the
                // purchase is complete.
                return PurchaseProcessingResult.Complete;
            }

            public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
                Debug.Log("OnPurchaseFailed() " + product.definition.id + " " + reason);
                OnFailed();
            }
        }
    }
}
