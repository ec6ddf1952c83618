/*
 * Keeps item stacks in memory as lists indexed by type and number, loading each list from its own
 * file on first use and writing it back as back-to-back 17-byte StorageStackInfo records. Init
 * must run first; it wires only type 3 to the 46-entry building array and gives only type 3 a
 * reservation array. Push, Pop and Peek treat each list as a stack whose top is its last element.
 * ReserveForSave queues numbers and SaveFromReserve writes them out, while SaveToLocal and
 * LoadFromLocal keep a backup file beside each main file and fall back to it.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;

namespace LanreBex {
    /// <summary>倉庫などのアイテムスタックマネージャ</summary>
    public sealed class StorageStackManager {
        /// <summary>アイテムスタックの数</summary>
        private const int STORAGE_STACK_NUM = 2000;
        /// <summary>tmpDataの初期バイト配列数</summary>
        public const int TMP_DATA_LEN = 34000;

        /// <summary>建物倉庫のアイテムスタック</summary>
        public static List<StorageStackInfo>[] buildingStorageStacks = new List<StorageStackInfo>[46];
        /// <summary>全アイテムスタック</summary>
        public static List<StorageStackInfo>[][] storageStacksList = new List<StorageStackInfo>[7][];

        /// <summary>全アイテムスタックセーブ予約時番号</summary>
        ///<remarks>
        /// セーブ予約する時にその番号が格納されるし
        /// そのアイテムと紐づいた全アイテムスタックがセーブされる
        ///
        /// そのための適切なサイズを設定した番号格納配列
        /// 丁寧にプログラムを組んで付き番号を使いまわせばこの値はもっと小さくできると思う
        ///</remarks>
        public static int[][] reservesList = new int[7][];

        /// <summary>tmpDataの初期バイト配列数</summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN];
        
        /// <summary>初期化する</summary>
        public static void Init() {

            // Only type 3 gets a per-number array; the loop below sets each of its entries to null
            // so every stack reloads from its file on first use.
            storageStacksList[0] = null;
            storageStacksList[1] = null;
            storageStacksList[2] = null;
            storageStacksList[3] = buildingStorageStacks;
            storageStacksList[4] = null;
            storageStacksList[5] = null;
            storageStacksList[6] = null;

            for (int type = 0; type < storageStacksList.Length; type++) {
                var number_listArray = storageStacksList[type];
                if (number_listArray != null) {
                    for (int number = 0; number < number_listArray.Length; number++) {
                        number_listArray[number] = null;
                    }
                }
            }

            //---------------------------------------
            
            reservesList[0] = null;
            reservesList[1] = null;
            reservesList[2] = null;
            // The 47 slots leave room for a terminating 0 after the reserved numbers.
            reservesList[3] = new int[47]; /* 建物が収納しているものなど セーブ実行には全建物コストがかかるからここに格納され続けることはない */
            reservesList[4] = null;
            reservesList[5] = null;
            reservesList[6] = null;

            for (int type = 0; type < reservesList.Length; type++) {
                var numberArray = reservesList[type];
                if (numberArray != null) {
                    numberArray[0] = 0; /* 0番を見た時点で番号の格納が終了したことがわかる */
                }
            }
        }

        /// <summary>mciへsiを積む</summary>
        public static async UniTask Push(int type, int number, StorageStackInfo ssi) {

            // Indexing throws for any type Init left null, so only type 3 works here.
            List<StorageStackInfo> stg_list = storageStacksList[type][number];

            //ない場合はファイルから取り出す
            if (stg_list == null) {

                // When LoadFromLocal completes, the list exists: it was either deserialized from a
                // file or created empty because no file could be read.
                await LoadFromLocal(type, number);
                stg_list = storageStacksList[type][number];
            }

            // The new stack becomes the top, and it reaches disk only when SaveToLocal runs for
            // this type and number, for example through ReserveForSave and SaveFromReserve.
            stg_list.Add(ssi);
        }

        /// <summary>mciから積まれているアイテム番号を降ろす</summary>
        /// <remarks>
        /// 取れなかった場合はエラー
        /// </remarks>
        public static async UniTask<StorageStackInfo> Pop(int type, int number) {

            List<StorageStackInfo> stg_list = storageStacksList[type][number];

            //ない場合はファイルから取り出す
            if (stg_list == null) {

                await LoadFromLocal(type, number);
                stg_list = storageStacksList[type][number];
            }

            //データが空の場合はnullを返す
            if (stg_list.Count == 0) return null;

            //最後のデータを取り出す
            int last = stg_list.Count - 1;
            // On an empty list this returns null rather than throwing; otherwise it removes and
            // returns the last element, the most recently pushed.
            StorageStackInfo ssi = stg_list[last];
            stg_list.RemoveAt(last);
            return ssi;
        }

        /// <summary>mciから積まれているアイテム番号を確認する／積まれたものを消さない</summary>
        /// <remarks>
        /// 取れなかった場合はエラー
        /// </remarks>
        public static async UniTask<StorageStackInfo> Peek(int type, int number) {

            List<StorageStackInfo> stg_list = storageStacksList[type][number];

            //ない場合はファイルから取り出す
            if (stg_list == null) {

                await LoadFromLocal(type, number);
                stg_list = storageStacksList[type][number];
            }

            //データが空の場合はnullを返す
            if (stg_list.Count == 0) return null;

            //最後のデータを取り出す
            int last= stg_list.Count - 1;
            // Uses the same lookup as Pop, but the element stays in the list, so the instance
            // returned is the live one and any edits to it are kept.
            StorageStackInfo ssi = stg_list[last];
            return ssi;
        }

        /// <summary>セーブ予約をする</summary>
        public static void ReserveForSave(int type, int number) {

            int[] numberArray = reservesList[type];
            // Types without a reservation array, which after Init is every type but 3, are
            // ignored.
            if (numberArray == null) return;
            
            for (int i = 0; i < numberArray.Length; i++) { 
                // This check runs before the terminator check, so reserving number 0 matches the
                // terminator and does nothing.
                if (numberArray[i] == number) break; /* 同じ番号が存在した場合は何もせずにおわる */
                if (numberArray[i] == 0) {
                    numberArray[i] = number;
                    // Writing 0 after the new entry keeps the list terminated; for example,
                    // reserving 5 and then 9 gives 5, 9, 0.
                    numberArray[i + 1] = 0;
                    return;
                }
            }
            return;
        }

        /// <summary>セーブ予約の実行をする</summary>
        public static async UniTask SaveFromReserve() {

            int type = 0;
            while (type < reservesList.Length) {
                int[] reserves = reservesList[type];
                if (reserves != null) {
                    for (int i = 0; i < reserves.Length; i++) {
                        int number = reserves[i];
                        if (number == 0) {
                            break;
                        } else {
                            // Saves run one after another, each awaited, in reservation order.
                            await SaveToLocal(type, number);
                        }
                    }
                    reserves[0] = 0; /* 保存が完了したので0にし直す */
                }
                type++;
            }
        }

        /// <summary>ローカルに保存する</summary>
        public static async UniTask SaveToLocal(int type, int number) {

            // Writes the temp file first, then copies it over the main file, so a failed write
            // leaves the previous main file readable. A stack never loaded is as its file holds it.
            if (storageStacksList[type] == null || storageStacksList[type][number] == null) return;

            // Serialize fills the shared tmpData with every record and returns 17 bytes per
            // element; for example, 3 elements give 51.
            int length = Serialize(type, number);
            // This save's own copy: a load may refill the shared buffer while the write is pending.
            var tmpData = (byte[])StorageStackManager.tmpData.Clone();

            //----------
            string fname = Path.Combine(Application.persistentDataPath, "stk_" + type + "_" + number);
            // For type 3, number 5 the pair is stk_3_5_.bytes, written first, and stk_3_5.bytes,
            // the main file.
            string fpath = fname + "_.bytes";
            string dstFpath = fname + ".bytes";

            //----------
            using (var fs = new FileStream(fpath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                // FileMode.Create truncates any existing temp file, so only this save's bytes
                // remain in it.
                await fs.WriteAsync(tmpData, 0, length);
            }

            // After the copy both files hold the same bytes, so the temp file also serves as the
            // backup that LoadFromLocal falls back to.
            await Util.FileCopyAsync(fpath, dstFpath);

            //---------------------------------------
            Debug.Log("save path = " + dstFpath);
        }

        /// <summary>シリアライズする</summary>
        public static int Serialize(int type, int number) {

            // Returns 0 when nothing is loaded (SaveToLocal then writes nothing) or the stack is
            // empty; LoadFromLocal treats a zero-length main file as broken and reads the backup.
            var number_listArray = storageStacksList[type];
            if (number_listArray == null) return 0;
            if (number_listArray[number] == null) return 0;

            List<StorageStackInfo> stg_list = number_listArray[number];
            int byteLength = 0;
            byte[] tmpData2 = new byte[StorageStackInfo.TMP_DATA_LEN];

            //アイテムスタックリストをシリアライズ化する
            for (int i = 0; i < stg_list.Count; i++) {
                StorageStackInfo stg = stg_list[i];
                // Each record is built in tmpData2 and then copied into tmpData at offset 17 * i,
                // so 2000 records fill all 34000 bytes.
                byteLength += StorageStackInfo.Serialize(stg, tmpData2);

                //tmpDataにコピー
                System.Buffer.BlockCopy(tmpData2, 0, tmpData, StorageStackInfo.TMP_DATA_LEN * i, StorageStackInfo.TMP_DATA_LEN);
            }
            return byteLength;
        }

        /// <summary>ローカルから読み込む</summary>
        public static async UniTask LoadFromLocal(int type, int number) {

            // Returns without creating a list when the type has no per-number array.
            if (storageStacksList[type] == null) return;
            // This load's own buffer: a save may refill the shared one while the reads are pending.
            var tmpData = new byte[TMP_DATA_LEN];
            
            //other
            string fname = Path.Combine(Application.persistentDataPath, "stk_" + type + "_" + number);
            string fpath = fname + ".bytes";
            long datasize = 0;
            try {
                // A missing main file throws here, and the catch block then reads the backup.
                using (var fs = new FileStream(fpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    //ファイルサイズがゼロの場合
                    if (fs.Length == 0) {
                        Debug.Log("ファイル破損 : " + fpath);
                        fpath = fname + "_.bytes";
                        using (var fs2 = new FileStream(fpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                            datasize = fs2.Length;
                            // Asking to read more bytes than the 34000-byte buffer holds throws,
                            // which leads to the catch and a second attempt on the backup.
                            await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
                        }
                        //データ破損ファイルも破壊されている場合は後の処理でファイルを作成して
                        //中身を初期化する
                     }

                    //ファイルを開けて読み取れた場合
                    else {
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                        datasize = fs.Length;
                    }
                }
                // A record failing its checksum throws here, and the backup is read below.
                Deserialize(tmpData, datasize, type, number);
                return;

            } catch (System.Exception e) {
                Debug.Log(e);
                try {
                    fpath = fname + "_.bytes";
                    using (var fs = new FileStream(fpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                        // Whatever failed above, from a missing main file to a checksum mismatch,
                        // the backup is read in full here and deserialized after the catch.
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                        datasize = fs.Length;
                    }

                } catch (System.Exception e2) {
                    Debug.Log(e2);
                    datasize = 0;

                    //中身を初期化して上記のファイルを修正する
                    storageStacksList[type][number] = new List<StorageStackInfo>();
                    await SaveToLocal(type, number);
                    return;
                }
            }
            
            // This is reached only from the catch, after a successful backup read; an exception
            // thrown here is not caught in this method.
            Deserialize(tmpData, datasize, type, number);
        }
      
        /// <summary>デシリアライズする</summary>
        public static void Deserialize(byte[] data, long dataSize, int type, int number) {
            
            if (data == null) throw new System.Exception("stk data is null.");
            // Expects a 34000-byte buffer like tmpData, not a buffer trimmed to the file size.
            if (data.Length != TMP_DATA_LEN) throw new System.Exception("stk data.Length is invalid.");
            
            //アイテムスタックリストが空でない場合は空にする
            if (storageStacksList[type][number] == null) {
                // An existing list object is reused, so references that callers already hold stay
                // valid and see the reloaded contents.
                storageStacksList[type][number] = new List<StorageStackInfo>();
            } else {
                storageStacksList[type][number].Clear();
            }
            List<StorageStackInfo> stg_list = storageStacksList[type][number];
            
            //アイテムスタックリストをデシリアライズ化する
            byte[] tmpData2 = new byte[StorageStackInfo.TMP_DATA_LEN];
            // Integer division: a 51-byte file gives 3 records, and a 50-byte file gives 2, with
            // its last 16 bytes ignored.
            long size = dataSize / StorageStackInfo.TMP_DATA_LEN;
            for (int i = 0; i < size; i++) {

                int tmp2Offset = StorageStackInfo.TMP_DATA_LEN * i;
                
                //リスト領域がない場合はリストを作成する
                StorageStackInfo stg;
                // The list was just cleared, so this always adds a fresh default instance, which
                // Deserialize below overwrites.
                if (stg_list.Count <= i) {
                    stg = new StorageStackInfo();
                    stg_list.Add(stg); /* 領域確保 */
                }
                stg = stg_list[i];
                
                //tmpDataからコピー
                System.Buffer.BlockCopy(data, tmp2Offset, tmpData2, 0, StorageStackInfo.TMP_DATA_LEN);

                // A checksum mismatch throws out of this loop, leaving the list holding only the
                // records read before it.
                StorageStackInfo.Deserialize(tmpData2, stg);
            }
        }
    }

}
