// Stands in for UnityEngine.UI (Graphic, Text, Image, Button, CanvasScaler, VertexHelper),
// UnityEngine.EventSystems (pointer handlers, EventSystem), and the namespaces src imports for
// few or no members: SceneManagement, AddressableAssets, ResourceManagement, Purchasing.
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleRight }
}

namespace UnityEngine.UI
{
    public sealed class VertexHelper
    {
        public void Clear() { }
    }

    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public sealed class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor alignment { get; set; }
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public sealed class Button : MonoBehaviour { }

    public sealed class CanvasScaler : MonoBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public sealed class EventSystem
    {
        static bool lastOverUI;
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Whether the player's last pointer went to a UI object (a click) rather than the map (a tap).</summary>
        public bool IsPointerOverGameObject(int pointerId) => lastOverUI;

        /// <summary>The player's record of its last pointer.</summary>
        public static void SetLastPointer(bool overUI) => lastOverUI = overUI;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Imported by src for no member; holds nothing.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        public Task<TObject> Task { get; internal set; }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public static class Addressables
    {
        /// <summary>A blank asset named after the key, already loaded.</summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) where TObject : Object =>
            new AsyncOperationHandle<TObject> { Task = Task.FromResult(Resources.Load<TObject>(key.ToString())) };
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
}
