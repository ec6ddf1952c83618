/*
 * Quits the application. Before quitting after an error whose text contains MAX_NUM, it trims the
 * placed buildings of grades R, SR and SSR down to their PutCount limits. Each grade gets the same
 * pass: gather the live buildings, log them, and if there are too many, keep the highest levels
 * and, for the rest, add one to storage, remove the chip, set level 0 and release any worker. It
 * then saves storage type 3, the placed buildings and the map through the Sync save methods, and
 * saves the workers only when one was released.
 */
using System.Collections.Generic;
using UnityEngine;
using KanKikuchi.AudioManager;

namespace LanreBex {
    /// <summary>終了処理</summary>
    public sealed class Terminate : MonoBehaviour {
        /// <summary>Main</summary>
        public static Main main;

        /// <summary>初期化する</summary>
        public static void Init(Main main) {
            Terminate.main = main;
        }

        /// <summary>アプリケーションを終了させる</summary>
        public void QuitApplication() {
            Application.Quit();
        }

        /// <summary>例外エラーが起きた場合のアプリケーションを終了させる</summary>
        public void ExceptionQuitApplication() {
            
            //神棚の制限数を超えて数が増えた場合の処理
            if (ExceptionHandler.errorText.text.Contains("MAX_NUM")) {
                
                // Only an error text containing MAX_NUM leads to this trimming; any other error
                // goes straight to quit.
                Debug.Log("Over MAX_NUM エラー");
                // This is set when any removed building had a worker, so worker state is saved
                // only when it changed.
                bool needRelease = false;
                
                //----------
                Debug.Log("0 R -------------------------------------------");
                // Each grade gets its own list, gathered after the previous grade's removals.
                List<PutBuilding> pbs = new List<PutBuilding>();
                
                //神棚を集める
                for (int i = 1; i < PutBuildingManager.putBuildings.Length; i++) {
                    // Index 0 is skipped. A building counts only if its level is above 0, it has a
                    // map position, and its chip has a nonzero pbi and a map object whose
                    // mog.grade is Grade.R.
                    PutBuilding pb = PutBuildingManager.putBuildings[i];
                    if (pb != null && pb.level > 0 && pb.mci >= 0) {
                        MapChip mc = main.mapChips[pb.mci];
                        if (mc != null && mc.pbi != 0) {
                            MapObject mo = mc.mo;
                            if (mo != null && mo.mog != null && mo.mog.grade == Grade.R) {
                                pbs.Add(pb);
                            }
                        }
                    }
                }
                
                //集めた神棚
                for (int i = 0; i < pbs.Count; i++) {
                    // Logging only: each entry shows its index, level, map object number and pbi.
                    Debug.Log("i = " + i + " lv = " + pbs[i].level + " number = " + main.mapChips[pbs[i].mci].mo.number + " pbi = " + pbs[i].pbi);
                }

                //制限数を超えていた場合は
                if (pbs.Count > PutCount.MAX_R_NUM) {
                    
                    //レベルの高い順に並び替える
                    pbs.Sort(delegate (PutBuilding a, PutBuilding b) { return b.level - a.level; });

                    //制限数を超えた分の処理
                    for (int i = PutCount.MAX_R_NUM; i < pbs.Count; i++) {

                        //倉庫に格納する
                        PutBuilding pb = pbs[i];
                        // After sorting by level in descending order, the first MAX_R_NUM entries
                        // are kept; for example, with a limit of 3 and 5 found, the two lowest
                        // levels are removed. List.Sort is unstable, so among equal levels which
                        // building is removed is not fixed.
                        if (pb.mci >= 0) {
                            MapObject mo = main.mapChips[pb.mci].mo;
                            // One unit of the building's type and number is added to storage
                            // before its chip is removed from the map.
                            StorageInfoManager.Get(mo.type, mo.number).Add(1, false);
                            main.RemoveMapObject(pb.mci);
                        }

                        //消す
                        pb.level = 0;
                        // Level 0 excludes the building from the later grade passes, which require
                        // a level above 0.
                        if (pb.workerIndex != 0) {
                            needRelease = true;
                            WorkerManager.workers[pb.workerIndex].Release();
                        }
                    }
                }

                //----------
                Debug.Log("0 SR -------------------------------------------");
                // The same pass for SR, against PutCount.MAX_SR_NUM.
                List<PutBuilding> pbsSr = new List<PutBuilding>();
                
                //神棚を集める
                for (int i = 1; i < PutBuildingManager.putBuildings.Length; i++) {
                    PutBuilding pb = PutBuildingManager.putBuildings[i];
                    if (pb != null && pb.level > 0 && pb.mci >= 0) {
                        MapChip mc = main.mapChips[pb.mci];
                        if (mc != null && mc.pbi != 0) {
                            MapObject mo = mc.mo;
                            if (mo != null && mo.mog != null && mo.mog.grade == Grade.SR) {
                                pbsSr.Add(pb);
                            }
                        }
                    }
                }
                
                //集めた神棚
                for (int i = 0; i < pbsSr.Count; i++) {
                    Debug.Log("i = " + i + " lv = " + pbsSr[i].level + " number = " + main.mapChips[pbsSr[i].mci].mo.number + " pbi = " + pbsSr[i].pbi);
                }

                //制限数を超えていた場合は
                if (pbsSr.Count > PutCount.MAX_SR_NUM) {
                    
                    //レベルの高い順に並び替える
                    pbsSr.Sort(delegate (PutBuilding a, PutBuilding b) { return b.level - a.level; });

                    //制限数を超えた分の処理
                    for (int i = PutCount.MAX_SR_NUM; i < pbsSr.Count; i++) {
                        //倉庫に格納する
                        PutBuilding pb = pbsSr[i];
                        if (pb.mci >= 0) {
                            MapObject mo = main.mapChips[pb.mci].mo;
                            Debug.Log("mo = " + mo + " lv = " + pb.level + " pbi = " + pb.pbi + " pb.mci = " + pb.mci);
                            Debug.Log("type = " + mo.type + "number = " + mo.number);
                            StorageInfoManager.Get(mo.type, mo.number).Add(1, false);
                            main.RemoveMapObject(pb.mci);
                        }

                        //消す
                        pb.level = 0;
                        if (pb.workerIndex != 0) {
                            needRelease = true;
                            WorkerManager.workers[pb.workerIndex].Release();
                        }                        
                    }                    
                }
                
                //----------
                Debug.Log("0 SSR -------------------------------------------");
                // The same pass for SSR, against PutCount.MAX_SSR_NUM.
                List<PutBuilding> pbsSsr = new List<PutBuilding>();
                
                //神棚を集める
                for (int i = 1; i < PutBuildingManager.putBuildings.Length; i++) {
                    PutBuilding pb = PutBuildingManager.putBuildings[i];
                    if (pb != null && pb.level > 0 && pb.mci >= 0) {
                        MapChip mc = main.mapChips[pb.mci];
                        if (mc != null && mc.pbi != 0) {
                            MapObject mo = mc.mo;
                            if (mo != null && mo.mog != null && mo.mog.grade == Grade.SSR) {
                                pbsSsr.Add(pb);
                            }
                        }
                    }
                }
                
                //集めた神棚
                for (int i = 0; i < pbsSsr.Count; i++) {
                    Debug.Log("i = " + i + " lv = " + pbsSsr[i].level + " number = " + main.mapChips[pbsSsr[i].mci].mo.number + " pbi = " + pbsSsr[i].pbi);
                }

                //制限数を超えていた場合は
                if (pbsSsr.Count > PutCount.MAX_SSR_NUM) {
                    
                    //レベルの高い順に並び替える
                    pbsSsr.Sort(delegate (PutBuilding a, PutBuilding b) { return b.level - a.level; });

                    //制限数を超えた分の処理
                    for (int i = PutCount.MAX_SSR_NUM; i < pbsSsr.Count; i++) {
                        //倉庫に格納する
                        PutBuilding pb = pbsSsr[i];
                        if (pb.mci >= 0) {
                            MapObject mo = main.mapChips[pb.mci].mo;
                            StorageInfoManager.Get(mo.type, mo.number).Add(1, false);
                            main.RemoveMapObject(pb.mci);
                        }

                        //消す
                        pb.level = 0;
                        // Once any grade sets needRelease, it stays true.
                        if (pb.workerIndex != 0) {
                            needRelease = true;
                            WorkerManager.workers[pb.workerIndex].Release();
                        }                        
                    }                    
                }

                //倉庫
                StorageInfoManager.SaveToLocalSync(3);

                //神棚
                PutBuildingManager.SaveToLocalSync(BaseInfoManager.mapNumber, false);

                //街
                MapManager.SaveMapToLocalSync(main.mapChips, BaseInfoManager.mapNumber, main.mainCamera.transform.position.x, main.mainCamera.transform.position.y);

                //作業者数を超えて労働者が働いていた場合は作業状況のセーブが必要
                if (needRelease) WorkerManager.SaveToLocalSync();
            }

            // Reached on every path, so an error without MAX_NUM quits without any of these saves.
            Application.Quit();
        }
    }
}
