/*
 * Keeps 64 bytes of settings, purchase, progress and currency values in static arrays and saves
 * them to a 73-byte file under Application.persistentDataPath. Getters and setters read and write
 * the live array flags. _flags holds the snapshot taken at load or by the last Check, so
 * CheckAndSave writes to disk only when some byte differs. Serialize lays out a version byte, an
 * eight-byte checksum double and the 64 flag bytes in tmpData. Deserialize reads the same layout
 * back and throws if the stored checksum does not match one recomputed from the loaded flags.
 * Until a load runs, every value reads as zero.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

namespace LanreBex
{
    public sealed class FlagManager
    {
        /// <summary>
        /// Each FLAG_ constant is a byte offset into flags. One-byte values use their own index,
        /// while the stone count and the M ticket count each take two adjacent indices (16–17 and
        /// 18–19) and store a little-endian 16-bit number. Indices 30 to 63 are saved and included
        /// in the checksum but have no accessor in this class.
        /// </summary>
        public const int FLAG_INDEX_3_PACK = 0;
        public const int FLAG_INDEX_WORKER_4 = 1;
        public const int FLAG_INDEX_GENE_UP = 2;
        public const int FLAG_INDEX_HOOH_UP = 3;
        public const int FLAG_INDEX_ORB = 4;
        public const int FLAG_INDEX_BUILDING_PACK = 5;
        public const int FLAG_INDEX_GOSHINBOKU = 6;
        public const int FLAG_INDEX_OMIKUJIYA = 7;
        public const int FLAG_INDEX_ASK_FUN_12 = 8;
        public const int FLAG_INDEX_BGM_VOL = 9;
        public const int FLAG_INDEX_SE_VOL = 10;
        public const int FLAG_INDEX_MAP_2 = 11;
        public const int FLAG_INDEX_HOOH_COUNT = 12;
        public const int FLAG_INDEX_TUTORIAL_STEP = 13;
        public const int FLAG_INDEX_LANG = 14;
        public const int FLAG_INDEX_BATTLE_SPEED_INDEX = 15;
        public const int FLAG_STONE_NUM_0 = 16;
        public const int FLAG_STONE_NUM_1 = 17;
        public const int FLAG_EVENT_TICKET_M_0 = 18;
        public const int FLAG_EVENT_TICKET_M_1 = 19;
        public const int FLAG_EVENT_TICKET_F = 20;
        public const int FLAG_EVENT_MOVIE_COUNT = 21;
        public const int FLAG_EVENT_LEVEL_1 = 22;
        public const int FLAG_EVENT_NUMBER = 23;
        public const int FLAG_GENE_EVENT_NUMBER = 24;
        public const int FLAG_INDEX_3_PACK_2 = 25;
        public const int FLAG_INDEX_SPEED_10 = 26;
        public const int FLAG_INDEX_COIN_UP = 27;
        public const int FLAG_INDEX_PRAYER_UP = 28;
        public const int FLAG_INDEX_TICKET_12 = 29;

        public const int UNLOCK_LEVEL_MAP_2 = 75;
        public const int UNLOCK_EVENT_SELECT_LEVEL = 80;
        /// <summary>
        /// Upper bound used by SetBgmVol and SetSeVol, which gives ten volume steps from 0 to 9.
        /// </summary>
        public const int MAX_VOLUME = 9;

        /// <summary>
        /// Holds the checksum last produced by Serialize or read by Deserialize; CheckSum compares
        /// against a fresh CreateCheckSum, so this field only caches the value.
        /// </summary>
        public static double checksum = 0;
        public static byte[] flags = new byte[FLAG_NUM];
        /// <summary>
        /// Snapshot of flags that Check compares against to detect changes; Deserialize and Clear
        /// make it equal to flags, so a freshly loaded or cleared state is not reported as dirty.
        /// </summary>
        public static byte[] _flags = new byte[FLAG_NUM];
        /// <summary>
        /// One buffer serves both reading and writing the file, so a load and a save must not
        /// overlap.
        /// </summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN]; //これより長くすること

        public const byte VERSION = 1;
        public const int FLAG_NUM = 64;
        /// <summary>
        /// Gives 73 bytes: Serialize writes VERSION at offset 0, the checksum at offsets 1 to 8 and
        /// the flags at offsets 9 to 72. LoadFromLocal accepts the main file only when its length
        /// equals this value.
        /// </summary>
        public const int TMP_DATA_LEN = 8 + 1 + (FLAG_NUM); // checksum(8)+version(1)+flag(64)

        /// <summary>
        /// Reads persistentDataPath/f.bytes into tmpData and deserializes it. If the main file has
        /// the wrong length, or opening it throws (for example because it is missing), the method
        /// reads f_.bytes instead, which is the file SaveToLocal writes before copying. If that
        /// fallback also fails, all flags are zeroed and that state is saved, so the next load
        /// finds a valid file. Deserialize runs outside the try blocks, so a checksum mismatch
        /// propagates to the caller.
        /// </summary>
        public static async UniRx.Async.UniTask LoadFromLocal()
        {
            var fname = Path.Combine(Application.persistentDataPath, "f");
            string fpath;
            fpath = $"{fname}.bytes";
            try
            {
                using (var fs = new System.IO.FileStream(fpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    if (fs.Length == TMP_DATA_LEN)
                        await fs.ReadAsync(tmpData, 0, (int)(fs.Length));
                    else
                    {
                        //破損しているのでバックアップから復元
                        Debug.Log("ファイル破損 : " + fpath);
                        fpath = $"{fname}_.bytes";
                        using (var fs2 = new System.IO.FileStream(fpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                            await fs2.ReadAsync(tmpData, 0, (int)(fs2.Length));
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
                try
                {
                    fpath = $"{fname}_.bytes";
                    using (var fs = new System.IO.FileStream(fpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        await fs.ReadAsync(tmpData, 0, (int)(fs.Length));
                }
                catch (Exception e2)
                {
                    Debug.Log(e2);
                    Clear();
                    // Saving the cleared state writes f_.bytes and copies it to f.bytes with a
                    // matching checksum; the return skips Deserialize, and tmpData already holds
                    // the freshly serialized zeros.
                    await SaveToLocal();
                    return;
                }
            }

            Deserialize(tmpData);
        }

        /// <summary>
        /// Zeroes both arrays together so that Check does not report the cleared values as a
        /// change.
        /// </summary>
        public static void Clear()
        {
            for (var i = 0; i < FLAG_NUM; i++)
                flags[i] = _flags[i] = 0;
        }

        /// <summary>
        /// The exact double comparison matches because both the stored value and the fresh one come
        /// from the same computation on the same bytes.
        /// </summary>
        public static void CheckSum(double cs)
        {
            if (cs != CreateCheckSum())
                throw new Exception("f is invalid.");
        }

        /// <summary>
        /// Weights each byte by its position: byte i contributes (value + 3) × (13 + i), so
        /// flags[5] = 2 adds 5 × 18 = 90. The +3 means a zero byte still adds to the sum. The total
        /// is then scaled by the float 0.7.
        /// </summary>
        public static double CreateCheckSum()
        {
            double csum = 0;
            for (var i = 0; i < FLAG_NUM; i++)
                csum += ((flags[i] + 3) * (13 + i));
            csum *= 0.7f;
            return csum;
        }

        /// <summary>
        /// Expects the layout written by Serialize. The method copies the checksum and the 64 flag
        /// bytes into both flags and _flags and only then verifies them, so when CheckSum throws,
        /// flags already holds the loaded bytes.
        /// </summary>
        public static void Deserialize(byte[] data)
        {
            Debug.Log("f Deserialize() start!");
            if (data == null)
                throw new Exception("f data is null.");

            var version = data[0];
            var reserved = new byte[1];

            var bytes = new byte[8];
            int idx = 1;
            Buffer.BlockCopy(data, idx, bytes, 0, 8);
            // The file stores the double in little-endian order, so big-endian hosts reverse the
            // bytes before converting; Serialize performs the mirror step.
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            checksum = BitConverter.ToDouble(bytes, 0);
            idx += 8;

            Buffer.BlockCopy(data, idx, flags, 0, FLAG_NUM);
            // Loading both arrays with the same bytes means the next Check reports no change until
            // a setter modifies flags.
            Buffer.BlockCopy(data, idx, _flags, 0, FLAG_NUM);
            idx += FLAG_NUM;

            CheckSum(checksum);
            Debug.Log("f Deserialize() end!");
        }

        /// <summary>
        /// Writes tmpData to f_.bytes and then copies it to f.bytes through Util.FileCopyAsync.
        /// LoadFromLocal falls back to f_.bytes when f.bytes has the wrong length or cannot be
        /// opened. FileMode.Create truncates any earlier f_.bytes.
        /// </summary>
        public static async UniRx.Async.UniTask SaveToLocal()
        {
            var len = Serialize();
            var fname = Path.Combine(Application.persistentDataPath, "f");
            var filePath = fname + "_.bytes"; //まず一時保存してからコピーする
            var dstPath = fname + ".bytes";
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                await fs.WriteAsync(tmpData, 0, len);
            await Util.FileCopyAsync(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        /// <summary>
        /// Performs the same two-step write as SaveToLocal but blocks until done, using
        /// Util.FileCopy.
        /// </summary>
        public static void SaveToLocalSync()
        {
            var len = Serialize();
            var fname = Path.Combine(Application.persistentDataPath, "f");
            var filePath = fname + "_.bytes"; //まず一時保存してからコピーする
            var dstPath = fname + ".bytes";
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                fs.Write(tmpData, 0, len);
            Util.FileCopy(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        /// <summary>
        /// 保存するデータ数を返す
        /// </summary>
        public static int Serialize()
        {
            var data = tmpData;

            data[0] = VERSION;
            var idx = 1;
            checksum = CreateCheckSum();
            // BitConverter.GetBytes returns bytes in host order; reversing them on big-endian
            // hosts keeps the file little-endian.
            var bytes = BitConverter.GetBytes(checksum);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            Buffer.BlockCopy(bytes, 0, data, idx, 8);
            idx += 8;

            Buffer.BlockCopy(flags, 0, data, idx, FLAG_NUM);
            idx += FLAG_NUM;
            return idx;
        }

        /// <summary>
        /// フラグに変更があれば保存する
        /// </summary>
        public static async UniRx.Async.UniTask CheckAndSave()
        {
            if (Check())
                await SaveToLocal();
        }

        public static void CheckAndSaveSync()
        {
            if (Check())
                SaveToLocalSync();
        }

        /// <summary>
        /// Reports whether flags differs from _flags at any index and then copies flags into _flags
        /// whatever the result. A second call with no setter in between therefore returns false, so
        /// calling Check without saving marks the change as handled.
        /// </summary>
        public static bool Check()
        {
            bool hasChange = false;
            for (var i = 0; i < FLAG_NUM; i++)
            {
                if (flags[i] != _flags[i])
                {
                    hasChange = true;
                    break;
                }
            }
            Buffer.BlockCopy(flags, 0, _flags, 0, FLAG_NUM);
            return hasChange;
        }

        public static bool isWorker4()
        {
            return flags[FLAG_INDEX_WORKER_4] != 0;
        }

        /// <summary>
        /// Setters like this one store (byte)flag, so a value outside 0 to 255 keeps only its low
        /// eight bits: 256 stores 0 and -1 stores 255. The is… getters treat any nonzero byte as
        /// set.
        /// </summary>
        public static void SetWorker4(int flag)
        {
            flags[FLAG_INDEX_WORKER_4] = (byte)flag;
        }

        public static int GetWorker4()
        {
            return flags[FLAG_INDEX_WORKER_4];
        }

        public static bool is3Pack()
        {
            return flags[FLAG_INDEX_3_PACK] != 0;
        }


        public static void Set3Pack(int flag)
        {
            flags[FLAG_INDEX_3_PACK] = (byte)flag;
        }

        public static int GetGeneUp()
        {
            return flags[FLAG_INDEX_GENE_UP];
        }

        public static void SetGeneUp(int flag)
        {
            flags[FLAG_INDEX_GENE_UP] = (byte)flag;
        }

        public static bool isGeneUp()
        {
            return flags[FLAG_INDEX_GENE_UP] != 0;
        }

        public static int GetHoohUp()
        {
            return flags[FLAG_INDEX_HOOH_UP];
        }

        public static void SetHoohUp(int flag)
        {
            flags[FLAG_INDEX_HOOH_UP] = (byte)flag;
        }

        public static bool isHoohUp()
        {
            return flags[FLAG_INDEX_HOOH_UP] != 0;
        }

        public static bool isOrb()
        {
            return flags[FLAG_INDEX_ORB] != 0;
        }

        public static void SetOrb(int flag)
        {
            flags[FLAG_INDEX_ORB] = (byte)flag;
        }

        public static int GetBuildingPack()
        {
            return flags[FLAG_INDEX_BUILDING_PACK];
        }

        public static void SetBuildingPack(int flag)
        {
            flags[FLAG_INDEX_BUILDING_PACK] = (byte)flag;
        }

        public static bool isBuildingPack()
        {
            return flags[FLAG_INDEX_BUILDING_PACK] != 0;
        }

        public static int GetGoshinboku()
        {
            return flags[FLAG_INDEX_GOSHINBOKU];
        }

        public static void SetGoshinboku(int flag)
        {
            flags[FLAG_INDEX_GOSHINBOKU] = (byte)flag;
        }

        public static bool isGoshinboku()
        {
            return flags[FLAG_INDEX_GOSHINBOKU] != 0;
        }

        public static int GetOmikujiya()
        {
            return flags[FLAG_INDEX_OMIKUJIYA];
        }

        public static void SetOmikujiya(int flag)
        {
            flags[FLAG_INDEX_OMIKUJIYA] = (byte)flag;
        }

        public static bool isOmikujiya()
        {
            return flags[FLAG_INDEX_OMIKUJIYA] != 0;
        }

        public static int GetHoohCount()
        {
            return flags[FLAG_INDEX_HOOH_COUNT];
        }

        public static void SetHoohCount(int count)
        {
            flags[FLAG_INDEX_HOOH_COUNT] = (byte)count;
        }

        public static void AddHoohCount(int num)
        {
            // The sum wraps at a byte: a count of 250 plus 10 stores 4.
            flags[FLAG_INDEX_HOOH_COUNT] = (byte)(flags[FLAG_INDEX_HOOH_COUNT] + num);
        }

        public static int GetTutorialStep()
        {
            return flags[FLAG_INDEX_TUTORIAL_STEP];
        }

        public static void SetTutorialStep(int step)
        {
            flags[FLAG_INDEX_TUTORIAL_STEP] = (byte)step;
        }

        public static int GetAskFun()
        {
            return flags[FLAG_INDEX_ASK_FUN_12];
        }

        public static bool isAskFun()
        {
            return flags[FLAG_INDEX_ASK_FUN_12] != 0;
        }

        public static void SetAskFun(int num)
        {
            flags[FLAG_INDEX_ASK_FUN_12] = (byte)num;
        }

        public static int GetBgmVol()
        {
            return flags[FLAG_INDEX_BGM_VOL];
        }

        /// <summary>
        /// Clamps the value to 0..MAX_VOLUME before storing it, so -3 stores 0 and 12 stores 9.
        /// </summary>
        public static void SetBgmVol(int num)
        {
            if (num < 0)
                num = 0;
            else if (num > MAX_VOLUME)
                num = MAX_VOLUME;
            flags[FLAG_INDEX_BGM_VOL] = (byte)num;
        }

        public static int GetSeVol()
        {
            return flags[FLAG_INDEX_SE_VOL];
        }

        public static void SetSeVol(int num)
        {
            if (num < 0)
                num = 0;
            else if (num > MAX_VOLUME)
                num = MAX_VOLUME;
            flags[FLAG_INDEX_SE_VOL] = (byte)num;
        }

        /// <summary>
        /// Any stored value above 3 reads as 0, so callers only ever see 0 to 3.
        /// </summary>
        public static int GetLang()
        {
            var lang = flags[FLAG_INDEX_LANG];
            if (lang < 0 || 3 < lang)
                lang = 0;
            return lang;
        }

        public static void SetLang(int num)
        {
            flags[FLAG_INDEX_LANG] = (byte)num;
        }

        /// <summary>
        /// A stored index at or beyond the length of BattleManager.battleSpeeds reads as 0, so the
        /// returned index always falls inside that array.
        /// </summary>
        public static int GetBattleSpeedIndex()
        {
            var bsi = flags[FLAG_INDEX_BATTLE_SPEED_INDEX];
            if (bsi < 0 || BattleManager.battleSpeeds.Length <= bsi)
                bsi = 0;
            return bsi;
        }

        public static void SetBattleSpeedIndex(int bsi)
        {
            flags[FLAG_INDEX_BATTLE_SPEED_INDEX] = (byte)bsi;
        }

        /// <summary>
        /// Reads indices 16 and 17 as a little-endian Int16. Because SetStone caps the value at
        /// 32767, values written through it never come back negative.
        /// </summary>
        public static int GetStone()
        {
            var bytes = new byte[2];
            Buffer.BlockCopy(flags, FLAG_STONE_NUM_0, bytes, 0, 2);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }

        /// <summary>
        /// Clamps the value to 0..32767 so it fits a non-negative Int16, then copies only the low
        /// two bytes of the four-byte int. For example, 300 becomes bytes 44 and 1 at indices 16
        /// and 17. The new total is also pushed to the UI through UiManager.SetNumber.
        /// </summary>
        public static void SetStone(int num)
        {
            if (num < 0)
                num = 0;
            else if (num > 32767)
                num = 32767; //65535はcheckSumを使った改ざん避けのためにやめる
            var bytes = BitConverter.GetBytes(num);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            Buffer.BlockCopy(bytes, 0, flags, FLAG_STONE_NUM_0, 2);
            UiManager.SetNumber(UiManager.NUMBER_TYPE_STONE, num, -1);
        }

        /// <summary>
        /// Goes through SetStone, so a total above 32767 clamps to 32767, a negative result clamps
        /// to 0, and the UI update still runs.
        /// </summary>
        public static void AddStone(int num)
        {
            SetStone(GetStone() + num);
        }

        public static int GetEventTicketM()
        {
            var bytes = new byte[2];
            Buffer.BlockCopy(flags, FLAG_EVENT_TICKET_M_0, bytes, 0, 2);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }

        /// <summary>
        /// Uses the same two-byte layout and clamping as SetStone at indices 18 and 19, but with no
        /// UI update.
        /// </summary>
        public static void SetEventTicketM(int num)
        {
            if (num < 0)
                num = 0;
            else if (num > 32767)
                num = 32767; //65535はcheckSumを使った改ざん避けのためにやめる
            var bytes = BitConverter.GetBytes(num);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            Buffer.BlockCopy(bytes, 0, flags, FLAG_EVENT_TICKET_M_0, 2);
        }

        public static void AddEventTicketM(int num)
        {
            SetEventTicketM(GetEventTicketM() + num);
        }

        /// <summary>
        /// Any stored value above 1 reads as 1, so callers see only 0 or 1.
        /// </summary>
        public static int GetEventTicketF()
        {
            var num = flags[FLAG_EVENT_TICKET_F];
            if (num > 1) num = 1;
            return num;
        }

        public static void SetEventTicketF(int num)
        {
            flags[FLAG_EVENT_TICKET_F] = (byte)num;
        }

        public static int GetEventMovieCount()
        {
            return flags[FLAG_EVENT_MOVIE_COUNT];
        }

        public static void SetEventMovieCount(int count)
        {
            flags[FLAG_EVENT_MOVIE_COUNT] = (byte)count;
        }

        public static void AddEventMovieCount(int num)
        {
            flags[FLAG_EVENT_MOVIE_COUNT] = (byte)(flags[FLAG_EVENT_MOVIE_COUNT] + num);
        }

        /// <summary>
        /// 1 が返ってくれば、未開始とみなしてよい
        /// </summary>
        public static int GetEventLevel(int eventNumber)
        {
            int num = 1;
            if (eventNumber == 1)
                num = flags[FLAG_EVENT_LEVEL_1];
            if (num < 1)
                num = 1;
            return num;
        }

        public static void SetEventLevel(int eventNumber, int num)
        {
            if (eventNumber == 1)
                flags[FLAG_EVENT_LEVEL_1] = (byte)num;
        }

        /// <summary>
        /// Adds to the level as read by GetEventLevel, so a stored 0 counts as 1 and adding 1
        /// stores 2. The result wraps as a byte. Event numbers other than 1 leave flags unchanged.
        /// </summary>
        public static void AddEventLevel(int eventNumber, int num)
        {
            var index = -1;
            if (eventNumber == 1)
                index = FLAG_EVENT_LEVEL_1;
            if (index != -1)
                flags[index] = (byte)(GetEventLevel(eventNumber) + num);
        }

        public static int GetEventNumber()
        {
            // A stored 0 reads as 1, so the result is never below 1.
            int num = flags[FLAG_EVENT_NUMBER];
            if (num < 1)
                num = 1;
            return num;
        }

        public static void SetEventNumber(int num)
        {
            flags[FLAG_EVENT_NUMBER] = (byte)num;
        }

        public static int GetGeneEventNumber()
        {
            return flags[FLAG_GENE_EVENT_NUMBER];
        }

        public static void SetGeneEventNumber(int num)
        {
            flags[FLAG_GENE_EVENT_NUMBER] = (byte)num;
        }

        public static bool is3Pack2()
        {
            return flags[FLAG_INDEX_3_PACK_2] != 0;
        }


        public static void Set3Pack2(int flag)
        {
            flags[FLAG_INDEX_3_PACK_2] = (byte)flag;
        }

        public static int GetSpeed10()
        {
            return flags[FLAG_INDEX_SPEED_10];
        }

        public static void SetSpeed10(int flag)
        {
            flags[FLAG_INDEX_SPEED_10] = (byte)flag;
        }

        public static bool isSpeed10()
        {
            return flags[FLAG_INDEX_SPEED_10] != 0;
        }

        public static int GetCoinUp()
        {
            return flags[FLAG_INDEX_COIN_UP];
        }

        public static void SetCoinUp(int flag)
        {
            flags[FLAG_INDEX_COIN_UP] = (byte)flag;
        }

        public static bool isCoinUp()
        {
            return flags[FLAG_INDEX_COIN_UP] != 0;
        }

        public static int GetPrayerUp()
        {
            return flags[FLAG_INDEX_PRAYER_UP];
        }

        public static void SetPrayerUp(int flag)
        {
            flags[FLAG_INDEX_PRAYER_UP] = (byte)flag;
        }

        public static bool isPrayerUp()
        {
            return flags[FLAG_INDEX_PRAYER_UP] != 0;
        }

        public static int GetTicket12()
        {
            return flags[FLAG_INDEX_TICKET_12];
        }

        public static void SetTicket12(int flag)
        {
            flags[FLAG_INDEX_TICKET_12] = (byte)flag;
        }

        public static bool isTicket12()
        {
            return flags[FLAG_INDEX_TICKET_12] != 0;
        }
    }
}
