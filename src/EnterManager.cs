/*
 * Manages the single entrance object, which is kept in slot 0 of MapManager's object arrays as
 * group 6, type 1, with one GameObject created in Init. Set places it on a map cell and records
 * that cell, Move shifts it, and Remove clears it. A mapPos.x of -1 marks that no entrance is
 * placed. Init must run first because the other calls use main and go.
 */
using UnityEngine;
using UnityEngine.UI;
using KanKikuchi.AudioManager;

//配置時の各座標を調整する

namespace LanreBex
{
  public sealed class EnterManager
  {

    public static Main main;
    public static GameObject go;
    public static Vector3 mapPos;
    public static int direction;

    /// <summary>
    /// 初期化処理
    /// </summary>
    public static void Init(Main main)
    {
      EnterManager.main = main;
      mapPos.x = -1;

      //---

      if (go == null)
      {
        go = GameObject.Instantiate(main.moPrefab);
      }
    }


    public static void ChangeSprite(GameObject go, int direction)
    {
      int groupNumber = 6;
      int typeNumber = 1;
      // Sprite keys follow the pattern group_type_direction_0_0_0_0, so direction 2 gives
      // 6_1_2_0_0_0_0.
      string key = groupNumber + "_" + typeNumber + "_" + direction + "_0_0_0_0";
      go.GetComponent<SpriteRenderer>().sprite = main.mapSprites[key];
    }


    public static void ChangeDirection(int direction)
    {
      MapManager.objDirections[0] = (byte)direction;
      ChangeSprite(go, direction);
      EnterManager.direction = direction;
    }

  

    public static void Set(int x, int y, int z, int direction)
    {

      //配置場所がマップをはみ出している場合は何もしない
      if (x < 0 || y < 0 || z < 0 || (x >= MapManager.X_SIZE || y >= MapManager.Y_SIZE || z >= MapManager.Z_SIZE))
      {
        return;
      } 
      
      MapManager.SetObjData(0, 6, 1, (byte)direction, x, y, z);
      go.transform.position = Main.MapToWorld(x, y, z, 7, 0);
      go.SetActive(true);
      ChangeSprite(go, direction);
      mapPos = new Vector3(x, y, z);
      EnterManager.direction = direction;


      //入口の座標
      main.selectedMapChipIndex = x + y * MapManager.X_SIZE + z * MapManager.X_SIZE * MapManager.Y_SIZE;
    }


    public static void Move(int x, int y, int z)
    {
      // Moves only when an entrance is present. The offset is added to the stored map cell,
      // converted to game coordinates, and written both to slot 0 and to the object's world
      // position.
      if (MapManager.objTypes[0] != MapManager.OBJ_TYPE_NONE)
      {
        mapPos += new Vector3(x, y, z);

        Vector3 pos = Main.MapToGame((int)mapPos.x, (int)mapPos.y, (int)mapPos.z);
        MapManager.xs[0] = pos.x;
        MapManager.ys[0] = pos.y;
        MapManager.zs[0] = pos.z;
        go.transform.position = Main.GameToWorld(pos.x, pos.y, pos.z, 7, 0);
      }

    }

    public static void Remove()
    {
      MapManager.objTypes[0] = MapManager.OBJ_TYPE_NONE;
      // Resetting mapPos.x to -1 makes isExist fail for real cells and makes GetRouteDirection
      // return NONE.
      MapManager.xs[0] = mapPos.x = -1;
      go.SetActive(false);
    }

    public static bool isExist(int x, int y, int z)
    {
      return mapPos.x == x && mapPos.y == y && mapPos.z == z;
    }

    public static byte GetRouteDirection()
    {
      if (mapPos.x == -1) return RouteManager.NONE;
      return RouteManager.GetDirection(RouteManager.TYPE_SHRINE, (int)mapPos.x, (int)mapPos.y, (int)mapPos.z);
    }
    
  }
}
