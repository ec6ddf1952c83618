namespace Game.Managers
{
    //道具结构解构
    public class IAPProdcutItem
    {
        public E_ITEMIAPType GameIAPType;//道具编号
        public string IconPath;//图标
        public string PurchaseID;//购买ID
        public bool IsConsumable;//是否可消耗
        public string ItemName;//道具名称
        public string ItemDesc;//道具描述
        public string Price;//道具价格
        public string LocalizedPrice;
        public string CurrencyType = "CNY";//货币类型
    }
}
