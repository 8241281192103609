// Stand-in for Unity's UI, EventSystems and SceneManagement: images, texts (each text shown is logged),
// pointer events that the host sends to an object as the EventSystem would, and scene loads. Not Unity's code.
using System;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public bool raycastTarget = true;
    }

    public class Text : MonoBehaviour
    {
        string value;

        public string text
        {
            get => value;
            set
            {
                this.value = value;
                Debug.Log("text " + name + ": " + value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position, delta;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        // The host's pointer: reaches an active object whose Image takes raycasts and whose canvas groups
        // block them, and calls its handlers of type T. Returns whether it reached it.
        public static bool Execute<T>(GameObject target, Action<T> handler)
        {
            if (!target.activeInHierarchy || target.GetComponent<UI.Image>()?.raycastTarget == false) return false;
            for (var t = target.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>()?.blocksRaycasts == false) return false;
            foreach (var h in target.GetComponents<T>()) handler(h);
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        static Scene active;
        static int? pending;

        public static Scene GetActiveScene() => active;

        // Takes effect at the end of the frame: the scene's objects are unloaded and the index recorded.
        public static void LoadSceneAsync(int sceneBuildIndex)
        {
            Debug.Log("load scene " + sceneBuildIndex);
            pending = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            GameObject.DestroyScene();
            active.buildIndex = pending.Value;
            pending = null;
        }
    }
}
