using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Async;

namespace LanreBex {
    /// <summary>
    /// Map constants, the object slots (gate, staff, shrine, stroll marker, mirrors) and the map's
    /// totals; chips are read from Main.mapChips.
    /// </summary>
    public static class MapManager {
        //--------定数
        //----マップサイズ
        public const int SIZE = 32;
        public const int X_SIZE = 32;
        public const int Y_SIZE = 32;
        public const int Z_SIZE = 40;

        //----オブジェクト種別 (objTypes)
        public const byte OBJ_TYPE_NONE = 0;
        public const byte OBJ_TYPE_SHRINE = 3;

        /// <summary>
        /// The staff number that starts LOOKED with its own max level: the priest (KANNUSHI), the
        /// one staff unlocked from the start (unlock level 0) whose skills run to level 320.
        /// </summary>
        public const int OBJ_NUMBER_KANNUSHI = StaffManager.STAFF_NUMBER_KANNUSHI;

        //----オブジェクト枠
        /// <summary>
        /// Slots: 0 gate, 9 shrine, 10 stroll marker, 11..14 mirrors (11 + number - 38); staff
        /// take the others from GetEmptyObjIndex.
        /// </summary>
        public const int OBJ_NUM = 16;
        public const int shrineIndex = 9;
        public const int INDEX_SANPOROUTE = 10;
        public const int INDEX_MIRROR_START = 11;
        public const int INDEX_MIRROR_END = 14;

        //----マップファイル map_N.bytes
        public const byte VERSION = 1;
        public const int CHIP_NUM = X_SIZE * Y_SIZE * Z_SIZE;
        /// <summary>Slot: type, number, direction (1 each), x, y, z (float).</summary>
        public const int OBJ_DATA_LEN = 3 + 4 * 3;
        /// <summary>Cell: type, number, direction, pbi of the object whose corner it is; 0s otherwise.</summary>
        public const int CHIP_DATA_LEN = 4;
        /// <summary>
        /// version(1) + checksum(8) + cameraX, cameraY(4 + 4) + 16 slots(15) + 40960 cells(4) =
        /// 164097 bytes; a file of another length is damaged.
        /// </summary>
        public const int TMP_DATA_LEN = 1 + 8 + 4 + 4 + OBJ_NUM * OBJ_DATA_LEN + CHIP_NUM * CHIP_DATA_LEN;

        //--------変数
        private static Main main = null;

        public static double checksum = 0;
        public static byte[] tmpData = new byte[TMP_DATA_LEN];

        /// <summary>0 = empty.</summary>
        public static byte[] objTypes = new byte[OBJ_NUM];
        public static byte[] objNumbers = new byte[OBJ_NUM];
        public static byte[] objDirections = new byte[OBJ_NUM];
        /// <summary>Position of each slot; -1 = absent.</summary>
        public static float[] xs = NewPositions();
        public static float[] ys = NewPositions();
        public static float[] zs = NewPositions();

        //----合計値 (PutBuildingManager.GetTotal*)
        public static double power = 0;
        public static double basePower = 0;
        public static double addCoin = 0;
        public static double addPrayer = 0;

        //----カメラ位置
        public static float cameraX = 0;
        public static float cameraY = 0;

        //--------メソッド
        /// <summary>初期化する</summary>
        public static void Init(Main main) {
            MapManager.main = main;
        }

        private static float[] NewPositions() {
            var ps = new float[OBJ_NUM];
            for (int i = 0; i < OBJ_NUM; i++) {
                ps[i] = -1;
            }
            return ps;
        }

        /// <summary>The chip at a cell; null outside the map.</summary>
        public static MapChip GetMapChip(int x, int y, int z) {
            if (x < 0 || X_SIZE <= x || y < 0 || Y_SIZE <= y || z < 0 || Z_SIZE <= z) {
                return null;
            }
            return main.mapChips[x + y * X_SIZE + z * X_SIZE * Y_SIZE];
        }

        /// <summary>Fills slot i.</summary>
        public static void SetObjData(int i, byte type, byte number, byte dir, int x, int y, int z) {
            objTypes[i] = type;
            objNumbers[i] = number;
            objDirections[i] = dir;
            xs[i] = x;
            ys[i] = y;
            zs[i] = z;
        }

