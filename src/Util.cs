/*
 * Copies a file in 100 KB chunks, in a blocking form and in an awaitable UniTask form, and drops
 * the millisecond part of a DateTime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UniRx.Async;

namespace LanreBex {
public sealed class Util {
    public const int BUFF_SIZE = 102400; //100KB

    public static void FileCopy(string srcPath, string dstPath)
    {
        byte[] buff = new byte[BUFF_SIZE];
        int size = 0;

        // FileMode.Create overwrites any existing destination; the using blocks close both streams
        // even if a read or write throws.
        using(var srcFs = new FileStream(srcPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
            using(var dstFs = new FileStream(dstPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                // Read returns 0 only at end of file, and only the bytes actually read are
                // written, so a short final chunk is copied exactly.
                while((size = srcFs.Read(buff, 0, buff.Length)) != 0) {
                    dstFs.Write(buff, 0, size);
                }
            }
        }
    }

    public static async UniTask FileCopyAsync(string srcPath, string dstPath)
    {
        byte[] buff = new byte[BUFF_SIZE];
        int size = 0;

        using(var srcFs = new FileStream(srcPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
            using(var dstFs = new FileStream(dstPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                // The same loop as FileCopy, with each read and write awaited instead of blocking.
                while((size = await srcFs.ReadAsync(buff, 0, buff.Length)) != 0) {
                    await dstFs.WriteAsync(buff, 0, size);
                }
            }
        }
    }

    public static DateTime TruncateMSec(DateTime dt)
    {
        // Subtracts the millisecond component: 12:00:00.750 becomes 12:00:00.000; ticks finer than
        // a millisecond are kept.
        return dt.AddMilliseconds(-dt.Millisecond);
    }

}

}
