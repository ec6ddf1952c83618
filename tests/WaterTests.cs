/*
 * Tests the water button on a started game. Each test clears WaterManager's static state, sets
 * jinjaLv, places chips with Play.Put, clicks WaterBtnListener, and then queries single cells with
 * WaterManager.isWater. Level 25 lets the water run and level 24 is refused with a message. A
 * source chip is named "6_2_" plus a direction; a placed chip stops the flow and a mirror turns
 * it. A second click switches the water off and restores the mirror, and the button icon's sprite
 * name shows whether the water is on or off.
 */
using System.Linq;
using LanreBex;
using UnityEngine.UI;
using Xunit;

/// <summary>The water button (WaterBtnListener, Main.ChangeWaterState) on a started game.</summary>
public class WaterTests
{
    static Main StartGame(out Player p)
    {
        var main = Play.Start(out p);
        WaterManager.Clear();    // static state of the previous test's game
        return main;
    }

    /// <summary>
    /// The sprite name on the button's Image is compared with "mainicon" followed by the on or off
    /// index.
    /// </summary>
    static string Icon(Main main) => main.waterBtnIcon.GetComponent<Image>().sprite.name;

    [Fact]
    public void WaterRunsFromSourceUntilWall()
    {
        var main = StartGame(out var p);
        BaseInfoManager.jinjaLv = 25;
        Play.Put(main, "6_2_2", 2, 3, 1);    // runs +x
        Play.Put(main, "4_1_0", 7, 3, 1);

        p.Click("WaterBtnListener");

        // Range(2, 7) covers x = 2 to 8 at y 3, z 1. The source cell 2 is dry, cells 3 to 6 are
        // water, and cell 7 (the "4_1_0" chip) and cell 8 beyond it are dry.
        Assert.Equal(new[] { false, true, true, true, true, false, false }, Enumerable.Range(2, 7).Select(x => WaterManager.isWater(x, 3, 1)));
        // The water stays in its own layer and row: neither z 2 nor y 4 gets any.
        Assert.False(WaterManager.isWater(4, 3, 2));
        Assert.False(WaterManager.isWater(4, 4, 1));
        Assert.Equal("mainicon" + UiManager.WATER_BTN_ON_INDEX, Icon(main));
    }

    [Fact]
    public void MirrorTurnsWaterAndOffClearsIt()
    {
        var main = StartGame(out var p);
        BaseInfoManager.jinjaLv = 25;
        Play.Put(main, "6_2_2", 2, 3, 1);
        // The mirror is placed at cell (5,3,1), in the path of the source at x 2.
        SuijinkyoManager.Set(5, 3, 1, 38, 0, main);
        var mirror = main.mapChips[main.GetMci(5, 3, 1)];

        p.Click("WaterBtnListener");

        Assert.Empty(p.Errors);
        Assert.Equal(2, mirror.mo.direction);    // lit (DispMirror): +x turns to -y
        Assert.True(WaterManager.isWater(4, 3, 1));
        // The water reaches x 4, turns at the mirror on x 5, and runs along x 5 down to y 0,
        // leaving x 6 dry.
        Assert.False(WaterManager.isWater(6, 3, 1));
        Assert.True(WaterManager.isWater(5, 2, 1));
        Assert.True(WaterManager.isWater(5, 0, 1));

        p.Click("WaterBtnListener");

        Assert.False(WaterManager.isOn);
        Assert.False(WaterManager.isWater(4, 3, 1));
        Assert.False(WaterManager.isWater(5, 0, 1));
        // Switching off clears every wet cell checked here and puts the mirror back to direction
        // 0.
        Assert.Equal(0, mirror.mo.direction);
        Assert.Equal("mainicon" + UiManager.WATER_BTN_OFF_INDEX, Icon(main));
    }

    [Fact]
    public void WalkerInWaterDrowns()
    {
        var main = StartGame(out var p);
        BaseInfoManager.jinjaLv = 25;
        Character w = null;
        // Frames run, up to 600, until some worshiper is walking.
        for (int i = 0; i < 600 && w == null; i++)
        {
            p.Frames(1);
            w = WorshiperManager.worshipers.FirstOrDefault(c => c.actionType == Action.ACTION_WALK);
        }
        // The walker's game position is converted to a map cell. Its int parts give the x, y and z
        // used for both the source and the check.
        var at = Main.GameToMap(w.gamePos);
        int d = w.direction;
        // the source one cell behind the walker, running the way it walks
        Play.Put(main, "6_2_" + d, (int)at.x + (d == 0 ? 1 : d == 2 ? -1 : 0), (int)at.y + (d == 1 ? 1 : d == 3 ? -1 : 0), (int)at.z);

        p.Click("WaterBtnListener");
        Assert.True(WaterManager.isWater((int)at.x, (int)at.y, (int)at.z));
        // Frames run, up to 120, while the walker keeps walking in water.
        for (int i = 0; i < 120 && w.actionType == Action.ACTION_WALK; i++) p.Frames(1);

        Assert.Equal(Action.ACTION_DAMAGE, w.actionType);    // 溺れる, then deleted
    }

    [Fact]
    public void BelowLevel25IsRefused()
    {
        var main = StartGame(out var p);
        BaseInfoManager.jinjaLv = 24;
        Play.Put(main, "6_2_2", 2, 3, 1);

        p.Click("WaterBtnListener");

        // A refusal leaves isOn false, leaves the next cell dry, and shows message 253.
        Assert.False(WaterManager.isOn);
        Assert.False(WaterManager.isWater(3, 3, 1));
        Assert.Equal(TextManager.Get(253), main.messageText.text);
    }
}