        /// <summary>The first empty slot that no fixed object owns; -1 if none.</summary>
        public static int GetEmptyObjIndex() {
            for (int i = 0; i < OBJ_NUM; i++) {
                if (i == 0 || i == shrineIndex || i == INDEX_SANPOROUTE || (INDEX_MIRROR_START <= i && i <= INDEX_MIRROR_END)) {
                    continue;
                }
                if (objTypes[i] == OBJ_TYPE_NONE) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Whether the chip's cell of its object is solid; no collisions array means solid.</summary>
        public static bool isCollision(MapChip mc) {
            if (mc == null || mc.mo == null) {
                return false;
            }
            return mc.mo.collisions == null || mc.mo.collisions[mc.cx + mc.cy * mc.mo.wx + mc.cz * mc.mo.wx * mc.mo.wy];
        }

        /// <summary>
        /// May a walker h cells tall stand in the cell: inside the map, its h cells free of solid
        /// chips and a solid floor under it (z 0 is the floor of the map).
        /// isRoute: a route never runs through water. isHit: only walls count (a charging or thrown
        /// body needs no floor). isStep: a step in its lowest cell is climbed when entered from the
        /// side it faces (moving against its direction); it then needs h free cells above the step.
        /// </summary>
        public static bool isPassable(int x, int y, int z, byte dir, int h, bool isRoute = false, bool isHit = false, bool isStep = false) {
            if (x < 0 || X_SIZE <= x || y < 0 || Y_SIZE <= y || z < 0 || Z_SIZE < z + h) {
                return false;
            }
            // 経路は水を通らない
            if (isRoute && WaterManager.isWater(x, y, z)) {
                return false;
            }
            // 足元に床が要る
            if (!isHit && 0 < z && !isCollision(GetMapChip(x, y, z - 1))) {
                return false;
            }
            for (int i = 0; i < h; i++) {
                var mc = GetMapChip(x, y, z + i);
                if (!isCollision(mc)) {
                    continue;
                }
                // 段を正面から上る
                if (i == 0 && isStep && mc.isStep() && dir == ((mc.mo.direction + 2) & 3)) {
                    return isPassable(x, y, z + 1, dir, h, isRoute, isHit, false);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the object fits with its corner at x, y, z: inside the map and every cell empty
        /// but for cells of the object being moved, that is of the same pbi (buildings), or for
        /// pbi 0 of the object whose origin is mci `origin` (by default the corner itself, as a
        /// turn in place has it). A new object passes -1.
        /// </summary>
        public static bool isPuttable(MapObject mo, int x, int y, int z, int pbi, int? origin = null) {
            int own = origin ?? x + y * X_SIZE + z * X_SIZE * Y_SIZE;
            if (x < 0 || X_SIZE < x + mo.wx || y < 0 || Y_SIZE < y + mo.wy || z < 0 || Z_SIZE < z + mo.wz) {
                return false;
            }
            for (int iz = 0; iz < mo.wz; iz++) {
                for (int iy = 0; iy < mo.wy; iy++) {
                    for (int ix = 0; ix < mo.wx; ix++) {
                        var mc = GetMapChip(x + ix, y + iy, z + iz);
                        if (mc == null || mc.mo == null) {
                            continue;
                        }
                        if (mc.pbi == pbi && (pbi != 0 || (x + ix - mc.cx) + (y + iy - mc.cy) * X_SIZE + (z + iz - mc.cz) * X_SIZE * Y_SIZE == own)) {
                            continue;
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Whether a tree stands beside the object at mci (a cell next to one of its sides, corners
        /// excluded, on any of its layers).
        /// </summary>
        public static bool isTouchTree(int mci) {
            var mc = main.mapChips[mci];
            if (mc == null || mc.mo == null) {
                return false;
            }
            var mo = mc.mo;
            int x = mci % X_SIZE - mc.cx;
            int y = mci / X_SIZE % Y_SIZE - mc.cy;
            int z = mci / (X_SIZE * Y_SIZE) - mc.cz;
            for (int iz = z; iz < z + mo.wz; iz++) {
                for (int iy = y - 1; iy <= y + mo.wy; iy++) {
                    for (int ix = x - 1; ix <= x + mo.wx; ix++) {
                        bool isEdgeX = ix == x - 1 || ix == x + mo.wx;
                        bool isEdgeY = iy == y - 1 || iy == y + mo.wy;
                        if (isEdgeX == isEdgeY) {
                            continue;
                        }
                        var tc = GetMapChip(ix, iy, iz);
                        if (tc != null && tc.mo != null && tc.mo.isTree()) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Saves what an edit changes: storage counts and stacks, the map's buildings, the map
        /// and the workers (the order of Terminate.ExceptionQuitApplication).
        /// </summary>
        public static async UniTask Save(MapChip[] mapChips, int mapNumber, float cameraX, float cameraY) {
            //倉庫
            for (int type = 0; type < StorageInfoManager.storageInfosList.Length; type++) {
                await StorageInfoManager.SaveToLocal(type);
            }
            await StorageStackManager.SaveFromReserve();
            //建物
            await PutBuildingManager.SaveToLocal(mapNumber);
            //街
            await SaveMapToLocal(mapChips, mapNumber, cameraX, cameraY);
            //作業者
            await WorkerManager.SaveToLocal();
        }

        /// <summary>
        /// Writes map_N_.bytes, then copies it over map_N.bytes, so an interrupted write leaves
        /// one readable copy.
        /// </summary>
        public static async UniTask SaveMapToLocal(MapChip[] mapChips, int mapNumber, float cameraX, float cameraY) {
            int len = Serialize(mapChips, cameraX, cameraY);
            var fname = Path.Combine(Application.persistentDataPath, "map_" + mapNumber);
            var filePath = fname + "_.bytes";
            var dstPath = fname + ".bytes";
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                await fs.WriteAsync(tmpData, 0, len);
            }
            await Util.FileCopyAsync(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        public static void SaveMapToLocalSync(MapChip[] mapChips, int mapNumber, float cameraX, float cameraY) {
            int len = Serialize(mapChips, cameraX, cameraY);
            var fname = Path.Combine(Application.persistentDataPath, "map_" + mapNumber);
            var filePath = fname + "_.bytes";
            var dstPath = fname + ".bytes";
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                fs.Write(tmpData, 0, len);
            }
            Util.FileCopy(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        /// <summary>
        /// Fills tmpData (layout at TMP_DATA_LEN) and returns its length. The camera given becomes
        /// the map's camera. Cells hold the objects at their corner cell; the shrine and the
        /// mirrors are kept in their slots only, as their managers place them.
        /// </summary>
        public static int Serialize(MapChip[] mapChips, float cameraX, float cameraY) {
            MapManager.cameraX = cameraX;
            MapManager.cameraY = cameraY;
            var data = tmpData;
            data[0] = VERSION;
            int pos = 1 + 8;
            pos = Write(BitConverter.GetBytes(cameraX), pos);
            pos = Write(BitConverter.GetBytes(cameraY), pos);
            for (int i = 0; i < OBJ_NUM; i++) {
                data[pos] = objTypes[i];
                data[pos + 1] = objNumbers[i];
                data[pos + 2] = objDirections[i];
                pos += 3;
                pos = Write(BitConverter.GetBytes(xs[i]), pos);
                pos = Write(BitConverter.GetBytes(ys[i]), pos);
                pos = Write(BitConverter.GetBytes(zs[i]), pos);
            }
            for (int i = 0; i < CHIP_NUM; i++) {
                var mc = mapChips[i];
                if (mc != null && mc.mo != null && mc.cx == 0 && mc.cy == 0 && mc.cz == 0 && !mc.mo.isShrine() && !mc.mo.isSuijinkyo()) {
                    data[pos] = mc.mo.type;
                    data[pos + 1] = mc.mo.number;
                    data[pos + 2] = mc.mo.direction;
                    data[pos + 3] = (byte)mc.pbi;
                } else {
                    data[pos] = data[pos + 1] = data[pos + 2] = data[pos + 3] = 0;
                }
                pos += CHIP_DATA_LEN;
            }
            checksum = CreateCheckSum(data);
            Write(BitConverter.GetBytes(checksum), 1);
            return pos;
        }

        /// <summary>(byte + 3) * (13 + index) over everything after the checksum, times 0.7f.</summary>
        public static double CreateCheckSum(byte[] data) {
            double csum = 0;
            for (int i = 1 + 8; i < TMP_DATA_LEN; i++) {
                csum += (data[i] + 3) * (13d + i);
            }
            csum *= 0.7f;
            return csum;
        }

        /// <summary>Copies little-endian bytes into tmpData; returns the next position.</summary>
        static int Write(byte[] b, int pos) {
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b);
            }
            Buffer.BlockCopy(b, 0, tmpData, pos, b.Length);
            return pos + b.Length;
        }

        static byte[] Read(int pos, int len) {
            var b = new byte[len];
            Buffer.BlockCopy(tmpData, pos, b, 0, len);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b);
            }
            return b;
        }

        /// <summary>
        /// Reads one copy into tmpData; false when it fails to open, has the wrong length or a wrong
        /// checksum.
        /// </summary>
        static async UniTask<bool> ReadFromLocal(string filePath) {
            try {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    if (fs.Length != TMP_DATA_LEN) {
                        Debug.Log("ファイル破損 : " + filePath);
                        return false;
                    }
                    await fs.ReadAsync(tmpData, 0, TMP_DATA_LEN);
                }
            }
            catch (Exception e) {
                Debug.Log(e);
                return false;
            }
            checksum = BitConverter.ToDouble(Read(1, 8), 0);
            if (checksum != CreateCheckSum(tmpData)) {
                Debug.Log("map is invalid : " + filePath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Puts the map of mapNumber in place from map_N.bytes, or map_N_.bytes when that fails;
        /// with neither (a new game, or map 2 not yet made) the first map is made and saved. Then
        /// places the camera at the map's own, and sets the routes, the buildings' tree flags and
        /// workers, the totals and the grade counts.
        /// Throws "MAX_NUM" when a grade is over its limit (Terminate.ExceptionQuitApplication
        /// then puts the excess away), after everything is in place.
        /// </summary>
        public static async UniTask LoadMapFromLocal(MapChip[] mapChips, int mapNumber) {
            var fname = Path.Combine(Application.persistentDataPath, "map_" + mapNumber);
            ClearObjData();
            if (await ReadFromLocal(fname + ".bytes") || await ReadFromLocal(fname + "_.bytes")) {
                Deserialize();
            } else {
                await SetFirstMap(mapChips, mapNumber);
            }
            main.selectedMapChipIndex = -1;
            main.mainCamera.transform.position = new Vector3(cameraX, cameraY, main.mainCamera.transform.position.z);
            // CharacterManager.Set leaves a character paused: the map's staff act once it is loaded.
            foreach (var c in CharacterManager.GetStaffs()) CharacterManager.Start(c);

            SetRoutes();
            PutBuildingManager.SetTreeFlg(mapChips);
            PutBuildingManager.SetWorkerIndex(mapNumber);
            SetTotals();

            if (RecountGrades(mapChips)) {
                throw new Exception("MAX_NUM: map " + mapNumber + " has more objects of a grade than allowed.");
            }
        }

        /// <summary>Counts the buildings and trees placed per grade (PutCount); true when a grade is over its limit.</summary>
        public static bool RecountGrades(MapChip[] mapChips) {
            PutCount.Clear();
            bool isOver = false;
            for (int i = 0; i < CHIP_NUM; i++) {
                var mc = mapChips[i];
                if (mc != null && mc.mo != null && mc.cx == 0 && mc.cy == 0 && mc.cz == 0 && mc.mo.isBuildingTree()) {
                    if (PutCount.AddGradeCount(mc.mo.mog.grade, 1) < 0) {
                        isOver = true;
                    }
                }
            }
            return isOver;
        }

        /// <summary>
        /// Adds what map mapNumber has placed, per "type_number", to counts: the loaded map from its
        /// chips, the other from its file (nothing when it has none). The shrine and mirrors are
        /// placed by their managers, not from storage, and are left out.
        /// </summary>
        public static void CountPlaced(int mapNumber, Dictionary<string, int> counts) {
            if (mapNumber == BaseInfoManager.mapNumber) {
                for (int i = 0; i < CHIP_NUM; i++) {
                    var mc = main.mapChips[i];
                    if (mc != null && mc.cx == 0 && mc.cy == 0 && mc.cz == 0 && !mc.mo.isShrine() && !mc.mo.isSuijinkyo()) {
                        Count(counts, mc.mo.type, mc.mo.number);
                    }
                }
                RecountGrades(main.mapChips);
                return;
            }
            var fname = Path.Combine(Application.persistentDataPath, "map_" + mapNumber);
            foreach (var path in new string[] { fname + ".bytes", fname + "_.bytes" }) {
                if (!File.Exists(path)) continue;
                var data = File.ReadAllBytes(path);
                if (data.Length != TMP_DATA_LEN || BitConverter.ToDouble(data, 1) != CreateCheckSum(data)) continue;
                int pos = 1 + 8 + 8 + OBJ_NUM * OBJ_DATA_LEN;
                for (int i = 0; i < CHIP_NUM; i++, pos += CHIP_DATA_LEN) {
                    if (data[pos] != OBJ_TYPE_NONE) {
                        Count(counts, data[pos], data[pos + 1]);
                    }
                }
                return;
            }
        }

        static void Count(Dictionary<string, int> counts, int type, int number) {
            counts.TryGetValue(type + "_" + number, out int n);
            counts[type + "_" + number] = n + 1;
        }

        /// <summary>Empties every slot.</summary>
        static void ClearObjData() {
            for (int i = 0; i < OBJ_NUM; i++) {
                objTypes[i] = OBJ_TYPE_NONE;
                objNumbers[i] = 0;
                objDirections[i] = 0;
                xs[i] = ys[i] = zs[i] = -1;
            }
        }

        /// <summary>
        /// Puts tmpData's map in place: the cells' objects, then each slot through its manager
        /// (0 gate, 9 shrine, INDEX_SANPOROUTE marker, 11..14 mirrors, type 5 staff), which fill
        /// the slots again.
        /// </summary>
        static void Deserialize() {
            int pos = 1 + 8;
            cameraX = BitConverter.ToSingle(Read(pos, 4), 0);
            cameraY = BitConverter.ToSingle(Read(pos + 4, 4), 0);
            pos += 8;
            int slotPos = pos;
            pos += OBJ_NUM * OBJ_DATA_LEN;
            for (int i = 0; i < CHIP_NUM; i++) {
                byte type = tmpData[pos];
                if (type != OBJ_TYPE_NONE) {
                    var mo = MapObjects.mapObjects[type + "_" + tmpData[pos + 1] + "_" + tmpData[pos + 2]];
                    main.PutMapObject(mo, i % X_SIZE, i / X_SIZE % Y_SIZE, i / (X_SIZE * Y_SIZE), 0, tmpData[pos + 3]);
                }
                pos += CHIP_DATA_LEN;
            }

            bool isEnter = false;
            bool isSanpo = false;
            for (int i = 0; i < OBJ_NUM; i++) {
                pos = slotPos + i * OBJ_DATA_LEN;
                byte type = tmpData[pos];
                int number = tmpData[pos + 1];
                int dir = tmpData[pos + 2];
                int x = (int)BitConverter.ToSingle(Read(pos + 3, 4), 0);
                int y = (int)BitConverter.ToSingle(Read(pos + 7, 4), 0);
                int z = (int)BitConverter.ToSingle(Read(pos + 11, 4), 0);
                if (type == OBJ_TYPE_NONE) {
                    continue;
                }
                if (i == 0) {
                    EnterManager.Set(x, y, z, dir);
                    isEnter = true;
                } else if (i == shrineIndex) {
                    ShrineManager.Set(x, y, z, number, dir, main);
                } else if (i == INDEX_SANPOROUTE) {
                    SanpoManager.Set(x, y, z, dir);
                    isSanpo = true;
                } else if (INDEX_MIRROR_START <= i && i <= INDEX_MIRROR_END) {
                    SuijinkyoManager.Set(x, y, z, number, dir, main);
                } else if (type == 5) {
                    CharacterManager.Set(x, y, z, number, dir, main);
                }
            }
            if (!isEnter) {
                EnterManager.Remove();
            }
            if (!isSanpo) {
                SanpoManager.Remove();
            }
        }

        /// <summary>
        /// The first map, for a new game and for map 2 before it is first saved: ground across
        /// z 0, the shrine (the model of the shrine level's tier) with the gate in front of it on
        /// open ground, and the staff every game starts with (the priest). Saved at once.
        /// </summary>
        public static async UniTask SetFirstMap(MapChip[] mapChips, int mapNumber) {
            ClearObjData();
            //地面
            var ground = MapObjects.mapObjects["1_1_0"];
            for (int y = 0; y < Y_SIZE; y++) {
                for (int x = 0; x < X_SIZE; x++) {
                    main.PutMapObject(ground, x, y, 0, 0, 0);
                }
            }
            //社 (段階は ShrineManager.ChangeLevel と同じ)
            int n1 = (BaseInfoManager.shrineLv - 15) / 5 + 1;
            if (BaseInfoManager.shrineLv < 15) {
                n1 = 0;
            }
            if (ShrineManager.shrineNumbers.Length <= n1) {
                n1 = ShrineManager.shrineNumbers.Length - 1;
            }
            ShrineManager.Set(14, 8, 1, ShrineManager.shrineNumbers[n1], 0, main);
            //門 (-Y 向き, 社へ)
            EnterManager.Set(16, 24, 1, 1);
            //鳥居: 門から社への道の上 (Lv.1 の敵 75 = 鳥居 50 + 社 25 で最初の戦闘に勝てる)
            var torii = MapObjects.mapObjects["3_13_0"];
            int pbi = PutBuildingManager.GetUseableIndex();
            main.PutMapObject(torii, 16, 20, 1, 0, pbi);
            var pb = PutBuildingManager.putBuildings[pbi];
            pb.mapNumber = mapNumber;
            pb.level = 1;
            pb.maxLevel = Grade.DEFAULT_MAX_LEVEL;
            pb.mci = main.GetMci(16, 20, 1);
            pb.checksum = PutBuilding.CreateCheckSum(pb);
            await PutBuildingManager.SaveToLocal(mapNumber);
            //地面と鳥居は持ち物 (倉庫に戻せる)
            AddTotal(1, 1, X_SIZE * Y_SIZE);
            AddTotal(3, 13, 1);
            await StorageInfoManager.SaveToLocal(1);
            await StorageInfoManager.SaveToLocal(3);
            SanpoManager.Remove();
            //斎主
            CharacterManager.Set(12, 14, 1, StaffManager.staffMasters[OBJ_NUMBER_KANNUSHI].charaNumber, 2, main);

            //カメラ: マップの中央
            var center = Main.MapToWorld(X_SIZE / 2, Y_SIZE / 2, 0, 0);
            await SaveMapToLocal(mapChips, mapNumber, center.x, center.y);
        }

        static void AddTotal(int type, int number, int num) {
            var si = StorageInfoManager.Get(type, number);
            si.total += num;
            si.checksum = StorageInfo.CreateCheckSum(si);
        }

        /// <summary>
        /// Routes from the slots: worshipers to the goal beside the shrine (ShrineManager.SetRouteGoal),
        /// strollers to the stroll marker. Call after the map changes.
        /// </summary>
        public static void SetRoutes() {
            RouteManager.ClearRoute(RouteManager.TYPE_SHRINE);
            if (objTypes[shrineIndex] != OBJ_TYPE_NONE) {
                ShrineManager.SetRouteGoal(main);
                RouteManager.SetRoute(RouteManager.TYPE_SHRINE);
            }
            // Worshipers walk back to the gate on route TYPE_ENTER (WorshiperManager.Update).
            RouteManager.ClearRoute(RouteManager.TYPE_ENTER);
            if (objTypes[0] != OBJ_TYPE_NONE) {
                RouteManager.SetGoal(RouteManager.TYPE_ENTER, (int)EnterManager.mapPos.x, (int)EnterManager.mapPos.y, (int)EnterManager.mapPos.z, objDirections[0]);
                RouteManager.SetRoute(RouteManager.TYPE_ENTER);
            }
            RouteManager.ClearRoute(RouteManager.TYPE_SANPO);
            if (objTypes[INDEX_SANPOROUTE] != OBJ_TYPE_NONE) {
                RouteManager.SetGoal(RouteManager.TYPE_SANPO, (int)xs[INDEX_SANPOROUTE], (int)ys[INDEX_SANPOROUTE], (int)zs[INDEX_SANPOROUTE], objDirections[INDEX_SANPOROUTE]);
                RouteManager.SetRoute(RouteManager.TYPE_SANPO);
            }
        }

        /// <summary>The map's totals, as WorkerManager recomputes them after a level-up; the HUD shows the power.</summary>
        public static void SetTotals() {
            power = PutBuildingManager.GetTotalPower();
            basePower = PutBuildingManager.GetTotalBasePower();
            addCoin = PutBuildingManager.GetTotalAddCoin();
            addPrayer = PutBuildingManager.GetTotalAddPrayer();
            UiManager.SetNumber(UiManager.NUMBER_TYPE_POWER, power);
        }

        /// <summary>
        /// Takes the object whose origin is mci off the map into storage, as Terminate.cs does: a
        /// building's level goes onto the storage stack and its worker is released (returns true
        /// then: the workers need saving).
        /// </summary>
        public static async UniTask<bool> RemoveToStorage(MapChip[] mapChips, int mci, int mapNumber) {
            var mc = mapChips[mci];
            var mo = mc.mo;
            bool needRelease = false;
            //倉庫に格納する (建物と樹木はプレートの数と等級の数も)
            if (mo.isBuildingTree()) {
                StorageManager.AddObject(mo.type, mo.number, 1);
                PutCount.AddGradeCount(mo.mog.grade, -1);
            } else {
                StorageInfoManager.Get(mo.type, mo.number).Add(1, false);
            }
            if (mc.pbi != 0) {
                var pb = PutBuildingManager.putBuildings[mc.pbi];
                await StorageStackManager.Push(mo.type, mo.number, new StorageStackInfo(pb.level, pb.maxLevel));
                StorageStackManager.ReserveForSave(mo.type, mo.number);
                if (pb.workerIndex != 0) {
                    needRelease = true;
                    WorkerManager.workers[pb.workerIndex].Release();
                }
                PutBuildingManager.Clear(PutBuildingManager.putBuildings, mapNumber, mc.pbi);
            }
            main.RemoveMapObject(mci);
            return needRelease;
        }

        /// <summary>
        /// The map reset (ConfigWindow, text 269): every building and tree but the shrine and the
        /// mirrors goes back to storage as Terminate.ExceptionQuitApplication does it (a building
        /// with a PutBuilding keeps its level on the storage stack, and its worker is released);
        /// the terrain (types 1 and 2) returns to a new map's ground layer at z 0 (SetFirstMap),
        /// other pieces going to storage and holes taking a held ground piece where there is one.
        /// The rest of the map stays. Then everything is saved.
        /// </summary>
        public static async UniTask RemoveAllBuildingTree(MapChip[] mapChips, int mapNumber) {
            bool needRelease = false;
            var ground = MapObjects.mapObjects["1_1_0"];
            for (int mci = 0; mci < CHIP_NUM; mci++) {
                var mc = mapChips[mci];
                if (mc == null || mc.mo == null || mc.cx != 0 || mc.cy != 0 || mc.cz != 0) {
                    continue;
                }
                var mo = mc.mo;
                bool isTerrain = (mo.type == 1 || mo.type == 2) && !(mo == ground && mci < X_SIZE * Y_SIZE);
                if (!isTerrain && (!mo.isBuildingTree() || mo.isShrine() || mo.isSuijinkyo())) {
                    continue;
                }
                needRelease |= await RemoveToStorage(mapChips, mci, mapNumber);
            }
            //地面
            for (int mci = 0; mci < X_SIZE * Y_SIZE; mci++) {
                if (mapChips[mci] == null) {
                    main.PutMapObject(ground, mci % X_SIZE, mci / X_SIZE, 0, 0, 0);
                    StorageInfoManager.Get(1, 1).Add(-1);
                }
            }
            PutBuildingManager.SetTreeFlg(mapChips);
            SetTotals();
            SetRoutes();

            //倉庫
            await StorageInfoManager.SaveToLocal(1);
            await StorageInfoManager.SaveToLocal(2);
            await StorageInfoManager.SaveToLocal(3);
            await StorageInfoManager.SaveToLocal(4);
            await StorageStackManager.SaveFromReserve();
            //建物
            await PutBuildingManager.SaveToLocal(mapNumber);
            //街
            await SaveMapToLocal(mapChips, mapNumber, cameraX, cameraY);
            //作業者
            if (needRelease) {
                await WorkerManager.SaveToLocal();
            }
        }
    }
}
