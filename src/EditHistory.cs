/*
 * Holds one history record of a block edit: its kind, 1 for delete and 0 for place, and the x, y,
 * z position it applies to.
 */
using UnityEngine;
using UnityEngine.UI;
using KanKikuchi.AudioManager;

//ブロック操作の編集履歴

namespace LanreBex
{
  public sealed class EditHistory
  {

    public int kind;
    public int x;
    public int y;
    public int z;

    /// <summary>
    /// 操作履歴の追加
    /// </summary>
    /// <param name="kind">削除=1, 配置=0</param>
    public EditHistory(int kind, int x = 0, int y = 0, int z = 0)
    {
      this.kind = kind;
      this.x = x;
      this.y = y;
      this.z = z;
    }

  }
}
