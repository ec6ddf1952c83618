/*
 * Keeps every live character in one static dictionary, and all creation, per-frame updates,
 * pausing, lookup and removal go through it. Set builds a character and gives it an action chosen
 * by its number. InitChara then registers the character's animation target with AnimationManager
 * and adds the character here, assigning its key ci. Map objects (oi >= 0) mirror their position
 * into MapManager's arrays and are deleted at once. Other characters are only switched to
 * ACTION_DELETED and stay in the dictionary, so the position and type lookups skip that action.
 * Removals found while looping over the dictionary are collected first and carried out after the
 * loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanreBex
{
    public sealed class CharacterManager
    {
        #region 定数

        /// <summary>
        /// Values stored in Character.charaType; Set assigns TYPE_STAFF, TYPE_WORSHIPER or
        /// TYPE_ENEMY depending on the character number.
        /// </summary>
        public const int TYPE_STAFF = 0;
        public const int TYPE_WORSHIPER = 1;
        public const int TYPE_ENEMY = 2;
        public const int TYPE_BEAST = 3;
        public const int TYPE_OVERLAP = 4;

        // アニメーションの最初のコマ、キャラクターの表示レイヤー (Action._SetPos の既定値)
        public const int ANIM_STOP = 0;
        /// <summary>
        /// Also the layer MoveAll passes to Main.GameToWorld when it recomputes a character's world
        /// position.
        /// </summary>
        public const int LAYER_CHARACTER_PLACE = 6;

        #endregion

        #region メンバー変数

        /// <summary>
        /// All registered characters, keyed by their ci; lookups that return one character give the
        /// first match in the dictionary's enumeration order.
        /// </summary>
        public static Dictionary<int, Character> characters = new Dictionary<int, Character>();
        /// <summary>
        /// Next key to hand out; it only increases, so keys of deleted characters are not reused
        /// until DeleteAll resets it to 0.
        /// </summary>
        public static int charactersIndex = 0;

        #endregion

        #region メンバー関数

        /// <summary>
        /// キャラクター追加
        /// </summary>
        public static void AddCharacter(Character c)
        {
            // Dictionary.Add throws on a duplicate key, which the ever-increasing charactersIndex
            // avoids; ci is kept so DeleteCharacter can later remove the entry by key.
            characters.Add(charactersIndex, c);
            c.ci = charactersIndex;
            charactersIndex++;
        }

        /// <summary>
        /// キャラクター削除
        /// </summary>
        public static void DeleteCharacter(Character c)
        {
            // 全キャラクター検索
            foreach (var chara in characters.Values)
            {
                // Every action of every character that refers to a staff with the same number as c
                // is cleared, so no action keeps pointing at the deleted character.
                for (var i = 0; i < chara.actions.Length; i++)
                {
                    var a = chara.actions[i];
                    if (a == null) continue;

                    // スタッフ割当解除
                    if (a.staff != null && a.staff.number == c.number)
                    {
                        a.staff = null;
                    }
                }
            }

            // アニメーションターゲットを消す
            AnimationManager.DeleteAnimationTarget(c.at.ati);
            // Cleared only after DeleteAnimationTarget has read c.at.ati; c.at must be non-null on
            // entry, which InitChara ensures.
            c.at = null;
            // ゲームオブジェクトを消す
            UnityEngine.Object.Destroy(c.go);
            c.go = null;
            c.actions = null; // 不要っぽそう
            c.eventMapIndexs = null; // 不要っぽそう
            // Removed by key last; no caller may be enumerating characters at this moment, because
            // changing a Dictionary during foreach throws, which is why Update and RemoveByPos
            // collect their targets first.
            characters.Remove(c.ci);
        }

        /// <summary>
        /// キャラクター削除
        /// </summary>
        public static void DeleteAll()
        {
            // Tears down each animation target and game object as DeleteCharacter does, but leaves
            // staff links alone because the whole dictionary is emptied afterwards.
            foreach (var chara in characters.Values)
            {
                // アニメーションターゲットを消す
                AnimationManager.DeleteAnimationTarget(chara.at.ati);
                chara.at = null;
                // ゲームオブジェクトを消す
                UnityEngine.Object.Destroy(chara.go);
                chara.go = null;
                chara.actions = null; // 不要っぽそう
                chara.eventMapIndexs = null; // 不要っぽそう
            }
            characters.Clear();
            // Restarting keys at 0 is only sound because Clear has just emptied the dictionary.
            charactersIndex = 0;
        }

        /// <summary>
        /// キャラクター移動
        /// </summary>
        public static void MoveAll(int x, int y, int z)
        {
            foreach (var chara in characters.Values)
            {
                // The map-cell offset is converted to game units and added, so MoveAll(1, 0, 0)
                // shifts every character by one cell along x.
                chara.gamePos += Main.MapToGame(x, y, z);
                chara.go.transform.position = Main.GameToWorld(chara.gamePos.x, chara.gamePos.y, chara.gamePos.z, CharacterManager.LAYER_CHARACTER_PLACE, 0);
                // Only map objects have oi >= 0; their copies in MapManager.xs, ys and zs are kept
                // equal to gamePos.
                if (chara.oi >= 0)
                {
                    MapManager.xs[chara.oi] = chara.gamePos.x;
                    MapManager.ys[chara.oi] = chara.gamePos.y;
                    MapManager.zs[chara.oi] = chara.gamePos.z;
                }
            }
        }

        /// <summary>
        /// キャラクター更新
        /// </summary>
        public static void UpdateCharacter(Character c, float dtime, Main main)
        {
            // A stopped character skips its action for this frame; Stop and Start toggle the flag.
            if (c.isStop) return;
            c.action(dtime, main);
        }

        /// <summary>
        /// キャラクター更新
        /// </summary>
        public static void Update(float dtime, Main main)
        {
            // Numbers to remove are collected and handled after the loop, because RemoveByNumber
            // can reach DeleteCharacter, which removes from characters and would break the running
            // foreach.
            List<int> ns = new List<int>();
            foreach (var chara in characters.Values)
            {
                UpdateCharacter(chara, dtime, main);

                // スタッフが消えたら消す
                if (chara.charaType == CharacterManager.TYPE_STAFF && chara.actionType == Action.ACTION_DELETED &&
                    !BattleManager.isDeletedStaff(chara))
                {
                    // Queued only for staff whose action is ACTION_DELETED and for which
                    // BattleManager.isDeletedStaff returns false.
                    ns.Add(chara.number);
                }
            }
            // 削除予定キャラクターを消す
            if (ns.Count > 0)
            {
                for (int i = 0; i < ns.Count; i++)
                {
                    // Each call removes at most one character: the first with that number in
                    // enumeration order.
                    CharacterManager.RemoveByNumber(ns[i]);
                }
            }
        }

        /// <summary>
        /// キャラクター全キャラクター停止
        /// </summary>
        public static void Stop()
        {
            foreach (var c in characters.Values)
            {
                Stop(c);
            }
        }

        /// <summary>
        /// キャラクター停止
        /// </summary>
        public static void Stop(Character c)
        {
            // Pauses both the action loop in UpdateCharacter and the animation target; c.at must
            // already exist, so this may only follow InitChara.
            c.isStop = true;
            c.at.isStop = true;
        }

        /// <summary>
        /// キャラクター全キャラクター再開
        /// </summary>
        public static void Start()
        {
            foreach (var c in characters.Values)
            {
                Start(c);
            }
        }

        /// <summary>
        /// キャラクター再開
        /// </summary>
        public static void Start(Character c)
        {
            // Clears both pause flags that Stop sets.
            c.isStop = false;
            c.at.isStop = false;
        }

        /// <summary>
        /// キャラクター初期化
        /// </summary>
        public static void InitChara(Character c)
        {
            // アニメーションターゲット初期化
            c.at = new AnimationTarget();
            // The animation target shares the character's game object, and its key is built from
            // number, actionType and direction, so the action must be set before this call, as Set
            // does.
            c.at.go = c.go;
            c.at.animKey = AnimationManager.getAnimationKey(c.number, c.actionType, c.direction);

            // アニメーションターゲットをアニメーションマネージャーに追加
            AnimationManager.AddAnimationTarget(c.at);

            // キャラクターをキャラクターマネージャーに追加
            CharacterManager.AddCharacter(c);
        }

        /// <summary>
        /// キャラクター取り除く
        /// </summary>
        public static void Remove(Character chara)
        {
            // A null argument is ignored.
            if (chara == null) return;

            // Map objects free their map slot and are deleted immediately; other characters get
            // ACTION_DELETED with a float.MaxValue duration, are shown on the first animation
            // frame, and stay in the dictionary, where the lookups skip them.
            if (chara.oi >= 0)
            {
                // 削除
                MapManager.objTypes[chara.oi] = MapManager.OBJ_TYPE_NONE;
                DeleteCharacter(chara);
            }
            else
            {
                // キャラクターの場合
                Action.Set(chara, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3(), 0f, -1, null, null, 0, 0, null, 0);
                Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);
            }
        }

        /// <summary>
        /// キャラクター取り除く(指定された場所に存在しているキャラクターを消す)
        /// </summary>
        public static void RemoveByPos(int x, int y, int z)
        {
            // 範囲外に出ていた場合
            if (x < 0 || x >= MapManager.X_SIZE || y < 0 || y >= MapManager.Y_SIZE || z < 0 || z >= MapManager.Z_SIZE) return;

            Vector3 mPos;
            // Game positions are converted back to map cells and compared with the requested cell;
            // every match, already deleted ones included, is collected first because Remove may
            // delete from characters.
            var delList = new List<Character>();
            foreach (var chara in characters.Values)
            {
                mPos = Main.GameToMap(chara.gamePos.x, chara.gamePos.y, chara.gamePos.z);
                if (mPos.x == x && mPos.y == y && mPos.z == z)
                {
                    delList.Add(chara);
                    continue;
                }
            }
            for (int i = 0; i < delList.Count; i++)
            {
                CharacterManager.Remove(delList[i]);
            }
        }

        /// <summary>
        /// キャラクター取り除く(指定された番号のキャラクターを消す)
        /// </summary>
        public static int RemoveByNumber(int number)
        {
            // Returns the removed character's map object index; -1 means no character has the
            // number or the one found is not a map object. Set uses this to reuse the freed map
            // slot.
            Character delChara = null;
            int oi = -1;

            foreach (var chara in characters.Values)
            {
                if (chara.number == number)
                {
                    delChara = chara;
                    // Only the first match is removed.
                    break;
                }
            }

            //キャラクター取り除く
            if (delChara != null)
            {
                oi = delChara.oi;
                CharacterManager.Remove(delChara);
            }

            return oi;
        }

        /// <summary>
        /// キャラクター存在チェック
        /// </summary>
        public static bool isExist(int x, int y, int z)
        {
            Vector3 mPos;
            foreach (var chara in characters.Values)
            {
                // Characters already marked ACTION_DELETED count as absent.
                if (chara.actionType == Action.ACTION_DELETED)
                    continue;

                mPos = Main.GameToMap(chara.gamePos.x, chara.gamePos.y, chara.gamePos.z);
                if (mPos.x == x && mPos.y == y && mPos.z == z)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 生きてるエネミー取り出し
        /// </summary>
        public static Character GetEnemy(int x, int y, int z)
        {
            Vector3 mPos;
            foreach (var chara in characters.Values)
            {
                // Only living enemies count; non-enemies and characters marked ACTION_DELETED are
                // skipped.
                if (chara.charaType != TYPE_ENEMY) continue;
                if (chara.actionType == Action.ACTION_DELETED) continue;

                mPos = Main.GameToMap(chara.gamePos.x, chara.gamePos.y, chara.gamePos.z);
                if (mPos.x == x && mPos.y == y && mPos.z == z)
                    return chara;
            }
            return null;
        }

        /// <summary>
        /// 生きてるエネミー取り出し
        /// </summary>
        public static Character GetAliveEnemy()
        {
            // First living enemy in enumeration order, or null when none remains.
            foreach (var chara in characters.Values)
            {
                if (chara.charaType != TYPE_ENEMY) continue;
                if (chara.actionType == Action.ACTION_DELETED) continue;

                return chara;
            }
            return null;
        }

        /// <summary>
        /// スタッフ取り出し
        /// </summary>
        public static Character GetStaff(int x, int y, int z, Main main, double cTime = 0d, Character chara = null)
        {
            // Returns the first staff at the map cell that is not chara (matched by number), is
            // not being deleted and, when cTime > 0, has passed its cooldown; otherwise returns
            // null.
            Vector3 mPos;
            foreach (var c in characters.Values)
            {
                // 比較対象のキャラクターと存在するキャラクターが一致したら飛ばす
                if (chara != null && chara.number == c.number) continue;
                // スタッフじゃない場合は飛ばす
                if (c.charaType != TYPE_STAFF) continue;
                // スタッフが消える予定だったら飛ばす
                if (c.actionType == Action.ACTION_DELETED) continue;

                mPos = Main.GameToMap(c.gamePos.x, c.gamePos.y, c.gamePos.z);
                if (mPos.x == x && mPos.y == y && mPos.z == z)
                {
                    // Cooldown example: with cTime 2, ssTime 10 and preSsTime 9, 10 - 9 = 1 < 2,
                    // so this staff is passed over and the search goes on; a cTime of 0 turns the
                    // check off.
                    if (cTime > 0f && main.ssTime - c.preSsTime < cTime)
                    {
                        // cTimeで指定したクールタイムを超える時間が経っていないので通点不可
                    }
                    else
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// スタッフ全て取得
        /// </summary>
        public static List<Character> GetStaffs()
        {
            // A new list is built on each call, so callers may change it without touching the
            // dictionary.
            List<Character> rt = new List<Character>();
            foreach (var c in characters.Values)
            {
                // スタッフじゃない場合は飛ばす
                if (c.charaType != TYPE_STAFF) continue;
                // スタッフが消える予定だったら飛ばす
                if (c.actionType == Action.ACTION_DELETED) continue;

                rt.Add(c);
            }
            return rt;
        }

        /// <summary>
        /// キャラクター番号取得
        /// </summary>
        public static Character GetChara(int number)
        {
            // Unlike the position lookups, this does not skip characters marked ACTION_DELETED.
            foreach (var chara in characters.Values)
            {
                if (chara.number == number)
                    return chara;
            }
            return null;
        }

        /// <summary>
        /// 置く
        /// </summary>
        public static void Set(int x, int y, int z, int number, int direction, Main main)
        {
            // 範囲外に出ていた場合
            if (x < 0 || x >= MapManager.X_SIZE || y < 0 || y >= MapManager.Y_SIZE || z < 0 || z >= MapManager.Z_SIZE) return;

            // New characters start with oi -1, meaning they are not map objects; only the staff
            // branch below gives them a map slot.
            Character chara = new Character(Main.MapToGame(x, y, z), main.coPrefab, number, -1, 0, 0, 0d);

            // The four worshiper numbers walk and the two enemy numbers creep, each toward a
            // RouteManager.TYPE_SHRINE route; any other number becomes a staff or obstacle map
            // object.
            if (number == WorshiperManager.NUMBER_SAMURAI) // 参拝者
            {
                chara.charaType = CharacterManager.TYPE_WORSHIPER;
                Action.Set(chara, Action.ACTION_WALK, direction, 0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_WALK, RouteManager.TYPE_SHRINE);
            }
            else if (number == WorshiperManager.NUMBER_MACHIMUSUME) // 参拝者
            {
                chara.charaType = CharacterManager.TYPE_WORSHIPER;
                Action.Set(chara, Action.ACTION_WALK, direction, 0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_WALK, RouteManager.TYPE_SHRINE);
            }
            else if (number == WorshiperManager.NUMBER_YUJYO) // 参拝者
            {
                chara.charaType = CharacterManager.TYPE_WORSHIPER;
                Action.Set(chara, Action.ACTION_WALK, direction, 0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_WALK, RouteManager.TYPE_SHRINE);
            }
            else if (number == WorshiperManager.NUMBER_SHONIN) // 参拝者
            {
                chara.charaType = CharacterManager.TYPE_WORSHIPER;
                Action.Set(chara, Action.ACTION_WALK, direction, 0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_WALK, RouteManager.TYPE_SHRINE);
            }
            else if (number == BattleManager.NUMBER_NORMAL_ENEMY) // エネミー
            {
                chara.charaType = CharacterManager.TYPE_ENEMY;
                Action.Set(chara, Action.ACTION_CREEP, direction, 0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_CREEP, RouteManager.TYPE_SHRINE);
            }
            else if (number == BattleManager.NUMBER_BOSS_ENEMY) // エネミー
            {
                chara.charaType = CharacterManager.TYPE_ENEMY;
                Action.Set(chara, Action.ACTION_CREEP, direction, 0f, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_CREEP, RouteManager.TYPE_SHRINE);
            }
            else
            {
                // スタッフ or 邪魔物
                int oi = CharacterManager.RemoveByNumber(number);    //同じキャラクターを削除するとindexを返す
                // A previous character with the same number was removed and its slot returned; -1
                // means no such map object existed, so a free slot is taken instead.
                if (oi == -1)
                {
                    //消したキャラクターがいなかったらindexを取得  
                    oi = MapManager.GetEmptyObjIndex();
                }

                chara.oi = oi;
                chara.charaType = CharacterManager.TYPE_STAFF;
                chara.detailNo = StaffManager.GetStaffNumber(number);
                // Starting preSsTime at the current ssTime puts the new staff into the GetStaff
                // cooldown at once.
                chara.preSsTime = main.ssTime;

                // In the SetObjData call below, the (byte) casts keep only the low 8 bits, so
                // number and direction must lie in 0–255 to be stored unchanged.
                Action.Set(chara, Action.ACTION_UNIQUE_LOOP, direction, Action.DEFAULT_SPEED, new Vector3(), 0f, -1); // 通常行動ポイント = 6f

                //マップデータ更新
                MapManager.SetObjData(oi, 5, (byte)chara.number, (byte)direction, x, y, z);
            }

            // 予約アクション = 止まる
            Action.Reserve(-1, chara, Action.ACTION_STOP, 0, float.MaxValue, new Vector3(), 0f, -1);

            //キャラクター初期化
            InitChara(chara);

            // Every placed character starts paused and runs only after Start. The selected map
            // chip then becomes the flattened cell index x + y*X_SIZE + z*X_SIZE*Y_SIZE; for
            // example, (2, 3, 1) with X_SIZE and Y_SIZE of 16 gives 2 + 48 + 256 = 306.
            Stop(chara);

            //選択マップチップ = 置いた位置
            main.selectedMapChipIndex = x + (y * MapManager.X_SIZE) + (z * (MapManager.X_SIZE * MapManager.Y_SIZE));
        }

        /// <summary>
        /// キャラクター色変更
        /// </summary>
        public static void ChangeCharaColor(Character c, float r, float g, float b) 
        {
            // Tints the sprite with alpha forced to 1. If the object has exactly one child, that
            // child's sprite is tinted too; with no children or several, only the root changes.
            var go = c.at.go;
            go.GetComponent<SpriteRenderer>().color = new Color(r, g, b, 1f);
            Transform t1 = go.transform;
            if (t1.childCount == 1) 
            {
                t1.GetChild(0).gameObject.GetComponent<SpriteRenderer>().color = new Color(r, g, b, 1f);
            }
        }

        #endregion
    }
}
