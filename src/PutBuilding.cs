/*
 * Holds one placed building's state and converts it to and from a fixed 29-byte little-endian
 * record guarded by a checksum. Serialize writes a version byte, the checksum, then mapNumber,
 * pbi, level, maxLevel and mci as 32-bit ints (1 + 8 + 5×4 = 29 bytes). Deserialize reads them
 * back in the same order and calls CheckSum, which throws when the stored value differs from the
 * recomputed one. workerIndex, preSsTime and isTouchTree are not part of the record, so they keep
 * whatever value the object already had.
 */
using System;

namespace LanreBex {
  public sealed class PutBuilding {
    public const byte VERSION = 1;
    /// <summary>
    /// Record size in bytes; it must equal what Serialize writes, since callers copy exactly this
    /// many bytes per building.
    /// </summary>
    public const int TMP_DATA_LEN = 29;
    public byte version = 0;
    public double checksum = 0;
    public int mapNumber = 0;
    public int pbi = 0;
    public int level = 0;
    public int maxLevel = 0;
    // in MapChip index
    public int mci = 0;
    // in WorkerManager.workers index
    public int workerIndex = 0;
    public double preSsTime = 0;
    public bool isTouchTree = false;

    public PutBuilding(int pbi = 0, int mapNumber = 0, byte version = VERSION, int level = 0, int maxLevel = Grade.DEFAULT_MAX_LEVEL, int mci = -1, int workerIndex = 0, double preSsTime = 0, bool isTouchTree = false) {
      this.mapNumber = mapNumber;
      this.pbi = pbi;
      this.version = version;
      this.level = level;
      this.maxLevel = maxLevel;
      this.mci = mci;
      this.workerIndex = workerIndex;
      this.preSsTime = preSsTime;
      this.isTouchTree = isTouchTree;
      this.checksum = CreateCheckSum(this);
    }

    /// <summary>
    /// Weighted sum of the five serialized ints, scaled by 0.7f widened to double. For example,
    /// mapNumber 0, pbi 2, level 1, maxLevel 5 and mci -1 give 0+28+15+80-17 = 106, times 0.7f. No
    /// other field affects it.
    /// </summary>
    public static double CreateCheckSum(PutBuilding pb) {
      return (pb.mapNumber * 13d + pb.pbi * 14d + pb.level * 15d + pb.maxLevel * 16d + pb.mci * 17d) * 0.7f;
    }

    public static void CheckSum(PutBuilding pb) {
      // Exact double comparison holds because both sides come from the same formula applied to the
      // same ints.
      if (pb.checksum != CreateCheckSum(pb)) {
        throw new Exception("pb:" + pb.mapNumber + ":" + pb.pbi + " is invalid.");
      }
    }

    public static void Deserialize(byte[] data, PutBuilding pb) {
      if (data == null) {
        throw new Exception("pb data is null.");
      }

      // Offset starts at 1 to skip the version byte at data[0].
      int len = 1;
      byte ver = data[0];
      byte[] TmpData4 = new byte[sizeof(int)];
      byte[] TmpData8 = new byte[sizeof(double)];

      // data must hold at least TMP_DATA_LEN bytes, otherwise BlockCopy throws.
      Buffer.BlockCopy(data, len, TmpData8, 0, sizeof(double));
      // The record is little-endian, so bytes are reversed on big-endian hosts before BitConverter
      // reads them.
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData8);
      pb.checksum = BitConverter.ToDouble(TmpData8, 0); len += sizeof(double);
      Buffer.BlockCopy(data, len, TmpData4, 0, sizeof(int));
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      pb.mapNumber = BitConverter.ToInt32(TmpData4, 0); len += sizeof(int);
      Buffer.BlockCopy(data, len, TmpData4, 0, sizeof(int));
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      pb.pbi = BitConverter.ToInt32(TmpData4, 0); len += sizeof(int);
      Buffer.BlockCopy(data, len, TmpData4, 0, sizeof(int));
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      pb.level = BitConverter.ToInt32(TmpData4, 0); len += sizeof(int);
      Buffer.BlockCopy(data, len, TmpData4, 0, sizeof(int));
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      pb.maxLevel = BitConverter.ToInt32(TmpData4, 0); len += sizeof(int);
      Buffer.BlockCopy(data, len, TmpData4, 0, sizeof(int));
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      pb.mci = BitConverter.ToInt32(TmpData4, 0); len += sizeof(int);
      // The fields are already overwritten when this throws, so a rejected record leaves pb
      // holding the rejected values.
      CheckSum(pb);
    }

    public static int Serialize(PutBuilding pb, byte[] data) {
      int len = 0;
      byte[] TmpData4 = new byte[sizeof(int)];
      byte[] TmpData8 = new byte[sizeof(double)];
      data[0] = VERSION; len = sizeof(byte);

      // Recomputed first so the written checksum matches the fields even after Clear or direct
      // field changes, which do not update it.
      pb.checksum = CreateCheckSum(pb);
      TmpData8 = BitConverter.GetBytes(pb.checksum);
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData8);
      Buffer.BlockCopy(TmpData8, 0, data, len, sizeof(double)); len += sizeof(double);
      TmpData4 = BitConverter.GetBytes(pb.mapNumber);
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      Buffer.BlockCopy(TmpData4, 0, data, len, sizeof(int)); len += sizeof(int);
      TmpData4 = BitConverter.GetBytes(pb.pbi);
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      Buffer.BlockCopy(TmpData4, 0, data, len, sizeof(int)); len += sizeof(int);
      TmpData4 = BitConverter.GetBytes(pb.level);
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      Buffer.BlockCopy(TmpData4, 0, data, len, sizeof(int)); len += sizeof(int);
      TmpData4 = BitConverter.GetBytes(pb.maxLevel);
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      Buffer.BlockCopy(TmpData4, 0, data, len, sizeof(int)); len += sizeof(int);
      TmpData4 = BitConverter.GetBytes(pb.mci);
      if (!BitConverter.IsLittleEndian) Array.Reverse(TmpData4);
      Buffer.BlockCopy(TmpData4, 0, data, len, sizeof(int)); len += sizeof(int);

      // Always 29 here, equal to TMP_DATA_LEN.
      return len;
    }

    /// <summary>
    /// Resets to an empty slot, where level 0 and mci -1 mark it unused; checksum is not
    /// recalculated until the next Serialize.
    /// </summary>
    public void Clear(int mapNumber, int pbi, double ssTime = 0) {
      this.mapNumber = mapNumber;
      this.pbi = pbi;
      this.level = 0;
      this.maxLevel = Grade.DEFAULT_MAX_LEVEL;
      this.mci = -1;
      this.workerIndex = 0;
      this.preSsTime = ssTime;
      this.isTouchTree = false;
    }
  }
}
