/*
 * Keeps eight UTC DateTime slots in static memory and persists them to a fixed 73-byte file under
 * Application.persistentDataPath, laid out as a version byte, a double checksum and eight
 * little-endian DateTime.ToBinary values. Saving serializes into the shared tmpData buffer, writes
 * it to "t_.bytes" and copies that to "t.bytes". Loading reads "t.bytes" and falls back to
 * "t_.bytes". If neither can be read, the slots are reset and saved fresh. The times array holds
 * current values and _times a snapshot, so Check and the CheckAndSave methods write to disk only
 * after a setter has changed a slot.
 */
using System;
using UniRx.Async;
using UnityEngine;


namespace LanreBex {
    public sealed class TimeManager {
        public static double checksum = 0.0;
        /// <summary>
        /// Current values, changed through the setters. _times mirrors the last loaded, cleared or
        /// checked state and only exists for comparison in Check.
        /// </summary>
        public static DateTime[] times = new DateTime[TIME_NUM];
        public static DateTime[] _times = new DateTime[TIME_NUM];
        public const int TIME_INDEX_LAST_HOOH = 0;
        public const int TIME_INDEX_LAST_EVENT_TICKET = 1;
        public const int TIME_INDEX_TEMP = 2;
        public const byte VERSION = 1;
        public const int TIME_NUM = 8;
        /// <summary>
        /// 1 + 8 + 8 * 8 = 73 bytes. LoadFromLocal accepts the main file only when its length is
        /// exactly this.
        /// </summary>
        public const int TMP_DATA_LEN = 1 + 8 + TIME_NUM * 8;  // version(1byte:not use) + checksum(8byte) + times[8](8byte * 8)
        /// <summary>
        /// Shared buffer: Serialize fills it before a save, and LoadFromLocal reads file bytes into
        /// it before Deserialize parses it.
        /// </summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN];


        /// <summary>
        /// Tries the main file first and the "_" copy second. Any exception while opening or
        /// reading the main file, or a wrong length, sends control to the copy.
        /// </summary>
        public static async UniTask LoadFromLocal() {
            var path = System.IO.Path.Combine(Application.persistentDataPath, "t");
            var tmpPath = path + ".bytes";
            try {
                using (var fs = new System.IO.FileStream(tmpPath, System.IO.FileMode.Open,
                    System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)) {
                    if (fs.Length == TMP_DATA_LEN) {
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                    }
                    else {
                        Debug.Log("ファイル破損 : " + tmpPath);
                        // The main file exists but has the wrong size, so the copy written by the
                        // last save is read instead, without a length check.
                        tmpPath = path + "_.bytes";
                        using (var fs2 = new System.IO.FileStream(tmpPath, System.IO.FileMode.Open,
                            System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)) {
                            await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
                        }
                    }
                }
            }
            catch (System.Exception e) {
                Debug.Log(e);
                try {
                    tmpPath = path + "_.bytes";
                    using (var fs = new System.IO.FileStream(tmpPath, System.IO.FileMode.Open,
                        System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)) {
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                    }
                }
                catch (System.Exception e2) {
                    Debug.Log(e2);
                    Clear();
                    await SaveToLocal();
                    return;
                }
            }
            // Sits outside both try blocks, so a checksum mismatch thrown here propagates to the
            // caller of LoadFromLocal.
            Deserialize(tmpData);
        }


        public static void Clear() {
            for (int i = 0; i < TIME_NUM; i++) {
                // Both arrays get the same value, so a following Check returns false until a
                // setter runs.
                _times[i] = times[i] = DateTime.MinValue.ToUniversalTime();
            }
        }


        public static void CheckSum(double cs) {
            if (cs != CreateCheckSum()) {
                throw new System.Exception("t is invalid.");
            }
        }


