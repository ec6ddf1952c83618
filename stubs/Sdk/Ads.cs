// Stands in for the ad SDK (com.norriria.gameworks) and its GameAdManager: no video is shown;
// ShowVideo prints a line and reports the video watched (onSuccess), or failed (onFail) when a
// test sets GameAdManager.Fail; when a test sets Later, the report waits in Pending for the test
// to call, as a video still playing would.
using System;
using UnityEngine;

namespace com.norriria.gameworks {
    // Instance: the component on a GameObject of its name, made on first use.
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour {
        static T instance;

        public static T Instance {
            get {
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}

namespace com.norriria.gameworks.SceneWindows {
    public abstract class AbstractShowSceneEvent<T> { }
}

// Global, as AbsenceWindow.cs and DailyWindow.cs use it without importing the SDK namespace.
public class GameAdManager : com.norriria.gameworks.SingletonMono<GameAdManager> {
    public static bool Fail, Later;
    public static Action Pending;

    public void ShowVideo(Action onSuccess, Action onFail) {
        Console.WriteLine(Fail ? "[Ad] video failed" : "[Ad] video watched");
        Pending = Fail ? onFail : onSuccess;
        if (!Later) Pending?.Invoke();
    }
}
