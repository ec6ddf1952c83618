// Stands in for KanKikuchi.AudioManager: the BGM and SE singletons and BGMSwitcher. There is
// no sound device: each manager keeps what it plays (key, volume, base volume) and prints one
// line per play to standard output.
using System;
using UnityEngine;

namespace KanKikuchi.AudioManager {
    // Instance: the component on a GameObject of its name, made on first use.
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
        static T instance;

        public static T Instance {
            get {
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }

    public class BGMManager : SingletonMonoBehaviour<BGMManager> {
        public string Key { get; private set; }
        public float Volume { get; private set; }
        public float BaseVolume { get; private set; } = 1f;
        public bool IsLoop { get; private set; }
        public bool IsPlaying => Key != null;

        public void Play(string audioPath, float volumeRate = 1f, float delay = 0f, float pitch = 1f, bool isLoop = true, bool allowsDuplicate = false) {
            Key = audioPath;
            Volume = volumeRate;
            IsLoop = isLoop;
            Console.WriteLine("[BGM] play " + audioPath);
        }

        public void FadeOut(float duration = 1f) {
            if (Key != null) Console.WriteLine("[BGM] fade out " + Key);
            Key = null;
        }

        public void ChangeBaseVolume(float baseVolume) {
            BaseVolume = baseVolume;
        }
    }

    public class SEManager : SingletonMonoBehaviour<SEManager> {
        public string Key { get; private set; }
        public float Volume { get; private set; }
        public float BaseVolume { get; private set; } = 1f;
        public int PlayCount { get; private set; }

        // The sound ends at once, so the callback comes at once.
        public void Play(string audioPath, float volumeRate = 1f, float delay = 0f, float pitch = 1f, bool isLoop = false, Action callback = null) {
            Key = audioPath;
            Volume = volumeRate;
            PlayCount++;
            Console.WriteLine("[SE] play " + audioPath);
            callback?.Invoke();
        }

        public void ChangeBaseVolume(float baseVolume) {
            BaseVolume = baseVolume;
        }
    }

    public static class BGMSwitcher {
        // Fades the current BGM out and plays audioPath.
        public static void FadeOut(string audioPath, float fadeOutDuration = 1f, float fadeInDuration = 0f, float delay = 0f, float volumeRate = 1f, bool isLoop = true, Action callback = null) {
            BGMManager.Instance.FadeOut(fadeOutDuration);
            BGMManager.Instance.Play(audioPath, volumeRate, delay, 1f, isLoop);
            callback?.Invoke();
        }
    }
}
