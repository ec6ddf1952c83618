/*
 * Runs a pool of four worshiper characters that arrive one at a time: each one walks in from the
 * entrance to the shrine, then along the enter route, and finally back into the deleted state,
 * where it waits for reuse. Spawning waits until every worshiper is deleted, then counts down
 * ENTRY_WAIT seconds, cycling through the pool in order.
 */
using UniRx.Async;
using UnityEngine;

namespace LanreBex
{
    public sealed class WorshiperManager
    {
        public const int WORSHIPER_NUM = 4;
        public const int NUMBER_WORSHIPER = 13;
        public const int NUMBER_SAMURAI = 13;
        public const int NUMBER_MACHIMUSUME = 14;
        public const int NUMBER_YUJYO = 15;
        public const int NUMBER_SHONIN = 16;
        /// <summary>
        /// Pool index i uses sprite number charaNumbers[i].
        /// </summary>
        public static int[] charaNumbers = { NUMBER_MACHIMUSUME, NUMBER_SAMURAI, NUMBER_SHONIN, NUMBER_YUJYO };	//立ち絵番号

        public static Character[] worshipers = new Character[WORSHIPER_NUM];

        //初期化
        public static void Init(Main main)
        {
            nextIndex = 0;
            for (int i = 0; i < WORSHIPER_NUM; i++)
            {
                // Each character starts deleted and stopped, so Update treats the whole pool as
                // free.
                var c = new Character(new Vector3(0, 0, 0), main.coPrefab, charaNumbers[i], -1, CharacterManager.TYPE_WORSHIPER, i, 0);
                Action.Set(c, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3(0, 0, 0), 0, -1);
                CharacterManager.InitChara(c);
                CharacterManager.Stop(c);

                worshipers[i] = c;
            }
        }

        public static int nextIndex = 0;
        public static float entryWait = 0;
        public static int comingCount = 1;
        public const float ENTRY_WAIT = 2f;

        //更新
        public static void Update(float dtime, Main main)
        {
            //参拝者出現中だったら
            if (MapManager.objTypes[0] == MapManager.OBJ_TYPE_NONE)
            {
                // Nothing spawns while map object slot 0 is of type NONE.
                return;
            }

            //すべて休眠中でなかったら
            int i;
            for (i = 0; i < WORSHIPER_NUM; i++)
            {
                if (worshipers[i].actionType != Action.ACTION_DELETED)
                {
                    break;
                }
            }
            // Any active worshiper blocks spawning, and the countdown below does not run until the
            // last one is deleted.
            if (i != WORSHIPER_NUM)
            {
                return;
            }

            //出現待機だったら
            if (0 <= entryWait)
            {
                // entryWait equals ENTRY_WAIT only on the first countdown frame after a spawn, so
                // comingCount rises once per visit; the initial value 0 lets the first free frame
                // spawn at once.
                if (entryWait == ENTRY_WAIT)
                {
                    comingCount += 1;
                }
                entryWait -= dtime;
            }
            if (0 < entryWait)
            {
                return;
            }

            //レビュー信者だったら
            if (System.DateTime.UtcNow < BaseInfoManager.lastTime)
            {
                // While the clock is before BaseInfoManager.lastTime, spawning is held with
                // entryWait already at or below 0, so it is retried every frame.
                return;
            }

            entryWait = ENTRY_WAIT;

            int index = nextIndex;
            // Round-robin over the pool: 0, 1, 2, 3, 0.
            nextIndex = (nextIndex + 1) % WORSHIPER_NUM;

            Vector3 sPos = Main.MapToGame((int)EnterManager.mapPos.x, (int)EnterManager.mapPos.y, (int)EnterManager.mapPos.z);
            var c = worshipers[index];

            c.clearEventMapIndexs();
            Action._SetPos(c, sPos.x, sPos.y, sPos.z, CharacterManager.LAYER_CHARACTER_PLACE);
            // The queued actions walk to the shrine, then along the enter route, then return the
            // character to the deleted state.
            Action.Set(c, Action.ACTION_WALK, EnterManager.direction, 0, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_WALK, RouteManager.TYPE_SHRINE);
            Action.Reserve(-1, c, Action.ACTION_WALK, -1, 0, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), Action.SPEED_CHARA_WALK, RouteManager.TYPE_ENTER);
            Action.Reserve(-1, c, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3(0, 0, 0), 0, -1);

            Action.ChangeAnim(c, CharacterManager.ANIM_STOP);
            CharacterManager.Start(c);
        }

        //参拝者をすべて消す
        public static void DeleteAll()
        {
            // Puts every active worshiper straight back into the deleted state; entryWait and
            // nextIndex are left unchanged.
            for (int i = 0; i < WORSHIPER_NUM; i++)
            {
                if (worshipers[i].actionType != Action.ACTION_DELETED)
                {
                    var c = worshipers[i];

                    Action.Set(c, Action.ACTION_DELETED, 0, float.MaxValue, new Vector3(0, 0, 0), 0, -1);
                    Action.ChangeAnim(c, CharacterManager.ANIM_STOP);
                }
            }
        }
    }
}
