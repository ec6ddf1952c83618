/*
 * Manages the single shrine slot and keeps three shared stores in step: the MapManager tables at
 * shrineIndex, the building record at PB_SHRINE_INDEX, and the TYPE_SHRINE route goal. Set removes
 * any old shrine, places the new model, records it and recomputes the goal. Remove empties the
 * slot and sets the record's level to 0, which the level methods treat as no shrine. MaxUpSet and
 * ChangeLevel swap in the model for the level's tier and save the map, and Move shifts the stored
 * origin. Init must run before MaxUpSet or ChangeLevel, which use the static main.
 */
using UnityEngine;
using UniRx.Async;




namespace LanreBex {
public sealed class ShrineManager
{
  public static Main main = null;

  /// <summary>
  /// Model number for each level tier: levels below 15 use entry 0, then one entry per five levels,
  /// and any higher tier uses the last entry.
  /// </summary>
  public static int[] shrineNumbers = { 4, 5, 8, 6, 9 };

  /// <summary>
  /// Footprint that Remove uses for hit tests: WIDTH cells in x and y from the stored origin, and
  /// WIDTH_Z cells in z.
  /// </summary>
  public const int WIDTH = 4;
  public const int WIDTH_Z = 10;


  public static void Init(Main main) {
    ShrineManager.main = main;
    return;
  }


  public static void Set(int x, int y, int z, int number, int direction, Main main) {
    string key = MapManager.OBJ_TYPE_SHRINE + "_" + number + "_" + direction;

    var mo = MapObjects.mapObjects[key];

    // The object must fit inside the map, but x + mo.wx may equal X_SIZE, so the shrine can touch
    // the far edge; out-of-range input changes nothing.
    if (x < 0 || MapManager.X_SIZE < x + mo.wx || y < 0 || MapManager.Y_SIZE < y + mo.wy || z < 0 || MapManager.Z_SIZE < z + mo.wz) {
      return;
    }

    // Removes the current shrine at its own stored origin, which lies inside its footprint; isMove
    // true keeps its worker assigned.
    Remove((int)MapManager.xs[MapManager.shrineIndex], (int)MapManager.ys[MapManager.shrineIndex], (int)MapManager.zs[MapManager.shrineIndex], main, true);

    main.PutMapObject(mo, x, y, z, 0, PutBuildingManager.PB_SHRINE_INDEX);

    MapManager.objTypes[MapManager.shrineIndex] = MapManager.OBJ_TYPE_SHRINE;
    MapManager.objNumbers[MapManager.shrineIndex] = (byte)number;
    MapManager.objDirections[MapManager.shrineIndex] = (byte)direction;
    MapManager.xs[MapManager.shrineIndex] = x;
    MapManager.ys[MapManager.shrineIndex] = y;
    MapManager.zs[MapManager.shrineIndex] = z;

    SetRouteGoal(main);

    // Linear map chip index; for example, if X_SIZE and Y_SIZE were 10, origin (3, 2, 1) gives 3 +
    // 20 + 100 = 123.
    main.selectedMapChipIndex = x + y * MapManager.X_SIZE + z * MapManager.X_SIZE * MapManager.Y_SIZE;

    var pb = PutBuildingManager.putBuildings[PutBuildingManager.PB_SHRINE_INDEX];

    pb.mci = main.selectedMapChipIndex;
    pb.level = BaseInfoManager.shrineLv;
    pb.maxLevel = BaseInfoManager.shrineMaxLv;

    return;
  }


  /// <summary>
  /// Acts only when (x, y, z) is on the map and inside the stored shrine's footprint; any other
  /// point, or an empty slot, does nothing.
  /// </summary>
  public static void Remove(int x, int y, int z, Main main, bool isMove = false) {
    if (x < 0 || MapManager.X_SIZE <= x || y < 0 || MapManager.Y_SIZE <= y || z < 0 || MapManager.Z_SIZE <= z) {
      return;
    }

    var shrineIndex = MapManager.shrineIndex;

    if (MapManager.objTypes[shrineIndex] == MapManager.OBJ_TYPE_NONE) {
      return;
    }

    var x1 = MapManager.xs[shrineIndex];
    var y1 = MapManager.ys[shrineIndex];
    var z1 = MapManager.zs[shrineIndex];

    if (x < x1 || x1 + WIDTH <= x || y < y1 || y1 + WIDTH <= y || z < z1 || z1 + WIDTH_Z <= z) {
      return;
    }

    main.RemoveMapObject(x, y, z);

    MapManager.objTypes[shrineIndex] = MapManager.OBJ_TYPE_NONE;

    var pb = PutBuildingManager.putBuildings[PutBuildingManager.PB_SHRINE_INDEX];

    pb.level = 0;

    // Worker index 0 means no worker; a move keeps the worker.
    if (!isMove && pb.workerIndex != 0) {
      WorkerManager.workers[pb.workerIndex].Release();
    }

    return;
  }


