/*
 * Manages the single stroll-route marker: one sprite GameObject whose map position and facing are
 * kept here and mirrored in MapManager's INDEX_SANPOROUTE slot. Set places it, Move shifts it by
 * an offset, ChangeDirection turns it and Remove clears it. It also provides route helpers used
 * when a stroll starts. These read the TYPE_SANPO field from RouteManager, choose a random idle
 * partner, and build a TYPE_FREE route to the cell in front of that partner. Init must run first,
 * because it stores Main and creates the marker object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using KanKikuchi.AudioManager;
using System.Linq;
using static UnityEngine.UI.CanvasScaler;
using UniRx.Async;

namespace LanreBex
{
    public sealed class SanpoManager
    {
        public static Main main;
        public static GameObject go;		//物質
        /// <summary>
        /// Set, Move and Remove keep this up to date, and isExist compares against it.
        /// </summary>
        public static Vector3 mapPos;		//マップ座標
        public static int direction;

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Init(Main main)
        {
            SanpoManager.main = main;
            // The marker is created only once, so repeated Init calls reuse the same object.
            if (go == null)
            {
                go = MonoBehaviour.Instantiate(main.moPrefab);
            }
        }

        public static void ChangeSprite(GameObject go, int direction)
        {
            //6_6_direction_0_0_0_0
            string code = "6_6_" + direction + "_0_0_0_0";
            go.GetComponent<SpriteRenderer>().sprite = main.mapSprites[code];
        }
        //散歩ルート選択
        public static void ChangeDirection(int direction)
        {
            // Only the facing changes here; the marker's position and mapPos stay the same.
            int index = MapManager.INDEX_SANPOROUTE;
            MapManager.objDirections[index] = (byte)direction;
            ChangeSprite(go, direction);
            SanpoManager.direction = direction;
        }

        /// <summary>
        /// セットする
        /// </summary>
        public static void Set(int x, int y, int z, int direction)
        {
            // The z limit is MapManager.Z_SIZE (40), not SIZE.
            if (x < 0 || MapManager.SIZE <= x || y < 0 || MapManager.SIZE <= y || z < 0 || MapManager.Z_SIZE <= z)
            {
                return;
            }
            // The marker's data is written into its MapManager slot before the object is moved and
            // shown.
            MapManager.SetObjData(MapManager.INDEX_SANPOROUTE, 6, 6, (byte)direction, x, y, z);
            Vector3 WorldPos = Main.MapToWorld(x, y, z, 8);
            go.transform.position = WorldPos;
            go.SetActive(true);
            ChangeSprite(go, direction);
            mapPos = new Vector3(x, y, z);
            SanpoManager.direction = direction;
            // The marker's cell becomes the selected tile, using the same flattened index as
            // RouteManager.
            main.selectedMapChipIndex = x + y * MapManager.SIZE + z * MapManager.SIZE * MapManager.SIZE;
        }

        /// <summary>
        /// 移動とIntDataの書き換え
        /// 共通
        /// </summary>
        public static void Move(int x, int y, int z)
        {
            int index = MapManager.INDEX_SANPOROUTE;
            // Nothing moves while the slot is empty. The offset is relative, so Move(1,0,0) from
            // (3,4,2) goes to (4,4,2), and the game coordinates are written back to the slot.
            if (MapManager.objTypes[index] != MapManager.OBJ_TYPE_NONE)
            {
                mapPos += new Vector3(x, y, z);
                Vector3 gamePos = Main.MapToGame((int)mapPos.x, (int)mapPos.y, (int)mapPos.z);
                MapManager.xs[index] = gamePos.x;
                MapManager.ys[index] = gamePos.y;
                MapManager.zs[index] = gamePos.z;
                Vector3 WorldPos = Main.GameToWorld(gamePos.x, gamePos.y, gamePos.z, 8);
                go.transform.position = WorldPos;
            }
        }

        /// <summary>
        /// マップから削除
        /// </summary>
        public static void Remove()
        {
            int index = MapManager.INDEX_SANPOROUTE;
            MapManager.objTypes[index] = MapManager.OBJ_TYPE_NONE;
            // With x set to -1, isExist returns false for every valid cell.
            MapManager.xs[index] = mapPos.x = -1;
            go.SetActive(false);
        }

        public static bool isExist(int x, int y, int z)
        {
            return
                mapPos.x == x &&
                mapPos.y == y &&
                mapPos.z == z;
        }

        public static byte GetRouteDirection(int x, int y, int z)
        {
            return RouteManager.GetDirection(RouteManager.TYPE_SANPO, x, y, z);
        }

        /// <summary>
        /// 一緒に散歩する人を探す
        /// </summary>
        public static Character GetTogetherChara()
        {
            // A partner must be staff, not deleted and not the priest. It must also stand on a
            // cell that the stroll route reaches and be at its stored placement, which means it is
            // not already moving.
            List<Character> charas = new List<Character>();
            Vector3 mapPos;
            foreach (Character c in CharacterManager.characters.Values)
            {
                //地上にいる人間参拝者で
                //行き先が無い人を除外し
                //待機している人を加える
                if (c.charaType == CharacterManager.TYPE_STAFF &&
                    c.actionType != Action.ACTION_DELETED &&
                    c.detailNo != StaffManager.STAFF_NUMBER_KANNUSHI)
                {
                    mapPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
                    var routeDirection = GetRouteDirection((int)mapPos.x, (int)mapPos.y, (int)mapPos.z);
                    if (routeDirection != RouteManager.NONE)
                    {
                        if (c.gamePos.x == MapManager.xs[c.oi] &&
                            c.gamePos.y == MapManager.ys[c.oi] &&
                            c.gamePos.z == MapManager.zs[c.oi])
                        {
                            charas.Add(c);
                        }
                    }
                }
            }

            if (charas.Count == 0)
            {
                return null;
            }
            // One qualifying character is picked uniformly at random, or null is returned if none
            // qualifies.
            return charas[UnityEngine.Random.Range(0, charas.Count)];
        }

        //取り敢えずのルート（マスを設定しない）
        public static void SetRouteReturn(int x, int y, int z)
        {
            // The TYPE_FREE field is flooded toward this cell using the stroll direction found
            // there. The goal facing is the opposite of that direction.
            int direction = GetRouteDirection(x, y, z);
            RouteManager.SetRoute(RouteManager.TYPE_FREE, x, y, z, direction);
            RouteManager.SetGoal(RouteManager.TYPE_FREE, x, y, z, (direction + 2) & 3);
        }

        public static void SetRouteTogether(Character c)
        {
            int nextX, nextY, nextZ;
            Vector3 mapPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
            int routeDirection = GetRouteDirection((int)mapPos.x, (int)mapPos.y, (int)mapPos.z);
            // The next cell is one step along the partner's stroll direction. Values 0 to 2 are
            // handled explicitly, and any other value, including NONE, is treated as +Y.
            if (routeDirection == 0)
            {
                nextX = (int)mapPos.x - 1;
                nextY = (int)mapPos.y;
            }
            else if (routeDirection == 1)
            {
                nextX = (int)mapPos.x;
                nextY = (int)mapPos.y - 1;
            }
            else if (routeDirection == 2)
            {
                nextX = (int)mapPos.x + 1;
                nextY = (int)mapPos.y;
            }
            else
            {
                nextX = (int)mapPos.x;
                nextY = (int)mapPos.y + 1;
            }
            nextZ = (int)mapPos.z;

            // If the partner stands above a step that faces the route direction, the next cell is
            // one level lower. Otherwise, if the next cell is itself a step, it is one level
            // higher.
            if (nextZ > 0)
            {
                MapChip mc = MapManager.GetMapChip((int)mapPos.x, (int)mapPos.y, (int)mapPos.z - 1);
                if (mc != null && mc.isStep() && routeDirection == mc.mo.direction)
                {
                    nextZ -= 1;
                }
                else
                {
                    mc = MapManager.GetMapChip(nextX, nextY, nextZ);
                    if (mc != null)
                    {
                        if (mc.isStep())
                        {
                            nextZ += 1;
                        }
                    }
                }
            }
            // The route ends on the cell in front of the partner, facing back toward them. For
            // example, a route direction of 2 (+X) gives a goal facing of 0 (-X).
            RouteManager.SetRoute(RouteManager.TYPE_FREE, nextX, nextY, nextZ, routeDirection);
            RouteManager.SetGoal(RouteManager.TYPE_FREE, nextX, nextY, nextZ, (routeDirection + 2) & 3);
        }

        /// <summary>
        /// ゴール地点かどうかを判定
        /// </summary>
        public static bool isGoalPos(Vector3 mapPos)
        {
            return RouteManager.isGoalPos(RouteManager.TYPE_SANPO, (int)mapPos.x, (int)mapPos.y, (int)mapPos.z);
        }
        public static bool isGoalPos(int x, int y, int z)
        {
            return RouteManager.isGoalPos(RouteManager.TYPE_SANPO, x, y, z);
        }

        public static int GetMoveTo()
        {
            // The int overload of Random.Range excludes its upper bound, so the result is from 8
            // to 12.
            return UnityEngine.Random.Range(8, 13);
        }

    }
}
