/*
 * Works out what a gene action yields for a given level. GetDropKind maps the level to a drop
 * kind, ratiosList gives percentage rows per drop kind with or without the gene-up flag, and
 * GetResult rolls against the chosen row and returns a random entry from Grade.mogLists.
 * GetHelp1Str and GetHelp2Str build the matching help text. GenePutBtnListener forwards a tap to a
 * supplied async function and ignores further taps until that function finishes.
 */
using System;

using KanKikuchi.AudioManager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanreBex
{
    public sealed class GeneManager
    {
        public const int KIND_GENE = 0;
        public const int KIND_GENE_UP = 1;

        public const int DROP_N = 0;
        public const int DROP_R = 1;
        public const int DROP_SR = 2;
        public const int DROP_SSR = 3;

        public const int RATIO_INDEX_N = 0; // %
        public const int RATIO_INDEX_R = 1; // %
        public const int RATIO_INDEX_SR = 2; // %
        public const int RATIO_INDEX_SSR = 3; // %

        /// <summary>
        /// レアドロップ説明文取得
        /// </summary>
        public static string GetHelp1Str(int  enemyLevel, int eventNumber)
        {
            if(eventNumber > 0) {
                return string.Format(TextManager.Get(TextManager.INDEX_GET_STONE), 15);
            } else {
                var for_ssr = (100 - (enemyLevel % 100)) % 100;
                var for_sr = (100 - ((enemyLevel + 50) % 100)) % 100;
                string help1;
                if (for_ssr == 0) {
                    help1 = TextManager.Get(TextManager.INDEX_GENE_HELP_1_4) + "SSR" + TextManager.Get(TextManager.INDEX_GENE_HELP_1_5);
                } else if (for_sr == 0) {
                    help1 = TextManager.Get(TextManager.INDEX_GENE_HELP_1_4) + "SR" + TextManager.Get(TextManager.INDEX_GENE_HELP_1_5);
                } else {
                    if (for_ssr <= for_sr)
                        help1 = TextManager.Get(TextManager.INDEX_GENE_HELP_1_1) + for_ssr + TextManager.Get(TextManager.INDEX_GENE_HELP_1_2) + "SSR" + TextManager.Get(TextManager.INDEX_GENE_HELP_1_3) + TextManager.Get(TextManager.INDEX_GENE_HELP_1_6);
                    else
                        help1 = TextManager.Get(TextManager.INDEX_GENE_HELP_1_1) + for_sr + TextManager.Get(TextManager.INDEX_GENE_HELP_1_2) + "SR" + TextManager.Get(TextManager.INDEX_GENE_HELP_1_3) + TextManager.Get(TextManager.INDEX_GENE_HELP_1_6);
                }
                return help1;
            }
        }

        /// <summary>
        /// ガチャの確率表示
        /// </summary>
        public static string GetHelp2Str(int dropKind, int geneLevel)
        {
            if (geneLevel == 1) {
                return "";
            } else {
                var geneUp = FlagManager.GetGeneUp() == 0 ? 0 : 1;
                return "SSR:" + ratiosList[geneUp][dropKind][RATIO_INDEX_SSR] + "% "
                     + "SR:" + ratiosList[geneUp][dropKind][RATIO_INDEX_SR] + "% "
                     + "R:" + ratiosList[geneUp][dropKind][RATIO_INDEX_R] + "% "
                     + "N:" + TextManager.Get(TextManager.INDEX_GENE_HELP_2);
            }
        }

        /// <summary>
        /// Indexed as [gene-up 0 or 1][drop kind][rarity], with rarity in the order N, R, SR, SSR;
        /// every row sums to 100.
        /// </summary>
        public static double[][][] ratiosList =
        {
            new double[][] {
                new double[]{ 93.5, 5, 1, 0.5 }, //通常
                new double[]{ 0, 98.5, 1, 0.5 }, //金確定
                new double[]{ 0, 0, 99.5, 0.5 }, //銀確定
                new double[]{ 0, 0, 0, 100 }, //金銀確定
            },
            //SSRUP
            new double[][] {
                new double[]{ 84, 10, 4, 2 }, //通常
                new double[]{ 0, 94, 4, 2 }, //金確定
                new double[]{ 0, 0, 98, 2 }, //銀確定
                new double[]{ 0, 0, 0, 100 }, //金銀確定
            },
        };

        /// <summary>
        /// Any nonzero event number gives DROP_N. The checks run in order, so 100 and 200 give SSR,
        /// 50 and 150 give SR, and R covers 4, 7 and the remaining multiples of 5 from 10. Level
        /// 150, for instance, fails the SSR test and passes the SR test.
        /// </summary>
        public static int GetDropKind(int level, int eventNumber = 0)
        {
            var dk = DROP_N;
            if (eventNumber == 0) {
                if (level >= 100 && level % 100 == 0)
                    dk = DROP_SSR;
                else if (level >= 50 && (50 + level) % 100 == 0)
                    dk = DROP_SR;
                else if (level == 4 || level == 7 || (level >= 10 && level % 5 == 0))
                    dk = DROP_R;
            }
            return dk;
        }

        //レベルに応じた転生後武将の mog を得る
        public static MapObjectGroup GetResult(int level, int geneUp, int eventNumber = 0)
        {
            // During an event the level is fixed at 22, which selects POWER_TYPE_2 and, because
            // GetDropKind returns DROP_N for events, the normal row.
            if (eventNumber > 0)
                level = 22;
            if (level == 1)
                return MapObjectGroups.Get(3, 31);

            int i;
            if (level == 4 || level % 10 == 0)
                i = Grade.POWER_TYPE_1; //真
            else if (level == 7 || (level >= 15 && (15 + level) % 10 == 0))
                i = Grade.POWER_TYPE_0; //草
            else
                i = Grade.POWER_TYPE_2; //行

            var dk = GetDropKind(level, eventNumber);
            // geneUp must be 0 or 1, since it indexes ratiosList directly.
            double[] ratios = ratiosList[geneUp][dk];

            //-------------------------------------------------------
            // ここから計算
            float num = UnityEngine.Random.Range(0f, 100f);
            System.Collections.Generic.List<MapObjectGroup> mogs;
            // Thresholds add up cumulatively from the rarest rarity. With the normal row, a roll
            // of 3.0 exceeds 0.5 and 1.5 but falls within 6.5, so R is chosen. A zero R or N share
            // pushes the roll into the SR or R branch, so guaranteed rows never fall through to N.
            // The N branch always draws from the POWER_TYPE_2 list, whatever i is.
            if (num <= ratios[RATIO_INDEX_SSR]) {
                mogs = Grade.mogLists[i][Grade.SSR];
            } else if (num <= ratios[RATIO_INDEX_SSR] + ratios[RATIO_INDEX_SR] || ratios[RATIO_INDEX_R] == 0) {
                mogs = Grade.mogLists[i][Grade.SR];
            } else if (num <= ratios[RATIO_INDEX_R] + ratios[RATIO_INDEX_SSR] + ratios[RATIO_INDEX_SR] || ratios[RATIO_INDEX_N] == 0) {
                mogs = Grade.mogLists[i][Grade.R];
            } else {
                mogs = Grade.mogLists[Grade.POWER_TYPE_2][Grade.N]; //行N
            }
            return mogs[UnityEngine.Random.Range(0, mogs.Count)];
        }
    }

    public sealed class GenePutBtnListener : MonoBehaviour, IPointerClickHandler
    {
        public Func<MapObjectGroup, UniRx.Async.UniTask> func; // タップした時に呼び出す関数
        public MapObjectGroup mog; // タップした時に func に渡す mog

        public bool isWorking;
        /// <summary>
        /// isWorking blocks further taps until func completes, so a double tap cannot start two
        /// calls. The sound plays for each accepted tap, even when func is null.
        /// </summary>
        public async void OnPointerClick(PointerEventData eventData)
        {
            if (isWorking)
                return;
            Debug.Log("GenePutBtnListener 押下");
            isWorking = true;
            SEManager.Instance.Play(Main.seKeys[1]); //ok
            if (func != null)
                await func(mog);
            isWorking = false;
            Debug.Log("GenePutBtnListener --");
        }
    }
}
