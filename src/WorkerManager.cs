/*
 * Manages the five worker slots: it loads and saves their fixed-size binary blocks, ticks busy
 * workers each frame, and draws a countdown plate above the building each one works on. Slot 0
 * gets a Worker object but no plate, and the per-frame update, counts and searches all start at
 * slot 1, so 0 doubles as the "no worker" index. Init must run first, since it stores the Main
 * used for prefabs, sprites and map chips and builds the plates and digit pools SetNumber reuses.
 * When a job's time passes, Update frees the worker, raises the building level, saves workers and
 * buildings, and refreshes totals and the selected-building UI.
 */
using KanKikuchi.AudioManager;
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using UniRx.Async;

namespace LanreBex
{
    public sealed class WorkerManager
    {
        public const int WORKER_NUM = 4;                //武将数
        /// <summary>
        /// Size of every per-slot array here; indices 1 to 4 hold the workers the loops scan, and
        /// index 0 is skipped by them.
        /// </summary>
        public const int WORKERS_LEN = 5;               //武将枠数
        /// <summary>
        /// Capacity of tmpData; Serialize writes WORKERS_LEN blocks of Worker.WORKER_BLOCK bytes
        /// into it and LoadFromLocal reads a whole file into it, so it has to hold that many bytes.
        /// </summary>
        public const int TMP_DATA_LEN = 165;            //武将データサイズ

        /// <summary>
        /// Slot that FixAll unlocks once the MIKO staff member exists and reaches
        /// UNLOCK_MIKO_WORKER_LEVEL.
        /// </summary>
        public const int MIKO_WORKER_INDEX = 3;         //特殊枠番号
        /// <summary>
        /// Slot that FixAll unlocks when FlagManager.isWorker4 returns true.
        /// </summary>
        public const int SHOP_WORKER_INDEX = 4;         //ショップ枠番号

        public static Worker[] workers = new Worker[WORKERS_LEN];   //workerデータリスト（4件＋１件）
        /// <summary>
        /// Shared buffer for serialization and file reads; Serialize, SaveToLocal and LoadFromLocal
        /// all use it, so each call overwrites what the previous one left.
        /// </summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN];      //保存用一時データ

        /// <summary>
        /// Set by Init; Update and SetNumber read prefabs, sprites, map chips and UI objects from
        /// it.
        /// </summary>
        private static Main main = null;
        /// <summary>
        /// Build time in seconds indexed by building level 0 to 15, read by GetLevelUpSec.
        /// </summary>
        static int[] levelUpSecs15 = { 0, 0, 5, 10, 15, 30, 60, 120, 300, 600, 3600, 3600, 3600, 3600, 3600, 3600 };        //依代建設完了時間

        /// <summary>
        /// Used both as the sprite suffix for the plate image and as the seconds-per-minute divisor
        /// in Update.
        /// </summary>
        public const int TIME_PLATE_OFFSET = 60;    //残り時間看板番号オフセット
        public const float TIME_PLATE_Z = 0.01f;    //残り時間看板のZ座標

        /// <summary>
        /// Each plate is also the parent of its slot's digit objects, so numbersParents[i] is the
        /// same object as timePlates[i].
        /// </summary>
        public static GameObject[] timePlates = new GameObject[WORKERS_LEN];             //残り時間看板GameObject
        /// <summary>
        /// numbersList[slot][type] pools the digit sprites for minutes (type 0) and seconds (type
        /// 1); the entry for slot 0 stays null.
        /// </summary>
        public static List<GameObject>[][] numbersList = new List<GameObject>[WORKERS_LEN][];   //残り時間の数字GameObject
        public static GameObject[] numbersParents = new GameObject[WORKERS_LEN];                 //残り時間の数字のグループオブジェクト

        public const int NUMBER_TYPE_MIN = 0;   //分のタイプ番号
        public const int NUMBER_TYPE_SEC = 1;   //秒のタイプ番号

