/*
 * Keeps the player's base progress in static fields and moves it to and from a fixed 79-byte
 * little-endian record. The record is stored locally as bi.bytes, with bi_.bytes as the write
 * target and fallback, or exchanged with a game server. Serialize fills the shared tmpData buffer
 * and stamps a weighted checksum. Deserialize validates signature, length and that checksum while
 * copying each value into both the live field and its underscore-prefixed shadow. Check compares
 * live fields with the shadows to decide whether CheckAndSave should write, then resyncs the
 * shadows; the Set and Add helpers clamp values and push them to UiManager.
 */
using UniRx.Async;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace LanreBex {
    public sealed class BaseInfoManager {

        /// <summary>
        /// Record format number, written into byte 2 right after the two signature bytes.
        /// </summary>
        public const byte VERSION = 1;
        /// <summary>
        /// Bytes 0 and 1 of every record must equal SIGNATURE1 and SIGNATURE2 or Deserialize
        /// rejects the data.
        /// </summary>
        public const byte SIGNATURE1 = (byte)'J';
        public const byte SIGNATURE2 = (byte)'N';

        /// <summary>
        /// Record size: signature 2 + version 1 + checksum 8 + seven 4-byte ints + four 2-byte
        /// shorts + four 8-byte values (coin, prayer, two timestamps) = 79 bytes; LoadFromLocal
        /// treats a primary file of any other size as damaged.
        /// </summary>
        public const int TMP_DATA_LEN = 1 + 1 + 1 + 8 + 7 * 4 + 4 * 2 + 4 * 8;

        /// <summary>
        /// Last checksum read by Deserialize or produced by Serialize; it is not part of the Check
        /// comparison.
        /// </summary>
        public static double checksum = 0;
        /// <summary>
        /// Each live value has an underscore-prefixed shadow holding its value at the last
        /// Deserialize or Check; Check reports a change when any pair differs.
        /// </summary>
        public static int jinjaLv = 1;
        public static int _jinjaLv = 1;
        public static int shrineLv = 1;
        public static int _shrineLv = 1;
        public static short mapNumber = 1;
        public static short _mapNumber = 1;
        public static short geneLevel = 0;
        public static short _geneLevel = 0;
        public static short restore = 0;
        public static short _restore = 0;
        public static short acceptStep = 0;
        public static short _acceptStep = 0;
        public static double coin = 0;
        public static double _coin = 0;
        public static double prayer = 0;
        public static double _prayer = 0;
        public static int orb = 1;
        public static int _orb = 1;
        public static int diamond = 20;
        public static int _diamond = 20;
        public static int worker = 2;
        public static int _worker = 2;
        public static int workerMax = 2;
        public static int _workerMax = 2;
        public static int shrineMaxLv = 15;
        public static int _shrineMaxLv = 15;

        /// <summary>
        /// Both timestamps are stored through DateTime.ToBinary, which keeps the Kind, so
        /// Deserialize can restore them and normalize to UTC.
        /// </summary>
        public static DateTime lastTime = DateTime.UtcNow;
        public static DateTime _lastTime = DateTime.UtcNow;
        public static DateTime lastDailyTime = DateTime.MinValue.ToUniversalTime();
        public static DateTime _lastDailyTime = DateTime.MinValue.ToUniversalTime();

        /// <summary>
        /// One buffer shared by every load and save: Serialize overwrites it, LoadFromLocal reads
        /// files into it, and CopyTmpData snapshots it for upload.
        /// </summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN];

        // サーバーのアドレス: 設定 GAME_SERVER (既定はこのマシンの 3000 番)
        static string ServerUrl() {
            return (Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:3000").TrimEnd('/');
        }

        /// <summary>
        /// Downloads the record and loads it; on an HTTP or network error it only logs and leaves
        /// the statics untouched, while malformed bytes make Deserialize throw out of this method.
        /// </summary>
        public async static UniTask LoadFromRemote() {
            UnityWebRequest uwr = UnityWebRequest.Get(ServerUrl() + "/info/bi.bytes");
            await uwr.SendWebRequest();

            if (uwr.isHttpError || uwr.isNetworkError) {
                Debug.Log(uwr.error);
            } else {
                byte[] data = uwr.downloadHandler.data;
                Deserialize(data);
            }
        }

        // ロード
        public static async UniTask LoadFromLocal() {
            // Primary file is bi.bytes; bi_.bytes is the file SaveToLocal writes first, so it
            // serves as the fallback.
            string fname = Path.Combine(Application.persistentDataPath, "bi");
            string path = fname + ".bytes";
            try {
                using (FileStream fs = new FileStream(path,
                    FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    long length = fs.Length;
                    // A primary file of any size other than 79 bytes is treated as damaged and the
                    // fallback file is read instead.
                    if (length == TMP_DATA_LEN) {
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                    } else {
                        Debug.Log("ファイル破損 : " + path);
                        path = fname + "_.bytes";
                        using (FileStream fs2 = new FileStream(path,
                            FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                            await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
                        }
                    }
                }
            } catch (Exception e) {
                // Any failure opening or reading the primary, such as a missing file, also falls
                // back to bi_.bytes.
                Debug.Log(e);
                try {
                    path = fname + "_.bytes";
                    using (FileStream fs3 = new FileStream(path,
                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                        await fs3.ReadAsync(tmpData, 0, (int)fs3.Length);
                    }
                } catch (Exception e2) {
                    // With neither file readable, the current statics (the defaults on a first
                    // run) are saved, which also fills tmpData through Serialize, so the
                    // Deserialize below reads a valid record.
                    Debug.Log(e2);
                    await SaveToLocal();
                }
            }

            // All paths end here; Deserialize throws if tmpData holds a bad signature or checksum.
            Deserialize(tmpData);
        }

        /// <summary>
        /// Throws when the stored value differs from one recomputed from the current fields; the
        /// compare is exact, so every field must round-trip bit for bit.
        /// </summary>
        public static void CheckSum(double cs) {
            if (cs != CreateCheckSum()) {
                throw new System.Exception("bi is invalid.");
            }
        }

        /// <summary>
        /// Weighted sum of all fields, weights 13 through 27 in field order, scaled by the float
        /// literal 0.7f widened to double. With the defaults the non-time terms are
        /// 13+14+15+21+440+46+48+375 = 972, and the two ToBinary timestamps dominate the total.
        /// </summary>
        public static double CreateCheckSum() {
            return ((
            (jinjaLv) * 13d +
            (shrineLv) * 14d +
            (mapNumber) * 15d +
            (geneLevel) * 16d +
            (restore) * 17d +
            (acceptStep) * 18d +
            (coin) * 19d +
            (prayer) * 20d +
            (orb) * 21d +
            (diamond) * 22d +
            (worker) * 23d +
            (workerMax) * 24d +
            (shrineMaxLv) * 25d +
            (lastTime.ToBinary()) * 26d +
            (lastDailyTime.ToBinary()) * 27d
            ) * 0.7f);
        }

        /// <summary>
        /// Reads fields at fixed offsets in the same order Serialize writes them, starting at
        /// offset 3. Each field is copied into a scratch buffer and reversed on big-endian hosts,
        /// since the record is little-endian. Longer input is accepted and bytes past 79 are
        /// ignored.
        /// </summary>
        public static void Deserialize(byte[] data) {
            Debug.Log("bi Deserialize() start!");

            if (data == null) {
                throw new System.Exception("bi data is null.");
            }

            if (data.Length < TMP_DATA_LEN) {
                throw new System.Exception("bi data is too short. len = " + data.Length);
            }

            if (data[0] != SIGNATURE1 || data[1] != SIGNATURE2) {
                throw new System.Exception("bi data is not bi-data. len = " + data.Length + " data = " + BitConverter.ToString(data));
            }
            byte ver = data[2];

            byte[] b2 = new byte[2];
            byte[] b4 = new byte[4];
            byte[] b8 = new byte[8];

            int idx = 3;

            // Offset 3 holds the 8-byte checksum, which is compared against the decoded fields
            // only at the end.
            System.Buffer.BlockCopy(data, idx, b8, 0, 8);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b8);
            }
            checksum = BitConverter.ToDouble(b8, 0);
            idx += 8;

            System.Buffer.BlockCopy(data, idx, b4, 0, 4);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b4);
            }
            // Each decoded value is also copied to its shadow so Check sees freshly loaded data as
            // unchanged.
            jinjaLv = BitConverter.ToInt32(b4, 0);
            _jinjaLv = jinjaLv;
            idx += 4;

            System.Buffer.BlockCopy(data, idx, b4, 0, 4);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b4);
            }
            shrineLv = BitConverter.ToInt32(b4, 0);
            _shrineLv = shrineLv;
            idx += 4;

            System.Buffer.BlockCopy(data, idx, b2, 0, 2);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b2);
            }
            mapNumber = BitConverter.ToInt16(b2, 0);
            _mapNumber = mapNumber;
            idx += 2;

            System.Buffer.BlockCopy(data, idx, b2, 0, 2);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b2);
            }
            geneLevel = BitConverter.ToInt16(b2, 0);
            _geneLevel = geneLevel;
            idx += 2;

            System.Buffer.BlockCopy(data, idx, b2, 0, 2);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b2);
            }
            restore = BitConverter.ToInt16(b2, 0);
            _restore = restore;
            idx += 2;

            System.Buffer.BlockCopy(data, idx, b2, 0, 2);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b2);
            }
            acceptStep = BitConverter.ToInt16(b2, 0);
            _acceptStep = acceptStep;
            idx += 2;

            System.Buffer.BlockCopy(data, idx, b8, 0, 8);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b8);
            }
            coin = BitConverter.ToDouble(b8, 0);
            _coin = coin;
            idx += 8;

            System.Buffer.BlockCopy(data, idx, b8, 0, 8);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b8);
            }
            prayer = BitConverter.ToDouble(b8, 0);
            _prayer = prayer;
            idx += 8;

            System.Buffer.BlockCopy(data, idx, b4, 0, 4);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b4);
            }
            orb = BitConverter.ToInt32(b4, 0);
            _orb = orb;
            idx += 4;

            System.Buffer.BlockCopy(data, idx, b4, 0, 4);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b4);
            }
            diamond = BitConverter.ToInt32(b4, 0);
            _diamond = diamond;
            idx += 4;

            System.Buffer.BlockCopy(data, idx, b4, 0, 4);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b4);
            }
            worker = BitConverter.ToInt32(b4, 0);
            _worker = worker;
            idx += 4;

            System.Buffer.BlockCopy(data, idx, b4, 0, 4);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b4);
            }
            workerMax = BitConverter.ToInt32(b4, 0);
            _workerMax = workerMax;
            idx += 4;

            System.Buffer.BlockCopy(data, idx, b4, 0, 4);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b4);
            }
            shrineMaxLv = BitConverter.ToInt32(b4, 0);
            _shrineMaxLv = shrineMaxLv;
            idx += 4;

            System.Buffer.BlockCopy(data, idx, b8, 0, 8);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b8);
            }
            // ToBinary keeps the DateTimeKind, so a UTC value round-trips as is and a local one is
            // converted to UTC here.
            lastTime = DateTime.FromBinary(BitConverter.ToInt64(b8, 0)).ToUniversalTime();
            _lastTime = lastTime;
            idx += 8;

            System.Buffer.BlockCopy(data, idx, b8, 0, 8);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b8);
            }
            lastDailyTime = DateTime.FromBinary(BitConverter.ToInt64(b8, 0)).ToUniversalTime();
            _lastDailyTime = lastDailyTime;
            idx += 8;

            // The checksum is verified only after every field and shadow has been assigned, so
            // when it throws the statics already hold the rejected record's values.
            CheckSum(checksum);

            Debug.Log("bi Deserialize() end!");
        }

        /// <summary>
        /// Returns a fresh copy of the first len bytes, giving the caller a snapshot that later
        /// Serialize calls cannot change.
        /// </summary>
        public static byte[] CopyTmpData(int len) {
            byte[] newData = new byte[len];
            System.Buffer.BlockCopy(tmpData, 0, newData, 0, len);
            return newData;
        }

        /// <summary>
        /// Posts the serialized record as a multipart form, with the field number set to 0 and the
        /// bytes sent as file bi.bytes.
        /// </summary>
        public async static UniTask SaveToRemote() {
            byte[] data = CopyTmpData(Serialize());

            WWWForm form = new WWWForm();
            form.AddField("number", 0);
            form.AddBinaryData("datafile", data, "bi.bytes", "application/octet-stream");

            await UnityWebRequest.Post(ServerUrl() + "/savebi", form).SendWebRequest();
        }

        /// <summary>
        /// Writes to bi_.bytes first and only then copies it to bi.bytes, so the primary is touched
        /// only after the full record is written and the stream closed; LoadFromLocal falls back to
        /// bi_.bytes if the primary is damaged.
        /// </summary>
        public static async UniTask SaveToLocal() {
            // index is the record length returned by Serialize, 79.
            int index = Serialize();

            string path = Path.Combine(Application.persistentDataPath, "bi");
            string filePath = path + "_.bytes";
            string dstPath = path + ".bytes";
            using (var fs = new FileStream(filePath,
                FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                await fs.WriteAsync(tmpData, 0, index);
            }

            await Util.FileCopyAsync(filePath, dstPath);

            Debug.Log("save path = " + dstPath);
        }

        /// <summary>
        /// Blocking twin of SaveToLocal with the same write-then-copy order, for callers that
        /// cannot await.
        /// </summary>
        public static void SaveToLocalSync() {
            int index = Serialize();

            string fname = Path.Combine(Application.persistentDataPath, "bi");
            string filePath = fname + "_.bytes";
            string dstPath = fname + ".bytes";
            using (var fs = new FileStream(filePath,
                FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {

                fs.Write(tmpData, 0, index);
            }

            Util.FileCopy(filePath, dstPath);

            Debug.Log("save path = " + dstPath);
        }

        /// <summary>
        /// Fills tmpData in place and returns the number of bytes written, always 79. The checksum
        /// is recomputed from the current fields first, so it matches the values that follow.
        /// </summary>
        public static int Serialize() {
            byte[] data = tmpData;
            data[0] = SIGNATURE1;
            data[1] = SIGNATURE2;
            data[2] = VERSION;

            byte[] bytes;
            int idx = 3;

            checksum = CreateCheckSum();
            bytes = System.BitConverter.GetBytes(checksum);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 8);
            idx += 8;

            // Field order and widths here must match Deserialize and TMP_DATA_LEN; adding or
            // reordering a field also changes CreateCheckSum.
            bytes = System.BitConverter.GetBytes(jinjaLv);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 4);
            idx += 4;

            bytes = System.BitConverter.GetBytes(shrineLv);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 4);
            idx += 4;

            bytes = System.BitConverter.GetBytes(mapNumber);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 2);
            idx += 2;

            bytes = System.BitConverter.GetBytes(geneLevel);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 2);
            idx += 2;

            bytes = System.BitConverter.GetBytes(restore);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 2);
            idx += 2;

            bytes = System.BitConverter.GetBytes(acceptStep);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 2);
            idx += 2;

            bytes = System.BitConverter.GetBytes(coin);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 8);
            idx += 8;


            bytes = System.BitConverter.GetBytes(prayer);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 8);
            idx += 8;


            bytes = System.BitConverter.GetBytes(orb);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 4);
            idx += 4;

            bytes = System.BitConverter.GetBytes(diamond);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 4);
            idx += 4;

            bytes = System.BitConverter.GetBytes(worker);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 4);
            idx += 4;

            bytes = System.BitConverter.GetBytes(workerMax);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 4);
            idx += 4;

            bytes = System.BitConverter.GetBytes(shrineMaxLv);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 4);
            idx += 4;


            bytes = System.BitConverter.GetBytes(lastTime.ToBinary());
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 8);
            idx += 8;

            bytes = System.BitConverter.GetBytes(lastDailyTime.ToBinary());
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            System.Buffer.BlockCopy(bytes, 0, data, idx, 8);
            idx += 8;

            return idx;
        }

        /// <summary>
        /// Saves only when Check reports a change since the last Deserialize or Check.
        /// </summary>
        public static async UniTask CheckAndSave() {
            if (Check()) {
                await SaveToLocal();
            }
        }

        public static void CheckAndSaveSync() {
            if (Check()) {
                SaveToLocalSync();
            }
        }

        /// <summary>
        /// Returns true if any live field differs from its shadow, then copies every live field
        /// into its shadow regardless, so an immediate second call returns false. Because the
        /// shadows are updated before the caller saves, a save that throws is not repeated by the
        /// next CheckAndSave unless a value changes again.
        /// </summary>
        public static bool Check() {
            bool res = false;

            if (jinjaLv != _jinjaLv ||
                shrineLv != _shrineLv ||
                mapNumber != _mapNumber ||
                geneLevel != _geneLevel ||
                restore != _restore ||
                acceptStep != _acceptStep ||
                coin != _coin ||
                prayer != _prayer ||
                orb != _orb ||
                diamond != _diamond ||
                worker != _worker ||
                workerMax != _workerMax ||
                shrineMaxLv != _shrineMaxLv ||
                lastTime != _lastTime ||
                lastDailyTime != _lastDailyTime) {

                res = true;
            }

            _jinjaLv = jinjaLv;
            _shrineLv = shrineLv;
            _mapNumber = mapNumber;
            _geneLevel = geneLevel;
            _restore = restore;
            _acceptStep = acceptStep;
            _coin = coin;
            _prayer = prayer;
            _orb = orb;
            _diamond = diamond;
            _worker = worker;
            _workerMax = workerMax;
            _shrineMaxLv = shrineMaxLv;
            _lastTime = lastTime;
            _lastDailyTime = lastDailyTime;

            return res;
        }

        /// <summary>
        /// Levels below 1 are raised to 1 before storing and updating the display.
        /// </summary>
        public static void SetLevel(int num) {
            if (num < 1) {
                num = 1;
            }
            jinjaLv = num;
            UiManager.SetNumber(UiManager.NUMBER_TYPE_LEVEL, num, -1);
        }
        /// <summary>
        /// Goes through SetLevel so the clamp applies, e.g. jinjaLv 3 with AddLevel(-5) calls
        /// SetLevel(-2), which stores 1.
        /// </summary>
        public static void AddLevel(int num) {
            SetLevel(jinjaLv + num);
        }

        /// <summary>
        /// Negative amounts clamp to 0; each Set helper with a UiManager call pushes the stored,
        /// clamped value to the display.
        /// </summary>
        public static void SetCoin(double num) {
            if (num < 0) {
                num = 0;
            }
            coin = num;
            UiManager.SetNumber(UiManager.NUMBER_TYPE_COIN, num, -1);
        }
        /// <summary>
        /// Subtracting more than is held leaves 0: coin 5 with AddCoin(-8) calls SetCoin(-3), which
        /// stores 0.
        /// </summary>
        public static void AddCoin(double num) {
            SetCoin(coin + num);
        }

        public static void SetPrayer(double num) {
            if (num < 0) {
                num = 0;
            }
            prayer = num;
            UiManager.SetNumber(UiManager.NUMBER_TYPE_PRAYER, num, -1);
        }
        public static void AddPrayer(double num) {
            SetPrayer(prayer + num);
        }

        /// <summary>
        /// Orb, diamond, worker and workerMax follow the same clamp-at-0 and display pattern.
        /// </summary>
        public static void SetOrb(int num) {
            if (num < 0) {
                num = 0;
            }
            orb = num;
            UiManager.SetNumber(UiManager.NUMBER_TYPE_ORB, num, -1);
        }
        public static void AddOrb(int num) {
            SetOrb(orb + num);
        }

        public static void SetDiamond(int num) {
            if (num < 0) {
                num = 0;
            }
            diamond = num;
            UiManager.SetNumber(UiManager.NUMBER_TYPE_DIAMOND, num, -1);
        }
        public static void AddDiamond(int num) {
            SetDiamond(diamond + num);
        }

        public static void SetWorker(int num) {
            if (num < 0) {
                num = 0;
            }
            worker = num;
            UiManager.SetNumber(UiManager.NUMBER_TYPE_WORKER, num, -1);
        }
        public static void AddWorker(int num) {
            SetWorker(worker + num);
        }

        public static void SetWorkerMax(int num) {
            if (num < 0) {
                num = 0;
            }
            workerMax = num;
            UiManager.SetNumber(UiManager.NUMBER_TYPE_WORKER_MAX, num, -1);
        }
        public static void AddWorkerMax(int num) {
            SetWorkerMax(workerMax + num);
        }

        /// <summary>
        /// Clamps like the others but sends nothing to UiManager.
        /// </summary>
        public static void SetGeneLevel(short level) {
            if (level < 0) level = 0;
            geneLevel = level;
        }

        /// <summary>
        /// Stored as given, with no UTC conversion; Deserialize converts to UTC when loading.
        /// </summary>
        public static void SetLastTime(DateTime time) {
            lastTime = time;
        }
        public static void SetLastDailyTime(DateTime time) {
            lastDailyTime = time;
        }

        /// <summary>
        /// Any nonzero restore value counts as set.
        /// </summary>
        public static bool isRestore() {
            return restore != 0;
        }
        /// <summary>
        /// The int is narrowed to a byte before being stored in the short field; in the default
        /// unchecked context only the low 8 bits survive, so 256 stores 0 and isRestore then
        /// returns false, while -1 stores 255.
        /// </summary>
        public static void SetRestore(int flag) {
            restore = (byte)flag;
        }
    }
}
