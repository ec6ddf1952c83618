using System;
using System.Collections.Generic;
using System.IO;
using com.moogle.gameworks;
using Game.Managers;
using LanreBex;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The shop through the billing stand-in, the IAP catalogue, share, and the base-info
/// backup on the game server stand-in.</summary>
public class ShopTests
{
    /// <summary>A new game past its tutorial, the store forgetting what earlier tests bought.</summary>
    static Player StartGame()
    {
        // Play.Start gives a new data folder, so no save carries over; the tutorial step is set
        // only on the static field, with no FlagManager save as in Play.AfterTutorial.
        Play.Start(out var p);
        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        StandInStore.Own(null);
        return p;
    }

    /// <summary>Settings, then the shop button, as a user opens the shop.</summary>
    static Player OpenShop()
    {
        var p = StartGame();
        p.Frames(10);
        // Assert.True on each click fails the test as soon as a panel has not opened, because the
        // next button would not be active.
        Assert.True(p.Click("ConfigBtnListener"));
        p.Frames(30);
        Assert.True(p.Click("configShopBtn"));
        p.Frames(30);
        return p;
    }

    /// <summary>
    /// Lets a test choose any item by its number rather than by plate; the five frames give the
    /// result message time to show.
    /// </summary>
    static void Buy(Player p, int itemNumber)
    {
        p.Call("ShopManager.OnClickShopBtn", itemNumber.ToString());    // what the item's buy button calls
        p.Frames(5);
    }

    /// <summary>
    /// Returns the whole line, prefix included, so the asserts compare against the same prefix;
    /// Find gives null when no message text is listed.
    /// </summary>
    static string Message(Player p) => p.Texts().Find(t => t.StartsWith("Main/messageText: "));

