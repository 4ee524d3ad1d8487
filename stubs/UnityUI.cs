// Stand-ins for Unity's UI, events, event system, scene manager and TextMesh Pro (namespaces
// UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement, TMPro).
// Not Unity's code: plain replacements with only the members that src/ and the start program use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        // What the Inspector wires: a target, a method by name and its fixed arguments.
        List<(Object ziel, string methode, object[] argumente)> verbunden = new();
        /// <summary>Stand-in for a handler wired in the Inspector; Instantiate points it at the copy.</summary>
        public void Verbinden(Object ziel, string methode, params object[] argumente) => verbunden.Add((ziel, methode, argumente));

        internal UnityEvent Kopie(Func<Object, Object> umsetzen)
        {
            var kopie = (UnityEvent)MemberwiseClone();
            kopie.verbunden = verbunden.Select(v => (umsetzen(v.ziel), v.methode, v.argumente)).ToList();
            return kopie;
        }

        public void Invoke()
        {
            foreach (var (ziel, methode, argumente) in verbunden.ToList())
                ziel.GetType().GetMethod(methode, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    argumente.Select(a => a.GetType()).ToArray(), null).Invoke(ziel, argumente);
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new();
    }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public GameObject pointerEnter;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Laufzeit.AktiveSzene };

        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => Laufzeit.SzeneLaden(sceneName);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
    }
}