        //初期化
        public static void Init(Main main)
        {
            // Stores main for later calls, then creates a fresh Worker for every slot, passing
            // DateTime.MaxValue as its time argument.
            WorkerManager.main = main;
            for (int workerIndex = 0; workerIndex < WORKERS_LEN; workerIndex++)
            {
                //workersに情報代入
                workers[workerIndex] = new Worker(workerIndex, DateTime.MaxValue.ToUniversalTime());

                // Slot 0 gets no plate or digit lists, so SetNumber may only be called with slots
                // 1 to 4.
                if (workerIndex == 0)
                {
                    continue;
                }

                //残り時間看板生成
                {
                    GameObject timePlate = GameObject.Instantiate(main.iconPrefab);
                    timePlates[workerIndex] = timePlate;
                    // The plate sprite is looked up by the key "mainicon" followed by
                    // TIME_PLATE_OFFSET.
                    timePlate.GetComponent<SpriteRenderer>().sprite = main.rscSprites["mainicon" + TIME_PLATE_OFFSET];
                    numbersParents[workerIndex] = timePlate;
                    // Two lists, indexed by NUMBER_TYPE_MIN and NUMBER_TYPE_SEC; they start empty
                    // and SetNumber fills them on demand.
                    numbersList[workerIndex] = new List<GameObject>[2];
                    for (int i = 0; i < 2; i++)
                    {
                        numbersList[workerIndex][i] = new List<GameObject>();
                    }
                    // Plates stay hidden until Update attaches one to a busy worker.
                    timePlate.SetActive(false);
                }
            }
        }

        //残り時間プレート位置設定
        public static void SetTimePlatePos(GameObject tp, Vector3 gamePos)
        {
            // Converts game coordinates to world coordinates, then overrides z with TIME_PLATE_Z
            // so the plate draws in front whatever its map height.
            Vector3 pos = Main.GameToWorld(gamePos.x, gamePos.y, gamePos.z);
            pos.z = TIME_PLATE_Z;	//残り時間UIは手前に表示
            tp.transform.position = pos;
        }

        //クリア
        public static void Clear()
        {
            // Resets every slot, slot 0 included; LoadFromLocal uses this when no save file can be
            // read.
            for (int i = 0; i < WORKERS_LEN; i++)
            {
                workers[i].Clear();
            }
        }

