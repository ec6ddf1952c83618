/*
 * Drives frame-by-frame sprite animation by swapping sprites on existing SpriteRenderers instead
 * of creating objects. A static table maps keys of the form number_actionType_direction to a
 * per-frame wait and a list of sprite keys, and a separately supplied dictionary turns those keys
 * into Sprite assets. AddAnimationTarget shows a target's current frame at once and files it under
 * a running index. Each Update then counts every target's wait down and, when it runs out,
 * advances the step and shows the next frame. All state is static and shared, so SetSprites must
 * run before any target is added, and Stop and Start pause or resume all registered targets
 * together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanreBex
{
    /** Objectに対するAnimationの管理をします.
     * 「枠組みのObject」と「中身のチップ中心」の部分的な処理を提供します.
     * このガワが受け持ち, 高速表示のためInstantiateしない.
     */
    public sealed class AnimationManager
    {
        /** wait値が無い場合のデフォルト値 */
        const float DEFAULT_WAIT = 0.125f;
        /// <summary>
        /// Shared lookup from sprite key to Sprite, read by InitSprite through the indexer. Every
        /// key named by an animation that a target uses must be present here, or a
        /// KeyNotFoundException is thrown when that frame is shown. SetSprites replaces this
        /// initial empty dictionary rather than filling it, so until that call any target
        /// registration fails at its first frame lookup. Because the field is public, other code
        /// can also swap or edit it directly, and targets pick up the change the next time their
        /// frame is redrawn.
        /// </summary>
        public static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Static table keyed by the string getAnimationKey builds; each value holds the countdown
        /// set after a frame is shown and the ordered sprite keys that step cycles through. The
        /// collection initializer calls Add, so a repeated key throws while the class is first
        /// initialized and leaves the whole type unusable. Single-frame entries with a wait of
        /// 10000 hold one image far longer than the 0.1 to 1.25 used elsewhere. Four-frame lists
        /// like x_0, x_1, x_0, x_2 return to the first image between the others, and lists
        /// repeating one key keep stepping while the picture stays the same.
        /// </summary>
        public static Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>(){
            {"1_0_0", new AnimationData(   10000f, new string[] { "5_1_0_0_0_0_0"} ) },
            {"1_0_1", new AnimationData(   10000f, new string[] { "5_1_1_0_0_0_0"} ) },
            {"1_0_2", new AnimationData(   10000f, new string[] { "5_1_2_0_0_0_0"} ) },
            {"1_0_3", new AnimationData(   10000f, new string[] { "5_1_3_0_0_0_0"} ) },
            {"1_1_0", new AnimationData(  0.25f, new string[] { "5_1_0_0_0_0_0", "5_1_0_1_0_0_0", "5_1_0_0_0_0_0", "5_1_0_2_0_0_0"} ) },
            {"1_1_1", new AnimationData(  0.25f, new string[] { "5_1_1_0_0_0_0", "5_1_1_1_0_0_0", "5_1_1_0_0_0_0", "5_1_1_2_0_0_0"} ) },
            {"1_1_2", new AnimationData(  0.25f, new string[] { "5_1_2_0_0_0_0", "5_1_2_1_0_0_0", "5_1_2_0_0_0_0", "5_1_2_2_0_0_0"} ) },
            {"1_1_3", new AnimationData(  0.25f, new string[] { "5_1_3_0_0_0_0", "5_1_3_1_0_0_0", "5_1_3_0_0_0_0", "5_1_3_2_0_0_0"} ) },
            {"1_2_0", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_0_1_0_0_0", "5_1_0_0_0_0_0", "5_1_0_2_0_0_0"} ) },
            {"1_2_1", new AnimationData(   0.1f, new string[] { "5_1_1_0_0_0_0", "5_1_1_1_0_0_0", "5_1_1_0_0_0_0", "5_1_1_2_0_0_0"} ) },
            {"1_2_2", new AnimationData(   0.1f, new string[] { "5_1_2_0_0_0_0", "5_1_2_1_0_0_0", "5_1_2_0_0_0_0", "5_1_2_2_0_0_0"} ) },
            {"1_2_3", new AnimationData(   0.1f, new string[] { "5_1_3_0_0_0_0", "5_1_3_1_0_0_0", "5_1_3_0_0_0_0", "5_1_3_2_0_0_0"} ) },
            {"1_4_0", new AnimationData(  1.25f, new string[] { "5_1_0_3_0_0_0", "5_1_0_4_0_0_0", "5_1_0_3_0_0_0", "5_1_0_5_0_0_0"} ) },
            {"1_4_1", new AnimationData(  1.25f, new string[] { "5_1_1_3_0_0_0", "5_1_1_4_0_0_0", "5_1_1_3_0_0_0", "5_1_1_5_0_0_0"} ) },
            {"1_4_2", new AnimationData(  1.25f, new string[] { "5_1_2_3_0_0_0", "5_1_2_4_0_0_0", "5_1_2_3_0_0_0", "5_1_2_4_0_0_0"} ) },
            {"1_4_3", new AnimationData(  1.25f, new string[] { "5_1_3_3_0_0_0", "5_1_3_4_0_0_0", "5_1_3_3_0_0_0", "5_1_3_4_0_0_0"} ) },
            {"1_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"1_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"1_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"1_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"1_6_0", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },
            {"1_6_1", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },
            {"1_6_2", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },
            {"1_6_3", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },
            {"1_7_0", new AnimationData(   10000f, new string[] { "5_1_0_0_0_0_0"} ) },
            {"1_7_1", new AnimationData(   10000f, new string[] { "5_1_1_0_0_0_0"} ) },
            {"1_7_2", new AnimationData(   10000f, new string[] { "5_1_2_0_0_0_0"} ) },
            {"1_7_3", new AnimationData(   10000f, new string[] { "5_1_3_0_0_0_0"} ) },
            {"1_9_0", new AnimationData(   10000f, new string[] { "5_1_0_0_0_0_0"} ) },
            {"1_9_1", new AnimationData(   10000f, new string[] { "5_1_1_0_0_0_0"} ) },
            {"1_9_2", new AnimationData(   10000f, new string[] { "5_1_2_0_0_0_0"} ) },
            {"1_9_3", new AnimationData(   10000f, new string[] { "5_1_3_0_0_0_0"} ) },
            {"1_10_0", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },
            {"1_10_1", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },
            {"1_10_2", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },
            {"1_10_3", new AnimationData(   0.1f, new string[] { "5_1_0_0_0_0_0", "5_1_1_0_0_0_0", "5_1_2_0_0_0_0", "5_1_3_0_0_0_0"} ) },



            {"1_12_0", new AnimationData( 0.25f, new string[] { "5_1_2_0_0_0_0", "5_1_2_1_0_0_0", "5_1_2_0_0_0_0", "5_1_2_2_0_0_0"} ) },
            {"1_12_1", new AnimationData( 0.25f, new string[] { "5_1_3_0_0_0_0", "5_1_3_1_0_0_0", "5_1_3_0_0_0_0", "5_1_3_2_0_0_0"} ) },
            {"1_12_2", new AnimationData( 0.25f, new string[] { "5_1_0_0_0_0_0", "5_1_0_1_0_0_0", "5_1_0_0_0_0_0", "5_1_0_2_0_0_0"} ) },
            {"1_12_3", new AnimationData( 0.25f, new string[] { "5_1_1_0_0_0_0", "5_1_1_1_0_0_0", "5_1_1_0_0_0_0", "5_1_1_2_0_0_0"} ) },
            {"1_13_0", new AnimationData( 1.25f, new string[] { "5_1_0_3_0_0_0", "5_1_0_4_0_0_0", "5_1_0_3_0_0_0", "5_1_0_5_0_0_0"} ) },
            {"1_13_1", new AnimationData( 1.25f, new string[] { "5_1_1_3_0_0_0", "5_1_1_4_0_0_0", "5_1_1_3_0_0_0", "5_1_1_5_0_0_0"} ) },
            {"1_13_2", new AnimationData( 1.25f, new string[] { "5_1_2_3_0_0_0", "5_1_2_4_0_0_0", "5_1_2_3_0_0_0", "5_1_2_4_0_0_0"} ) },
            {"1_13_3", new AnimationData( 1.25f, new string[] { "5_1_3_3_0_0_0", "5_1_3_4_0_0_0", "5_1_3_3_0_0_0", "5_1_3_4_0_0_0"} ) },



            {"2_0_0", new AnimationData(   10000f, new string[] { "5_2_0_0_0_0_0"} ) },
            {"2_0_1", new AnimationData(   10000f, new string[] { "5_2_1_0_0_0_0"} ) },
            {"2_0_2", new AnimationData(   10000f, new string[] { "5_2_2_0_0_0_0"} ) },
            {"2_0_3", new AnimationData(   10000f, new string[] { "5_2_3_0_0_0_0"} ) },
            {"2_1_0", new AnimationData(  0.25f, new string[] { "5_2_0_0_0_0_0", "5_2_0_1_0_0_0", "5_2_0_0_0_0_0", "5_2_0_2_0_0_0"} ) },
            {"2_1_1", new AnimationData(  0.25f, new string[] { "5_2_1_0_0_0_0", "5_2_1_1_0_0_0", "5_2_1_0_0_0_0", "5_2_1_2_0_0_0"} ) },
            {"2_1_2", new AnimationData(  0.25f, new string[] { "5_2_2_0_0_0_0", "5_2_2_1_0_0_0", "5_2_2_0_0_0_0", "5_2_2_2_0_0_0"} ) },
            {"2_1_3", new AnimationData(  0.25f, new string[] { "5_2_3_0_0_0_0", "5_2_3_1_0_0_0", "5_2_3_0_0_0_0", "5_2_3_2_0_0_0"} ) },
            {"2_2_0", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_0_1_0_0_0", "5_2_0_0_0_0_0", "5_2_0_2_0_0_0"} ) },
            {"2_2_1", new AnimationData(   0.1f, new string[] { "5_2_1_0_0_0_0", "5_2_1_1_0_0_0", "5_2_1_0_0_0_0", "5_2_1_2_0_0_0"} ) },
            {"2_2_2", new AnimationData(   0.1f, new string[] { "5_2_2_0_0_0_0", "5_2_2_1_0_0_0", "5_2_2_0_0_0_0", "5_2_2_2_0_0_0"} ) },
            {"2_2_3", new AnimationData(   0.1f, new string[] { "5_2_3_0_0_0_0", "5_2_3_1_0_0_0", "5_2_3_0_0_0_0", "5_2_3_2_0_0_0"} ) },
            {"2_4_0", new AnimationData(  0.25f, new string[] { "5_2_0_3_0_0_0", "5_2_0_4_0_0_0", "5_2_0_3_0_0_0", "5_2_0_5_0_0_0"} ) },
            {"2_4_1", new AnimationData(  0.25f, new string[] { "5_2_1_3_0_0_0", "5_2_1_4_0_0_0", "5_2_1_3_0_0_0", "5_2_1_5_0_0_0"} ) },
            {"2_4_2", new AnimationData(  0.25f, new string[] { "5_2_2_3_0_0_0", "5_2_2_4_0_0_0", "5_2_2_3_0_0_0", "5_2_2_5_0_0_0"} ) },
            {"2_4_3", new AnimationData(  0.25f, new string[] { "5_2_3_3_0_0_0", "5_2_3_4_0_0_0", "5_2_3_3_0_0_0", "5_2_3_5_0_0_0"} ) },
            {"2_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"2_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"2_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"2_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"2_6_0", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },
            {"2_6_1", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },
            {"2_6_2", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },
            {"2_6_3", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },
            {"2_7_0", new AnimationData(   10000f, new string[] { "5_2_0_0_0_0_0"} ) },
            {"2_7_1", new AnimationData(   10000f, new string[] { "5_2_1_0_0_0_0"} ) },
            {"2_7_2", new AnimationData(   10000f, new string[] { "5_2_2_0_0_0_0"} ) },
            {"2_7_3", new AnimationData(   10000f, new string[] { "5_2_3_0_0_0_0"} ) },
            {"2_9_0", new AnimationData(   10000f, new string[] { "5_2_0_0_0_0_0"} ) },
            {"2_9_1", new AnimationData(   10000f, new string[] { "5_2_1_0_0_0_0"} ) },
            {"2_9_2", new AnimationData(   10000f, new string[] { "5_2_2_0_0_0_0"} ) },
            {"2_9_3", new AnimationData(   10000f, new string[] { "5_2_3_0_0_0_0"} ) },
            {"2_10_0", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },
            {"2_10_1", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },
            {"2_10_2", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },
            {"2_10_3", new AnimationData(   0.1f, new string[] { "5_2_0_0_0_0_0", "5_2_1_0_0_0_0", "5_2_2_0_0_0_0", "5_2_3_0_0_0_0"} ) },



            {"2_12_0", new AnimationData( 0.25f, new string[] { "5_2_2_0_0_0_0", "5_2_2_1_0_0_0", "5_2_2_0_0_0_0", "5_2_2_2_0_0_0"} ) },
            {"2_12_1", new AnimationData( 0.25f, new string[] { "5_2_3_0_0_0_0", "5_2_3_1_0_0_0", "5_2_3_0_0_0_0", "5_2_3_2_0_0_0"} ) },
            {"2_12_2", new AnimationData( 0.25f, new string[] { "5_2_0_0_0_0_0", "5_2_0_1_0_0_0", "5_2_0_0_0_0_0", "5_2_0_2_0_0_0"} ) },
            {"2_12_3", new AnimationData( 0.25f, new string[] { "5_2_1_0_0_0_0", "5_2_1_1_0_0_0", "5_2_1_0_0_0_0", "5_2_1_2_0_0_0"} ) },
            {"2_13_0", new AnimationData( 0.25f, new string[] { "5_2_0_3_0_0_0", "5_2_0_4_0_0_0", "5_2_0_3_0_0_0", "5_2_0_5_0_0_0"} ) },
            {"2_13_1", new AnimationData( 0.25f, new string[] { "5_2_1_3_0_0_0", "5_2_1_4_0_0_0", "5_2_1_3_0_0_0", "5_2_1_5_0_0_0"} ) },
            {"2_13_2", new AnimationData( 0.25f, new string[] { "5_2_2_3_0_0_0", "5_2_2_4_0_0_0", "5_2_2_3_0_0_0", "5_2_2_5_0_0_0"} ) },
            {"2_13_3", new AnimationData( 0.25f, new string[] { "5_2_3_3_0_0_0", "5_2_3_4_0_0_0", "5_2_3_3_0_0_0", "5_2_3_5_0_0_0"} ) },






            {"3_0_0", new AnimationData(   0.1f, new string[] { "5_3_0_3_0_0_0", "5_3_0_4_0_0_0", "5_3_0_3_0_0_0", "5_3_0_5_0_0_0"} ) },
            {"3_0_1", new AnimationData(   0.1f, new string[] { "5_3_1_3_0_0_0", "5_3_1_4_0_0_0", "5_3_1_3_0_0_0", "5_3_1_5_0_0_0"} ) },
            {"3_0_2", new AnimationData(   0.1f, new string[] { "5_3_2_3_0_0_0", "5_3_2_4_0_0_0", "5_3_2_3_0_0_0", "5_3_2_5_0_0_0"} ) },
            {"3_0_3", new AnimationData(   0.1f, new string[] { "5_3_3_3_0_0_0", "5_3_3_4_0_0_0", "5_3_3_3_0_0_0", "5_3_3_5_0_0_0"} ) },
            {"3_1_0", new AnimationData(  0.25f, new string[] { "5_3_0_0_0_0_0", "5_3_0_1_0_0_0", "5_3_0_0_0_0_0", "5_3_0_2_0_0_0"} ) },
            {"3_1_1", new AnimationData(  0.25f, new string[] { "5_3_1_0_0_0_0", "5_3_1_1_0_0_0", "5_3_1_0_0_0_0", "5_3_1_2_0_0_0"} ) },
            {"3_1_2", new AnimationData(  0.25f, new string[] { "5_3_2_0_0_0_0", "5_3_2_1_0_0_0", "5_3_2_0_0_0_0", "5_3_2_2_0_0_0"} ) },
            {"3_1_3", new AnimationData(  0.25f, new string[] { "5_3_3_0_0_0_0", "5_3_3_1_0_0_0", "5_3_3_0_0_0_0", "5_3_3_2_0_0_0"} ) },
            {"3_2_0", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_0_1_0_0_0", "5_3_0_0_0_0_0", "5_3_0_2_0_0_0"} ) },
            {"3_2_1", new AnimationData(   0.1f, new string[] { "5_3_1_0_0_0_0", "5_3_1_1_0_0_0", "5_3_1_0_0_0_0", "5_3_1_2_0_0_0"} ) },
            {"3_2_2", new AnimationData(   0.1f, new string[] { "5_3_2_0_0_0_0", "5_3_2_1_0_0_0", "5_3_2_0_0_0_0", "5_3_2_2_0_0_0"} ) },
            {"3_2_3", new AnimationData(   0.1f, new string[] { "5_3_3_0_0_0_0", "5_3_3_1_0_0_0", "5_3_3_0_0_0_0", "5_3_3_2_0_0_0"} ) },
            {"3_4_0", new AnimationData(   0.2f, new string[] { "5_3_0_6_0_0_0", "5_3_0_7_0_0_0", "5_3_0_6_0_0_0", "5_3_0_8_0_0_0"} ) },
            {"3_4_1", new AnimationData(   0.2f, new string[] { "5_3_1_6_0_0_0", "5_3_1_7_0_0_0", "5_3_1_6_0_0_0", "5_3_1_8_0_0_0"} ) },
            {"3_4_2", new AnimationData(   0.2f, new string[] { "5_3_2_6_0_0_0", "5_3_2_7_0_0_0", "5_3_2_6_0_0_0", "5_3_2_8_0_0_0"} ) },
            {"3_4_3", new AnimationData(   0.2f, new string[] { "5_3_3_6_0_0_0", "5_3_3_7_0_0_0", "5_3_3_6_0_0_0", "5_3_3_8_0_0_0"} ) },
            {"3_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"3_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"3_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"3_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"3_6_0", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },
            {"3_6_1", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },
            {"3_6_2", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },
            {"3_6_3", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },
            {"3_7_0", new AnimationData(   0.1f, new string[] { "5_3_0_3_0_0_0", "5_3_0_4_0_0_0", "5_3_0_3_0_0_0", "5_3_0_5_0_0_0"} ) },
            {"3_7_1", new AnimationData(   0.1f, new string[] { "5_3_1_3_0_0_0", "5_3_1_4_0_0_0", "5_3_1_3_0_0_0", "5_3_1_5_0_0_0"} ) },
            {"3_7_2", new AnimationData(   0.1f, new string[] { "5_3_2_3_0_0_0", "5_3_2_4_0_0_0", "5_3_2_3_0_0_0", "5_3_2_5_0_0_0"} ) },
            {"3_7_3", new AnimationData(   0.1f, new string[] { "5_3_3_3_0_0_0", "5_3_3_4_0_0_0", "5_3_3_3_0_0_0", "5_3_3_5_0_0_0"} ) },
            {"3_9_0", new AnimationData(   0.1f, new string[] { "5_3_0_3_0_0_0", "5_3_0_4_0_0_0", "5_3_0_3_0_0_0", "5_3_0_5_0_0_0"} ) },
            {"3_9_1", new AnimationData(   0.1f, new string[] { "5_3_1_3_0_0_0", "5_3_1_4_0_0_0", "5_3_1_3_0_0_0", "5_3_1_5_0_0_0"} ) },
            {"3_9_2", new AnimationData(   0.1f, new string[] { "5_3_2_3_0_0_0", "5_3_2_4_0_0_0", "5_3_2_3_0_0_0", "5_3_2_5_0_0_0"} ) },
            {"3_9_3", new AnimationData(   0.1f, new string[] { "5_3_3_3_0_0_0", "5_3_3_4_0_0_0", "5_3_3_3_0_0_0", "5_3_3_5_0_0_0"} ) },
            {"3_10_0", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },
            {"3_10_1", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },
            {"3_10_2", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },
            {"3_10_3", new AnimationData(   0.1f, new string[] { "5_3_0_0_0_0_0", "5_3_1_0_0_0_0", "5_3_2_0_0_0_0", "5_3_3_0_0_0_0"} ) },



            {"3_13_0", new AnimationData(   0.2f, new string[] { "5_3_0_6_0_0_0", "5_3_0_7_0_0_0", "5_3_0_6_0_0_0", "5_3_0_8_0_0_0"} ) },
            {"3_13_1", new AnimationData(   0.2f, new string[] { "5_3_1_6_0_0_0", "5_3_1_7_0_0_0", "5_3_1_6_0_0_0", "5_3_1_8_0_0_0"} ) },
            {"3_13_2", new AnimationData(   0.2f, new string[] { "5_3_2_6_0_0_0", "5_3_2_7_0_0_0", "5_3_2_6_0_0_0", "5_3_2_8_0_0_0"} ) },
            {"3_13_3", new AnimationData(   0.2f, new string[] { "5_3_3_6_0_0_0", "5_3_3_7_0_0_0", "5_3_3_6_0_0_0", "5_3_3_8_0_0_0"} ) },
            {"3_14_0", new AnimationData(   0.1f, new string[] { "5_3_0_3_0_0_0", "5_3_0_4_0_0_0", "5_3_0_3_0_0_0", "5_3_0_5_0_0_0"} ) },
            {"3_14_1", new AnimationData(   0.1f, new string[] { "5_3_1_3_0_0_0", "5_3_1_4_0_0_0", "5_3_1_3_0_0_0", "5_3_1_5_0_0_0"} ) },
            {"3_14_2", new AnimationData(   0.1f, new string[] { "5_3_2_3_0_0_0", "5_3_2_4_0_0_0", "5_3_2_3_0_0_0", "5_3_2_5_0_0_0"} ) },
            {"3_14_3", new AnimationData(   0.1f, new string[] { "5_3_3_3_0_0_0", "5_3_3_4_0_0_0", "5_3_3_3_0_0_0", "5_3_3_5_0_0_0"} ) },
            {"3_15_0", new AnimationData(   0.1f, new string[] { "5_3_0_3_0_0_0", "5_3_0_4_0_0_0", "5_3_0_3_0_0_0", "5_3_0_5_0_0_0"} ) },
            {"3_15_1", new AnimationData(   0.1f, new string[] { "5_3_1_3_0_0_0", "5_3_1_4_0_0_0", "5_3_1_3_0_0_0", "5_3_1_5_0_0_0"} ) },
            {"3_15_2", new AnimationData(   0.1f, new string[] { "5_3_2_3_0_0_0", "5_3_2_4_0_0_0", "5_3_2_3_0_0_0", "5_3_2_5_0_0_0"} ) },
            {"3_15_3", new AnimationData(   0.1f, new string[] { "5_3_3_3_0_0_0", "5_3_3_4_0_0_0", "5_3_3_3_0_0_0", "5_3_3_5_0_0_0"} ) },



            {"4_0_0", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_0_0_0_0_0", "5_4_0_0_0_0_0", "5_4_0_0_0_0_0"} ) },
            {"4_0_1", new AnimationData(   0.1f, new string[] { "5_4_1_0_0_0_0", "5_4_1_0_0_0_0", "5_4_1_0_0_0_0", "5_4_1_0_0_0_0"} ) },
            {"4_0_2", new AnimationData(   0.1f, new string[] { "5_4_2_0_0_0_0", "5_4_2_0_0_0_0", "5_4_2_0_0_0_0", "5_4_2_0_0_0_0"} ) },
            {"4_0_3", new AnimationData(   0.1f, new string[] { "5_4_3_0_0_0_0", "5_4_3_0_0_0_0", "5_4_3_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_1_0", new AnimationData(  0.25f, new string[] { "5_4_0_0_0_0_0", "5_4_0_1_0_0_0", "5_4_0_0_0_0_0", "5_4_0_2_0_0_0"} ) },
            {"4_1_1", new AnimationData(  0.25f, new string[] { "5_4_1_0_0_0_0", "5_4_1_1_0_0_0", "5_4_1_0_0_0_0", "5_4_1_2_0_0_0"} ) },
            {"4_1_2", new AnimationData(  0.25f, new string[] { "5_4_2_0_0_0_0", "5_4_2_1_0_0_0", "5_4_2_0_0_0_0", "5_4_2_2_0_0_0"} ) },
            {"4_1_3", new AnimationData(  0.25f, new string[] { "5_4_3_0_0_0_0", "5_4_3_1_0_0_0", "5_4_3_0_0_0_0", "5_4_3_2_0_0_0"} ) },
            {"4_2_0", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_0_1_0_0_0", "5_4_0_0_0_0_0", "5_4_0_2_0_0_0"} ) },
            {"4_2_1", new AnimationData(   0.1f, new string[] { "5_4_1_0_0_0_0", "5_4_1_1_0_0_0", "5_4_1_0_0_0_0", "5_4_1_2_0_0_0"} ) },
            {"4_2_2", new AnimationData(   0.1f, new string[] { "5_4_2_0_0_0_0", "5_4_2_1_0_0_0", "5_4_2_0_0_0_0", "5_4_2_2_0_0_0"} ) },
            {"4_2_3", new AnimationData(   0.1f, new string[] { "5_4_3_0_0_0_0", "5_4_3_1_0_0_0", "5_4_3_0_0_0_0", "5_4_3_2_0_0_0"} ) },
            {"4_4_0", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_0_0_0_0_0", "5_4_0_0_0_0_0", "5_4_0_0_0_0_0"} ) },
            {"4_4_1", new AnimationData(   0.1f, new string[] { "5_4_1_0_0_0_0", "5_4_1_0_0_0_0", "5_4_1_0_0_0_0", "5_4_1_0_0_0_0"} ) },
            {"4_4_2", new AnimationData(   0.1f, new string[] { "5_4_2_0_0_0_0", "5_4_2_0_0_0_0", "5_4_2_0_0_0_0", "5_4_2_0_0_0_0"} ) },
            {"4_4_3", new AnimationData(   0.1f, new string[] { "5_4_3_0_0_0_0", "5_4_3_0_0_0_0", "5_4_3_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"4_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"4_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"4_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"4_6_0", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_6_1", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_6_2", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_6_3", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_7_0", new AnimationData(   0.1f, new string[] { "5_4_0_3_0_0_0", "5_4_0_4_0_0_0", "5_4_0_3_0_0_0", "5_4_0_5_0_0_0"} ) },
            {"4_7_1", new AnimationData(   0.1f, new string[] { "5_4_1_3_0_0_0", "5_4_1_4_0_0_0", "5_4_1_3_0_0_0", "5_4_1_5_0_0_0"} ) },
            {"4_7_2", new AnimationData(   0.1f, new string[] { "5_4_2_3_0_0_0", "5_4_2_4_0_0_0", "5_4_2_3_0_0_0", "5_4_2_5_0_0_0"} ) },
            {"4_7_3", new AnimationData(   0.1f, new string[] { "5_4_3_3_0_0_0", "5_4_3_4_0_0_0", "5_4_3_3_0_0_0", "5_4_3_5_0_0_0"} ) },
            {"4_9_0", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_0_0_0_0_0", "5_4_0_0_0_0_0", "5_4_0_0_0_0_0"} ) },
            {"4_9_1", new AnimationData(   0.1f, new string[] { "5_4_1_0_0_0_0", "5_4_1_0_0_0_0", "5_4_1_0_0_0_0", "5_4_1_0_0_0_0"} ) },
            {"4_9_2", new AnimationData(   0.1f, new string[] { "5_4_2_0_0_0_0", "5_4_2_0_0_0_0", "5_4_2_0_0_0_0", "5_4_2_0_0_0_0"} ) },
            {"4_9_3", new AnimationData(   0.1f, new string[] { "5_4_3_0_0_0_0", "5_4_3_0_0_0_0", "5_4_3_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_10_0", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_10_1", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_10_2", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"4_10_3", new AnimationData(   0.1f, new string[] { "5_4_0_0_0_0_0", "5_4_1_0_0_0_0", "5_4_2_0_0_0_0", "5_4_3_0_0_0_0"} ) },
            {"5_0_0", new AnimationData(   10000f, new string[] { "5_5_0_0_0_0_0", "5_5_0_0_0_0_0", "5_5_0_0_0_0_0", "5_5_0_0_0_0_0"} ) },
            {"5_0_1", new AnimationData(   10000f, new string[] { "5_5_1_0_0_0_0", "5_5_1_0_0_0_0", "5_5_1_0_0_0_0", "5_5_1_0_0_0_0"} ) },
            {"5_0_2", new AnimationData(   10000f, new string[] { "5_5_2_0_0_0_0", "5_5_2_0_0_0_0", "5_5_2_0_0_0_0", "5_5_2_0_0_0_0"} ) },
            {"5_0_3", new AnimationData(   10000f, new string[] { "5_5_3_0_0_0_0", "5_5_3_0_0_0_0", "5_5_3_0_0_0_0", "5_5_3_0_0_0_0"} ) },
            {"5_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"5_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"5_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"5_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"5_8_0", new AnimationData(   0.1f, new string[] { "5_5_0_0_0_0_0", "5_5_0_1_0_0_0", "5_5_0_0_0_0_0", "5_5_0_2_0_0_0"} ) },
            {"5_8_1", new AnimationData(   0.1f, new string[] { "5_5_1_0_0_0_0", "5_5_1_1_0_0_0", "5_5_1_0_0_0_0", "5_5_1_2_0_0_0"} ) },
            {"5_8_2", new AnimationData(   0.1f, new string[] { "5_5_2_0_0_0_0", "5_5_2_1_0_0_0", "5_5_2_0_0_0_0", "5_5_2_2_0_0_0"} ) },
            {"5_8_3", new AnimationData(   0.1f, new string[] { "5_5_3_0_0_0_0", "5_5_3_1_0_0_0", "5_5_3_0_0_0_0", "5_5_3_2_0_0_0"} ) },
            {"6_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"6_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"6_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"6_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"6_11_0", new AnimationData(   0.1f, new string[] { "5_6_0_0_0_0_0", "5_6_0_1_0_0_0", "5_6_0_0_0_0_0", "5_6_0_2_0_0_0"} ) },
            {"7_0_0", new AnimationData(   10000f, new string[] { "5_7_0_0_0_0_0", "5_7_0_0_0_0_0", "5_7_0_0_0_0_0", "5_7_0_0_0_0_0"} ) },
            {"7_0_1", new AnimationData(   10000f, new string[] { "5_7_1_0_0_0_0", "5_7_1_0_0_0_0", "5_7_1_0_0_0_0", "5_7_1_0_0_0_0"} ) },
            {"7_0_2", new AnimationData(   10000f, new string[] { "5_7_2_0_0_0_0", "5_7_2_0_0_0_0", "5_7_2_0_0_0_0", "5_7_2_0_0_0_0"} ) },
            {"7_0_3", new AnimationData(   10000f, new string[] { "5_7_3_0_0_0_0", "5_7_3_0_0_0_0", "5_7_3_0_0_0_0", "5_7_3_0_0_0_0"} ) },
            {"7_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"7_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"7_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"7_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"7_8_0", new AnimationData(   0.1f, new string[] { "5_7_0_0_0_0_0", "5_7_0_1_0_0_0", "5_7_0_0_0_0_0", "5_7_0_2_0_0_0"} ) },
            {"7_8_1", new AnimationData(   0.1f, new string[] { "5_7_1_0_0_0_0", "5_7_1_1_0_0_0", "5_7_1_0_0_0_0", "5_7_1_2_0_0_0"} ) },
            {"7_8_2", new AnimationData(   0.1f, new string[] { "5_7_2_0_0_0_0", "5_7_2_1_0_0_0", "5_7_2_0_0_0_0", "5_7_2_2_0_0_0"} ) },
            {"7_8_3", new AnimationData(   0.1f, new string[] { "5_7_3_0_0_0_0", "5_7_3_1_0_0_0", "5_7_3_0_0_0_0", "5_7_3_2_0_0_0"} ) },
            {"8_0_0", new AnimationData(   10000f, new string[] { "5_8_0_0_0_0_0", "5_8_0_0_0_0_0", "5_8_0_0_0_0_0", "5_8_0_0_0_0_0"} ) },
            {"8_0_1", new AnimationData(   10000f, new string[] { "5_8_1_0_0_0_0", "5_8_1_0_0_0_0", "5_8_1_0_0_0_0", "5_8_1_0_0_0_0"} ) },
            {"8_0_2", new AnimationData(   10000f, new string[] { "5_8_2_0_0_0_0", "5_8_2_0_0_0_0", "5_8_2_0_0_0_0", "5_8_2_0_0_0_0"} ) },
            {"8_0_3", new AnimationData(   10000f, new string[] { "5_8_3_0_0_0_0", "5_8_3_0_0_0_0", "5_8_3_0_0_0_0", "5_8_3_0_0_0_0"} ) },
            {"8_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"8_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"8_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"8_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"8_8_0", new AnimationData(   0.1f, new string[] { "5_8_0_0_0_0_0", "5_8_0_1_0_0_0", "5_8_0_0_0_0_0", "5_8_0_2_0_0_0"} ) },
            {"8_8_1", new AnimationData(   0.1f, new string[] { "5_8_1_0_0_0_0", "5_8_1_1_0_0_0", "5_8_1_0_0_0_0", "5_8_1_2_0_0_0"} ) },
            {"8_8_2", new AnimationData(   0.1f, new string[] { "5_8_2_0_0_0_0", "5_8_2_1_0_0_0", "5_8_2_0_0_0_0", "5_8_2_2_0_0_0"} ) },
            {"8_8_3", new AnimationData(   0.1f, new string[] { "5_8_3_0_0_0_0", "5_8_3_1_0_0_0", "5_8_3_0_0_0_0", "5_8_3_2_0_0_0"} ) },
            {"13_0_0", new AnimationData(   10000f, new string[] { "5_13_0_0_0_0_0"} ) },
            {"13_0_1", new AnimationData(   10000f, new string[] { "5_13_1_0_0_0_0"} ) },
            {"13_0_2", new AnimationData(   10000f, new string[] { "5_13_2_0_0_0_0"} ) },
            {"13_0_3", new AnimationData(   10000f, new string[] { "5_13_3_0_0_0_0"} ) },
            {"13_1_0", new AnimationData(  0.25f, new string[] { "5_13_0_0_0_0_0", "5_13_0_1_0_0_0", "5_13_0_0_0_0_0", "5_13_0_2_0_0_0"} ) },
            {"13_1_1", new AnimationData(  0.25f, new string[] { "5_13_1_0_0_0_0", "5_13_1_1_0_0_0", "5_13_1_0_0_0_0", "5_13_1_2_0_0_0"} ) },
            {"13_1_2", new AnimationData(  0.25f, new string[] { "5_13_2_0_0_0_0", "5_13_2_1_0_0_0", "5_13_2_0_0_0_0", "5_13_2_2_0_0_0"} ) },
            {"13_1_3", new AnimationData(  0.25f, new string[] { "5_13_3_0_0_0_0", "5_13_3_1_0_0_0", "5_13_3_0_0_0_0", "5_13_3_2_0_0_0"} ) },
            {"13_2_0", new AnimationData(   0.1f, new string[] { "5_13_0_0_0_0_0", "5_13_0_1_0_0_0", "5_13_0_0_0_0_0", "5_13_0_2_0_0_0"} ) },
            {"13_2_1", new AnimationData(   0.1f, new string[] { "5_13_1_0_0_0_0", "5_13_1_1_0_0_0", "5_13_1_0_0_0_0", "5_13_1_2_0_0_0"} ) },
            {"13_2_2", new AnimationData(   0.1f, new string[] { "5_13_2_0_0_0_0", "5_13_2_1_0_0_0", "5_13_2_0_0_0_0", "5_13_2_2_0_0_0"} ) },
            {"13_2_3", new AnimationData(   0.1f, new string[] { "5_13_3_0_0_0_0", "5_13_3_1_0_0_0", "5_13_3_0_0_0_0", "5_13_3_2_0_0_0"} ) },
            {"13_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"13_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"13_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"13_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"13_6_0", new AnimationData(   0.1f, new string[] { "5_13_0_0_0_0_0", "5_13_1_0_0_0_0", "5_13_2_0_0_0_0", "5_13_3_0_0_0_0"} ) },
            {"13_6_1", new AnimationData(   0.1f, new string[] { "5_13_0_0_0_0_0", "5_13_1_0_0_0_0", "5_13_2_0_0_0_0", "5_13_3_0_0_0_0"} ) },
            {"13_6_2", new AnimationData(   0.1f, new string[] { "5_13_0_0_0_0_0", "5_13_1_0_0_0_0", "5_13_2_0_0_0_0", "5_13_3_0_0_0_0"} ) },
            {"13_6_3", new AnimationData(   0.1f, new string[] { "5_13_0_0_0_0_0", "5_13_1_0_0_0_0", "5_13_2_0_0_0_0", "5_13_3_0_0_0_0"} ) },
            {"13_7_0", new AnimationData(   10000f, new string[] { "5_13_0_0_0_0_0"} ) },
            {"13_7_1", new AnimationData(   10000f, new string[] { "5_13_1_0_0_0_0"} ) },
            {"13_7_2", new AnimationData(   10000f, new string[] { "5_13_2_0_0_0_0"} ) },
            {"13_7_3", new AnimationData(   10000f, new string[] { "5_13_3_0_0_0_0"} ) },
            {"14_0_0", new AnimationData(   10000f, new string[] { "5_14_0_0_0_0_0"} ) },
            {"14_0_1", new AnimationData(   10000f, new string[] { "5_14_1_0_0_0_0"} ) },
            {"14_0_2", new AnimationData(   10000f, new string[] { "5_14_2_0_0_0_0"} ) },
            {"14_0_3", new AnimationData(   10000f, new string[] { "5_14_3_0_0_0_0"} ) },
            {"14_1_0", new AnimationData(  0.25f, new string[] { "5_14_0_0_0_0_0", "5_14_0_1_0_0_0", "5_14_0_0_0_0_0", "5_14_0_2_0_0_0"} ) },
            {"14_1_1", new AnimationData(  0.25f, new string[] { "5_14_1_0_0_0_0", "5_14_1_1_0_0_0", "5_14_1_0_0_0_0", "5_14_1_2_0_0_0"} ) },
            {"14_1_2", new AnimationData(  0.25f, new string[] { "5_14_2_0_0_0_0", "5_14_2_1_0_0_0", "5_14_2_0_0_0_0", "5_14_2_2_0_0_0"} ) },
            {"14_1_3", new AnimationData(  0.25f, new string[] { "5_14_3_0_0_0_0", "5_14_3_1_0_0_0", "5_14_3_0_0_0_0", "5_14_3_2_0_0_0"} ) },
            {"14_2_0", new AnimationData(   0.1f, new string[] { "5_14_0_0_0_0_0", "5_14_0_1_0_0_0", "5_14_0_0_0_0_0", "5_14_0_2_0_0_0"} ) },
            {"14_2_1", new AnimationData(   0.1f, new string[] { "5_14_1_0_0_0_0", "5_14_1_1_0_0_0", "5_14_1_0_0_0_0", "5_14_1_2_0_0_0"} ) },
            {"14_2_2", new AnimationData(   0.1f, new string[] { "5_14_2_0_0_0_0", "5_14_2_1_0_0_0", "5_14_2_0_0_0_0", "5_14_2_2_0_0_0"} ) },
            {"14_2_3", new AnimationData(   0.1f, new string[] { "5_14_3_0_0_0_0", "5_14_3_1_0_0_0", "5_14_3_0_0_0_0", "5_14_3_2_0_0_0"} ) },
            {"14_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"14_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"14_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"14_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"14_6_0", new AnimationData(   0.1f, new string[] { "5_14_0_0_0_0_0", "5_14_1_0_0_0_0", "5_14_2_0_0_0_0", "5_14_3_0_0_0_0"} ) },
            {"14_6_1", new AnimationData(   0.1f, new string[] { "5_14_0_0_0_0_0", "5_14_1_0_0_0_0", "5_14_2_0_0_0_0", "5_14_3_0_0_0_0"} ) },
            {"14_6_2", new AnimationData(   0.1f, new string[] { "5_14_0_0_0_0_0", "5_14_1_0_0_0_0", "5_14_2_0_0_0_0", "5_14_3_0_0_0_0"} ) },
            {"14_6_3", new AnimationData(   0.1f, new string[] { "5_14_0_0_0_0_0", "5_14_1_0_0_0_0", "5_14_2_0_0_0_0", "5_14_3_0_0_0_0"} ) },
            {"14_7_0", new AnimationData(   10000f, new string[] { "5_14_0_0_0_0_0"} ) },
            {"14_7_1", new AnimationData(   10000f, new string[] { "5_14_1_0_0_0_0"} ) },
            {"14_7_2", new AnimationData(   10000f, new string[] { "5_14_2_0_0_0_0"} ) },
            {"14_7_3", new AnimationData(   10000f, new string[] { "5_14_3_0_0_0_0"} ) },
            {"15_0_0", new AnimationData(   10000f, new string[] { "5_15_0_0_0_0_0"} ) },
            {"15_0_1", new AnimationData(   10000f, new string[] { "5_15_1_0_0_0_0"} ) },
            {"15_0_2", new AnimationData(   10000f, new string[] { "5_15_2_0_0_0_0"} ) },
            {"15_0_3", new AnimationData(   10000f, new string[] { "5_15_3_0_0_0_0"} ) },
            {"15_1_0", new AnimationData(  0.25f, new string[] { "5_15_0_0_0_0_0", "5_15_0_1_0_0_0", "5_15_0_0_0_0_0", "5_15_0_2_0_0_0"} ) },
            {"15_1_1", new AnimationData(  0.25f, new string[] { "5_15_1_0_0_0_0", "5_15_1_1_0_0_0", "5_15_1_0_0_0_0", "5_15_1_2_0_0_0"} ) },
            {"15_1_2", new AnimationData(  0.25f, new string[] { "5_15_2_0_0_0_0", "5_15_2_1_0_0_0", "5_15_2_0_0_0_0", "5_15_2_2_0_0_0"} ) },
            {"15_1_3", new AnimationData(  0.25f, new string[] { "5_15_3_0_0_0_0", "5_15_3_1_0_0_0", "5_15_3_0_0_0_0", "5_15_3_2_0_0_0"} ) },
            {"15_2_0", new AnimationData(   0.1f, new string[] { "5_15_0_0_0_0_0", "5_15_0_1_0_0_0", "5_15_0_0_0_0_0", "5_15_0_2_0_0_0"} ) },
            {"15_2_1", new AnimationData(   0.1f, new string[] { "5_15_1_0_0_0_0", "5_15_1_1_0_0_0", "5_15_1_0_0_0_0", "5_15_1_2_0_0_0"} ) },
            {"15_2_2", new AnimationData(   0.1f, new string[] { "5_15_2_0_0_0_0", "5_15_2_1_0_0_0", "5_15_2_0_0_0_0", "5_15_2_2_0_0_0"} ) },
            {"15_2_3", new AnimationData(   0.1f, new string[] { "5_15_3_0_0_0_0", "5_15_3_1_0_0_0", "5_15_3_0_0_0_0", "5_15_3_2_0_0_0"} ) },
            {"15_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"15_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"15_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"15_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"15_6_0", new AnimationData(   0.1f, new string[] { "5_15_0_0_0_0_0", "5_15_1_0_0_0_0", "5_15_2_0_0_0_0", "5_15_3_0_0_0_0"} ) },
            {"15_6_1", new AnimationData(   0.1f, new string[] { "5_15_0_0_0_0_0", "5_15_1_0_0_0_0", "5_15_2_0_0_0_0", "5_15_3_0_0_0_0"} ) },
            {"15_6_2", new AnimationData(   0.1f, new string[] { "5_15_0_0_0_0_0", "5_15_1_0_0_0_0", "5_15_2_0_0_0_0", "5_15_3_0_0_0_0"} ) },
            {"15_6_3", new AnimationData(   0.1f, new string[] { "5_15_0_0_0_0_0", "5_15_1_0_0_0_0", "5_15_2_0_0_0_0", "5_15_3_0_0_0_0"} ) },
            {"15_7_0", new AnimationData(   10000f, new string[] { "5_15_0_0_0_0_0"} ) },
            {"15_7_1", new AnimationData(   10000f, new string[] { "5_15_1_0_0_0_0"} ) },
            {"15_7_2", new AnimationData(   10000f, new string[] { "5_15_2_0_0_0_0"} ) },
            {"15_7_3", new AnimationData(   10000f, new string[] { "5_15_3_0_0_0_0"} ) },
            {"16_0_0", new AnimationData(   10000f, new string[] { "5_16_0_0_0_0_0"} ) },
            {"16_0_1", new AnimationData(   10000f, new string[] { "5_16_1_0_0_0_0"} ) },
            {"16_0_2", new AnimationData(   10000f, new string[] { "5_16_2_0_0_0_0"} ) },
            {"16_0_3", new AnimationData(   10000f, new string[] { "5_16_3_0_0_0_0"} ) },
            {"16_1_0", new AnimationData(  0.25f, new string[] { "5_16_0_0_0_0_0", "5_16_0_1_0_0_0", "5_16_0_0_0_0_0", "5_16_0_2_0_0_0"} ) },
            {"16_1_1", new AnimationData(  0.25f, new string[] { "5_16_1_0_0_0_0", "5_16_1_1_0_0_0", "5_16_1_0_0_0_0", "5_16_1_2_0_0_0"} ) },
            {"16_1_2", new AnimationData(  0.25f, new string[] { "5_16_2_0_0_0_0", "5_16_2_1_0_0_0", "5_16_2_0_0_0_0", "5_16_2_2_0_0_0"} ) },
            {"16_1_3", new AnimationData(  0.25f, new string[] { "5_16_3_0_0_0_0", "5_16_3_1_0_0_0", "5_16_3_0_0_0_0", "5_16_3_2_0_0_0"} ) },
            {"16_2_0", new AnimationData(   0.1f, new string[] { "5_16_0_0_0_0_0", "5_16_0_1_0_0_0", "5_16_0_0_0_0_0", "5_16_0_2_0_0_0"} ) },
            {"16_2_1", new AnimationData(   0.1f, new string[] { "5_16_1_0_0_0_0", "5_16_1_1_0_0_0", "5_16_1_0_0_0_0", "5_16_1_2_0_0_0"} ) },
            {"16_2_2", new AnimationData(   0.1f, new string[] { "5_16_2_0_0_0_0", "5_16_2_1_0_0_0", "5_16_2_0_0_0_0", "5_16_2_2_0_0_0"} ) },
            {"16_2_3", new AnimationData(   0.1f, new string[] { "5_16_3_0_0_0_0", "5_16_3_1_0_0_0", "5_16_3_0_0_0_0", "5_16_3_2_0_0_0"} ) },
            {"16_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"16_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"16_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"16_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"16_6_0", new AnimationData(   0.1f, new string[] { "5_16_0_0_0_0_0", "5_16_1_0_0_0_0", "5_16_2_0_0_0_0", "5_16_3_0_0_0_0"} ) },
            {"16_6_1", new AnimationData(   0.1f, new string[] { "5_16_0_0_0_0_0", "5_16_1_0_0_0_0", "5_16_2_0_0_0_0", "5_16_3_0_0_0_0"} ) },
            {"16_6_2", new AnimationData(   0.1f, new string[] { "5_16_0_0_0_0_0", "5_16_1_0_0_0_0", "5_16_2_0_0_0_0", "5_16_3_0_0_0_0"} ) },
            {"16_6_3", new AnimationData(   0.1f, new string[] { "5_16_0_0_0_0_0", "5_16_1_0_0_0_0", "5_16_2_0_0_0_0", "5_16_3_0_0_0_0"} ) },
            {"16_7_0", new AnimationData(   10000f, new string[] { "5_16_0_0_0_0_0"} ) },
            {"16_7_1", new AnimationData(   10000f, new string[] { "5_16_1_0_0_0_0"} ) },
            {"16_7_2", new AnimationData(   10000f, new string[] { "5_16_2_0_0_0_0"} ) },
            {"16_7_3", new AnimationData(   10000f, new string[] { "5_16_3_0_0_0_0"} ) },
            {"17_0_0", new AnimationData(  0.25f, new string[] { "5_17_0_0_0_0_0", "5_17_0_1_0_0_0", "5_17_0_0_0_0_0", "5_17_0_2_0_0_0"} ) },
            {"17_0_1", new AnimationData(  0.25f, new string[] { "5_17_1_0_0_0_0", "5_17_1_1_0_0_0", "5_17_1_0_0_0_0", "5_17_1_2_0_0_0"} ) },
            {"17_0_2", new AnimationData(  0.25f, new string[] { "5_17_2_0_0_0_0", "5_17_2_1_0_0_0", "5_17_2_0_0_0_0", "5_17_2_2_0_0_0"} ) },
            {"17_0_3", new AnimationData(  0.25f, new string[] { "5_17_3_0_0_0_0", "5_17_3_1_0_0_0", "5_17_3_0_0_0_0", "5_17_3_2_0_0_0"} ) },
            {"17_3_0", new AnimationData(  0.25f, new string[] { "5_17_0_0_0_0_0", "5_17_0_1_0_0_0", "5_17_0_0_0_0_0", "5_17_0_2_0_0_0"} ) },
            {"17_3_1", new AnimationData(  0.25f, new string[] { "5_17_1_0_0_0_0", "5_17_1_1_0_0_0", "5_17_1_0_0_0_0", "5_17_1_2_0_0_0"} ) },
            {"17_3_2", new AnimationData(  0.25f, new string[] { "5_17_2_0_0_0_0", "5_17_2_1_0_0_0", "5_17_2_0_0_0_0", "5_17_2_2_0_0_0"} ) },
            {"17_3_3", new AnimationData(  0.25f, new string[] { "5_17_3_0_0_0_0", "5_17_3_1_0_0_0", "5_17_3_0_0_0_0", "5_17_3_2_0_0_0"} ) },



            {"17_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"17_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"17_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"17_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"17_6_0", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"17_6_1", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"17_6_2", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"17_6_3", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },



            {"17_10_0", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"17_10_1", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"17_10_2", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"17_10_3", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"17_12_0", new AnimationData( 0.25f, new string[] { "5_17_2_0_0_0_0", "5_17_2_1_0_0_0", "5_17_2_0_0_0_0", "5_17_2_2_0_0_0"} ) },
            {"17_12_1", new AnimationData( 0.25f, new string[] { "5_17_3_0_0_0_0", "5_17_3_1_0_0_0", "5_17_3_0_0_0_0", "5_17_3_2_0_0_0"} ) },
            {"17_12_2", new AnimationData( 0.25f, new string[] { "5_17_0_0_0_0_0", "5_17_0_1_0_0_0", "5_17_0_0_0_0_0", "5_17_0_2_0_0_0"} ) },
            {"17_12_3", new AnimationData( 0.25f, new string[] { "5_17_1_0_0_0_0", "5_17_1_1_0_0_0", "5_17_1_0_0_0_0", "5_17_1_2_0_0_0"} ) },



            {"18_0_0", new AnimationData(  0.25f, new string[] { "5_17_0_0_0_0_0", "5_17_0_1_0_0_0", "5_17_0_0_0_0_0", "5_17_0_2_0_0_0"} ) },
            {"18_0_1", new AnimationData(  0.25f, new string[] { "5_17_1_0_0_0_0", "5_17_1_1_0_0_0", "5_17_1_0_0_0_0", "5_17_1_2_0_0_0"} ) },
            {"18_0_2", new AnimationData(  0.25f, new string[] { "5_17_2_0_0_0_0", "5_17_2_1_0_0_0", "5_17_2_0_0_0_0", "5_17_2_2_0_0_0"} ) },
            {"18_0_3", new AnimationData(  0.25f, new string[] { "5_17_3_0_0_0_0", "5_17_3_1_0_0_0", "5_17_3_0_0_0_0", "5_17_3_2_0_0_0"} ) },
            {"18_3_0", new AnimationData(  0.25f, new string[] { "5_17_0_0_0_0_0", "5_17_0_1_0_0_0", "5_17_0_0_0_0_0", "5_17_0_2_0_0_0"} ) },
            {"18_3_1", new AnimationData(  0.25f, new string[] { "5_17_1_0_0_0_0", "5_17_1_1_0_0_0", "5_17_1_0_0_0_0", "5_17_1_2_0_0_0"} ) },
            {"18_3_2", new AnimationData(  0.25f, new string[] { "5_17_2_0_0_0_0", "5_17_2_1_0_0_0", "5_17_2_0_0_0_0", "5_17_2_2_0_0_0"} ) },
            {"18_3_3", new AnimationData(  0.25f, new string[] { "5_17_3_0_0_0_0", "5_17_3_1_0_0_0", "5_17_3_0_0_0_0", "5_17_3_2_0_0_0"} ) },



            {"18_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"18_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"18_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"18_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"18_6_0", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"18_6_1", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"18_6_2", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"18_6_3", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },



            {"18_10_0", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"18_10_1", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"18_10_2", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"18_10_3", new AnimationData(   0.1f, new string[] { "5_17_0_0_0_0_0", "5_17_1_0_0_0_0", "5_17_2_0_0_0_0", "5_17_3_0_0_0_0"} ) },
            {"18_12_0", new AnimationData( 0.25f, new string[] { "5_17_2_0_0_0_0", "5_17_2_1_0_0_0", "5_17_2_0_0_0_0", "5_17_2_2_0_0_0"} ) },
            {"18_12_1", new AnimationData( 0.25f, new string[] { "5_17_3_0_0_0_0", "5_17_3_1_0_0_0", "5_17_3_0_0_0_0", "5_17_3_2_0_0_0"} ) },
            {"18_12_2", new AnimationData( 0.25f, new string[] { "5_17_0_0_0_0_0", "5_17_0_1_0_0_0", "5_17_0_0_0_0_0", "5_17_0_2_0_0_0"} ) },
            {"18_12_3", new AnimationData( 0.25f, new string[] { "5_17_1_0_0_0_0", "5_17_1_1_0_0_0", "5_17_1_0_0_0_0", "5_17_1_2_0_0_0"} ) },



            {"19_0_0", new AnimationData(  0.25f, new string[] { "5_19_0_0_0_0_0", "5_19_0_1_0_0_0", "5_19_0_2_0_0_0", "5_19_0_1_0_0_0"} ) },
            {"19_0_1", new AnimationData(  0.25f, new string[] { "5_19_1_0_0_0_0", "5_19_1_1_0_0_0", "5_19_1_2_0_0_0", "5_19_1_1_0_0_0"} ) },
            {"19_0_2", new AnimationData(  0.25f, new string[] { "5_19_2_0_0_0_0", "5_19_2_1_0_0_0", "5_19_2_2_0_0_0", "5_19_2_1_0_0_0"} ) },
            {"19_0_3", new AnimationData(  0.25f, new string[] { "5_19_3_0_0_0_0", "5_19_3_1_0_0_0", "5_19_3_2_0_0_0", "5_19_3_1_0_0_0"} ) },
            {"19_3_0", new AnimationData(  0.25f, new string[] { "5_19_0_0_0_0_0", "5_19_0_1_0_0_0", "5_19_0_2_0_0_0", "5_19_0_1_0_0_0"} ) },
            {"19_3_1", new AnimationData(  0.25f, new string[] { "5_19_1_0_0_0_0", "5_19_1_1_0_0_0", "5_19_1_2_0_0_0", "5_19_1_1_0_0_0"} ) },
            {"19_3_2", new AnimationData(  0.25f, new string[] { "5_19_2_0_0_0_0", "5_19_2_1_0_0_0", "5_19_2_2_0_0_0", "5_19_2_1_0_0_0"} ) },
            {"19_3_3", new AnimationData(  0.25f, new string[] { "5_19_3_0_0_0_0", "5_19_3_1_0_0_0", "5_19_3_2_0_0_0", "5_19_3_1_0_0_0"} ) },
            {"19_5_0", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"19_5_1", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"19_5_2", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"19_5_3", new AnimationData(   10000f, new string[] { "dummy"} ) },
            {"19_6_0", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_6_1", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_6_2", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_6_3", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_10_0", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_10_1", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_10_2", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_10_3", new AnimationData(   0.1f, new string[] { "5_19_0_0_0_0_0", "5_19_1_0_0_0_0", "5_19_2_0_0_0_0", "5_19_3_0_0_0_0"} ) },
            {"19_12_0", new AnimationData( 0.25f, new string[] { "5_19_2_0_0_0_0", "5_19_2_1_0_0_0", "5_19_2_2_0_0_0", "5_19_2_1_0_0_0"} ) },
            {"19_12_1", new AnimationData( 0.25f, new string[] { "5_19_3_0_0_0_0", "5_19_3_1_0_0_0", "5_19_3_2_0_0_0", "5_19_3_1_0_0_0"} ) },
            {"19_12_2", new AnimationData( 0.25f, new string[] { "5_19_0_0_0_0_0", "5_19_0_1_0_0_0", "5_19_0_2_0_0_0", "5_19_0_1_0_0_0"} ) },
            {"19_12_3", new AnimationData( 0.25f, new string[] { "5_19_1_0_0_0_0", "5_19_1_1_0_0_0", "5_19_1_2_0_0_0", "5_19_1_1_0_0_0"} ) },
        };
        /// <summary>
        /// Registered targets, keyed by the index handed out in AddAnimationTarget. Update, Stop
        /// and Start walk its Values, so only entries here are animated or paused. Those loops
        /// iterate the dictionary directly, so adding or removing a target from code running inside
        /// such a loop would make the enumerator throw InvalidOperationException; registration
        /// changes belong outside Update. Dictionary enumeration order is not guaranteed to follow
        /// insertion, so nothing should rely on which target is stepped first in a frame.
        /// </summary>
        public static Dictionary<int, AnimationTarget> animationTargets = new Dictionary<int, AnimationTarget>();
        /// <summary>
        /// Next key to hand out. It only grows, by one per AddAnimationTarget, so indices freed by
        /// DeleteAnimationTarget are not reused until ClearAnimationTargets sets it back to zero.
        /// For example, adding three targets yields 0, 1 and 2; deleting 1 leaves the counter at 3,
        /// and the next target gets 3. Being public, it can be changed from outside, and moving it
        /// back onto a key still in animationTargets would make the next Add throw
        /// ArgumentException.
        /// </summary>
        public static int animationTargetIndex = 0;

        /// <summary>
        /// Builds the lookup key for animations by joining the three numbers with underscores,
        /// without checking that such an entry exists. The table holds only certain combinations,
        /// and every row shown ends in a direction from 0 to 3. A key that is well formed but
        /// absent is therefore not caught here, for instance one for an action type a number has no
        /// row for, or a direction above 3. It fails later, when InitSprite indexes animations and
        /// throws KeyNotFoundException.
        /// </summary>
        public static string getAnimationKey(int number, int actionType, int direction)
        {
            // String concatenation writes each int in decimal with no padding. So
            // getAnimationKey(1, 4, 2) gives 1_4_2, which the table maps to a 1.25 wait and four
            // frames, while getAnimationKey(6, 11, 1) gives 6_11_1, which has no entry because
            // only direction 0 is listed for that pair. Negative numbers keep their minus sign and
            // so match none of the table keys.
            return number + "_" + actionType + "_" + direction;
        }

        /// <summary>
        /// Installs the sprite lookup used by every later frame change. Call it before
        /// AddAnimationTarget, because registering a target draws its first frame straight away and
        /// needs the sprites that frame names.
        /// </summary>
        public static void SetSprites(Dictionary<string, Sprite> ss)
        {
            // Only the reference is stored, so the caller's dictionary becomes the live lookup:
            // keys it later adds or removes are seen by the next frame change of any target.
            // Passing null makes every later InitSprite throw on the sprites lookup.
            AnimationManager.sprites = ss;
        }

        /// <summary>
        /// Registers a target for animation and draws its current frame at once, so the object
        /// shows the right sprite before the first Update. The target must already carry a valid
        /// animKey and an object to draw on; isStop, step and the rest are left as the caller set
        /// them. On return, at.ati holds the key to pass to DeleteAnimationTarget.
        /// </summary>
        public static void AddAnimationTarget(AnimationTarget at)
        {
            // Drawing comes before registration, so if animKey or one of its sprite keys is
            // missing, the exception leaves animationTargets and animationTargetIndex untouched
            // and no index is spent. InitSprite also sets wait to the animation's full value,
            // which starts the first countdown. Without it, a target whose wait was zero or
            // negative would step on its very first Update.
            InitSprite(at);
            // Entries are keyed by the counter rather than the object. The same AnimationTarget
            // added twice therefore gets two entries, is stepped twice per Update, and only the
            // second index is left in at.ati.
            animationTargets.Add(animationTargetIndex, at);
            // Written after the Add succeeds, so ati names an index that was actually stored;
            // DeleteAnimationTarget relies on the caller passing it back.
            at.ati = animationTargetIndex;
            // Advanced after use so the next registration gets a fresh key; nothing decreases the
            // counter on delete, only ClearAnimationTargets resets it.
            animationTargetIndex++;
        }

        /// <summary>
        /// Unregisters the target filed under ati, so Update, Stop and Start no longer touch it.
        /// Nothing is done to the object itself: it keeps whatever sprite was last drawn, and its
        /// isStop, step and wait stay as they were. Adding it again resumes from that step with a
        /// freshly reset wait.
        /// </summary>
        public static void DeleteAnimationTarget(int ati)
        {
            // Dictionary.Remove returns false instead of throwing for an unknown key, so deleting
            // twice, or passing an index that was never handed out, is silently ignored. After
            // ClearAnimationTargets has reset the counter, an old ati value may name a newer
            // target, and deleting with it removes that newer one.
            animationTargets.Remove(ati);
        }

        /// <summary>
        /// Drops every registered target and restarts numbering from zero, leaving their objects
        /// and sprites as they are. Any ati values callers still hold from before the clear are
        /// stale from here on.
        /// </summary>
        public static void ClearAnimationTargets()
        {
            // Both steps are needed together. Resetting the counter without emptying the
            // dictionary would make the next Add hit key 0 again and throw ArgumentException.
            animationTargets.Clear();
            // With the counter back at 0, the next target added receives index 0, even if an
            // earlier, cleared target also had ati 0.
            animationTargetIndex = 0;
        }

        /// <summary>
        /// Puts one sprite on an object's own SpriteRenderer and, when the object has exactly one
        /// child, on that child's SpriteRenderer too, so a two-layer object shows the same image on
        /// both. Nothing is instantiated or destroyed; only the sprite reference on existing
        /// renderers changes. Objects with no children, or with two or more, get only their own
        /// renderer updated.
        /// </summary>
        public static void ChangeSprite(GameObject go, Sprite sprite)
        {
            // GetComponent gives no usable renderer when the object has no SpriteRenderer, and
            // setting sprite then throws, so every animated object must carry one. Unity also
            // throws when components of a destroyed GameObject are accessed, so a target whose
            // object has been destroyed must be deleted before the next Update reaches it.
            go.GetComponent<SpriteRenderer>().sprite = sprite;
            // The Transform is used only to reach the children; the parent's own renderer has
            // already been updated above.
            Transform chip = go.transform;
            // The test is exactly one child. With two or more children none of them is changed,
            // and with zero the parent alone is updated.
            if (chip.childCount == 1)
            {
                // Index 0 is the only child here. It must also carry a SpriteRenderer, or the same
                // access throws after the parent has already been changed, leaving the two showing
                // different frames.
                chip.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
            }
        }

        /// <summary>
        /// Shows the frame selected by the target's current step and restarts its countdown;
        /// AddAnimationTarget calls it for the first draw and UpdateTarget after each step. Because
        /// animKey is read afresh on every call, changing it on a live target takes effect at its
        /// next step without re-registering. Step keeps counting from where it was, so the new list
        /// starts at step modulo its own length rather than at its first frame.
        /// </summary>
        public static void InitSprite(AnimationTarget at)
        {
            // The countdown is set to the full wait, not added to the leftover, so time that
            // overshoots zero is dropped. With a 0.1 wait and a dtime of 0.15, wait goes from 0.1
            // to -0.05, the step advances, and wait becomes 0.1 again rather than 0.05. A long
            // frame time therefore advances at most one frame per Update.
            at.wait = animations[at.animKey].wait;
            // The animation is looked up again for its frame list; an unknown animKey has already
            // thrown KeyNotFoundException on the lookup above, before wait changed. When editing
            // the table, note how the lists differ by key. The _12_ rows take frames whose third
            // part is the row's last part plus two, wrapping at 4 (row 0 uses _2_ frames, row 3
            // uses _1_). The _6_ and _10_ rows step through third parts 0 to 3 whatever their own
            // suffix. The 18_ rows reuse sprite keys beginning 5_17_.
            string[] spriteKeys = animations[at.animKey].spriteKeys;
            // Step keeps growing, and the modulo folds it into the list: with four frames, steps 0
            // to 5 show frames 0, 1, 2, 3, 0, 1, and a single-frame list always yields index 0. An
            // empty list would divide by zero. A negative step would give a negative index, since
            // the C# remainder keeps the sign of the dividend.
            int i = at.step % spriteKeys.Length;
            // The chosen key must exist in sprites. Every key listed by an animation the target
            // can reach, including dummy as the single key of those rows, needs a sprite, or this
            // indexer throws KeyNotFoundException.
            Sprite s = sprites[spriteKeys[i]];
            // Applies the frame to the target's object and, through ChangeSprite, also to its sole
            // child when it has exactly one. This is the only place frames reach the screen.
            ChangeSprite(at.go, s);
        }

        /// <summary>
        /// Advances one target by the elapsed time dtime: the countdown falls, and only when it
        /// reaches zero or below does the step move on and the new frame get drawn. A target with a
        /// 10000 wait redraws only after that much dtime has accumulated. One with a 0.25 wait and
        /// a dtime of 0.1 per call redraws on the third call, when wait reaches -0.05.
        /// </summary>
        public static void UpdateTarget(AnimationTarget at, float dtime)
        {
            // A stopped target is skipped before its countdown is touched. Pausing therefore
            // freezes the remaining wait, and resuming continues from it rather than restarting
            // the frame.
            if (at.isStop) return;
            // A zero dtime leaves the countdown unchanged, and a negative one lengthens the wait
            // instead of shortening it.
            at.wait -= dtime;
            // Only a wait strictly above zero keeps waiting, so a wait landing exactly on 0 counts
            // as expired and steps on this call.
            if (at.wait > 0f) return;
            // Step is incremented before the redraw so InitSprite picks the next frame. Reversing
            // the two would redraw the frame already on screen and show each following frame one
            // full wait late.
            at.step++;
            // Draws the new frame and restarts the countdown from the animation's full wait. A
            // changed animKey or a sprite key missing from sprites first shows up here during
            // play.
            InitSprite(at);
        }

        /// <summary>
        /// Per-frame entry point: it passes the same elapsed time to every registered target, and
        /// each keeps its own countdown, so targets with different waits advance at their own
        /// rates. Pausing is not decided here; Stop and Start set the flag that UpdateTarget checks
        /// for each target.
        /// </summary>
        public static void Update(float dtime)
        {
            // Iterates the live dictionary, so nothing called from inside this loop may add or
            // delete targets. An exception from one target, such as a missing sprite key, ends the
            // loop, and the targets after it are not stepped this frame.
            foreach (AnimationTarget at in animationTargets.Values)
            {
                // Each target is stepped at most once per call, however large dtime is, because
                // UpdateTarget advances a single step and then resets the wait.
                AnimationManager.UpdateTarget(at, dtime);
            }
        }

        /// <summary>
        /// Pauses every target registered at the time of the call by setting its flag; their
        /// countdowns are frozen where they are.
        /// </summary>
        public static void Stop()
        {
            // Only current entries are touched. A target added after Stop keeps whatever isStop it
            // was created with, and animates if that is false.
            foreach (AnimationTarget at in animationTargets.Values)
            {
                // Only the flag changes; sprite, step and remaining wait are kept, so the current
                // frame stays on screen.
                at.isStop = true;
            }
        }

        /// <summary>
        /// Resumes every registered target, including any paused individually through its own flag,
        /// since it clears isStop on all of them alike. Each continues its remaining wait rather
        /// than restarting the frame.
        /// </summary>
        public static void Start()
        {
            // As with Stop, targets deleted earlier are not reached. A deleted target that is
            // added again keeps the isStop it had.
            foreach (AnimationTarget at in animationTargets.Values)
            {
                // Clearing the flag lets the next Update decrement this target's wait again.
                at.isStop = false;
            }
        }
    }

}
