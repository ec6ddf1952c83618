/*
 * Describes one skill: its number, its type, the indices of its name and description texts, and
 * two numeric values, with val2 defaulting to 0. The constants list the four skill types and the
 * skill numbers.
 */
using UnityEngine;

namespace LanreBex {
public sealed class SkillMaster
{
  public int skillNumber;
  public int skillType;
  public int nameTextIndex;         //名前テキストのインデックス
  public int noteTextIndex;         //説明テキストのインデックス
  public double val;
  public double val2;

  public const int SKILL_NUM = 4;

  public const int TYPE_BATTLE       = 0;    //戦闘に関するスキル
  public const int TYPE_UP_SHRINE    = 1;    //小神殿強化に関するスキル
  public const int TYPE_ADD_WORKER   = 2;    //従者雇用に関するスキル
  public const int TYPE_ETC          = 3;    //その他スキル

  /// <summary>
  /// Number 0 means no skill; numbers 3 to 5 are three separate entries that share one label, as
  /// are 9 and 10.
  /// </summary>
  public const int NUMBER_NONE                 =  0;   //なし
  public const int NUMBER_SHINBA               =  1;   //神馬
  public const int NUMBER_SHINTO               =  2;   //神刀
  public const int NUMBER_HONGU_UP             =  3;   //本宮強化
  public const int NUMBER_HONGU_UP_B           =  4;   //本宮強化
  public const int NUMBER_HONGU_UP_S           =  5;   //本宮強化
  public const int NUMBER_ADD_WORKER           =  6;   //従者雇用
  public const int NUMBER_HOE                  =  7;   //鍬
  public const int NUMBER_KOKUBA               =  8;   //黒馬
  public const int NUMBER_HONGU_PROTECTION     =  9;   //本宮防護
  public const int NUMBER_HONGU_PROTECTION_B   = 10;   //本宮防護
  public const int NUMBER_SANPO_TOGETHER       = 11;   //散歩いっしょ

  public SkillMaster(int skillNumber, int skillType, int nameTextIndex, int noteTextIndex, double val, double val2 = 0.0d) {
    this.skillNumber = skillNumber;
    this.skillType = skillType;
    this.nameTextIndex = nameTextIndex;
    this.noteTextIndex = noteTextIndex;
    this.val = val;
    this.val2 = val2;
  }
}
}