        /// <summary>
        /// Sums each slot's ToBinary value plus 13 plus its index, so slot 0 adds 13 extra and slot
        /// 7 adds 20. The sum is then multiplied by 0.7f. Because it is computed from times, it
        /// must run only after all eight slots are filled.
        /// </summary>
        public static double CreateCheckSum() {
            double cs = 0;
            for (var i = 0; i < TIME_NUM; i++) {
                cs += times[i].ToBinary() + 13 + i;
            }
            cs *= 0.7f;
            return cs;
        }
        
        
        public static void Deserialize(byte[] data) {
            Debug.Log("t Deserialize() start!");
            if (data == null) {
                throw new System.Exception("t data is null.");
            }
            // The version byte at offset 0 is read but not used; parsing starts at offset 1.
            var version = data[0];  // この行は無視してる!
            var tmpData = new byte[8];
            var pos = 1;
            System.Buffer.BlockCopy(data, pos, tmpData, 0, 8);
            // The file is always little-endian, so the bytes are reversed on big-endian hardware
            // before BitConverter reads them.
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(tmpData);
            }
            checksum = BitConverter.ToDouble(tmpData, 0);
            pos += 8;
            for (var i = 0; i < TIME_NUM; i++) {
                System.Buffer.BlockCopy(data, pos, tmpData, 0, 8);
                if (!BitConverter.IsLittleEndian) {
                    Array.Reverse(tmpData);
                }
                times[i] = DateTime.FromBinary(BitConverter.ToInt64(tmpData, 0)).ToUniversalTime();
                // _times is synchronised with each loaded value, so Check right after a load
                // reports no change.
                _times[i] = times[i];
                pos += 8;
            }
            CheckSum(checksum);
            Debug.Log("t Deserialize() end!");
        }
        
        
        /// <summary>
        /// Writes with FileMode.Create, which truncates the "_" file, and then copies it over
        /// "t.bytes". The "_" file therefore always holds the latest save and is the one
        /// LoadFromLocal falls back to.
        /// </summary>
        public static async UniTask SaveToLocal() {
            int writeNum = Serialize();
            var path = System.IO.Path.Combine(Application.persistentDataPath, "t");
            var filePath = path + "_.bytes";
            var dstPath = path + ".bytes";
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create, 
                System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite)) {
                await fs.WriteAsync(tmpData, 0, writeNum);
            }
            await Util.FileCopyAsync(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }


        /// <summary>
        /// Blocking twin of SaveToLocal with the same file order. It is used by CheckAndSaveSync.
        /// </summary>
        public static void SaveToLocalSync() {
            int writeNum = Serialize();
            var path = System.IO.Path.Combine(Application.persistentDataPath, "t");
            var filePath = path + "_.bytes";
            var dstPath = path + ".bytes";
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create,
                System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite)) {
                fs.Write(tmpData, 0, writeNum);
            }
            Util.FileCopy(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }


        /// <summary>
        /// Recomputes the checksum from times, then packs it and the eight slots at offsets 1 and 9
        /// + 8 * i. It returns the final position, 73, as the byte count to write.
        /// </summary>
        public static int Serialize() {
            var data = tmpData;
            data[0] = VERSION;
            var pos = 1;
            // checksum
            checksum = CreateCheckSum();
            byte[] b = System.BitConverter.GetBytes(checksum);
            if (!BitConverter.IsLittleEndian) {
                Array.Reverse(b);
            }
            System.Buffer.BlockCopy(b, 0, data, pos, 8);
            pos += 8;
            // times
            for (var i = 0; i < TIME_NUM; i++) {
                b = System.BitConverter.GetBytes(times[i].ToBinary());
                if (!BitConverter.IsLittleEndian) {
                    Array.Reverse(b);
                }
                System.Buffer.BlockCopy(b, 0, data, pos, 8);
                pos += 8;
            }
            return pos;
        }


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
        /// Compares every slot with the snapshot and copies over each one that differs. A second
        /// call with no setter in between therefore returns false.
        /// </summary>
        public static bool Check() {
            bool ret = false;
            for (var i = 0; i < TIME_NUM; i++) {
                if (times[i] != _times[i]) {
                    ret = true;
                    _times[i] = times[i];
                }
            }
            return ret;
        }


        public static DateTime GetLastHooh() {
            return times[TIME_INDEX_LAST_HOOH];
        }


        /// <summary>
        /// Changes only memory and returns the stored value. The change reaches disk at the next
        /// CheckAndSave or CheckAndSaveSync.
        /// </summary>
        public static DateTime SetLastHooh(DateTime time) {
            return times[TIME_INDEX_LAST_HOOH] = time;
        }
        

        public static DateTime GetLastEventTicket() {
            return times[TIME_INDEX_LAST_EVENT_TICKET];
        }


        public static DateTime SetLastEventTicket(DateTime time) {
            return times[TIME_INDEX_LAST_EVENT_TICKET] = time;
        }


    }
}
