namespace LanreBex {
	// アクション実処理用デリゲート
	// arg1: 対象の Character への参照
	// arg2: 経過時間
	// arg3: Mainへの参照
	public delegate void ActionFunc(Character c, float dtime, Main main);
}
