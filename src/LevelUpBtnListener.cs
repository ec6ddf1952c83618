/*
 * Handles a click on the level-up button for whatever the player last tapped, either a staff
 * member or a placed building. Before the tutorial is finished it only shows a lock message. For
 * staff, it charges stones (except for one staff type) and starts a timed level-up, or offers a
 * diamond purchase if a level-up is already running. For a building, it rebinds records from
 * another map, checks coin or prayer, assigns a free worker and starts a timed level-up; at
 * maximum level it offers to spend an orb instead. Every refusal and confirmation goes through
 * MessageWindow, state is saved locally with awaited calls, and Init must set main first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KanKikuchi.AudioManager;
using UniRx.Async;

namespace LanreBex
{
    public sealed class LevelUpBtnListener : MonoBehaviour, IPointerClickHandler  // インターフェース継承
    {
        /// <summary>
        /// Set by Init; the click handler reads the tapped object, the map chips and the level-up
        /// icon from it.
        /// </summary>
        public static Main main;

        public static void Init(Main main)
        {
            LevelUpBtnListener.main = main;
        }

        // クリックした時の処理
        public async void OnPointerClick(PointerEventData eventData)
        {
            // The handler is async void so that it can await local saves inside Unity's click
            // callback; Unity does not wait for it to finish.
            Debug.Log("レベルアップボタン押下");
            SEManager.Instance.Play(Main.seKeys[1]);

            if (TutorialManager.tutorialStep != TutorialManager.STEP_ALL_FINISHED)
            {
                // チュートリアルが終了するまでは進化できない
                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_LOCK_BTN_1), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                return;
            }

            // The tapped object decides the branch: a non-null chara means staff, otherwise the
            // tapped map chip's building index is used.
            TapObjectInfo toi = main.tapObjectInfo;

            // 巫女
            if (null != toi.chara)
            {
                // detailNo indexes the staff list and staffNumber indexes the master data.
                // Comparing level with maxLevel decides between a normal level-up and the
                // max-level message.
                StaffInfo s = StaffManager.staffs[toi.chara.detailNo];
                StaffMaster sm = StaffManager.staffMasters[s.staffNumber];

                int nextLv = s.level + 1;

                int completeSec = 0;
                if (s.level != s.maxLevel)
                {
                    if (s.isLevelUp == StaffInfo.IS_NOT_LEVELUP)
                    {
                        // Staff of STAFF_TYPE_1 level up without stones. Other staff pay
                        // GetLevelUpStoneNum, and the reduced stone count is saved before the
                        // level-up state is recorded.
                        if (sm.staffType != StaffManager.STAFF_TYPE_1)
                        {
                            // 石の判定
                            double needStone = MaterialManager.GetLevelUpStoneNum();
                            int haveStone = FlagManager.GetStone();
                            if (needStone > haveStone)
                            {
                                MessageWindow.Disp(string.Format(TextManager.Get(TextManager.INDEX_SHORT_STONE), needStone, haveStone), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                                return;
                            }
                            // 石を消費
                            FlagManager.SetStone(haveStone - (int)MaterialManager.GetLevelUpStoneNum());
                            FlagManager.CheckAndSaveSync();
                        }
                    }
                    else
                    {
                        // A level-up is already running, so the remaining seconds are converted
                        // into a diamond price, and the staff info is passed on to the diamond
                        // button's handler.
                        completeSec = StaffManager.GetCompleteSec(s.staffNumber);

                        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_WORKING_TIME), TextManager.Get(TextManager.INDEX_NO), MessageWindow.OnClickCancelBtn,
                            TextManager.Get(TextManager.INDEX_YES), MessageWindow.OnClickDiamondBtn, MaterialManager.GetDiamondForComplete(completeSec), null, null, s);
                        return;
                    }
                    // LevelUpアイコン
                    main.levelUpTypeIcon.SetActive(true);
                    // セットLevelUp素材数値
                    UiManager.SetLevelUpMaterialNumber(0, MaterialManager.TYPE_TIME);

                    // Records the level-up. Completion is now plus GetLevelUpSec(nextLv) in UTC
                    // with milliseconds truncated, and nextDispTime starts at now.
                    s.isLevelUp = StaffInfo.IS_LEVELUP;  // 履歴書レベルアップ中
                                      // 完成時刻
                    s.completeDateTime = Util.TruncateMSec(System.DateTime.UtcNow + System.TimeSpan.FromSeconds(StaffManager.GetLevelUpSec(nextLv)));
                    // LevelUp中アニメーションの管理情報（次回表示時刻）
                    s.nextDispTime = Util.TruncateMSec(System.DateTime.UtcNow);

                    await StaffManager.SaveToLocal();
                }
                else
                {
                    MessageWindow.Disp(TextManager.Get(TextManager.INDEX_STAFF_MAX_LEVEL), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                    return;
                }
            }
            // 施設
            else
            {
                Debug.Log("0 ---------------------------------------------------");
                Debug.Log("toi.mc.pbi = " + toi.mc.pbi);
                PutBuilding pb = PutBuildingManager.putBuildings[toi.mc.pbi];
                // 施設レベル管理の変更
                if (pb.mapNumber != BaseInfoManager.mapNumber)
                {
                    // The record belongs to another map, so it is rebound to this one. The shrine
                    // takes the map's shrine levels, and other buildings restart at level 1 with
                    // the default maximum.
                    Debug.Log("pb.mapNumber != BaseInfoManager.mapNumber : " + pb.mapNumber);
                    pb.mapNumber = BaseInfoManager.mapNumber;
                    // The building's origin cell (x + 32y + 1024z), not the tapped one, which may lie
                    // anywhere in a larger building.
                    pb.mci = toi.GetOriginMci();
                    if (pb.pbi == PutBuildingManager.PB_SHRINE_INDEX)
                    {
                        pb.level = BaseInfoManager.shrineLv;
                        pb.maxLevel = BaseInfoManager.shrineMaxLv;
                    }
                    else
                    {
                        pb.level = 1;
                        pb.maxLevel = Grade.DEFAULT_MAX_LEVEL;
                    }
                    // Worker index 0 means no worker, which matches GetWorkerIndex returning 0
                    // when no worker is free further down.
                    if (pb.workerIndex > 0)
                    {
                        WorkerManager.workers[pb.workerIndex].Release();
                        await WorkerManager.SaveToLocal();
                        BaseInfoManager.SetWorker(WorkerManager.GetWorkerNum());
                        pb.workerIndex = 0;
                    }
                }

                // When pb.mci no longer points at a chip that carries a map object, the tapped
                // building's origin cell is stored again and the buildings are saved.
                MapChip toiMapChip = main.mapChips[pb.mci];
                if(toiMapChip == null || toiMapChip.mo == null)
                {
                    // データ不正のため登録しなおす
                    pb.mci = toi.GetOriginMci();
                    await PutBuildingManager.SaveToLocal(BaseInfoManager.mapNumber, false);
                }

                int nextLv = pb.level + 1;
                // The grade comes from the tapped chip's object group and, together with the next
                // level, fixes the material cost.
                int grade = toi.mc.mo.mog.grade;

                double materialNum = 0;
                int completeSec = 0;
                if (pb.level != pb.maxLevel)
                {
                    // 素材の数を取得
                    materialNum = MaterialManager.GetLevelUpMaterialNum(nextLv, grade);

                    // 素材種別判定（0:コイン 1:お祈り 2:作業中）
                    int materialType;
                    // While no worker is on this building, GetMaterialType chooses the currency: 0
                    // means paying in prayer (type 1), and anything else means coin (type 0).
                    // While a worker is on it, type 2 leads to the diamond speed-up offer.
                    if (WorkerManager.isWorking(BaseInfoManager.mapNumber, toi.mc.pbi) == false)
                    {
                        if (toi.mc.mo.mog.GetMaterialType() == 0)
                        {
                            materialType = 1;

                            // お祈りで足りない場合終了
                            if (materialNum > BaseInfoManager.prayer)
                            {
                                MessageWindow.Disp(MakePrayerAlertText(materialNum, BaseInfoManager.prayer), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                                return;
                            }
                        }
                        else
                        {
                            materialType = 0;

                            // コインで足りない場合終了
                            if (materialNum > BaseInfoManager.coin)
                            {
                                MessageWindow.Disp(MakeCoinAlertText(materialNum, BaseInfoManager.coin), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                                return;
                            }
                        }
                    }
                    else
                    {
                        materialType = 2;
                        completeSec = WorkerManager.GetCompleteSec(pb.workerIndex);
                    }

                    if (materialType == 2)
                    {
                        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_WORKING_TIME), TextManager.Get(TextManager.INDEX_NO), MessageWindow.OnClickCancelBtn,
                            TextManager.Get(TextManager.INDEX_YES), MessageWindow.OnClickDiamondBtn, MaterialManager.GetDiamondForComplete(completeSec), WorkerManager.workers[pb.workerIndex]);
                        return;
                    }
                    else
                    {
                        // 作業者が足りない場合には終了
                        int i = WorkerManager.GetWorkerIndex();
                        // No free worker is available. If GetWorkerForComplete returns one,
                        // diamonds are offered to finish that worker's job; otherwise the
                        // worker-limit message is shown. Either way nothing is spent.
                        if (i == 0)
                        {
                            Worker worker = WorkerManager.GetWorkerForComplete();
                            if(worker == null)
                            {
                                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_WORKER_MAX_2), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                            }
                            else
                            {
                                MessageWindow.Disp(TextManager.Get(TextManager.INDEX_WORKER_MAX), TextManager.Get(TextManager.INDEX_NO), MessageWindow.OnClickCancelBtn,
                                    TextManager.Get(TextManager.INDEX_YES), MessageWindow.OnClickDiamondBtn, WorkerManager.GetDiamondForComplete(), worker);
                            }
                            return;
                        }

                        // LevelUpアイコン
                        main.levelUpTypeIcon.SetActive(true);
                        // セットLevelUp素材数値
                        UiManager.SetLevelUpMaterialNumber(0, MaterialManager.TYPE_TIME);

                        // 作業者の情報取得
                        Worker w = WorkerManager.workers[i];
                        // levelUp中の情報設定
                        w.mapNumber = BaseInfoManager.mapNumber;
                        w.pbi = main.tapObjectInfo.mc.pbi;

                        // 完了まで時刻
                        System.DateTime startTime = (System.DateTime.UtcNow >= BaseInfoManager.lastTime) ? System.DateTime.UtcNow : BaseInfoManager.lastTime;
                        // The start is the later of now and BaseInfoManager.lastTime, so a clock
                        // set back does not shorten the work. For example, with now = T, lastTime
                        // = T+300 s and a 600 s level time, completion is T+900 s.
                        w.completeDateTime = Util.TruncateMSec(startTime + System.TimeSpan.FromSeconds(WorkerManager.GetLevelUpSec(nextLv)));
                        // LevelUp中アニメーションの管理情報（次回表示時刻）
                        w.nextDispTime = Util.TruncateMSec(System.DateTime.UtcNow);

                        pb.workerIndex = i;      // ワーカーのインデックスをPutBuildingに持たせる

                        // Worker state is saved and the worker count refreshed before coin or
                        // prayer is deducted.
                        await WorkerManager.SaveToLocal();
                        BaseInfoManager.SetWorker(WorkerManager.GetWorkerNum());

                        // 素材の数値を減算
                        if(materialType == 0)
                        {
                            // The negated cost is passed to AddCoin or AddPrayer to subtract it.
                            BaseInfoManager.AddCoin(-materialNum);
                        }
                        else
                        {
                            BaseInfoManager.AddPrayer(-materialNum);
                        }
                    }
                }
                else
                {
                    // 素材の数を取得
                    materialNum = 1;

                    // At maximum level the cost is one orb. With enough orbs, only a confirmation
                    // window opens, carrying the building for OnClickUseOrbBtn; nothing is spent
                    // here.
                    if (materialNum > BaseInfoManager.orb)
                    {
                        MessageWindow.Disp(MakeOrbAlertText(materialNum, BaseInfoManager.orb), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                        return;
                    }
                    else
                    {
                        MessageWindow.Disp(TextManager.Get(TextManager.INDEX_USE_ORB), TextManager.Get(TextManager.INDEX_NO), MessageWindow.OnClickCancelBtn,
                            TextManager.Get(TextManager.INDEX_YES), MessageWindow.OnClickUseOrbBtn, materialNum, null, pb);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Joins three localized pieces with need and have formatted as N0, which means digit
        /// grouping and no decimals, rounded. For example, 12345.6 becomes "12,346" in an en-US
        /// culture.
        /// </summary>
        public static string MakeCoinAlertText(double need, double have)
        {
            return TextManager.Get(TextManager.INDEX_SHORT_COIN_0) + need.ToString("N0") + TextManager.Get(TextManager.INDEX_SHORT_COIN_1) + have.ToString("N0") + TextManager.Get(TextManager.INDEX_SHORT_COIN_2);
        }
        /// <summary>
        /// Same layout as the coin message, built from the prayer text pieces.
        /// </summary>
        public static string MakePrayerAlertText(double need, double have)
        {
            return TextManager.Get(TextManager.INDEX_SHORT_PRAYER_0) + need.ToString("N0") + TextManager.Get(TextManager.INDEX_SHORT_PRAYER_1) + have.ToString("N0") + TextManager.Get(TextManager.INDEX_SHORT_PRAYER_2);
        }
        /// <summary>
        /// Same layout as the coin message, built from the orb text pieces.
        /// </summary>
        public static string MakeOrbAlertText(double need, double have)
        {
            return TextManager.Get(TextManager.INDEX_SHORT_ORB_0) + need.ToString("N0") + TextManager.Get(TextManager.INDEX_SHORT_ORB_1) + have.ToString("N0") + TextManager.Get(TextManager.INDEX_SHORT_ORB_2);
        }
    }
}
