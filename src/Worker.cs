using UnityEngine;
using System;


namespace LanreBex {
/// <summary>
/// One builder slot of WorkerManager.workers; stored as 33 bytes in little-endian order in the
/// layout listed below.
/// </summary>
public sealed class Worker
{
  //バージョン            :  1 バイト
  //チェックサム          :  8 バイト
  //枠番号                :  4 バイト
  //解放有無              :  4 バイト
  //作業マップ番号        :  4 バイト
  //作業施設番号          :  4 バイト
  //完成日時              :  8 バイト

  public byte version;
  /// <summary>
  /// Weighted sum of the fields; it must be recomputed after any field change, or loading throws.
  /// </summary>
  public double checksum;

  public int index;
  /// <summary>0 = locked.</summary>
  public int unlock;
  /// <summary>0 = idle.</summary>
  public int mapNumber;
  /// <summary>PutBuilding index being built; 1 = the shrine.</summary>
  public int pbi;

  public DateTime completeDateTime;

  public GameObject timePlate;
  public DateTime nextDispTime;

  public const byte VERSION = 1;
  /// <summary>
  /// 1 + 8 + 4*4 + 8 = 33.
  /// </summary>
  public const int WORKER_BLOCK = 33;


  public Worker(int index, DateTime completeDateTime, byte version = VERSION) {
    this.version = version;

    this.index = index;

    this.unlock = GetDefaultUnlock(index);
    this.mapNumber = 0;
    this.pbi = 0;

    this.completeDateTime = completeDateTime;

    timePlate = null;
    nextDispTime = DateTime.UtcNow;

    checksum = CreateCheckSum(this);

    return;
  }


  /// <summary>
  /// Slots 1 and 2 are open from the start (BaseInfoManager.workerMax starts at 2); slot 3 opens
  /// with the shrine maid's skill, slot 4 from the shop, and slot 0 is never used.
  /// </summary>
  public static int GetDefaultUnlock(int index) {
    if (0 < index && index < WorkerManager.MIKO_WORKER_INDEX) {
      return 1;
    }

    return 0;
  }


  /// <summary>
  /// Compared exactly as a double, so both sides must use this same formula.
  /// </summary>
  public static double CreateCheckSum(Worker w) {
    double val = w.index     * 13d
               + w.unlock    * 14d
               + w.mapNumber * 15d
               + w.pbi       * 16d
               + w.completeDateTime.ToBinary() * 17d
               ;
    return val * 0.7f;
  }


  //デシリアライズ(バイナリ→クラス)
  public static void Deserialize(byte[] data, Worker w) {
    if (data == null) {
      throw new System.Exception("wk data is null.");
    }
    if (data.Length != WORKER_BLOCK) {
      throw new System.Exception("wk data.Length is invalid.");
    }

    byte[] wrk4   = new byte[4];
    byte[] wrk8   = new byte[8];
    var pos = 1;
    Buffer.BlockCopy(data, pos, wrk8, 0, 8);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk8); }
    w.checksum = BitConverter.ToDouble(wrk8, 0);
    pos += 8;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    w.index = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    w.unlock = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    w.mapNumber = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    w.pbi = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk8, 0, 8);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk8); }
    // Converted to UTC so the saved kind does not affect comparisons.
    w.completeDateTime = DateTime.FromBinary(BitConverter.ToInt64(wrk8, 0)).ToUniversalTime();
    pos += 8;

    Worker.CheckSum(w);

    return;
  }


  //チェックサム確認
  public static void CheckSum(Worker w) {
    if (w.checksum != CreateCheckSum(w)) {
      throw new System.Exception("wk is invalid.");
    }

    return;
  }


  //シリアライズ(クラス→バイナリ)
  public static int Serialize(Worker w, byte[] data) {
    // Always writes the current version and a fresh checksum; data must hold at least 33 bytes,
    // and the return value is the byte count written.
    data[0] = Worker.VERSION;
    var pos = 1;

    w.checksum = Worker.CreateCheckSum(w);
    byte[] wrk;
    wrk = BitConverter.GetBytes(w.checksum);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 8);
    pos += 8;

    wrk = BitConverter.GetBytes(w.index);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(w.unlock);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(w.mapNumber);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(w.pbi);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(w.completeDateTime.ToBinary());
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 8);
    pos += 8;

    return pos;
  }


  /// <summary>
  /// Frees the slot: no map, no building, no completion pending; its countdown sign is hidden and
  /// let go, so the next job places a fresh one.
  /// </summary>
  public void Release() {
    mapNumber = 0;
    pbi = 0;

    // The maximum time means no completion is pending.
    completeDateTime = DateTime.MaxValue.ToUniversalTime();

    if (timePlate != null) {
      timePlate.SetActive(false);
      timePlate = null;
    }

    return;
  }


  /// <summary>
  /// Resets the slot to its starting state, unlock included.
  /// </summary>
  public void Clear() {
    unlock = GetDefaultUnlock(index);

    Release();

    nextDispTime = DateTime.UtcNow;

    return;
  }
}
}
