namespace LanreBex {
    /// <summary>水マネージャー</summary>
    public static class WaterManager {
        /// <summary>Whether water covers the cell; no water runs yet, so never.</summary>
        public static bool isWater(int x, int y, int z) {
            return false;
        }
    }
}
