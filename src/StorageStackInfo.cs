/*
 * Holds one stored item stack's level and maxLevel with a checksum derived from them, and converts
 * it to and from a fixed 17-byte record. Serialize writes a version byte, the 8-byte checksum,
 * then level and maxLevel as 4-byte ints, little-endian on any platform. Deserialize reads the
 * same layout into an existing instance and then calls CheckSum, so a record whose stored checksum
 * doesn't match its fields throws. Serialize recomputes the checksum before writing, so callers
 * can change level or maxLevel freely between saves.
 */
using UnityEngine;

namespace LanreBex {
    /// <summary>倉庫などに収められたアイテムスタック情報</summary>
    public sealed class StorageStackInfo {
        /// <summary>現在のベースデータのバージョン</summary>
        public const byte VERSION = 1;
        /// <summary>tmpDataの初期バイト配列数</summary>
        public const int TMP_DATA_LEN = 17;

        /// <summary>tmpDataの初期バイト配列数</summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN];

        /// <summary>セーブデータアイテムスタック情報のバージョン</summary>
        public byte version;
        /// <summary>アイテムスタック情報のチェックサム</summary>
        public double checksum;
        /// <summary>アイテムスタック情報の蓄積パラメータ数</summary>
        public int level;
        /// <summary>アイテムスタック情報の蓄積パラメータ数の上限</summary>
        public int maxLevel;

        /// <summary>コンストラクタ</summary>
        public StorageStackInfo(int level = 2, int maxLevel = 15, byte version = VERSION) {

            // The checksum is computed from level and maxLevel, so set both before CreateCheckSum
            // or a fresh record will fail CheckSum later.
            this.version = version;
            this.level = level;
            this.maxLevel = maxLevel;

            this.checksum = CreateCheckSum(this);
        }

        /// <summary>チェックサムを作成する</summary>
        public static double CreateCheckSum(StorageStackInfo ssi) {
            // 0.7f is widened to double, so the factor is the float nearest 0.7 rather than 0.7
            // itself. With the defaults level 2 and maxLevel 15 the sum is 30 + 240 = 270, giving
            // about 189. The stored value must come from this same expression for CheckSum's exact
            // comparison to pass.
            return (ssi.level * 15d + ssi.maxLevel * 16d) * 0.7f;
        }

        /// <summary>デシリアライズする</summary>
        public static void Deserialize(byte[] data, StorageStackInfo ssi) {

            if (data == null) throw new System.Exception("stg stack data is null.");
            // Any length other than exactly 17 is rejected, so the caller must pass a buffer sized
            // to one record.
            if (data.Length != TMP_DATA_LEN) throw new System.Exception("stg stack data.Length is invalid.");

            //--------------------------------------------------
            ssi.version = data[0];
            byte[] tmp4 = new byte[4];
            byte[] tmp8 = new byte[8];

            //chekcsum
            int i = 1;
            System.Buffer.BlockCopy(data, i, tmp8, 0, 8);
            // Bytes are stored little-endian; reversing on big-endian hosts lets the same bytes
            // read back the same on both.
            if (!System.BitConverter.IsLittleEndian) System.Array.Reverse(tmp8);
            ssi.checksum = System.BitConverter.ToDouble(tmp8, 0);
            i += 8;
            
            //level
            System.Buffer.BlockCopy(data, i, tmp4, 0, 4);
            if (!System.BitConverter.IsLittleEndian) System.Array.Reverse(tmp4);
            ssi.level = System.BitConverter.ToInt32(tmp4, 0);
            i += 4;

            //maxLevel
            System.Buffer.BlockCopy(data, i, tmp4, 0, 4);
            if (!System.BitConverter.IsLittleEndian) System.Array.Reverse(tmp4);
            ssi.maxLevel = System.BitConverter.ToInt32(tmp4, 0);
            i += 4;

            //--------------------------------------------------

            CheckSum(ssi);
        }

        /// <summary>チェックサムをチェックする</summary>
        public static void CheckSum(StorageStackInfo ssi) {

            // Compares exactly against a fresh recomputation, so changing CreateCheckSum makes
            // every previously saved record fail here.
            if (ssi.checksum != CreateCheckSum(ssi)) throw new System.Exception("stg stack data is invalid.");
        }

        /// <summary>シリアライズする</summary>
        public static int Serialize(StorageStackInfo ssi, byte[] data) {

            //--------------------------------------------------
            data[0] = StorageStackInfo.VERSION;
            byte[] tmp;

            // The version byte written is the VERSION constant, not ssi.version, so a record read
            // with another version is saved as the current one. The running offset starts after
            // that byte and ends at 17, the value returned.
            int byteLength = 1;

            //create checksum
            ssi.checksum = StorageStackInfo.CreateCheckSum(ssi);

            //----------
            //chekcsum
            tmp = System.BitConverter.GetBytes(ssi.checksum);
            if (!System.BitConverter.IsLittleEndian) System.Array.Reverse(tmp);
            System.Buffer.BlockCopy(tmp, 0, data, byteLength, tmp.Length);
            byteLength += tmp.Length;
            
            //level
            tmp = System.BitConverter.GetBytes(ssi.level);
            if (!System.BitConverter.IsLittleEndian) System.Array.Reverse(tmp);
            System.Buffer.BlockCopy(tmp, 0, data, byteLength, tmp.Length);
            byteLength += tmp.Length;

            //maxLevel
            tmp = System.BitConverter.GetBytes(ssi.maxLevel);
            if (!System.BitConverter.IsLittleEndian) System.Array.Reverse(tmp);
            System.Buffer.BlockCopy(tmp, 0, data, byteLength, tmp.Length);
            byteLength += tmp.Length;

            //--------------------------------------------------
            
            return byteLength;
        }
    }
}
