/*
 * Keeps StorageInfo records in static arrays, one array per type, and saves each type to its own
 * binary file under the persistent data path. Init must run first: it fills each non-null type
 * with default records and then loads each file over them. Loads and saves both go through the
 * shared tmpData buffer, with records laid end to end at a stride of StorageInfo.TMP_DATA_LEN
 * bytes. Saves write the "_" backup file first and then copy it onto the main file, and loads fall
 * back to that backup when the main file is empty or fails.
 */
using UnityEngine;

using UniRx.Async;
using System.IO;
using System;

namespace LanreBex
{
    public sealed class StorageInfoManager
    {
        private const int STORAGE_INFO_NUM = 46;
        /// <summary>
        /// Serialize and Deserialize copy records into and out of a buffer of this length, so it
        /// limits how many bytes one type's file can hold.
        /// </summary>
        public const int TMP_DATA_LEN = 1518;

        public static StorageInfo[] groundStorageInfos = new StorageInfo[16];
        public static StorageInfo[] stepStorageInfos = new StorageInfo[12];
        public static StorageInfo[] buildingStorageInfos = new StorageInfo[STORAGE_INFO_NUM];
        public static StorageInfo[] treeStorageInfos = new StorageInfo[35];
        public static StorageInfo[] etcStorageInfos = new StorageInfo[11];

        /// <summary>
        /// Indexed by type. Slots 0 and 5 stay null, and Clear, Get, Serialize and the load and
        /// save methods return early for a null slot.
        /// </summary>
        public static StorageInfo[][] storageInfosList = new StorageInfo[7][];
        /// <summary>
        /// Every load reads into this buffer and every save serializes into it, so a load or save
        /// must finish before another one starts.
        /// </summary>
        public static byte[] tmpData = new byte[TMP_DATA_LEN];

        public static async UniTask Init()
        {
            storageInfosList[0] = null;
            storageInfosList[1] = groundStorageInfos;
            storageInfosList[2] = stepStorageInfos;
            storageInfosList[3] = buildingStorageInfos;
            storageInfosList[4] = treeStorageInfos;
            storageInfosList[5] = null;
            storageInfosList[6] = etcStorageInfos;

            for (int i = 0; i < storageInfosList.Length; i++)
            {
                StorageInfo[] array = storageInfosList[i];
                if (array != null)
                {
                    for (int j = 0; j < array.Length; j++)
                    {
                        // Each default record takes its type from the slot index and its number
                        // from its position, with zero counts and no state.
                        array[j] = new StorageInfo(i, j, StorageInfo.VERSION, 0, 0, StorageInfo.STATE_NONE, 0);
                    }
                }
            }

            // Replaces the defaults with file contents wherever a file can be read.
            await LoadFromLocal();
        }

        /// <summary>
        /// Resets one record in place. The checksum is computed last so that it covers the reset
        /// fields. An out-of-range type or number throws.
        /// </summary>
        public static void Clear(int type, int number)
        {
            StorageInfo[] array = storageInfosList[type];
            if (array == null)
            {
                return;
            }

            StorageInfo storageInfo = array[number];
            storageInfo.type = type;
            storageInfo.number = number;
            storageInfo.count = 0;
            storageInfo.total = 0;
            storageInfo.state = StorageInfo.STATE_NONE;
            storageInfo.stackIndex = 0;
            storageInfo.checksum = StorageInfo.CreateCheckSum(storageInfo);
        }

        /// <summary>
        /// For example, type 3 reads "stg_3.bytes" and falls back to "stg_3_.bytes".
        /// </summary>
        public static async UniTask LoadFromLocal(int type)
        {
            if (storageInfosList[type] == null)
            {
                return;
            }

            string fname = Path.Combine(Application.persistentDataPath, "stg_" + type);
            string filePath = fname + ".bytes";
            long fileDataLen = 0L;
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // An empty main file is treated as broken and the backup is read instead. This
                    // is still inside the try, so if the backup fails here, the catch tries it
                    // again.
                    if (fs.Length == 0)
                    {
                        Debug.Log("ファイル破損 : " + filePath);
                        filePath = fname + "_.bytes";
                        using (FileStream fs2 = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            fileDataLen = fs2.Length;
                            await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
                        }
                    }
                    else
                    {
                        await fs.ReadAsync(tmpData, 0, (int)fs.Length);
                        fileDataLen = fs.Length;
                    }
                }
                // A record failing its checksum throws here, and the backup is read below.
                Deserialize(tmpData, fileDataLen, type);
                return;
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                // The main file failed to open, read or check, so the backup is tried next.
                try
                {
                    filePath = fname + "_.bytes";
                    using (FileStream fs3 = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        fileDataLen = fs3.Length;
                        await fs3.ReadAsync(tmpData, 0, (int)fs3.Length);
                    }
                }
                catch (Exception ex2)
                {
                    Debug.Log(ex2);
                    // When neither file can be read, the in-memory records, which are the defaults
                    // after Init, are written out as new files and nothing is deserialized.
                    fileDataLen = StorageInfo.TMP_DATA_LEN * storageInfosList[type].Length;
                    await SaveToLocal(type);
                    return;
                }
            }

