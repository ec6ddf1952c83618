/*
 * Pairs a float wait with an array of sprite key strings; the constructor stores both unchanged.
 */
using UnityEngine;

namespace LanreBex
{
    public sealed class AnimationData
    {
        public float wait;
        public string[] spriteKeys;

        public AnimationData(float wait, string[] keys)
        {
            this.wait = wait;
            this.spriteKeys = keys;
        }
    }
}