  /// <summary>
  /// Swaps in the model for the level's tier and the given direction at the same cell, updates the
  /// slot's number and direction, and saves the map; pb.level is left unchanged.
  /// </summary>
  public static async UniTask MaxUpSet(int level, int direction) {
    var pb = PutBuildingManager.putBuildings[PutBuildingManager.PB_SHRINE_INDEX];

    if (pb.level == 0) {
      return;
    }

    // Integer division truncates toward zero, so level 11 would give (-4)/5 + 1 = 1; the check
    // below forces tier 0 under 15. Level 20 gives 2, and level 40 gives 6, which is clamped to 4.
    int tier = (level - 15) / 5 + 1;

    if (level < 15) {
      tier = 0;
    }

    if (shrineNumbers.Length <= tier) {
      tier = shrineNumbers.Length - 1;
    }

    int number = shrineNumbers[tier];

    string key = MapManager.OBJ_TYPE_SHRINE + "_" + number + "_" + direction;


    var mo = MapObjects.mapObjects[key];

    main.RemoveMapObject(pb.mci);

    // Decodes pb.mci back into x, y and z, the inverse of the index built in Set.
    var x = pb.mci % MapManager.X_SIZE;
    var y = (pb.mci / MapManager.X_SIZE) % MapManager.Y_SIZE;
    var z = pb.mci / (MapManager.X_SIZE * MapManager.Y_SIZE);

    main.PutMapObject(mo, x, y, z, 0, PutBuildingManager.PB_SHRINE_INDEX);

    MapManager.objNumbers[MapManager.shrineIndex] = (byte)number;
    MapManager.objDirections[MapManager.shrineIndex] = (byte)direction;

    await MapManager.SaveMapToLocal(main.mapChips, pb.mapNumber, MapManager.cameraX, MapManager.cameraY);

    return;
  }


  /// <summary>
  /// Stores the levels in BaseInfoManager first, then swaps the model while keeping the stored
  /// direction, saves the map, and only then writes the levels to the record and saves it. Does
  /// nothing if the record is missing, on another map, or empty.
  /// </summary>
  public static async UniTask ChangeLevel(int maxLevel, int level) {
    var pb = PutBuildingManager.putBuildings[PutBuildingManager.PB_SHRINE_INDEX];

    if (pb == null || pb.mapNumber != BaseInfoManager.mapNumber) {
      return;
    }

    if (pb.level == 0) {
      return;
    }

    BaseInfoManager.shrineLv = level;
    BaseInfoManager.shrineMaxLv = maxLevel;

    await BaseInfoManager.CheckAndSave();


    var direction = MapManager.objDirections[MapManager.shrineIndex];

    int tier = (level - 15) / 5 + 1;

    if (level < 15) {
      tier = 0;
    }

    if (shrineNumbers.Length <= tier) {
      tier = shrineNumbers.Length - 1;
    }

    int number = shrineNumbers[tier];


    string key = MapManager.OBJ_TYPE_SHRINE + "_" + number + "_" + direction;


    var mo = MapObjects.mapObjects[key];

    main.RemoveMapObject(pb.mci);

    var x = pb.mci % MapManager.X_SIZE;
    var y = (pb.mci / MapManager.X_SIZE) % MapManager.Y_SIZE;
    var z = pb.mci / (MapManager.X_SIZE * MapManager.Y_SIZE);

    main.PutMapObject(mo, x, y, z, 0, PutBuildingManager.PB_SHRINE_INDEX);

    MapManager.objNumbers[MapManager.shrineIndex] = (byte)number;

    await MapManager.SaveMapToLocal(main.mapChips, pb.mapNumber, MapManager.cameraX, MapManager.cameraY);

    pb.level = level;
    pb.maxLevel = maxLevel;

    await PutBuildingManager.SaveToLocal(pb.mapNumber);

    return;
  }


