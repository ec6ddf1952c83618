/*
 * Holds one staff member's saved progress and converts it to and from a fixed 37-byte record.
 * Serialize refreshes the checksum and writes the version, the checksum, five ints and the
 * completion time in little-endian order. Deserialize reads the same layout and throws on a bad
 * length or checksum mismatch. The GameObject, Text and nextDispTime fields are not part of the
 * record, and Clear resets progress in place.
 */
using UnityEngine;
using System;
using UniRx.Async;
using UnityEngine.UI;


namespace LanreBex {
public sealed class StaffInfo
{
  //バージョン            :  1 バイト
  //チェックサム          :  8 バイト
  //スタッフ番号          :  4 バイト
  //レベル                :  4 バイト
  //レベル上限            :  4 バイト
  //状態                  :  4 バイト
  //レベルアップ有無      :  4 バイト
  //完成日時              :  8 バイト

  public byte version;
  /// <summary>
  /// Weighted sum from CreateCheckSum; Deserialize throws when the stored value differs from the
  /// recomputed one.
  /// </summary>
  public double checksum;

  public int staffNumber;
  public int level;
  public int maxLevel;
  public int state;
  public int isLevelUp;

  public DateTime completeDateTime;

  public GameObject timePlate;
  public Text levelUpText;
  public GameObject levelUpBtnPlate;
  public DateTime nextDispTime;

  public const byte VERSION = 1;
  /// <summary>
  /// 1 version byte + 8 checksum + 5 ints of 4 bytes + 8 time bytes = 37; Deserialize rejects any
  /// other length.
  /// </summary>
  public const int TMP_DATA_LEN = 37;
  /// <summary>
  /// A single static buffer of record size, shared by all instances.
  /// </summary>
  public static byte[] tmpData = new byte[TMP_DATA_LEN];

  public const int STATE_NONE    = 0;
  public const int STATE_NEW     = 1;
  public const int STATE_LOOKED  = 2;
  public const int STATE_PUT     = 3;

  public const int IS_NOT_LEVELUP = 0;
  public const int IS_LEVELUP = 1;


  public StaffInfo(int staffNumber, DateTime completeDateTime, int level = 1, int maxLevel = StaffManager.STAFF_MAX_LEVEL_DEFAULT, int state = STATE_NONE, int isLevelUp = IS_NOT_LEVELUP, byte version = VERSION) {
    this.version = version;

    this.staffNumber = staffNumber;

    this.level = level;
    this.maxLevel = GetDefaultMaxLevel(staffNumber);
    this.state = state;
    this.isLevelUp = isLevelUp;

    this.completeDateTime = completeDateTime;

    timePlate = null;
    levelUpText = null;
    levelUpBtnPlate = null;
    nextDispTime = DateTime.UtcNow;

    // Computed last, so it covers the field values just assigned.
    checksum = CreateCheckSum(this);

    return;
  }


  /// <summary>
  /// The priest has its own cap; every other staff number gets the default.
  /// </summary>
  public static int GetDefaultMaxLevel(int staffNumber) {
    if (staffNumber == MapManager.OBJ_NUMBER_KANNUSHI) {
      return StaffManager.STAFF_MAX_LEVEL_KANNUSHI;
    }

    return StaffManager.STAFF_MAX_LEVEL_DEFAULT;
  }


  /// <summary>
  /// Weighted sum of the record fields, multiplied by 0.7f widened to double. For example,
  /// staffNumber 2, level 1 and maxLevel 10 with zero state and flag contribute 26 + 14 + 150 = 190
  /// before the time term. Changing any weight makes existing records fail the check.
  /// </summary>
  public static double CreateCheckSum(StaffInfo si) {
    double val = si.staffNumber * 13d
               + si.level       * 14d
               + si.maxLevel    * 15d
               + si.state       * 16d
               + si.isLevelUp   * 17d
               + si.completeDateTime.ToBinary() * 18d
               ;
    return val * 0.7f;
  }


  //デシリアライズ(バイナリ→クラス)
  public static void Deserialize(byte[] data, StaffInfo si) {
    if (data == null) {
      throw new System.Exception("stf data is null.");
    }
    if (data.Length != TMP_DATA_LEN) {
      throw new System.Exception("stf data.Length is invalid.");
    }

    var wrk = data[0];

    byte[] wrk4   = new byte[4];
    byte[] wrk8   = new byte[8];
    // Fields follow the version byte at offsets 1, 9, 13, 17, 21, 25 and 29. Bytes are reversed on
    // big-endian hosts, so the record is little-endian either way.
    var pos = 1;
    Buffer.BlockCopy(data, pos, wrk8, 0, 8);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk8); }
    si.checksum = BitConverter.ToDouble(wrk8, 0);
    pos += 8;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    si.staffNumber = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    si.level = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    si.maxLevel = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    si.state = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk4, 0, 4);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk4); }
    si.isLevelUp = BitConverter.ToInt32(wrk4, 0);
    pos += 4;

    Buffer.BlockCopy(data, pos, wrk8, 0, 8);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse(wrk8); }
    // The completion time is converted to UTC on load.
    si.completeDateTime = DateTime.FromBinary(BitConverter.ToInt64(wrk8, 0)).ToUniversalTime();
    pos += 8;

    // Checked before the max level correction, so the checksum covers the stored values; on
    // failure it throws with si's fields already overwritten.
    StaffInfo.CheckSum(si);


    //最大レベルのみ以前の値に戻す可能性があるので補正
    var defaultMaxLevel = GetDefaultMaxLevel(si.staffNumber);

    // A stored cap lower than the current default is raised to it; higher caps are kept.
    if (si.maxLevel < defaultMaxLevel) {
      si.maxLevel = defaultMaxLevel;
    }

    return;
  }


  //チェックサム確認
  public static void CheckSum(StaffInfo si) {
    if (si.checksum != CreateCheckSum(si)) {
      throw new System.Exception("stf is invalid.");
    }

    return;
  }


  //シリアライズ(クラス→バイナリ)
  public static int Serialize(StaffInfo si, byte[] data) {
    // data must hold at least 37 bytes, and the return value is the count written, 37. The
    // checksum is refreshed first, so callers need not compute it.
    data[0] = StaffInfo.VERSION;
    var pos = 1;

    si.checksum = StaffInfo.CreateCheckSum(si);
    byte[] wrk;
    wrk = BitConverter.GetBytes(si.checksum);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 8);
    pos += 8;

    wrk = BitConverter.GetBytes(si.staffNumber);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(si.level);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(si.maxLevel);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(si.state);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(si.isLevelUp);
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 4);
    pos += 4;

    wrk = BitConverter.GetBytes(si.completeDateTime.ToBinary());
    if (BitConverter.IsLittleEndian == false) { Array.Reverse( wrk ); }
    Buffer.BlockCopy(wrk, 0, data, pos, 8);
    pos += 8;

    return pos;
  }


  /// <summary>
  /// Resets progress to the defaults; the priest starts as LOOKED, so it is never shown as
  /// new.
  /// </summary>
  public void Clear() {
    level = 1;
    maxLevel = GetDefaultMaxLevel(staffNumber);

    if (staffNumber == MapManager.OBJ_NUMBER_KANNUSHI) {
      state = STATE_LOOKED;
    }
    else {
      state = STATE_NONE;
    }

    isLevelUp = IS_NOT_LEVELUP;

    // The completion time is set to DateTime.MaxValue, later than any real time.
    completeDateTime = DateTime.MaxValue.ToUniversalTime();

    timePlate = null;

    nextDispTime = DateTime.UtcNow;

    return;
  }
}
}