    [Fact]
    public void UnpaidPurchaseAndRestoreChangeNothing()
    {
        var p = OpenShop();
        // Snapshots the diamonds, the sip.bytes file and a copy of the flag bytes; the array is
        // cloned so that a later change in place cannot alter the snapshot.
        int diamond = BaseInfoManager.diamond;
        var sip = File.ReadAllBytes(Path.Combine(UnityEngine.Application.persistentDataPath, "sip.bytes"));
        var flags = (byte[])FlagManager.flags.Clone();

        Assert.True(p.Click("shopBtnPrefab(Clone)"));    // the first plate: the 3-pack
        p.Frames(5);
        // No CompleteNextPurchase came first, so both the plate click and the direct buy expect
        // the cancel text.
        Assert.Equal("Main/messageText: " + TextManager.Get(TextManager.INDEX_CANCEL), Message(p));
        Buy(p, ShopManager.ITEM_NUMBER_DIAMOND_50);
        Assert.Equal("Main/messageText: " + TextManager.Get(TextManager.INDEX_CANCEL), Message(p));
        // Restore with nothing owned still shows message 248, yet none of the snapshots may
        // change.
        p.Call("ShopManager.OnClickRestoreBtn", "0");
        p.Frames(5);

        Assert.Equal("Main/messageText: " + TextManager.Get(248), Message(p));
        Assert.Equal(diamond, BaseInfoManager.diamond);
        Assert.Equal(flags, FlagManager.flags);
        Assert.False(BaseInfoManager.isRestore());
        Assert.Equal(sip, File.ReadAllBytes(Path.Combine(UnityEngine.Application.persistentDataPath, "sip.bytes")));
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void PaidConsumableIsGrantedAndSaved()
    {
        var p = OpenShop();
        int diamond = BaseInfoManager.diamond;

        // Arms the store for the next purchase only; the 50-diamond item then adds 50 to whatever
        // the new game started with.
        StandInStore.CompleteNextPurchase();
        Buy(p, ShopManager.ITEM_NUMBER_DIAMOND_50);
        Assert.Equal(diamond + 50, BaseInfoManager.diamond);

        // Both values are cleared before the reload, so they can only come back as diamond + 50
        // and 1 if the purchase reached the local files.
        BaseInfoManager.diamond = 0;
        ShopManager.shopItemPurchases[ShopManager.ITEM_NUMBER_DIAMOND_50].totalCount = 0;
        // Play.Run steps frames until each load task completes and rethrows any exception it ended
        // with.
        Play.Run(p, BaseInfoManager.LoadFromLocal());
        Play.Run(p, ShopManager.LoadFromLocal());
        Assert.Equal(diamond + 50, BaseInfoManager.diamond);
        Assert.Equal(1, ShopManager.shopItemPurchases[ShopManager.ITEM_NUMBER_DIAMOND_50].totalCount);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void PaidNonConsumableIsGrantedAndSaved()
    {
        var p = OpenShop();
        int workerMax = BaseInfoManager.workerMax;

        StandInStore.CompleteNextPurchase();
        Buy(p, ShopManager.ITEM_NUMBER_WORKER);
        Assert.True(FlagManager.isWorker4());
        Assert.Equal(workerMax + 1, BaseInfoManager.workerMax);

        // Same proof for the non-consumable: clear worker 4's flag and unlock in memory, then
        // reload both from local files.
        FlagManager.SetWorker4(0);
        WorkerManager.workers[4].unlock = 0;
        Play.Run(p, FlagManager.LoadFromLocal());
        Play.Run(p, WorkerManager.LoadFromLocal());
        Assert.True(FlagManager.isWorker4());
        Assert.NotEqual(0, WorkerManager.workers[4].unlock);

        Buy(p, ShopManager.ITEM_NUMBER_WORKER);    // owned: refused before the store
        Assert.Equal("Main/messageText: " + TextManager.Get(245), Message(p));
        Assert.Equal(workerMax + 1, BaseInfoManager.workerMax);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void CoinUpIsRefusedOnlyWhenCoinUpIsOwned()
    {
        var p = OpenShop();
        // Owning a different upgrade first shows that the refusal checked below comes from owning
        // coin-up, not from this one.
        FlagManager.SetGeneUp(1);

        StandInStore.CompleteNextPurchase();
        Buy(p, ShopManager.ITEM_NUMBER_COINUP);
        Assert.True(FlagManager.isCoinUp());

        Buy(p, ShopManager.ITEM_NUMBER_COINUP);    // unpaid, so asking the store would say cancelled
        Assert.Equal("Main/messageText: " + TextManager.Get(245), Message(p));
        // totalCount stays at 1, so the refused second buy was never counted.
        Assert.Equal(1, ShopManager.shopItemPurchases[ShopManager.ITEM_NUMBER_COINUP].totalCount);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void RestoreGrantsOwnedNonConsumablesOnce()
    {
        var p = OpenShop();
        int diamond = BaseInfoManager.diamond;
        var goshinboku = StorageInfoManager.Get(3, 2);
        int count = goshinboku.count;
        // The store reports the building pack as owned, so restore grants it with no purchase.
        StandInStore.Own(PurchaseManager.GetProductId(ShopManager.ITEM_NUMBER_BUILDINGPACK));

        // Restore is pressed twice before a frame runs; the asserts expect one goshinboku and 20
        // diamonds, so the grant is applied once.
        p.Call("ShopManager.OnClickRestoreBtn", "0");
        p.Call("ShopManager.OnClickRestoreBtn", "0");
        p.Frames(5);

        Assert.Equal("Main/messageText: " + TextManager.Get(248), Message(p));
        Assert.True(FlagManager.isBuildingPack() && FlagManager.isGoshinboku() && FlagManager.isOmikujiya());
        Assert.Equal(count + 1, goshinboku.count);
        Assert.Equal(diamond + 20, BaseInfoManager.diamond);
        Assert.True(BaseInfoManager.isRestore());
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void IapCatalogueLookups()
    {
        // Looks an item up by its enum and by an upper-cased product id.
        Assert.Equal(GameProducts.ITEM600, IAPProductstTable.GetItem(E_ITEMIAPType.ITEM600).PurchaseID);
        var item = IAPProductstTable.GetItem(GameProducts.ITEM120.ToUpper());
        Assert.Equal(E_ITEMIAPType.ITEM120, item.GameIAPType);
        // The old price is copied out and written back at the end, because the catalogue is static
        // and later tests read it.
        var old = new GProductPrice { Price = item.Price, LocalizedPrice = item.LocalizedPrice, CurrencyType = item.CurrencyType };

        IAPProductstTable.UpdatePrice(new Dictionary<string, GProductPrice> {
            { GameProducts.ITEM120, new GProductPrice { Price = "0.99", LocalizedPrice = "$0.99", CurrencyType = "USD" } } });

        Assert.Equal(("0.99", "$0.99", "USD"), (item.Price, item.LocalizedPrice, item.CurrencyType));
        // Updating one product leaves the others alone: ITEM600 keeps its price of 18.
        Assert.Equal("18", IAPProductstTable.GetItem(E_ITEMIAPType.ITEM600).Price);
        Assert.Equal("$", IAPProductstTable.GetCurrencyTag(item.CurrencyType));
        Assert.Equal("¥", GameworkPaymentMgr.GetCurrencyTag("CNY"));
        IAPProductstTable.UpdatePrice(new Dictionary<string, GProductPrice> { { GameProducts.ITEM120, old } });
    }

    [Fact]
    public void ShareWritesScreenshotAndPassesItsPath()
    {
        var p = StartGame();
        var path = Path.Combine(UnityEngine.Application.persistentDataPath, "screenshot.png");

        Assert.True(p.Click("CameraBtnListener"));
        p.Frames(10);

        Assert.True(File.Exists(path));
        // Only the file's first four bytes are compared, as a fixed signature, not the image
        // itself.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(path)[..4]);
        Assert.Equal(path, SocialConnector.SocialConnector.LastImagePath);
        Assert.Equal(TextManager.Get(261), SocialConnector.SocialConnector.LastText);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void BaseInfoRoundTripThroughGameServer()
    {
        // The server's Url goes into GAME_SERVER for the game to use; the finally block restores
        // the old value and stops the server even when an assert fails.
        var server = new GameServer.Server();
        server.Start(0);
        string before = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        try
        {
            var p = StartGame();
            int diamond = BaseInfoManager.diamond;
            // Saves, then raises diamonds by 99 locally; the remote load must bring back the saved
            // value, which shows that it overwrote the local one.
            Play.Run(p, BaseInfoManager.SaveToRemote());
            BaseInfoManager.SetDiamond(diamond + 99);

            Play.Run(p, BaseInfoManager.LoadFromRemote());

            Assert.Equal(diamond, BaseInfoManager.diamond);
            Assert.Empty(p.Errors);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", before);
            server.Stop();
        }
    }
}
