/*
 * Bundles what a tap hit (a character, a map chip, a map position and intent flags), with defaults
 * meaning nothing was hit and waterSrcIndex -1.
 */
using UnityEngine;

namespace LanreBex {
    /// <summary>タップしたmapChipオブジェクトの情報</summary>
    public sealed class TapObjectInfo {
        /// <summary>町民</summary>
        public Character chara;
        /// <summary>mapChip</summary>
        public MapChip mc;
        /// <summary>画面左上の座標を0とし右下へに向かって増えるmc座標</summary>
        /// <remarks>mc配列外の探索もあるので -1 ずつ x, y, z で考えたほうが良い</remarks>
        public Vector3 mapPos;

        /// <summary>mcの底にある清流north, east, west, southのindex</summary>
        public int waterSrcIndex;

        /// <summary>入店しようとした</summary>
        public bool isEnter;
        /// <summary>参拝しようとした</summary>
        public bool isSanpo;
        /// <summary>コンストラクタ</summary>
        public TapObjectInfo(Character chara = null, MapChip mc = null, Vector3 mapPos = default(Vector3), int waterSrcIndex = -1, bool isEnter = false, bool isSanpo = false) {            
            this.chara = chara;
            this.mc = mc;
            this.mapPos = mapPos;

            this.waterSrcIndex = waterSrcIndex;

            this.isEnter = isEnter;
            this.isSanpo = isSanpo;
        }

        /// <summary>建物途中からタップしても原点(mapPos)を得る mc無しの場合 -1</summary>
        public int GetOriginMci() {

            if (mc == null) return -1;
            // Subtracts the chip's cx, cy and cz from mapPos and linearizes the result as x + y *
            // X_SIZE + z * X_SIZE * Y_SIZE; for example, mapPos (5, 3, 0) with offsets (1, 1, 0)
            // gives 4 + 2 * X_SIZE. Each term is truncated to int separately.
            return (int)(mapPos.x - mc.cx) + (int)((mapPos.y - mc.cy) * MapManager.X_SIZE) + (int)((mapPos.z - mc.cz) * (MapManager.X_SIZE * MapManager.Y_SIZE));
        }
       
    }

}
