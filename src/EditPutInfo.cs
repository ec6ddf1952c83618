using UnityEngine;
using UnityEngine.UI;
using KanKikuchi.AudioManager;

//ブロック置き換えボタンの保存情報

//置き”換え”とないように「配置」と「削除」に注意

namespace LanreBex
{
  /// <summary>
  /// Describes a palette entry: which block, whether it is placed or deleted, and where it sits in
  /// the palette.
  /// </summary>
  public sealed class EditPutInfo
  {
    
    public const byte KIND_PUT = 0;  //置き”換え”とないように「配置」
    public const byte KIND_DELETE = 1;

    public int kind;       //配置：置き”換え”
    public int type;
    public int number;
    public int pbi;
    public int level;
    public int maxLevel;
    public int workerIndex;

    /// <summary>
    /// 
    /// どのブロックをどの種類の編集方法で、何番目のパレットダイアログに表示しているか
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="type"></param>
    /// <param name="number"></param>
    /// <param name="pbi"></param>
    /// <param name="level"></param>
    /// <param name="maxLevel"></param>
    public EditPutInfo(int kind, int type, int number, int pbi = 0, int level = 1, int maxLevel = 15, int workerIndex = 0)
    {
       //種類（配置：置き”換え”　か　削除　か）
      this.kind = kind;

      //種類
      this.type = type;

      //番号
      this.number = number;

      //PutBuildingEntityで配列が割り振られる数の番号（チケットで追加するブロック数などに使用）
      //表示しているブロックIMGがどのPutBuildingEntryかを特定する
      this.pbi = pbi;

      //庭石のレベル
      this.level = level;
      // Defaults give a new entry level 1 of a maximum of 15.
      this.maxLevel = maxLevel;

      //何番の会社にいるか
      this.workerIndex = workerIndex;
    }
  }
}
