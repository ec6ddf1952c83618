/*
 * Handles taps on the rotate button by turning the selected map object to its next facing within
 * its MapObjectGroup. Each facing is a separate MapObject in mog.mos, indexed by direction. A
 * series of guards (tutorial, selection, water source, stroll route, single facing, no tile,
 * storage put limits) can stop the tap before anything changes. The change is applied in one of
 * three ways: characters get new actions, the gate is turned through EnterManager, and other
 * objects are placed again at their tile. Init must have stored the shared Main first, because
 * every click reads it.
 */
using KanKikuchi.AudioManager;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Async;
using UnityEngine.UI;

namespace LanreBex
{
    public sealed class RollBtnListener : MonoBehaviour, IPointerClickHandler
    {
        public Func<double, Worker, PutBuilding, StaffInfo, UniTask> func;  //実行処理
        public double num;                                      //数字
        public Worker worker;
        public PutBuilding pb;
        public StaffInfo si;

        /// <summary>
        /// This is shared by every instance and is set by Init; OnPointerClick dereferences it
        /// without a null check.
        /// </summary>
        public static Main main;
        //init
        public static void Init(Main main)
        {
            RollBtnListener.main = main;
        }

        /// <summary>
        /// クリック検知
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("ロールボタン 押下");
            SEManager.Instance.Play(Main.seKeys[1]);

            //チュートリアル中の場合
            if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
            {
                // While the tutorial is unfinished, the button only shows a locked message and
                // changes nothing.
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                return;
            }

            if (main.selectedMapObject == null)
            {
                return;
            }
            MapObject mo = main.selectedMapObject;      //元オブジェクト
            MapObjectGroup mog = main.selectedMapObject.mog;

            if (mo.isWaterSrc())    //水源の場合方向を変えることはできない
            {
                return;
            }
            if (mo.isSanpo())    //散歩ルートの場合方向を変えることはできない
            {
                return;
            }

            // The facing moves to the next index and wraps at directionNum. For example, with 4
            // facings, 3 becomes 4 and then wraps to 0.
            int direction = mo.direction + 1;
            if (direction >= mog.directionNum)
            {
                direction = 0;
            }
            // This happens only when directionNum is 1: the next index wraps back to 0, which is
            // the current facing, so there is nothing to rotate to.
            if (direction == mo.direction)
            {
                return;
            }

            if (mo.isSuijinkyo())   //水神社の場合反時計回り
            {
                // Only the low bit is kept, so with four facings 2 becomes 0 and 3 becomes 1. This
                // limits the object to mos[0] and mos[1].
                direction &= 1; //0 or 1
            }
            MapObject newMo = mog.mos[direction];       //次方向オブジェクト

            Debug.Log("selectedMapObject type:" + mo.type + " number:" + mo.number + " direction:" + mo.direction);
            Debug.Log("selectedStorageInfo = " + main.selectedStorageInfo);
            Debug.Log("selectedMapChipIndex = " + main.selectedMapChipIndex);
            // A negative index means no tile is selected. This check comes after newMo is chosen,
            // but nothing has been changed by then.
            if (main.selectedMapChipIndex < 0)  //どのマスも選んでない場合
            {
                return;
            }

            int pbi;
            if (main.selectedStorageInfo != null)   //gridView_storageから選択された場合
            {
                // Items taken from storage with type 3 or 4 count against a per-grade placement
                // cap. When PutCount for that grade is already at its maximum, the rotation is
                // refused.
                if (main.selectedStorageInfo.type == 3 ||
                    main.selectedStorageInfo.type == 4)
                {
                    int grade = Grade.GetGrade(main.selectedStorageInfo.type, main.selectedStorageInfo.number);
                    if (PutCount.counts[grade] >= PutCount.maxNum[grade])
                    {
                        return;
                    }
                }
            }

