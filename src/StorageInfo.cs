/*
 * Keeps the count, total and display state of one stored item and converts it to and from its
 * binary record. Serialize recomputes the checksum and writes every field. Deserialize reads the
 * fields back in the same order and then calls CheckSum, which throws when the stored checksum
 * differs from one recomputed over the decoded fields. Add changes count, and optionally total,
 * while keeping both non-negative and count no greater than total.
 */
using System;

namespace LanreBex
{
    /// <summary>
    /// Stored item record with a fixed 33-byte little-endian binary form: a version byte, an 8-byte
    /// checksum, then six 4-byte ints.
    /// </summary>
    public sealed class StorageInfo
    {
        /// <summary>
        /// Shared scratch buffer exactly one record long.
        /// </summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN];

        public const byte   VERSION         = 1;
        /// <summary>
        /// 1 + 8 + 6 * 4 = 33 bytes.
        /// </summary>
        public const int    TMP_DATA_LEN    
            = sizeof(byte)          // version
            + sizeof(double)        // checksum
            + sizeof(int)           // type
            + sizeof(int)           // number
            + sizeof(int)           // count
            + sizeof(int)           // total
            + sizeof(int)           // state
            + sizeof(int)           // stackIndex
            ;

        /// <summary>
        /// Display states. Add moves a record from NONE to NEW the first time a total is added to
        /// it.
        /// </summary>
        public const int STATE_NONE = 0;
        public const int STATE_NEW = 1;
        public const int STATE_LOOKED = 2;
        public const int STATE_PUT = 3;

        public byte version;
        public double checksum;
        public int type;
        public int number;
        public int count;
        public int total;
        public int state;
        public int stackIndex;

        public StorageInfo(
                            int type,
                            int number,
                            byte version = VERSION,
                            int count = 0,
                            int total = 0,
                            int state = STATE_NONE,
                            int stackIndex = 0
                            )
        {
            this.version = version;
            this.type = type;
            this.number = number;
            this.count = count;
            this.total = total;
            this.state = state;
            this.stackIndex = stackIndex;
            // Computed last so the checksum covers the values just assigned.
            this.checksum = CreateCheckSum(this);
        }

        /// <summary>
        /// Weighted sum of the six int fields, scaled by 0.7f widened to double; version is not
        /// included. For example, type 1, number 2, count 3, total 3, state 1 and stackIndex 0 give
        /// 151, which times about 0.69999999 is about 105.7.
        /// </summary>
        public static double CreateCheckSum(StorageInfo si)
        {
            return (   si.type * 13d
                    +  si.number * 14d
                    +  si.count * 15d
                    +  si.total * 16d
                    +  si.state * 17d
                    +  si.stackIndex * 18d
                    )
                    * 0.7f;
        }

        /// <summary>
        /// Fills an existing instance from one record. It throws on null data, on a wrong length or
        /// on a checksum mismatch, and the fields are already overwritten when the checksum check
        /// throws.
        /// </summary>
        public static void Deserialize(byte[] data, StorageInfo si)
        {
            if (data == null)
            {
                throw new Exception("stg data is null.");
            }
            if (data.Length != TMP_DATA_LEN)
            {
                throw new Exception("stg data.Length is invalid.");
            }

            byte version = data[0];
            // Fields follow at offsets 1 (checksum), then 9, 13, 17, 21, 25 and 29 (type through
            // stackIndex).
            int index = sizeof(byte);
            byte[] doubleBytes = new byte[sizeof(double)];
            Buffer.BlockCopy(data, index, doubleBytes, 0, sizeof(double));
            // Stored bytes are little-endian, so they are reversed only on big-endian hardware
            // before BitConverter reads them.
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(doubleBytes);
            }
            si.checksum = BitConverter.ToDouble(doubleBytes, 0);
            index += sizeof(double);

