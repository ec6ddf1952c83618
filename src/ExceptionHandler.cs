using UnityEngine;
using UnityEngine.UI;

namespace LanreBex {
    /// <summary>例外表示</summary>
    public sealed class ExceptionHandler : MonoBehaviour {
        /// <summary>The error message shown to the player; Terminate reads it.</summary>
        public static Text errorText;

        /// <summary>The scene's error text.</summary>
        public Text errorMessage;

        void Awake() {
            errorText = errorMessage;
            // An exception the player reports (Unity's log) shows its message on the error screen,
            // whose quit button is Terminate.ExceptionQuitApplication.
            Application.logMessageReceived += (condition, stackTrace, type) => {
                if (type == LogType.Exception) {
                    errorText.text = condition;
                    errorText.gameObject.SetActive(true);
                }
            };
        }
    }
}
