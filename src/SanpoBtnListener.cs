/*
 * Handles taps on the stroll button for a selected staff character. If the character has drifted
 * from its stored placement, it is put back there and no stroll starts. Otherwise the character's
 * map cell is looked up in the TYPE_SANPO route field; if the stroll route does not reach that
 * cell, a message is shown. The stroll itself is a chain of Action.Set and Action.Reserve calls
 * that the action system plays in order. A priest with the together skill first runs to a partner
 * found by SanpoManager and strolls with them; any other staff member, or a priest with no
 * partner, strolls alone.
 */
using UnityEngine;
using KanKikuchi.AudioManager;
using UnityEngine.EventSystems;
using System;
using UniRx.Async;

namespace LanreBex
{
    public sealed class SanpoBtnListener : MonoBehaviour, IPointerClickHandler
    {
        public static Main main;
        //init 
        public static void Init(Main main)
        {
            SanpoBtnListener.main = main;
        }

        /// <summary>
        /// クリック検知
        /// </summary>
        public async void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("散歩ボタン押下");
            SEManager.Instance.Play(Main.seKeys[1]);

            // Only a tapped staff character can stroll; other taps end silently.
            TapObjectInfo toi = main.tapObjectInfo;
            if (toi == null)
            {
                return;
            }
            Character chara = toi.chara;
            if (chara == null)
            {
                return;
            }
            if (chara.charaType != CharacterManager.TYPE_STAFF)
            {
                return;
            }

            //ずれてたら引き戻す
            float x = MapManager.xs[chara.oi];
            float y = MapManager.ys[chara.oi];
            float z = MapManager.zs[chara.oi];
            // A character whose game position differs from its stored placement in the MapManager
            // arrays is treated as already out. It is moved back, turned to its stored facing,
            // given an indefinite stop, and the centre panel is closed.
            if (chara.gamePos.x != x || chara.gamePos.y != y || chara.gamePos.z != z)
            {
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_RETURN_FROM_SANPO), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                Action._SetPos(chara, x, y, z);
                Action.Set(
                    chara, Action.ACTION_UNIQUE_LOOP,
                    MapManager.objDirections[chara.oi],     //direction
                    Action.DEFAULT_SPEED
                    );
                Action.Reserve(                                         //ランダム移動
                    -1, chara, Action.ACTION_STOP, 0, float.MaxValue
                    );
                Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);
                // The centre panel is ended unless its state is UI_STATE_STOP.
                if (UiManager.GetState(UiManager.TYPE_CENTER_PARTS) != UiManager.UI_STATE_STOP)
                {
                    UiManager.EndParts(UiManager.TYPE_CENTER_PARTS);
                }
                return;
            }

            int occupation = chara.detailNo;

            // The route field is indexed by map cells, so the game position is converted before
            // the lookup.
            Vector3 mapPos = Main.GameToMap(chara.gamePos.x, chara.gamePos.y, chara.gamePos.z);

            //行き先がなかったら
            byte routeDirection = SanpoManager.GetRouteDirection((int)mapPos.x, (int)mapPos.y, (int)mapPos.z);
            // NONE means the flood from the stroll goal never reached this cell, so there is no
            // path to follow.
            if (routeDirection == RouteManager.NONE)
            {
                MessageWindow.Disp(
                    TextManager.Get(TextManager.INDEX_CANT_START_SANPO),
                    TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn
                    );
                return;
            }

            // The current facing is kept so that the solo chain can turn back to it after the
            // walk.
            int direction = chara.direction;
            int actionType;
            float speed;

            // A together walk needs all three conditions: the character is a priest, the skill is
            // unlocked, and a partner is available.
            if (occupation == StaffManager.STAFF_NUMBER_KANNUSHI && StaffManager.isSkillUnlocked(occupation, SkillMaster.NUMBER_SANPO_TOGETHER))
            { //神主の場合
                Character togetherChara = SanpoManager.GetTogetherChara();
                if (togetherChara != null) //その横にいる人もいたら
                { //一緒に歩く
                    // The TYPE_FREE route is rebuilt to end on the cell in front of the partner.
                    // The first action follows it to meet them.
                    SanpoManager.SetRouteTogether(togetherChara);
                    chara.togetherType = 1;
                    // GetMoveTo gives a random value from 8 to 12.
                    chara.moveTo = SanpoManager.GetMoveTo();
                    actionType = Action.ACTION_RUN;
                    speed = Action.SPEED_CHARA_RUN;
                    Action.Set(chara, actionType, routeDirection, 0, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), speed, RouteManager.TYPE_FREE);
                    // The together chain runs: to the partner, then the together action at the
                    // goal facing, then a 1.5 pause, then the stroll route, then a unique action,
                    // then a run in a random direction.
                    Action.Reserve(-1, chara, Action.ACTION_TOGETHER, RouteManager.goals[RouteManager.TYPE_FREE].direction, 1.5f, Main.GameToMap(togetherChara.gamePos));
                    Action.Reserve(-1, chara, Action.ACTION_UNIQUE, RouteManager.goals[RouteManager.TYPE_FREE].direction, 1.5f);
                    Action.Reserve(-1, chara, actionType, routeDirection, 0, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), speed, RouteManager.TYPE_SANPO);
                    Action.Reserve(-1, chara, Action.ACTION_UNIQUE, -1, Action.DEFAULT_SPEED);
                    Action.Reserve(-1, chara, actionType, UnityEngine.Random.Range(0, 4), 0, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), speed);
                    Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);
                    if (UiManager.GetState(UiManager.TYPE_CENTER_PARTS) != UiManager.UI_STATE_STOP)
                    {
                        UiManager.EndParts(UiManager.TYPE_CENTER_PARTS);
                    }
                    return;
                }
            }

            //神主以外、もしくは神主でもその横にいる人がいない場合は単独で歩く

            chara.togetherType = 0;
            // Solo strollers walk at walk speed unless they are the priest.
            actionType = Action.ACTION_WALK;
            speed = Action.SPEED_CHARA_WALK;
            if (occupation == StaffManager.STAFF_NUMBER_KANNUSHI)
            {
                // The priest runs (ACTION_RUN at the run speed) even when strolling alone.
                actionType = Action.ACTION_RUN;
                speed = Action.SPEED_CHARA_RUN;
            }
            // The solo chain follows the stroll route, then faces the facing saved earlier, then
            // moves off in a random direction from 0 to 3 (Random.Range excludes the upper bound).
            Action.Set(chara, actionType, routeDirection, 0, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), speed, RouteManager.TYPE_SANPO);
            Action.Reserve(-1, chara, Action.ACTION_UNIQUE, direction, Action.DEFAULT_SPEED);
            Action.Reserve(-1, chara, actionType, UnityEngine.Random.Range(0, 4), 0, new Vector3(Action.ANY_POS, Action.ANY_POS, -1), speed);
            Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);
            if (UiManager.GetState(UiManager.TYPE_CENTER_PARTS) != UiManager.UI_STATE_STOP)
            {
                UiManager.EndParts(UiManager.TYPE_CENTER_PARTS);
            }
        }
    }
}
