/*
 * Tracks how many units of each grade are counted and how many main and sub characters there are,
 * with a cap per grade in maxNum indexed by grade.
 */
namespace LanreBex {
  public sealed class PutCount {
    public const int MAX_N_NONE = 50;
    public const int MAX_N_NUM = 2000;
    public const int MAX_R_NUM = 40;
    public const int MAX_SR_NUM = 15;
    public const int MAX_SSR_NUM = 7;
    public const int MAX_MAIN_CHARA_NUM = 2;
    public const int MAX_SUB_CHARA_NUM = 2;
    public static int[] maxNum = new int[] {MAX_N_NONE, MAX_N_NUM, MAX_R_NUM, MAX_SR_NUM, MAX_SSR_NUM};
    public static int[] counts = new int[Grade.GREDE_NUM];
    public static int mainCharaNum = 0;
    public static int subCharaNum = 0;
    
    public static void Clear() {
      for (int i = 0; i < counts.Length; i++) {
        counts[i] = 0;
      }
      mainCharaNum = 0;
      subCharaNum = 0;
    }
    
    public static int AddGradeCount(byte grade, int add) {
      int t = counts[grade];
      t += add;
      counts[grade] = t;
      // The new total is stored before the check, so an out-of-range result stays in counts; for
      // example, grade 4 at 7 plus 1 stores 8 and returns -1.
      if (t < 0 || maxNum[grade] < t) return -1;
      return t;
    }

    public static int GetGradeCount(byte grade) {
      return counts[grade];
    }

  }
}
