namespace LanreBex {
    /// <summary>水マネージャー</summary>
    /// <remarks>
    /// Each water source (6_2_d) lets a stream run from the cell in front of it, in its direction
    /// d, along its layer: through mirrors, which light up (DispMirror) and turn it
    /// (GetBestDirection), until a solid chip, the map edge or water already there stops it.
    /// Water is computed when it is turned on and stays until it is turned off; it is not saved.
    /// </remarks>
    public static class WaterManager {
        //--------定数
        /// <summary>Steps by direction: 0 -x, 1 -y, 2 +x, 3 +y (as Action's walkers).</summary>
        static readonly int[] dxs = { -1, 0, 1, 0 };
        static readonly int[] dys = { 0, -1, 0, 1 };

        //--------変数
        /// <summary>流れている</summary>
        public static bool isOn = false;
        /// <summary>One Water per covered cell (mci); null = dry.</summary>
        public static Water[] waters = new Water[MapManager.CHIP_NUM];

        //--------メソッド
        /// <summary>Whether water covers the cell.</summary>
        public static bool isWater(int x, int y, int z) {
            if (x < 0 || MapManager.X_SIZE <= x || y < 0 || MapManager.Y_SIZE <= y || z < 0 || MapManager.Z_SIZE <= z) {
                return false;
            }
            return waters[x + y * MapManager.X_SIZE + z * MapManager.X_SIZE * MapManager.Y_SIZE] != null;
        }

        /// <summary>
        /// Turns the water on (every source runs) or off (dry, mirrors back), then rebuilds the
        /// routes, which keep out of water. Returns whether it is on.
        /// </summary>
        public static bool ChangeState() {
            if (isOn) {
                Clear();
                SuijinkyoManager.EraseAllMirror();
            } else {
                isOn = true;
                for (int z = 0; z < MapManager.Z_SIZE; z++) {
                    for (int y = 0; y < MapManager.Y_SIZE; y++) {
                        for (int x = 0; x < MapManager.X_SIZE; x++) {
                            var mc = MapManager.GetMapChip(x, y, z);
                            if (mc != null && mc.mo != null && mc.mo.isWaterSrc()) {
                                Run(x, y, z, mc.mo.direction);
                            }
                        }
                    }
                }
            }
            MapManager.SetRoutes();
            return isOn;
        }

        /// <summary>One stream from the source at x, y, z.</summary>
        static void Run(int x, int y, int z, int direction) {
            while (true) {
                x += dxs[direction];
                y += dys[direction];
                if (x < 0 || MapManager.X_SIZE <= x || y < 0 || MapManager.Y_SIZE <= y) {
                    return;
                }
                int mci = x + y * MapManager.X_SIZE + z * MapManager.X_SIZE * MapManager.Y_SIZE;
                // 水に合流する
                if (waters[mci] != null) {
                    return;
                }
                var mc = MapManager.GetMapChip(x, y, z);
                if (SuijinkyoManager.isExist(x, y, z)) {
                    // 鏡で曲がる (the mirror's chip is at its lowest cell)
                    SuijinkyoManager.DispMirror(x, y, z - mc.cz);
                    direction = SuijinkyoManager.GetBestDirection(direction, SuijinkyoManager.GetMirrorDirection(x, y, z));
                } else if (MapManager.isCollision(mc)) {
                    return;
                }
                waters[mci] = new Water();
                waters[mci].direction = (sbyte)direction;
            }
        }

        /// <summary>水を止める</summary>
        public static void Clear() {
            isOn = false;
            for (int i = 0; i < waters.Length; i++) {
                if (waters[i] != null) {
                    waters[i].Clear();
                    waters[i] = null;
                }
            }
        }
    }
}
