/*
 * Plain data holder pairing a game object with an animation key, step, wait time, stop flag and
 * ati.
 */
using UnityEngine;

namespace LanreBex {
    public sealed class AnimationTarget {
        public GameObject go;
        public string animKey;
        public int step;
        public float wait;
        public bool isStop;
        public int ati;
    }
}
