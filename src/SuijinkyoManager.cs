/*
 * Places, removes and flips mirror objects on the map, each tracked in one of four fixed slots of
 * MapManager's object arrays starting at INDEX_MIRROR_START. Set and Remove keep those slots in
 * step with the map through Main's PutMapObject and RemoveMapObject; the other methods only read
 * the slots. A mirror covers one x cell, one y cell and four z cells from its stored origin.
 * Directions 0 and 1 are unflipped and 2 and 3 are flipped: DispMirror adds 2 and EraseAllMirror
 * subtracts 2, swapping both the chip's map object and its sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KanKikuchi.AudioManager;

namespace LanreBex {
    /// <summary>水神鏡マネージャー</summary>
    public sealed class SuijinkyoManager {
        /// <summary>横幅</summary>
        public const int WIDTH = 1;
        /// <summary>最大横幅</summary>
        public const int WIDTH_Z = 4;

        /// <summary>Main</summary>
        public static Main main;

        /// <summary>初期化する</summary>
        public static void Init(Main main) {
            SuijinkyoManager.main = main;
        }

        /// <summary>セットする</summary>
        public static void Set(int x, int y, int z, int number, int direction, Main main) {
            
            string key = 3 + "_" + number + "_" + direction; /* typeが3なのでmirrorしかない */
            MapObject mo = MapObjects.mapObjects[key];
            
            //範囲外なら何も起こさない
            if (x < 0 || x + mo.wx > MapManager.X_SIZE) return;
            if (y < 0 || y + mo.wy > MapManager.Y_SIZE) return;
            if (z < 0 || z + mo.wz > MapManager.Z_SIZE) return;

            //番号から取ったmmi番目の要素に固定化してある
            //11～14番目でmirror
            int mmi = MapManager.INDEX_MIRROR_START + (number - 38);
            // Number 38 maps to slot INDEX_MIRROR_START and 41 to slot +3. Removing at the slot's
            // stored origin first turns Set into a move, taking the earlier placement off before
            // the new one goes down. An empty slot makes Remove return early.
            Remove(number, (int)MapManager.xs[mmi], (int)MapManager.ys[mmi], (int)MapManager.zs[mmi], main, true);

            //設置する
            main.PutMapObject(mo, x, y, z, 0, 0);

            //type, number, x, y, z, directionを格納しておく
            MapManager.objTypes[mmi] = 3;
            MapManager.objNumbers[mmi] = (byte)number;
            MapManager.objDirections[mmi] = (byte)direction;
            MapManager.xs[mmi] = x;
            MapManager.ys[mmi] = y;
            MapManager.zs[mmi] = z;

            //最後に設置した座標のチップを選択する
            main.selectedMapChipIndex = x + y * MapManager.X_SIZE + z * MapManager.X_SIZE * MapManager.Y_SIZE;
        }

        /// <summary>削除する</summary>
        public static void Remove(int number, int x, int y, int z, Main main, bool isMove = false) {
            
            //範囲外なら何も起こさない
            if (x < 0 || x >= MapManager.X_SIZE) return;
            if (y < 0 || y >= MapManager.Y_SIZE) return;
            if (z < 0 || z >= MapManager.Z_SIZE) return;

            int mmi = MapManager.INDEX_MIRROR_START + (number - 38);

            //設置されていなければ何も起こさない
            if (MapManager.objTypes[mmi] == MapManager.OBJ_TYPE_NONE) return;
            
            int x2 = (int)MapManager.xs[mmi];
            int y2 = (int)MapManager.ys[mmi];
            int z2 = (int)MapManager.zs[mmi];

            //存在してなければ何もおこさない
            if (x < x2 || x2 + WIDTH <= x) return;
            if (y < y2 || y2 + WIDTH <= y) return;
            if (z < z2 || z2 + WIDTH_Z <= z) return;

            // The given point, which may be above the stored origin, is what gets passed to
            // RemoveMapObject.
            main.RemoveMapObject(x, y, z);
            MapManager.objTypes[mmi] = MapManager.OBJ_TYPE_NONE; /* 0だとnoneと扱われている */
        }

        /// <summary>鏡の反転表示にする</summary>
        public static void DispMirror(int x, int y, int z) {
            
            for (int i = 0; i < 4; i++) {
                int mmi = MapManager.INDEX_MIRROR_START + i;
                // Unlike isExist, this matches only the exact stored origin, not the upper z
                // cells.
                if (MapManager.objTypes[mmi] != MapManager.OBJ_TYPE_NONE &&
                    MapManager.xs[mmi] == x &&
                    MapManager.ys[mmi] == y &&
                    MapManager.zs[mmi] == z) {
                    
                    int mci = x + y * MapManager.X_SIZE + z * MapManager.X_SIZE * MapManager.Y_SIZE;
                    MapChip mc = main.mapChips[mci];
                    if (mc == null || mc.mo == null) return;
                    //すでに反転している場合は何もしない
                    if (mc.mo.direction >= 2) return;
                    //未反転の場合反転方向に動かす
                    int mirrorDirection = mc.mo.direction + 2;
                    string key = mc.mo.type + "_" + mc.mo.number + "_" + mirrorDirection;
                    mc.mo = MapObjects.mapObjects[key];
                    string dispKey = mc.mo.type + "_" + mc.mo.number + "_" + mc.mo.direction + "_0_0_0_0";
                    ChangeSprite(mc.go, main.mapSprites[dispKey]);
                    // Only the first mirror found at this origin is handled.
                    return;
                }
            }
        }

        /// <summary>全ての鏡を反転していない状態にする</summary>
        public static void EraseAllMirror() {

            for (int i = 0; i < 4; i++) {
                int mmi = MapManager.INDEX_MIRROR_START + i;
                if (MapManager.objTypes[mmi] != MapManager.OBJ_TYPE_NONE) {
                    // Each occupied slot is visited, and only flipped chips, with direction 2 or
                    // 3, are turned back by subtracting 2.
                    int mci = (int)(MapManager.xs[mmi] + MapManager.ys[mmi] * MapManager.X_SIZE + MapManager.zs[mmi] * MapManager.X_SIZE * MapManager.Y_SIZE);
                    MapChip mc = main.mapChips[mci];
                    if (mc != null && mc.mo != null) {
                        //反転していない場合は何もしない
                        if (mc.mo.direction <= 1) continue;
                        //反転している場合鏡の置かれた方向に動かす
                        int mirrorDirection = mc.mo.direction - 2;
                        string key = mc.mo.type + "_" + mc.mo.number + "_" + mirrorDirection;
                        mc.mo = MapObjects.mapObjects[key];
                        string dispKey = mc.mo.type + "_" + mc.mo.number + "_" + mc.mo.direction + "_0_0_0_0";
                        ChangeSprite(mc.go, main.mapSprites[dispKey]);
                    }
                }
            }
        }

        /// <summary>スプライトのチェンジ</summary>
        public static void ChangeSprite(GameObject go, Sprite sprite) {
            go.GetComponent<SpriteRenderer>().sprite = sprite;
        }

        /// <summary>指定した座標の上に水神鏡が設置されているか？</summary>
        public static bool isExist(int x, int y, int z, bool isMirror = false) {
            
            for (int i = 0; i < 4; i++) {
                int mmi = MapManager.INDEX_MIRROR_START + i;
                if (MapManager.objTypes[mmi] != MapManager.OBJ_TYPE_NONE &&
                    MapManager.xs[mmi] == x &&
                    MapManager.ys[mmi] == y &&
                    MapManager.zs[mmi] <= z && z < MapManager.zs[mmi] + WIDTH_Z) {

                    // With isMirror set, the covering mirror must be flipped. An unflipped match
                    // does not end the search, so another mirror covering the same cell can still
                    // return true.
                    if (isMirror) {
                        int mci = (int)(MapManager.xs[mmi] + MapManager.ys[mmi] * MapManager.X_SIZE + MapManager.zs[mmi] * MapManager.X_SIZE * MapManager.Y_SIZE);
                        MapChip mc = main.mapChips[mci];
                        if (mc != null && mc.mo != null && mc.mo.direction >= 2) return true;
                    } else {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>指定した座標の鏡の向き</summary>
        public static int GetMirrorDirection(int x, int y, int z) {

            for (int i = 0; i < 4; i++) {
                int mmi = MapManager.INDEX_MIRROR_START + i;
                if (MapManager.objTypes[mmi] != MapManager.OBJ_TYPE_NONE &&
                    MapManager.xs[mmi] == x &&
                    MapManager.ys[mmi] == y &&
                    MapManager.zs[mmi] <= z && z < MapManager.zs[mmi] + WIDTH_Z) {

                    int mci = (int)(MapManager.xs[mmi] + MapManager.ys[mmi] * MapManager.X_SIZE + MapManager.zs[mmi] * MapManager.X_SIZE * MapManager.Y_SIZE);
                    MapChip mc = main.mapChips[mci];
                    // Returns the first covering mirror's direction. With no mirror the result is
                    // 0, the same value an unflipped mirror facing direction 0 gives.
                    if (mc != null && mc.mo != null) return mc.mo.direction;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Maps a direction through a mirror direction. A mirrorDirection of 0 or 1 leaves it
        /// unchanged, 2 swaps 0 with 3 and 1 with 2, and any other value swaps 0 with 1 and 2 with
        /// 3. For example, direction 1 with mirrorDirection 2 gives 2, and direction 2 with
        /// mirrorDirection 3 gives 3.
        /// </summary>
        public static int GetBestDirection(int direction, int mirrorDirection) {

            if (mirrorDirection == 0) return direction;
            if (mirrorDirection == 1) return direction;
            if (mirrorDirection == 2) {
                if (direction == 0) return 3;
                if (direction == 1) return 2;
                if (direction == 2) return 1;
                return 0;
            }
            if (direction == 0) return 1;
            if (direction == 1) return 0;
            if (direction == 2) return 3;
            return 2;
        }
    }
    
}