  /// <summary>
  /// Accepts shrine-type objects numbered 4 through 9, a range that spans every entry of
  /// shrineNumbers; null gives false.
  /// </summary>
  public static bool isShrine(MapObject mo) {
    if (mo == null) {
      return false;
    }

    if (mo.type == MapManager.OBJ_TYPE_SHRINE && 4 <= mo.number && mo.number <= 9) {
      return true;
    }
    else {
      return false;
    }
  }


  /// <summary>
  /// Eight candidate cells beside the shrine are tried in order, four along one side and then four
  /// along another, each side at offsets 1, 2, 0 and 3. The first passable cell becomes the goal;
  /// if none is passable, no goal is set.
  /// </summary>
  public static void SetRouteGoal(Main main) {
    //小神殿配置有無チェック
    var objType = MapManager.objTypes[MapManager.shrineIndex];

    if (objType == MapManager.OBJ_TYPE_NONE) {
      return;
    }

    int direction = MapManager.objDirections[MapManager.shrineIndex];

    var x1 = (int)MapManager.xs[MapManager.shrineIndex];
    var y1 = (int)MapManager.ys[MapManager.shrineIndex];
    var z1 = (int)MapManager.zs[MapManager.shrineIndex];


    (var dxs, var dys) = (new int[8], new int[8]);
    //北向き
    if (direction == 0) {
      //0,1
      dxs[0] = x1 - 1;
      dys[0] = y1 + 1;
      //0,2
      dxs[1] = x1 - 1;
      dys[1] = y1 + 2;
      //0,0
      dxs[2] = x1 - 1;
      dys[2] = y1;
      //0,3
      dxs[3] = x1 - 1;
      dys[3] = y1 + 3;

      //1,0
      dxs[4] = x1 + 1;
      dys[4] = y1 - 1;
      //2,0
      dxs[5] = x1 + 2;
      dys[5] = y1 - 1;
      //0,0
      dxs[6] = x1;
      dys[6] = y1 - 1;
      //3,0
      dxs[7] = x1 + 3;
      dys[7] = y1 - 1;
    }
    //東向き
    else {
      //1,0
      dxs[0] = x1 + 1;
      dys[0] = y1 - 1;
      //2,0
      dxs[1] = x1 + 2;
      dys[1] = y1 - 1;
      //0,0
      dxs[2] = x1;
      dys[2] = y1 - 1;
      //3,0
      dxs[3] = x1 + 3;
      dys[3] = y1 - 1;

      //0,1
      dxs[4] = x1 - 1;
      dys[4] = y1 + 1;
      //0,2
      dxs[5] = x1 - 1;
      dys[5] = y1 + 2;
      //0,0
      dxs[6] = x1 - 1;
      dys[6] = y1;
      //0,3
      dxs[7] = x1 - 1;
      dys[7] = y1 + 3;
    }


    // Direction 0 tries column x1 - 1 first and row y1 - 1 second; any other direction swaps them.
    // Cells off the map, or with z1 not below Z_SIZE - 1, are skipped.
    for (var i = 0; i < dxs.Length; ++i) {
      if (dxs[i] < 0 || MapManager.X_SIZE <= dxs[i] || dys[i] < 0 || MapManager.Y_SIZE <= dys[i] || z1 < 0 || MapManager.Z_SIZE - 1 <= z1) {
        continue;
      }

      //向きを回転させて通行チェック
      if (i == 4) {
        // From candidate 4 on, passability is checked with the other direction (0 becomes 1, 1
        // becomes 0), and that direction is passed to SetGoal.
        direction = (direction + 1) & 1;
      }

      if (MapManager.isPassable(dxs[i], dys[i], z1, (byte)direction, 2)) {
        RouteManager.SetGoal(RouteManager.TYPE_SHRINE, dxs[i], dys[i], z1, direction);
        break;
      }
    }


    return;
  }


  /// <summary>
  /// Shifts the stored origin by an offset, not to an absolute position, then recomputes the goal;
  /// the placed map object itself is not touched.
  /// </summary>
  public static void Move(int x, int y, int z, Main main) {
    //小神殿配置有無チェック
    var objType = MapManager.objTypes[MapManager.shrineIndex];

    if (objType != MapManager.OBJ_TYPE_NONE) {
      MapManager.xs[MapManager.shrineIndex] += x;
      MapManager.ys[MapManager.shrineIndex] += y;
      MapManager.zs[MapManager.shrineIndex] += z;
      SetRouteGoal(main);
    }

    return;
  }


}
}