        //武将情報読込
        public static async UniTask LoadFromLocal()
        {
            // Reads the workers from wk.bytes in persistent storage, falling back to the copy
            // wk_.bytes when the main file has the wrong length or cannot be opened or read.
            string fname = Path.Combine(Application.persistentDataPath, "wk");
            string fname2 = fname + ".bytes";
            long fileDataLen = 0;

            try
            {
                using (FileStream fs = new FileStream(fname2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The main file is accepted only at exactly WORKERS_LEN * Worker.WORKER_BLOCK
                    // bytes; the fallback copy is read at any length, and Deserialize then clears
                    // the slots that lie past its end.
                    if (fs.Length != WORKERS_LEN * Worker.WORKER_BLOCK)
                    {
                        Debug.Log("ファイル破損 : " + fname2);
                        fname2 = fname + "_.bytes";
                        using (FileStream fs2 = new FileStream(fname2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            fileDataLen = fs2.Length;
                            // The whole file goes into tmpData in one call; an exception here,
                            // including from opening the fallback, is handled by the catch below.
                            await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
                        }
                    }
                    else
                    {
                        fileDataLen = fs.Length;
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                    }
                }
            }
            catch (Exception e)
            {
                // The main file could not be used, so the copy is tried; if that also fails, every
                // slot is cleared and the empty state is saved, which writes both files anew.
                Debug.Log(e);
                try
                {
                    fname2 = fname + "_.bytes";
                    using (FileStream fs = new FileStream(fname2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        fileDataLen = fs.Length;
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                    }
                }
                catch (Exception e2)
                {
                    Debug.Log(e2);
                    fileDataLen = WORKERS_LEN * Worker.WORKER_BLOCK;
                    Clear();
                    await SaveToLocal();
                    // Returning here skips Deserialize, so the cleared in-memory workers are kept.
                    return;
                }
            }

            // fileDataLen tells Deserialize how many blocks came from disk.
            Deserialize(tmpData, fileDataLen);
        }

        //武将データをデシリアライズ
        public static void Deserialize(byte[] data, long fileDataLen)
        {
            // Splits data into WORKER_BLOCK-sized chunks, one per slot in order, and hands each to
            // Worker.Deserialize to fill the existing Worker objects in place.
            if (data == null)
            {
                throw (new Exception("worker data is null."));
            }

            byte[] tmp = new byte[Worker.WORKER_BLOCK];
            int offset = 0;			//オフセット
            for (int i = 0; i < WORKERS_LEN; i++)
            {
                Worker worker = workers[i];

                // A block is read only if it starts before fileDataLen; a file holding three
                // blocks, for example, fills slots 0 to 2 and clears slots 3 and 4. A block that
                // starts inside the file is copied at full size even if the file ends partway
                // through it.
                if (offset < fileDataLen)
                {
                    Buffer.BlockCopy(data, offset, tmp, 0, Worker.WORKER_BLOCK);//ブロックコピー

                    Worker.Deserialize(tmp, worker);//デシリアライズ
                }
                else
                {
                    workers[i].Clear();
                }

                // The offset advances for cleared slots too, so each slot keeps its fixed position
                // in the layout.
                offset += Worker.WORKER_BLOCK;
            }
        }

        //武将データを保存
        public static async UniTask SaveToLocal()
        {
            //武将データをシリアライズ
            int size = Serialize();

            //本体に書き込み
            string fname = Path.Combine(Application.persistentDataPath, "wk");
            // Serializes into tmpData, writes the bytes to the copy wk_.bytes, then copies that
            // over wk.bytes, so after a completed save both files hold the same bytes and
            // LoadFromLocal can fall back to the copy.
            string filePath = fname + "_.bytes";
            string dstPath = fname + ".bytes";

            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                await fs.WriteAsync(tmpData, 0, size);
            }

            // The copy runs only after the using block has disposed the write stream, so wk.bytes
            // is replaced from a closed, complete file.
            await Util.FileCopyAsync(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }
        //武将データを保存
        public static void SaveToLocalSync()
        {
            //武将データをシリアライズ
            int size = Serialize();

            //本体に書き込み
            string fname = Path.Combine(Application.persistentDataPath, "wk");
            // Blocking twin of SaveToLocal with the same file order, for callers that cannot
            // await.
            string filePath = fname + "_.bytes";
            string dstPath = fname + ".bytes";

            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                fs.Write(tmpData, 0, size);
            }

            Util.FileCopy(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        //武将データをシリアライズ
        public static int Serialize()
        {
            // Packs each slot into its own block at offset i * WORKER_BLOCK in tmpData and returns
            // the sum of the byte counts Worker.Serialize reports, which the save methods use as
            // the write length.
            int count = 0;
            // One scratch block reused for every slot; the full WORKER_BLOCK bytes are copied each
            // time, whatever count Worker.Serialize returns.
            byte[] tmp = new byte[Worker.WORKER_BLOCK];  //Worker１件分の保存用一時データ
            for (int i = 0; i < WORKERS_LEN; i++)
            {
                Worker worker = workers[i];

                //workerをシリアライズ
                count += Worker.Serialize(worker, tmp);

                //保存データにブロックコピー
                Buffer.BlockCopy(tmp, 0, tmpData, Worker.WORKER_BLOCK * i, Worker.WORKER_BLOCK);
            }

            return count;
        }

        /// <summary>
        /// Levels 0 to 15 come from levelUpSecs15, so level 7 gives 120 seconds, and any level
        /// above 15 gives 3600. The level must not be negative, since it is used as an array index.
        /// </summary>
        public static int GetLevelUpSec(int level)
        {
            int res = 0;
            if (level <= 15)
            {
                res = levelUpSecs15[level];
            }
            else
            {
                res = levelUpSecs15[15];
            }
            return res;
        }

        //更新
        public async static UniTask Update(float dTime)
        {
            // Runs per frame over slots 1 to 4 and skips idle workers, whose mapNumber is 0. A
            // busy worker is handled if it serves the shrine, on any map, or is on the current
            // map: it is freed when its building is gone or on another map, and otherwise its
            // plate is placed, its countdown refreshed once per second and its job completed when
            // the time is up.
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = workers[i];
                if (w.mapNumber != 0)
                {
                    if (w.pbi == PutBuildingManager.PB_SHRINE_INDEX || w.mapNumber == BaseInfoManager.mapNumber)
                    {
                        //現在のマップの武将だったら
                        if (w.pbi != 0)
                        {
                            // Building entries are indexed by the worker's pbi; a null entry means
                            // the building was removed.
                            PutBuilding pb = PutBuildingManager.putBuildings[w.pbi];
                            //作業中の施設がなくなったら
                            if (pb == null || pb.mapNumber != BaseInfoManager.mapNumber)
                            {
                                //武将を解放
                                w.Release();
                                //武将情報を保存
                                await SaveToLocal();
                                //武将情報を基本情報に保存
                                BaseInfoManager.SetWorker(GetWorkerNum());
                                //施設が解放されていなかったら
                                if (pb != null)
                                {
                                    // Clears the building's link to the worker so the building can
                                    // be assigned a worker again.
                                    pb.workerIndex = 0;
                                }
                            }
                            else
                            {
                                //依代：level == 0
                                //その他：mci == -1
                                if ((w.pbi != PutBuildingManager.PB_SHRINE_INDEX || pb.level != 0) && pb.mci != -1)
                                {
                                    // Reached only when the building has a map cell (mci not -1)
                                    // and is not a level-0 shrine. The plate is set up once, on
                                    // the first frame a worker has none.
                                    if (w.timePlate == null)//残り時間看板がないなら
                                    {
                                        Debug.Log("0 DDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDD");
                                        Debug.Log("workerIndex = " + i);
                                        Debug.Log("pb.mci = " + pb.mci);
                                        GameObject tp = timePlates[i];
                                        w.timePlate = tp;

                                        int mci = pb.mci;
                                        // mci packs the cell as x + X_SIZE * (y + Y_SIZE * z);
                                        // these three lines unpack it.
                                        int mapX = mci % MapManager.X_SIZE;
                                        int mapY = mci / MapManager.X_SIZE % MapManager.Y_SIZE;
                                        int mapZ = mci / (MapManager.X_SIZE * MapManager.Y_SIZE);
                                        MapChip mapChip = main.mapChips[mci];
                                        // A cell without a map object cannot anchor the plate, so
                                        // the worker is released, saved and recounted, and the
                                        // loop moves on to the next slot.
                                        if (mapChip == null || mapChip.mo == null)
                                        {
                                            Debug.Log("1 DDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDD");
                                            //武将を解放
                                            w.Release();
                                            //武将情報を保存
                                            await SaveToLocal();
                                            //武将情報を基本情報に保存
                                            BaseInfoManager.SetWorker(GetWorkerNum());
                                            continue;
                                        }
                                        // Objects numbered 4, 7 and 8 lower the plate by 1, 3 and
                                        // 2 height units.
                                        int tpWZOffset = 0;
                                        if (mapChip.mo.number == 4)
                                        {
                                            tpWZOffset = -1;
                                        }
                                        else if (mapChip.mo.number == 7)
                                        {
                                            tpWZOffset = -3;
                                        }
                                        else if (mapChip.mo.number == 8)
                                        {
                                            tpWZOffset = -2;
                                        }

                                        // The plate sits at the top of the object's height and is
                                        // centered on its footprint by adding half of wx and wy.
                                        Vector3 gamePos = Main.MapToGame(mapX, mapY, mapZ + mapChip.mo.wz + tpWZOffset);
                                        gamePos.x += mapChip.mo.wx / 2f;
                                        gamePos.y += mapChip.mo.wy / 2f;

                                        SetTimePlatePos(tp, gamePos);
                                        tp.SetActive(true);
                                    }
                                    // nextDispTime throttles digit updates; it is set one second
                                    // ahead with milliseconds truncated, so refreshes land on
                                    // whole-second boundaries.
                                    if (w.nextDispTime <= DateTime.UtcNow)
                                    {
                                        w.nextDispTime = Util.TruncateMSec(DateTime.UtcNow + TimeSpan.FromSeconds(1));
                                        //残り時間表示更新
                                        TimeSpan timeSpan = w.completeDateTime - DateTime.UtcNow;
                                        // Overdue times are clamped to 0. For example 125
                                        // remaining seconds give min 2 and sec 5, shown as 02 and
                                        // 05.
                                        double compSec = timeSpan.TotalSeconds >= 0 ? timeSpan.TotalSeconds : 0;
                                        int sec = (int)compSec % WorkerManager.TIME_PLATE_OFFSET;
                                        int min = (int)compSec / WorkerManager.TIME_PLATE_OFFSET;
                                        SetTimeNumber(i, min, sec);
                                    }

                                    //施設の建設・アップグレードが完了していたら
                                    if (w.completeDateTime <= DateTime.UtcNow)
                                    {
                                        // Completion: plays the sound, hides and detaches the
                                        // plate, then shows the level-up label at the building's
                                        // top center, without the plate's height offset.
                                        SEManager.Instance.Play(Main.seKeys[5]);
                                        w.timePlate.SetActive(false);
                                        w.timePlate = null;

                                        //レベルアップ演出
                                        int mci = pb.mci;
                                        int mapX2 = mci % MapManager.X_SIZE;
                                        int mapY2 = mci / MapManager.X_SIZE % MapManager.Y_SIZE;
                                        int mapZ2 = mci / (MapManager.X_SIZE * MapManager.Y_SIZE);
                                        MapChip mapChip = main.mapChips[mci];
                                        if (mapChip != null && mapChip.mo != null)
                                        {
                                            Vector3 lbPos = Main.MapToGame(mapX2, mapY2, mapZ2 + mapChip.mo.wz);
                                            lbPos.x += mapChip.mo.wx / 2f;
                                            lbPos.y += mapChip.mo.wy / 2f;
                                            LabelManager.SetLabel(lbPos, LabelManager.TYPE_LEVELUP);
                                        }

                                        //武将を解放
                                        int beforeMapNumber = BaseInfoManager.mapNumber;
                                        // The map number is read before the release and the
                                        // awaited save, and that stored value selects which map's
                                        // buildings PutBuildingManager.SaveToLocal writes below.
                                        w.Release();
                                        //武将情報を保存
                                        await SaveToLocal();
                                        //武将情報を基本情報に保存
                                        BaseInfoManager.SetWorker(GetWorkerNum());

                                        //施設情報を修正
                                        pb.level += 1;
                                        // The level rises by one, capped at maxLevel.
                                        if (pb.level > pb.maxLevel)
                                        {
                                            pb.level = pb.maxLevel;
                                        }
                                        pb.workerIndex = 0;
                                        // The shrine's level and max level are mirrored into
                                        // BaseInfoManager.
                                        if (pb.pbi == PutBuildingManager.PB_SHRINE_INDEX)
                                        {
                                            BaseInfoManager.shrineLv = pb.level;
                                            BaseInfoManager.shrineMaxLv = pb.maxLevel;
                                        }
                                        await PutBuildingManager.SaveToLocal(beforeMapNumber);

                                        //タップ情報が更新された施設だったら
                                        if (main.tapObjectInfo != null && main.tapObjectInfo.mc != null && main.tapObjectInfo.mc.pbi == pb.pbi)
                                        {
                                            // If the player has this building selected, the level
                                            // readout and the next-upgrade cost are refreshed.
                                            UiManager.SetSelectedLevel(pb.level);

                                            //アップグレード可能だったら
                                            if (pb.maxLevel != pb.level)
                                            {
                                                main.levelUpMaxIcon.SetActive(false);
                                                main.levelUpTypeIcon.SetActive(true);

                                                //アップグレードに必要な資材量表示
                                                if (main.mapChips[pb.mci].mo != null)
                                                {
                                                    var mog = main.mapChips[pb.mci].mo.mog;
                                                    // Cost of the next level, from the level just
                                                    // reached plus one and the object's grade.
                                                    double need = MaterialManager.GetLevelUpMaterialNum(pb.level + 1, mog.grade);
                                                    int tpi;
                                                    int tpOffset = -1;
                                                    // Material type 0 is paid in prayer and any other
                                                    // type in coin; the number is drawn with the red
                                                    // offset when the player holds less than needed, and
                                                    // otherwise -1 is passed.
                                                    if (mog.GetMaterialType() == 0)
                                                    {
                                                        tpi = MaterialManager.TYPE_PRAYER;
                                                        if (need > BaseInfoManager.prayer)
                                                        {
                                                            tpOffset = UiManager.NUMBER_OFFSET_RED;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        tpi = MaterialManager.TYPE_COIN;
                                                        if (need > BaseInfoManager.coin)
                                                        {
                                                            tpOffset = UiManager.NUMBER_OFFSET_RED;
                                                        }
                                                    }
                                                    UiManager.SetLevelUpMaterialNumber(need, tpi, tpOffset);
                                                }
                                            }
                                            else
                                            {
                                                // At max level only the max icon is shown.
                                                main.levelUpMaxIcon.SetActive(true);
                                                main.levelUpTypeIcon.SetActive(false);
                                            }
                                        }
                                        //武将情報を基本情報に保存
                                        BaseInfoManager.SetWorker(GetWorkerNum());

                                        //合計値の更新
                                        MapManager.power = PutBuildingManager.GetTotalPower();
                                        // Totals are recomputed from all buildings after every
                                        // completion.
                                        UiManager.SetNumber(UiManager.NUMBER_TYPE_POWER, MapManager.power);

                                        MapManager.basePower = PutBuildingManager.GetTotalBasePower();
                                        MapManager.addCoin = PutBuildingManager.GetTotalAddCoin();
                                        MapManager.addPrayer = PutBuildingManager.GetTotalAddPrayer();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases every unlocked worker in slots 1 to 4, busy or not, then saves once and stores
        /// the idle count in BaseInfoManager.
        /// </summary>
        public static async UniTask ReleaseALL()
        {
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = workers[i];
                if (w.unlock != 0)
                {
                    w.Release();
                }
            }
            //武将情報を保存
            await SaveToLocal();
            //武将情報を基本情報に保存
            BaseInfoManager.SetWorker(GetWorkerNum());
        }

        /// <summary>
        /// Writes minutes and seconds into the two digit groups of one slot's plate.
        /// </summary>
        public static void SetTimeNumber(int workerIndex, int min, int sec)
        {
            SetNumber(workerIndex, NUMBER_TYPE_MIN, min);
            SetNumber(workerIndex, NUMBER_TYPE_SEC, sec);
        }

        //残り時間文字をセット
        //戻り値　ラベル幅
        public static float SetNumber(int workerIndex, int numberType, double number, int keyOffset = -1)
        {
            // Builds the digit list least significant first, pads it to two digits, appends glyph
            // 10 for a minus sign, then draws it in reverse so the sign and high digits appear
            // leftmost. Digit sprites are pooled per slot and type: missing ones are created under
            // the plate and extras are hidden.
            bool isFu = false;
            if (number < 0)//負数だったら
            {
                isFu = true;
                number *= -1;
            }

            float width = 0;            //ラベル幅

            List<int> intNums = new List<int>();
            if (number == 0)
            {
                intNums.Add(0);
                width = .7f;
            }
            else
            {
                double nowNum = number;
                double digit = 0;
                // Each pass takes the last digit and drops it; 12 yields [2, 1] and width 0.7 +
                // 0.5 = 1.2, because a 1 is drawn narrower. The loop ends once the value falls
                // below 1, so fractional parts are not drawn.
                while (1 <= nowNum)//桁
                {
                    int num = (int)(nowNum % 10);
                    intNums.Add(num);
                    width += num == 1 ? .5f : .7f;
                    nowNum = (nowNum - num) / 10;
                    digit += 1;
                }
            }

            // Values below 10 get a leading zero, so 5 is shown as 05, and width is set to 0.7.
            if (intNums.Count < 2)
            {
                for (int i = intNums.Count; i < 2; i++)
                {
                    intNums.Add(0);
                    width = .7f;
                }
            }

            if (isFu)//負数だったら
            {
                // Glyph 10 is the minus sign; since it is added last, it is drawn first.
                intNums.Add(10);
                width += .7f;//横文字サイズ
            }

            // Sprite keys are "numS" followed by keyOffset plus the digit; keyOffset -1 selects
            // the white set.
            string key = "numS";//数画像キーフォーマット
            if (keyOffset == -1)//無指定だったら
            {
                keyOffset = UiManager.NUMBER_OFFSET_WHITE;
            }

            List<GameObject> numList = numbersList[workerIndex][numberType];
            float w = 0;

            float h = .5f;//高さ
            float lx = 0;//左端X
            if (numberType == NUMBER_TYPE_MIN)
            {
                // Minutes start at x -1.7 and seconds at 0.4 in plate space, both at height 0.5.
                lx = -1.7f;
            }
            else
            {
                lx = .4f;
            }

            GameObject parent = numbersParents[workerIndex];
            for (int i = 0; i < intNums.Count; i++)
            {
                // Reading from the end of the list puts the most significant digit at the left
                // edge.
                int num = intNums[intNums.Count - i - 1];
                GameObject obj;

                if (i >= numList.Count)//生成していないなら
                {
                    obj = GameObject.Instantiate(main.numberPrefab);
                    obj.transform.SetParent(parent.transform, false);
                    numList.Add(obj);
                }
                else
                {
                    obj = numList[i];
                }

                obj.SetActive(true);
                float addX = num == 1 ? .5f : .7f;
                obj.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + (keyOffset + num)];
                // Each glyph sits just in front of the plate at z -0.001 and advances x by 0.5 for
                // a 1 and 0.7 otherwise.
                obj.transform.localPosition = new Vector3(lx + w, h, -0.001f);
                w += addX;
            }

            // Pooled objects left over from a longer earlier value are hidden, not destroyed.
            if (intNums.Count < numList.Count)//表示数が足りなかったら
            {
                for (int i = intNums.Count; i < numList.Count; i++)
                {
                    numList[i].SetActive(false);
                }
            }

            return width;
        }

        //残り時間看板を解除
        public static void ClearTimePlate()
        {
            // Hides and detaches every worker's plate; Update places it again on its next pass for
            // any worker still busy on a building it handles.
            for (int i = 1; i < WORKERS_LEN; i++)
            {
                Worker w = workers[i];
                if (w.timePlate != null)
                {
                    w.timePlate.SetActive(false);
                    w.timePlate = null;
                }
            }
        }

        //ワーカーが稼働しているかどうか
        public static bool isWorking(int mapNumber, int pbi)
        {
            // True if a worker in slots 1 to 4 has this building index on the given map; for the
            // shrine index the map is ignored, matching how Update treats shrine jobs.
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];
                if (w.mapNumber == mapNumber || pbi == PutBuildingManager.PB_SHRINE_INDEX)
                {
                    if (w.pbi == pbi)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //空きのworkerを返す
        public static int GetWorkerIndex()
        {
            // Returns the first unlocked idle slot (mapNumber 0), or 0 when there is none, since
            // these scans never return slot 0 as a worker.
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];

                if (w.unlock != 0 && w.mapNumber == 0)
                {
                    return i;
                }
            }
            return 0;
        }


        //合計MAXworker人数
        public static int GetMaxWorkerNum()
        {
            // Counts unlocked slots among 1 to 4, busy or idle, so the result is at most 4.
            int workerNum = 0;
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];

                if (w.unlock != 0)
                {
                    workerNum++;
                }
            }
            return workerNum;
        }


        //合計worker人数
        public static int GetWorkerNum()
        {
            // Counts unlocked slots that are idle; this is the value every save path here passes
            // to BaseInfoManager.SetWorker.
            int workerNum = 0;
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];

                if (w.unlock != 0 && w.mapNumber == 0)
                {
                    workerNum++;
                }
            }
            return workerNum;
        }


        /// <summary>
        /// Returns Int32.MaxValue for a locked slot, 0 for an idle one, and otherwise the whole
        /// seconds left, which go negative once the time has passed.
        /// </summary>
        public static int GetCompleteSec(int workerIndex)
        {
            Debug.Log("=============================================================");
            Debug.Log("workerIndex = " + workerIndex);
            Worker w = WorkerManager.workers[workerIndex];
            Debug.Log("w.unlock = " + w.unlock);
            if (w.unlock == 0)
            {
                return Int32.MaxValue;
            }
            if (w.mapNumber == 0)
            {
                return 0;
            }

            return (int)(w.completeDateTime - DateTime.UtcNow).TotalSeconds;
        }

        /// <summary>
        /// Looks at unlocked workers on the current map and prices finishing the one due soonest
        /// via MaterialManager. Returns 0 when the current map number is 0 and an unlocked worker
        /// matches it, since such a worker is idle, and -1 when no worker there has a completion
        /// time before the sentinel.
        /// </summary>
        public static int GetDiamondForComplete()
        {
            Worker finishW = null;
            DateTime dt = DateTime.MaxValue.ToUniversalTime();
            DateTime dt2 = dt;
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];
                if (w.unlock != 0 && w.mapNumber == BaseInfoManager.mapNumber)
                {
                    if (w.mapNumber == 0)
                    {
                        return 0;
                    }
                    if (w.completeDateTime < dt)
                    {
                        finishW = w;
                        dt = w.completeDateTime;
                    }
                }
            }
            // dt is unchanged only if no candidate had an earlier completion time, so the -1
            // result also covers workers whose time equals the sentinel.
            if (dt == dt2)
            {
                return -1;
            }

            return MaterialManager.GetDiamondForComplete((int)(finishW.completeDateTime - DateTime.UtcNow).TotalSeconds);
        }

        /// <summary>
        /// Same selection as GetDiamondForComplete but returns the worker: an idle match when the
        /// map number is 0, otherwise the one due soonest, or null if none.
        /// </summary>
        public static Worker GetWorkerForComplete()
        {
            Worker finishW = null;
            DateTime dt = DateTime.MaxValue.ToUniversalTime();
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];
                if (w.unlock != 0 && w.mapNumber == BaseInfoManager.mapNumber)
                {
                    if (w.mapNumber == 0)
                    {
                        return w;
                    }
                    if (w.completeDateTime < dt)
                    {
                        finishW = w;
                        dt = w.completeDateTime;
                    }
                }
            }
            return finishW;
        }

        /// <summary>
        /// Returns the first unlocked slot working on the shrine, or 0 if none.
        /// </summary>
        public static int GetShrineWorkerIndex()
        {
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];
                if (w.unlock != 0 && w.pbi == PutBuildingManager.PB_SHRINE_INDEX)
                {
                    return i;
                }
            }
            return 0;
        }