            // Reached only when the main file failed and the backup was read. An exception here
            // goes to the caller.
            Deserialize(tmpData, fileDataLen, type);
        }

        public static async UniTask LoadFromLocal()
        {
            for (int i = 0; i < storageInfosList.Length; i++)
            {
                if (storageInfosList[i] != null)
                {
                    await LoadFromLocal(i);
                }
            }
        }

        /// <summary>
        /// Splits the buffer into fixed-stride records and copies each one over the existing
        /// object. Records past dataSize keep their current values.
        /// </summary>
        public static void Deserialize(byte[] data, long dataSize, int type)
        {
            if (data == null)
            {
                throw new Exception("stg data is null.");
            }
            // Only a buffer of exactly TMP_DATA_LEN bytes is accepted, which in practice means
            // tmpData.
            if (data.Length != TMP_DATA_LEN)
            {
                throw new Exception("stg data.Length is invalid.");
            }

            StorageInfo[] array = storageInfosList[type];
            byte[] recordData = new byte[StorageInfo.TMP_DATA_LEN];
            for (int i = 0; i < array.Length; i++)
            {
                int offset = StorageInfo.TMP_DATA_LEN * i;
                // If dataSize is two strides long, records 0 and 1 are read and the loop stops at
                // i = 2 because the offset equals dataSize.
                if (offset >= dataSize)
                {
                    break;
                }

                StorageInfo info = array[i];
                Buffer.BlockCopy(data, offset, recordData, 0, StorageInfo.TMP_DATA_LEN);
                StorageInfo.Deserialize(recordData, info);
            }
        }

        /// <summary>
        /// Serializes into tmpData and writes the backup path in full before copying it over the
        /// main path.
        /// </summary>
        public static async UniTask SaveToLocal(int type)
        {
            if (storageInfosList[type] == null)
            {
                return;
            }

            int length = Serialize(type);
            string fname = Path.Combine(Application.persistentDataPath, "stg_" + type);
            string filePath = fname + "_.bytes";
            string dstPath = fname + ".bytes";
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                await fs.WriteAsync(tmpData, 0, length);
            }

            // The main file is replaced only after the backup has been written, so if the copy
            // fails the backup still holds the newest data.
            await Util.FileCopyAsync(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        /// <summary>
        /// Same order as SaveToLocal but blocking, for callers that cannot await.
        /// </summary>
        public static void SaveToLocalSync(int type)
        {
            if (storageInfosList[type] == null)
            {
                return;
            }

            int length = Serialize(type);
            string fname = Path.Combine(Application.persistentDataPath, "stg_" + type);
            string filePath = fname + "_.bytes";
            string dstPath = fname + ".bytes";
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                //开始写入
                fileStream.Write(tmpData, 0, length);
            }

            Util.FileCopy(filePath, dstPath);
            Debug.Log("save path = " + dstPath);
        }

        /// <summary>
        /// Adds up the byte counts that StorageInfo.Serialize returns while placing each record at
        /// its stride. The sum is the length that the save methods write.
        /// </summary>
        public static int Serialize(int type)
        {
            StorageInfo[] array = storageInfosList[type];
            if (array == null)
            {
                return 0;
            }

            int result = 0;
            byte[] recordData = new byte[StorageInfo.TMP_DATA_LEN];
            for (int i = 0; i < array.Length; i++)
            {
                StorageInfo info = array[i];
                result += StorageInfo.Serialize(info, recordData);
                Buffer.BlockCopy(recordData, 0, tmpData, StorageInfo.TMP_DATA_LEN * i, StorageInfo.TMP_DATA_LEN);
            }

            return result;
        }

        /// <summary>
        /// Returns the stored record object itself, so changes made through it are what the next
        /// save writes.
        /// </summary>
        public static StorageInfo Get(int type, int number)
        {
            StorageInfo[] array = storageInfosList[type];
            if (array == null)
            {
                return null;
            }

            return array[number];
        }
    }
}
