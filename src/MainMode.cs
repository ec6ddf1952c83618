namespace LanreBex {
    /// <summary>
    /// Main.currentMode values that have a name; 0 normal, 6 edit, 7 storage and Main.BATTLE_MODE
    /// (9) are written as numbers by the callers.
    /// </summary>
    public static class MainMode {
        /// <summary>境内社モード</summary>
        public const int staff = 8;
    }
}