            //ここから実行開始
            if (newMo.isChara())    //キャラの場合
            {
                // Both the staff master and the live character must exist for this number;
                // otherwise nothing is changed.
                StaffMaster sm = StaffManager.GetStaffMaster(mog.number);
                if (sm == null)
                {
                    return;
                }
                Character chara = CharacterManager.GetChara(mog.number);
                if (chara == null)
                {
                    return;
                }
                main.selectedMapObject = newMo; //新オブジェクトを上書き
                // baseZ follows the character's own height rather than the tile index.
                main.baseZ = (int)chara.gamePos.z;
                chara.direction = (byte)direction;
                // The character turns by way of a looping action in the new direction. The
                // reserved stop has a float.MaxValue duration, so it stays put, and objDirections
                // keeps the stored facing in step.
                Action.Set(chara, Action.ACTION_UNIQUE_LOOP, direction, Action.DEFAULT_SPEED);
                Action.Reserve(-1, chara, Action.ACTION_STOP, 0, float.MaxValue);
                Action.ChangeAnim(chara, CharacterManager.ANIM_STOP);
                MapManager.objDirections[chara.oi] = (byte)direction;
            }
            else if (newMo.isEnter())    //正門の場合
            {
                main.selectedMapObject = newMo; //新オブジェクトを上書き
                // For the gate, baseZ comes from EnterManager.mapPos.z, and
                // EnterManager.ChangeDirection applies the facing.
                main.baseZ = (int)EnterManager.mapPos.z;
                EnterManager.ChangeDirection(direction);
            }
            else
            {
                main.selectedMapObject = newMo; //新オブジェクトを上書き
                if (ShrineManager.isShrine(main.selectedMapObject))  //正社殿の場合
                {
                    // The shrine is placed again at its stored coordinates, taken from
                    // MapManager's shrineIndex slot, and not at the selected tile.
                    ShrineManager.Set((int)MapManager.xs[MapManager.shrineIndex], (int)MapManager.ys[MapManager.shrineIndex], (int)MapManager.zs[MapManager.shrineIndex], main.selectedMapObject.number, direction, main);
                }
                else if (main.selectedMapObject.isSuijinkyo())  //水神社の場合
                {
                    // The tile index is split as index = x + y*SIZE + z*SIZE*SIZE. For example, if
                    // SIZE were 10, index 123 would give x 3, y 2 and z 1.
                    int x = main.selectedMapChipIndex % MapManager.SIZE;
                    int y = main.selectedMapChipIndex / MapManager.SIZE % MapManager.SIZE;
                    int z = main.selectedMapChipIndex / (MapManager.SIZE * MapManager.SIZE);
                    SuijinkyoManager.Set(x, y, z, main.selectedMapObject.number, direction, main);
                }
                else    //設置物の場合
                {
                    int x = main.selectedMapChipIndex % MapManager.SIZE;
                    int y = main.selectedMapChipIndex / MapManager.SIZE % MapManager.SIZE;
                    int z = main.selectedMapChipIndex / (MapManager.SIZE * MapManager.SIZE);
                    // pbi is passed to MapManager.isPuttable alongside the new object and the tile
                    // coordinates.
                    pbi = main.mapChips[main.selectedMapChipIndex].pbi;
                    if (!MapManager.isPuttable(main.selectedMapObject, x, y, z, pbi))
                    {
                        // If the new facing does not fit, a red rectangle is shown and the old
                        // object stays on the map. selectedMapObject still refers to newMo.
                        MapRect.SetRedRect(main.selectedMapObject, x, y, z);
                    }
                    else
                    {
                        // The old object is taken off first, and the index it returns is handed to
                        // PutMapObject with PUT_MOVING.
                        int index = main.RemoveMapObject(main.selectedMapChipIndex);
                        main.PutMapObject(main.selectedMapObject, x, y, z, Main.PUT_MOVING, index);
                    }
                }
            }

            //初期化
            main.selectedStorageInfo = null;
            // Every branch that reaches this point clears the storage selection and resets the
            // selection animation.
            main.selectedMapObjectAnim = 0;

            Debug.Log("ロールボタン --");
        }
    }
}