        //不具合で停止したworkerの修正
        public async static UniTask FixAll()
        {
            // Releases workers that are busy but have no building index, which Update never
            // processes because it requires a pbi other than 0.
            for (int i = 1; i < WorkerManager.WORKERS_LEN; i++)
            {
                Worker w = WorkerManager.workers[i];
                if (w.unlock != 0 && w.mapNumber != 0 && w.pbi == 0)
                {
                    w.Release();
                }
            }

            // Unlocking only sets the flag, so a slot that is already unlocked keeps its current
            // job.
            Worker mikoWorker = WorkerManager.workers[MIKO_WORKER_INDEX];
            if (mikoWorker.unlock == 0 && StaffManager.staffs[StaffManager.STAFF_NUMBER_MIKO].state != StaffInfo.STATE_NONE && StaffManager.staffs[StaffManager.STAFF_NUMBER_MIKO].level >= StaffManager.UNLOCK_MIKO_WORKER_LEVEL)
            {
                mikoWorker.unlock = 1;
            }

            if (FlagManager.isWorker4())
            {
                workers[SHOP_WORKER_INDEX].unlock = 1;
            }

            //武将情報を保存
            await SaveToLocal();
            // The save runs even when nothing was changed, and the idle count is stored again
            // afterwards.
            BaseInfoManager.SetWorker(GetWorkerNum());
        }
    }
}
