/*
 * Holds the store purchase IDs, one string constant per product tier plus a test ID, and answers
 * whether an ID is non-consumable by looking it up in IAPProductstTable.Data.
 */
namespace Game.Managers
{
    public class GameProducts
    {
        public const string ITEM0 = "com.norrevo.sdprincess.item0";
        public const string ITEM120 = "com.norrevo.sdprincess.item120";
        public const string ITEM600 = "com.norrevo.sdprincess.item600";
        public const string ITEM1200 = "com.norrevo.sdprincess.item1200";
        public const string ITEM2400 = "com.norrevo.sdprincess.item2400";
        public const string ITEM4800 = "com.norrevo.sdprincess.item4800";
        public const string ITEM9600 = "com.norrevo.sdprincess.item9600";

        public const string ITEMTEST = "com.norrevo.sdprincess.itemtest";

        /// <summary>
        /// Returns true only when the first entry whose PurchaseID matches id exactly, case
        /// included, has IsConsumable false; an unknown id returns false, the same as a consumable.
        /// </summary>
        public static bool IsNoncosumable(string id)
        {
            foreach (IAPProdcutItem data in IAPProductstTable.Data)
            {
                if (data.PurchaseID.Equals(id))
                {
                    if (data.IsConsumable)
                        return false;
                    else
                        return true;
                }
            }
            return false;
        }
    }
}