            // One 4-byte scratch array is reused for all six ints.
            byte[] intBytes = new byte[sizeof(int)];
            Buffer.BlockCopy(data, index, intBytes, 0, sizeof(int));
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(intBytes);
            }
            si.type = BitConverter.ToInt32(intBytes, 0);
            index += sizeof(int);
            Buffer.BlockCopy(data, index, intBytes, 0, sizeof(int));
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(intBytes);
            }
            si.number = BitConverter.ToInt32(intBytes, 0);
            index += sizeof(int);
            Buffer.BlockCopy(data, index, intBytes, 0, sizeof(int));
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(intBytes);
            }
            si.count = BitConverter.ToInt32(intBytes, 0);
            index += sizeof(int);
            Buffer.BlockCopy(data, index, intBytes, 0, sizeof(int));
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(intBytes);
            }
            si.total = BitConverter.ToInt32(intBytes, 0);
            index += sizeof(int);
            Buffer.BlockCopy(data, index, intBytes, 0, sizeof(int));
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(intBytes);
            }
            si.state = BitConverter.ToInt32(intBytes, 0);
            index += sizeof(int);
            Buffer.BlockCopy(data, index, intBytes, 0, sizeof(int));
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(intBytes);
            }
            si.stackIndex = BitConverter.ToInt32(intBytes, 0);
            index += sizeof(int);

            // Serialize writes the checksum's exact bits and both sides use the same formula, so
            // an unmodified record passes this check.
            CheckSum(si);
        }

        public static void CheckSum(StorageInfo si)
        {
            // Exact double comparison. It holds because the value is recomputed with the same
            // arithmetic it was created with.
            if (si.checksum != CreateCheckSum(si))
            {
                throw new Exception("stg_" + si.type + "_" + si.number + " is invalid.");
            }
        }

        /// <summary>
        /// Writes into a caller buffer of at least TMP_DATA_LEN bytes and returns the bytes
        /// written, always 33. It also refreshes si.checksum first.
        /// </summary>
        public static int Serialize(StorageInfo si, byte[] data)
        {
            // Writes the VERSION constant, not si.version.
            data[0] = VERSION;
            int index = sizeof(byte);
            // Refreshed before writing, so field changes made since construction, such as by Add,
            // are covered.
            si.checksum = CreateCheckSum(si);
            byte[] tmpData;
            tmpData = BitConverter.GetBytes(si.checksum);
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(tmpData);
            }
            Buffer.BlockCopy(tmpData, 0, data, index, sizeof(double));
            index += sizeof(double);

            tmpData = BitConverter.GetBytes(si.type);
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(tmpData);
            }
            Buffer.BlockCopy(tmpData, 0, data, index, sizeof(int));
            index += sizeof(int);
            tmpData = BitConverter.GetBytes(si.number);
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(tmpData);
            }
            Buffer.BlockCopy(tmpData, 0, data, index, sizeof(int));
            index += sizeof(int);
            tmpData = BitConverter.GetBytes(si.count);
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(tmpData);
            }
            Buffer.BlockCopy(tmpData, 0, data, index, sizeof(int));
            index += sizeof(int);
            tmpData = BitConverter.GetBytes(si.total);
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(tmpData);
            }
            Buffer.BlockCopy(tmpData, 0, data, index, sizeof(int));
            index += sizeof(int);
            tmpData = BitConverter.GetBytes(si.state);
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(tmpData);
            }
            Buffer.BlockCopy(tmpData, 0, data, index, sizeof(int));
            index += sizeof(int);
            tmpData = BitConverter.GetBytes(si.stackIndex);
            if (!BitConverter.IsLittleEndian)
            {
                // big endian -> little endian.
                Array.Reverse(tmpData);
            }
            Buffer.BlockCopy(tmpData, 0, data, index, sizeof(int));
            index += sizeof(int);

            return index;
        }

        /// <summary>
        /// Adds num to count, and also to total when isTotal is set. If either would go negative,
        /// the whole call is cancelled with no change. Count is then capped at total: with count 2
        /// and total 3, Add(5) leaves count 3. Add(2, true) on a fresh NONE record sets state NEW,
        /// total 2 and count 2.
        /// </summary>
        public void Add(int num, bool isTotal = false)
        {
            if (count + num < 0)
            {
                return;
            }
            if (isTotal)
            {
                if (total + num < 0)
                {
                    return;
                }
                // The first total ever recorded marks the item new. A total of 0 in any other
                // state leaves the state unchanged.
                if (total == 0 && state == STATE_NONE)
                {
                    state = STATE_NEW;
                }
                total += num;
            }
            count += num;
            if (count > total)
            {
                count = total;
            }
        }
    }
}
