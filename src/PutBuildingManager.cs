/*
 * Keeps the 64 building slots of the current map in static arrays and persists them as 64
 * consecutive 29-byte records in a per-map file under the app's persistent data path. Init must
 * run first: it creates both slot arrays and stores the Main whose ssTime and mapChips later calls
 * read. Saving writes pb_N_.bytes and then copies it over pb_N.bytes. Loading reads pb_N.bytes and
 * falls back to pb_N_.bytes when that file is empty or cannot be opened, and rebuilds defaults and
 * saves them when both fail. Slot 1 is the shrine, whose level, cap and worker come from
 * BaseInfoManager and WorkerManager rather than the file.
 */
using System;
using System.IO;
using UnityEngine;
using UniRx.Async;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LanreBex {
  public sealed class PutBuildingManager {

    const int PUT_BUILDINGS_LEN = 64;
    /// <summary>
    /// 64 × 29 = 1856 bytes, the full file size.
    /// </summary>
    public const int TMP_DATA_LEN = PutBuilding.TMP_DATA_LEN * PUT_BUILDINGS_LEN;
    public const int PB_SHRINE_INDEX = 1;

    public static PutBuilding[] putBuildings = new PutBuilding[PUT_BUILDINGS_LEN];
    public static PutBuilding[] tmpPutBuildings = new PutBuilding[PUT_BUILDINGS_LEN];
    /// <summary>
    /// Shared by loading and saving: loads read file bytes into it and Serialize overwrites it, so
    /// one must finish before the other starts.
    /// </summary>
    public static byte[] tmpData = new byte[TMP_DATA_LEN];
    static Main main = null;

    public static void Init(Main main) {
      PutBuildingManager.main = main;
      for (int i = 0; i < PUT_BUILDINGS_LEN; i++) {
        putBuildings[i] = new PutBuilding(i);
        tmpPutBuildings[i] = new PutBuilding(i);
      }
    }

    public static void Clear(int mapNumber) {
      for (int i = 0; i < PUT_BUILDINGS_LEN; i++) {
        Clear(putBuildings, mapNumber, i);
      }
    }

    public static void ClearTmp(int mapNumber) {
      for (int i = 0; i < PUT_BUILDINGS_LEN; i++) {
        Clear(tmpPutBuildings, mapNumber, i);
      }
    }


    public static void Clear(PutBuilding[] putBuildings, int mapNumber, int pbi) {
      var pb = putBuildings[pbi];
      // Reads main.ssTime, so Init must have run.
      pb.Clear(mapNumber, pbi, main.ssTime);
      // The shrine slot is refilled from the global shrine state instead of being left empty.
      if (pbi == PB_SHRINE_INDEX) {
        pb.level = BaseInfoManager.shrineLv;
        pb.maxLevel = BaseInfoManager.shrineMaxLv;
        pb.workerIndex = WorkerManager.GetShrineWorkerIndex();
      }
    }

    public static async UniTask LoadFromLocal(int mapNumber) {
      var fname = Path.Combine(Application.persistentDataPath, "pb_" + mapNumber);
      var filePath = fname + ".bytes";
      long fileDataLen = 0;
      try {
        using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
          // An empty primary file counts as broken, and the backup written by SaveToLocal is read
          // instead.
          if (fs.Length == 0) {
            Debug.Log("ファイル破損 : " + filePath);
            filePath = fname + "_.bytes";
            using (var fs2 = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
              fileDataLen = fs2.Length;
              await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
            }
          } else {
            fileDataLen = fs.Length;
            await fs.ReadAsync(tmpData, 0, (int)fs.Length);
          }
        }
      }
      catch (Exception e) {
        // Any failure opening or reading the primary file, such as the file not existing, lands
        // here and tries the backup.
        Debug.Log(e);
        try {
          filePath = fname + "_.bytes";
          using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
            fileDataLen = fs.Length;
            await fs.ReadAsync(tmpData, 0, (int)fs.Length);
          }
        }
        catch (Exception e2) {
          Debug.Log(e2);
          fileDataLen = TMP_DATA_LEN;
          // Neither file is readable, so the slots reset to defaults and are written out for the
          // next load to find.
          Clear(mapNumber);
          await SaveToLocal(mapNumber);
          return;
        }
      }
      Deserialize(tmpData, fileDataLen, mapNumber);
    }

    public static void Deserialize(byte[] data, long fileDataLen, int mapNumber) {
      if (data == null) {
        throw new Exception("pb data is null.");
      }

      byte[] tmpData = new byte[PutBuilding.TMP_DATA_LEN];
      int seek = 0;
      for (int i = 0; i < PUT_BUILDINGS_LEN; i++) {
        var pb = putBuildings[i];
        // Only whole records are read; for example, a 58-byte file fills slots 0 and 1 and clears
        // slots 2 to 63.
        if (seek + PutBuilding.TMP_DATA_LEN <= fileDataLen) {
          // The shrine's record in the file is skipped; its fields come from global state, and its
          // pbi stays as Init set it.
          if (i == PB_SHRINE_INDEX) {
            pb.mapNumber = mapNumber;
            pb.level = BaseInfoManager.shrineLv;
            pb.maxLevel = BaseInfoManager.shrineMaxLv;
            pb.workerIndex = WorkerManager.GetShrineWorkerIndex();

            Debug.Log("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
            Debug.Log("pb.workerIndex = " + pb.workerIndex);
          } else {
            Buffer.BlockCopy(data, seek, tmpData, 0, PutBuilding.TMP_DATA_LEN);
            // Throws on a checksum mismatch, leaving earlier slots loaded and later ones
            // unchanged.
            PutBuilding.Deserialize(tmpData, pb);
          }
        } else {
          Clear(putBuildings, mapNumber, i);
        }
        // Advances even for the shrine, so later slots stay aligned with their records.
        seek += PutBuilding.TMP_DATA_LEN;
      }
    }

    public static async UniTask SaveToLocal(int mapNumber, bool isTmp = false) {
      int len = Serialize(isTmp);
      var fname = Path.Combine(Application.persistentDataPath, "pb_" + mapNumber);
      var filePath = fname + "_.bytes";
      var dstPath = fname + ".bytes";
      // Writing the underscore file first means an interrupted save leaves the previous main file
      // intact, and the copy then replaces it.
      using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
        await fs.WriteAsync(tmpData, 0, len);
      }
      await Util.FileCopyAsync(filePath, dstPath);
      Debug.Log("save path = " + dstPath);
    }
    
    public static void SaveToLocalSync(int mapNumber, bool isTmp = false) {
      int len = Serialize(isTmp);
      var fname = Path.Combine(Application.persistentDataPath, "pb_" + mapNumber);
      var filePath = fname + "_.bytes";
      var dstPath = fname + ".bytes";
      using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
        fs.Write(tmpData, 0, len);
      }
      Util.FileCopy(filePath, dstPath);
      Debug.Log("save path = " + dstPath);
    }


    /// <summary>
    /// Packs all 64 slots of the live or tmp set into tmpData at offset 29×i and returns 1856.
    /// </summary>
    public static int Serialize(bool isTmp = false) {
      PutBuilding[] pbs = isTmp ? tmpPutBuildings: putBuildings;
      int len = 0;
      byte[] data = new byte[PutBuilding.TMP_DATA_LEN];
      for (int i = 0; i < PUT_BUILDINGS_LEN; i++) {
        var pb = pbs[i];
        len += PutBuilding.Serialize(pb, data);
        Buffer.BlockCopy(data, 0, tmpData, PutBuilding.TMP_DATA_LEN * i, PutBuilding.TMP_DATA_LEN);
      }
      return len;
    }

    /// <summary>
    /// Skips slot 0 and the shrine slot 1, and treats a level of 0 as free. Returns 0 when every
    /// slot is taken, so 0 means no slot is available.
    /// </summary>
    public static int GetUseableIndex() {
      for (int i = 2; i < putBuildings.Length; i++) {
        if (putBuildings[i].level == 0) {
          return i;
        }
      }
      return 0;
    }


    public static void SetTreeFlg(MapChip[] mapChips) {
      for (int i = 1; i < putBuildings.Length; i++) {
        var pb = putBuildings[i];
        // Only placed buildings, those with a level and a map chip, get their flag refreshed; slot
        // 0 is skipped.
        if (pb.level != 0 && pb.mci != -1) {
          pb.isTouchTree = MapManager.isTouchTree(pb.mci);
        }
      }
    }

    public static void SetWorkerIndex(int mapNumber) {
      // Iterates over the workers, not over buildings; wk.pbi must be below
      // 64.
      for (int i = 1; i < WorkerManager.WORKERS_LEN; i++) {
        var wk = WorkerManager.workers[i];
        if (wk.unlock != 0 && wk.mapNumber == mapNumber) {
          // Only sets indexes; slots without a matching worker keep their previous value.
          putBuildings[wk.pbi].workerIndex = i;
        }
      }
    }

    public static double GetTotalPower() {
      double power = 0;
      // Slot 0 is never counted; a building contributes only if it is placed and its map chip
      // still holds a MapObject.
      for (int i = 1; i < putBuildings.Length; i++) {
        var pb = putBuildings[i];
        if (pb != null) {
          if (pb.level != 0 && pb.mci != -1) {
            MapObject mo = main.mapChips[pb.mci].mo;
            if (mo != null) {
              MapObjectGroup mog = mo.mog;
              power += MaterialManager.GetPower(mog, pb.level, pb.isTouchTree);
            }
          }
        }
      }
      return power;
    }

    public static double GetTotalBasePower() {
      double power = 0;
      for (int i = 1; i < putBuildings.Length; i++) {
        var pb = putBuildings[i];
        if (pb.level != 0 && pb.mci != -1) {
          MapObject mo = main.mapChips[pb.mci].mo;
          if (mo != null) {
            MapObjectGroup mog = mo.mog;
            // Passing false leaves out the tree bonus that GetTotalPower includes.
            power += MaterialManager.GetPower(mog, pb.level, false);
          }
        }
      }
      return power;
    }

    public static double GetTotalAddCoin() {
      double coin = 0;
      for (int i = 1; i < putBuildings.Length; i++) {
        var pb = putBuildings[i];
        if (pb.level != 0 && pb.mci != -1) {
          MapObject mo = main.mapChips[pb.mci].mo;
          if (mo != null) {
            MapObjectGroup mog = mo.mog;
            // Uses the same selection as GetTotalPower, adding each placed building's coin for its
            // group, level and tree flag.
            coin += MaterialManager.GetCoin(mog, pb.level, 1, pb.isTouchTree);
          }
        }
      }
      return coin;
    }

    public static double GetTotalAddPrayer() {
      double prayer = 0;
      for (int i = 1; i < putBuildings.Length; i++) {
        var pb = putBuildings[i];
        if (pb.level != 0 && pb.mci != -1) {
          MapObject mo = main.mapChips[pb.mci].mo;
          if (mo != null) {
            MapObjectGroup mog = mo.mog;
            // Uses the same selection as GetTotalAddCoin, adding each placed building's prayer
            // instead.
            prayer += MaterialManager.GetPrayer(mog, pb.level, 1, pb.isTouchTree);
          }
        }
      }
      return prayer;
    }
  }
}
