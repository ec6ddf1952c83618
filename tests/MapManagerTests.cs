/*
 * Calls MapManager directly on a started game, which makes the first map in a fresh data folder.
 * The tests save and reload the map file, alter one byte of it, and ask the manager whether
 * objects may be put or walkers may pass. They move buildings and trees to storage, and follow the
 * shrine route from the gate. Snapshot renders every chip, slot and the camera as text, so a
 * reload can be compared entry by entry. Reload empties the chips and camera first, so only what
 * the load restores can match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanreBex;
using Xunit;

/// <summary>MapManager on a started game (a fresh data folder: Main.Start makes the first map).</summary>
public class MapManagerTests
{
    /// <summary>Every chip, slot and the camera as text.</summary>
    static List<string> Snapshot(Main main)
    {
        // The camera values are part of the snapshot, so a reload must restore them too.
        var list = new List<string> { "camera " + MapManager.cameraX + " " + MapManager.cameraY };
        for (int i = 0; i < main.mapChips.Length; i++)
        {
            var mc = main.mapChips[i];
            if (mc != null) list.Add(i + ": " + mc.mo.type + "_" + mc.mo.number + "_" + mc.mo.direction + " " + mc.cx + mc.cy + mc.cz + " pbi " + mc.pbi);
        }
        for (int i = 0; i < MapManager.OBJ_NUM; i++)
        {
            list.Add("slot " + i + ": " + MapManager.objTypes[i] + " " + MapManager.objNumbers[i] + " " + MapManager.objDirections[i] + " " + MapManager.xs[i] + " " + MapManager.ys[i] + " " + MapManager.zs[i]);
        }
        return list;
    }

    static void Reload(Player p, Main main)
    {
        // Clearing first means a reload that loaded nothing could not pass by leaving the old
        // chips in place.
        Array.Clear(main.mapChips);
        MapManager.cameraX = MapManager.cameraY = 0;
        Play.Run(p, MapManager.LoadMapFromLocal(main.mapChips, 1));
    }

    [Fact]
    public void SavedMapLoadsBackTheSame()
    {
        var main = Play.Start(out var p);
        Play.Put(main, "4_1_0", 3, 3, 1);
        Play.Put(main, "3_1_1", 20, 20, 1, 2);
        Play.Put(main, "2_1_3", 5, 5, 1);
        SanpoManager.Set(8, 8, 1, 0);
        // Saves with camera (1.25, -3.5). Reload zeroes the camera, so the snapshot's camera line
        // checks that the load restored it.
        Play.Run(p, MapManager.SaveMapToLocal(main.mapChips, 1, 1.25f, -3.5f));
        var saved = Snapshot(main);

        Reload(p, main);

        Assert.Equal(saved, Snapshot(main));
        // SanpoManager.Set filled slot 10 at (8,8,1), so the comparison covers slots as well as
        // chips.
        Assert.Contains("slot 10: 6 6 0 8 8 1", saved);
    }

    [Fact]
    public void TamperedMapFileFallsBackToBackup()
    {
        var main = Play.Start(out var p);
        Play.Put(main, "4_1_0", 3, 3, 1);
        Play.Run(p, MapManager.SaveMapToLocal(main.mapChips, 1, 0, 0));
        var path = Path.Combine(UnityEngine.Application.persistentDataPath, "map_1.bytes");
        var data = File.ReadAllBytes(path);
        // Chip records fill the end of the saved data, CHIP_DATA_LEN bytes each in mci order. This
        // is the first byte of the tree's record, its type.
        int tree = MapManager.TMP_DATA_LEN - MapManager.CHIP_NUM * MapManager.CHIP_DATA_LEN + main.GetMci(3, 3, 1) * MapManager.CHIP_DATA_LEN;
        Assert.Equal(4, data[tree]);
        // With the type byte zeroed, the reload must still yield the tree of type 4 rather than
        // the altered value.
        data[tree] = 0;
        File.WriteAllBytes(path, data);

        Reload(p, main);

        Assert.Equal(4, main.mapChips[main.GetMci(3, 3, 1)].mo.type);
    }

    [Fact]
    public void PuttableRefusesOverlapAndAcceptsSamePbi()
    {
        var main = Play.Start(out var p);
        Play.Put(main, "3_1_0", 20, 20, 1, 2);
        var building = MapObjects.mapObjects["3_1_1"];
        var shrine = MapObjects.mapObjects["3_4_1"];

        // The same pbi may cover its own cells; a different pbi on (20,20,1) may not, though the
        // next cell is free.
        Assert.True(MapManager.isPuttable(building, 20, 20, 1, 2));
        Assert.False(MapManager.isPuttable(building, 20, 20, 1, 3));
        Assert.True(MapManager.isPuttable(building, 21, 20, 1, 3));
        // The shrine may be put over its own cells with pbi 1, not over other objects at (18,18).
        // At x 30 it would need cells 30 to 33, and that is refused.
        Assert.True(MapManager.isPuttable(shrine, 14, 8, 1, 1));
        Assert.False(MapManager.isPuttable(shrine, 18, 18, 1, 1));
        Assert.False(MapManager.isPuttable(shrine, 30, 8, 1, 1));
    }

    [Fact]
    public void PassableStopsAtWallAndClimbsStepFromItsFront()
    {
        var main = Play.Start(out var p);
        Play.Put(main, "4_1_0", 6, 20, 1);
        Play.Put(main, "2_1_0", 6, 22, 1);    // direction 0: its front (low side) is -x

        // The tree at (6,20,1) blocks its cell; the cell beside it is open, but one level up there
        // is no floor.
        Assert.True(MapManager.isPassable(5, 20, 1, 2, 2, false, false, true));
        Assert.False(MapManager.isPassable(6, 20, 1, 2, 2, false, false, true));
        Assert.False(MapManager.isPassable(5, 20, 2, 2, 2));    // no floor
        // The direction values follow the route code below: 2 moves +x and 0 moves -x. Moving +x
        // enters the step from its low front, while moving -x reaches it from behind and is
        // refused.
        Assert.True(MapManager.isPassable(6, 22, 1, 2, 2, false, false, true));
        Assert.False(MapManager.isPassable(6, 22, 1, 0, 2, false, false, true));
        // With the last flag false, the same entry from the front is refused.
        Assert.False(MapManager.isPassable(6, 22, 1, 2, 2, false, false, false));
        Assert.True(MapManager.isPassable(6, 22, 2, 0, 2));    // on top of the step
    }

    [Fact]
    public void RemoveAllBuildingTreeMovesThemToStorageKeepingLevels()
    {
        var main = Play.Start(out var p);
        int pbi = PutBuildingManager.GetUseableIndex();
        Play.Put(main, "3_1_0", 20, 20, 1, pbi);
        var pb = PutBuildingManager.putBuildings[pbi];
        pb.level = 7;
        pb.maxLevel = 20;
        pb.mci = main.GetMci(20, 20, 1);
        Play.Put(main, "4_1_0", 3, 3, 1);
        var building = StorageInfoManager.Get(3, 1);
        var tree = StorageInfoManager.Get(4, 1);
        // Each total is raised by one to include the object just put by hand.
        building.total++;
        tree.total++;
        int buildings = building.count;
        int trees = tree.count;

        Play.Run(p, MapManager.RemoveAllBuildingTree(main.mapChips, 1));

        Assert.Null(main.mapChips[main.GetMci(20, 20, 1)]);
        Assert.Null(main.mapChips[main.GetMci(3, 3, 1)]);
        Assert.NotNull(main.mapChips[main.GetMci(14, 8, 1)]);    // the shrine stays
        Assert.NotNull(main.mapChips[main.GetMci(3, 3, 0)]);     // the ground stays
        Assert.Equal(buildings + 1, building.count);
        Assert.Equal(trees + 1, tree.count);
        // The building record is cleared to level 0, and its level and max level are pushed onto
        // the storage stack.
        Assert.Equal(0, pb.level);
        var ssi = Play.Run(p, StorageStackManager.Peek(3, 1));
        Assert.Equal(7, ssi.level);
        Assert.Equal(20, ssi.maxLevel);

        // As after a restart: a save of the stack not yet loaded keeps its file; a load whose read
        // is done keeps what it read when another stack is saved before it resumes.
        StorageStackManager.Init();
        Play.Run(p, StorageStackManager.SaveToLocal(3, 1));
        var load = StorageStackManager.Peek(3, 1);
        // The pause lets the pending load finish its read. A save of another stack in the meantime
        // must not change what that load returns.
        System.Threading.Thread.Sleep(200);
        StorageStackManager.storageStacksList[3][2] = new System.Collections.Generic.List<StorageStackInfo> { new StorageStackInfo(3, 30) };
        Play.Run(p, StorageStackManager.SaveToLocal(3, 2));
        Assert.Equal(7, Play.Run(p, load).level);
    }

    [Fact]
    public void FirstMapHasRouteFromGateToShrine()
    {
        var main = Play.Start(out var p);
        Assert.Equal(MapManager.OBJ_TYPE_SHRINE, MapManager.objTypes[MapManager.shrineIndex]);
        Assert.Contains((byte)5, MapManager.objTypes);
        // 255 would mean the gate has no route direction.
        Assert.NotEqual(255, EnterManager.GetRouteDirection());

        // Follow the route from the gate to the goal beside the shrine.
        int x = (int)EnterManager.mapPos.x, y = (int)EnterManager.mapPos.y, z = (int)EnterManager.mapPos.z;
        // Steps one cell at a time along the stored directions: 0 is -x, 2 is +x, 1 is -y and 3 is
        // +y. The walk stops at the goal or after 100 steps, so a broken route ends the loop and
        // fails the goal check.
        for (int i = 0; i < 100 && RouteManager.GetDirection(RouteManager.TYPE_SHRINE, x, y, z) < RouteManager.GOAL; i++)
        {
            int d = RouteManager.GetDirection(RouteManager.TYPE_SHRINE, x, y, z);
            x += d == 0 ? -1 : d == 2 ? 1 : 0;
            y += d == 1 ? -1 : d == 3 ? 1 : 0;
        }
        Assert.True(RouteManager.isGoalPos(RouteManager.TYPE_SHRINE, x, y, z));
    }
}
