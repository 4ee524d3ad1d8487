// Stand-in for the Unity engine (namespace UnityEngine). Not Unity's code: a plain replacement
// written for this project, with only the members that src/ and the start program use, so that the
// scripts run without Unity. Laufzeit (at the end) is the part the start program drives: scenes,
// frames, clicks and pointer events. Physics and rendering are not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Start")]

namespace UnityEngine
{
    public class Object
    {
        internal bool zerstoert;
        string eigenerName = "";

        public virtual string name { get => eigenerName; set => eigenerName = value; }

        // Unity's null: a destroyed object compares equal to null.
        static bool IstNull(Object o) => ReferenceEquals(o, null) || o.zerstoert;
        public static bool operator ==(Object a, Object b) => IstNull(a) ? IstNull(b) : !IstNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IstNull(o);
        public override bool Equals(object anderes) => anderes is Object o ? this == o : anderes == null && zerstoert;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Laufzeit.Klonen(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Laufzeit.Klonen(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Laufzeit.Klonen(original, null, position, rotation);
        public static void Destroy(Object obj) => Laufzeit.Zerstoeren(obj);
        /// <summary>
        /// Unity accepts only root objects here and warns otherwise; this stub marks the root of
        /// the given object instead, which keeps the whole hierarchy it belongs to.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => Laufzeit.Wurzel(target is GameObject g ? g : ((Component)target).gameObject).dauerhaft = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> komponenten = new();
        internal bool aktiv = true, vorlage, dauerhaft;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            komponenten.Add(transform);
            Laufzeit.objekte.Add(this);
        }

        public bool activeSelf => aktiv;
        public bool activeInHierarchy => aktiv && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool ImSpiel => !zerstoert && !Laufzeit.Wurzel(this).vorlage;

        public void SetActive(bool value)
        {
            if (aktiv == value) return;
            aktiv = value;
            Laufzeit.Abgleichen(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type typ)
        {
            foreach (RequireComponent noetig in typ.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(noetig.m_Type0) == null) AddComponent(noetig.m_Type0);
            if (typ == typeof(RectTransform)) return transform = Laufzeit.Ersetzen(transform, new RectTransform());
            Component neu = (Component)Activator.CreateInstance(typ, true);
            neu.go = this;
            komponenten.Add(neu);
            Laufzeit.Abgleichen(this);
            return neu;
        }

        public T GetComponent<T>() => komponenten.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type typ) => komponenten.FirstOrDefault(typ.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() =>
            Laufzeit.Vorordnung(this).Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(k => k != null);

        // Unity's rules: active objects only; a name with '/' is a path, one starting with '/' from a root.
        public static GameObject Find(string name) =>
            Laufzeit.AlleObjekte().FirstOrDefault(o => o.activeInHierarchy && Laufzeit.PfadPasst(o, name));
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        bool an = true;
        internal bool erwacht, gemeldet, gestartet;

        public bool enabled
        {
            get => an;
            set
            {
                if (an == value) return;
                an = value;
                if (go != null) Laufzeit.Abgleichen(go);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Laufzeit.aufrufe.Add(new Laufzeit.Aufruf { ziel = this, methode = methodName, zeit = Time.time + time, wiederholung = repeatRate });

        public void CancelInvoke(string methodName) => Laufzeit.aufrufe.RemoveAll(a => a.ziel == (object)this && a.methode == methodName);

        /// <summary>
        /// Any yielded value other than WaitForSeconds waits 1e-4 s, so with a positive frame step
        /// the routine resumes next frame; a yielded Coroutine is not waited for, as Unity would.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var koroutine = new Coroutine { ziel = this, ablauf = routine };
            Laufzeit.koroutinen.Add(koroutine);
            Laufzeit.Weiter(koroutine);
            return koroutine;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform eltern;
        internal readonly List<Transform> kinder = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => eltern;

        public Vector3 position
        {
            // Parent scale is ignored: world position is the parent's position plus the rotated
            // local position, whereas Unity also multiplies by the parents' localScale. With a
            // parent at scale 2 and a child at local (1, 0, 0), Unity gives world x = 2, this
            // gives 1.
            get => eltern == null ? localPosition : eltern.position + eltern.rotation * localPosition;
            set => localPosition = eltern == null ? value : Quaternion.Inverse(eltern.rotation) * (value - eltern.position);
        }

        public Quaternion rotation
        {
            get => eltern == null ? localRotation : eltern.rotation * localRotation;
            set => localRotation = eltern == null ? value : Quaternion.Inverse(eltern.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            eltern?.kinder.Remove(this);
            eltern = p;
            p?.kinder.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            Laufzeit.Abgleichen(go);
        }

        // A direct child by name, or a path of children ("a/b"); inactive children count too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string teil in n.Split('/'))
                if ((t = t.kinder.FirstOrDefault(k => k.name == teil)) == null) return null;
            return t;
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public IEnumerator GetEnumerator() => kinder.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 right => new(1, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
        internal static Vector3 Kreuz(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new(0, 0, 0, 1);

        static Quaternion Achse(Vector3 achse, float grad)
        {
            float h = grad * MathF.PI / 360f, s = MathF.Sin(h);
            return new(achse.x * s, achse.y * s, achse.z * s, MathF.Cos(h));
        }

        // Unity's order: about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Achse(Vector3.up, y) * Achse(Vector3.right, x) * Achse(Vector3.forward, z);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new(q.x, q.y, q.z);
            Vector3 t = Vector3.Kreuz(u, v) * 2f;
            return v + t * q.w + Vector3.Kreuz(u, t);
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
                static float Grad(float rad) => (rad * 180f / MathF.PI % 360f + 360f) % 360f;
                return new(Grad(MathF.Asin(Math.Clamp(-f.y, -1f, 1f))), Grad(MathF.Atan2(f.x, f.z)), Grad(MathF.Atan2(r.y, u.y)));
            }
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1, 1, 1);
        public static Color green => new(0, 1, 0);
        public static Color red => new(1, 0, 0);
        /// <summary>
        /// Exact comparison of all four channels; Unity's Color equality goes through Vector4 and
        /// treats colours within a small epsilon as equal.
        /// </summary>
        public static bool operator ==(Color p, Color q) => p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a;
        public static bool operator !=(Color p, Color q) => !(p == q);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static readonly System.Random zufall = new();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : zufall.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Space }

    public static class Input
    {
        internal static readonly Dictionary<string, float> achsen = new();
        internal static readonly HashSet<KeyCode> tasten = new();
        /// <summary>
        /// An axis that was never set reads as 0 here; Unity throws an ArgumentException for an
        /// axis not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) => achsen.TryGetValue(axisName, out float wert) ? wert : 0f;
        public static bool GetKey(KeyCode key) => tasten.Contains(key);
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;

        public static bool fullScreen => fullScreenMode != FullScreenMode.Windowed;
    }

    public static class Application
    {
        public static void Quit() => Laufzeit.beendenAngefordert = true;
    }

    // The player log: standard error.
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("[Warnung] " + message);
        public static void LogError(object message) => Console.Error.WriteLine("[Fehler] " + message);
        public static void LogException(Exception exception) => LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }

    // Art is not rebuilt: a Sprite or Material is just a named object.
    public class Sprite : Object { }

    public class Material : Object
    {
        internal readonly SortedDictionary<string, Vector2> versaetze = new();
        public void SetTextureOffset(string name, Vector2 value) => versaetze[name] = value;
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour { }

    public class Collider : Component { }

    // Moves the transform; the ground is at y = 0. velocity comes from the last move.
    public class CharacterController : Collider
    {
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 alt = transform.position, neu = alt + motion;
            if (neu.y < 0f) neu.y = 0f;
            isGrounded = neu.y <= 0f;
            velocity = Time.deltaTime > 0f ? (neu - alt) / Time.deltaTime : Vector3.zero;
            transform.position = neu;
        }
    }

    public struct AnimatorStateInfo { }

    public class ScriptableObject : Object { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // Keeps the parameters that are set. The states of its controller (with their
    // StateMachineBehaviours) are given by the start program, which enters them on command.
    public class Animator : Behaviour
    {
        internal readonly SortedDictionary<string, object> parameter = new();
        public readonly Dictionary<string, List<StateMachineBehaviour>> zustaende = new();

        public void SetBool(string name, bool value) => parameter[name] = value;
        public void SetFloat(string name, float value) => parameter[name] = value;

        public bool ZustandBetreten(string zustand)
        {
            if (!zustaende.TryGetValue(zustand, out var verhalten)) return false;
            foreach (StateMachineBehaviour v in verhalten)
                Laufzeit.Geschuetzt(() => v.OnStateEnter(this, new AnimatorStateInfo(), 0));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// No sound is played; the call only writes a log line.
        /// </summary>
        public void Play() => Debug.Log("Ton: " + name + " wird abgespielt");
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float sekunden;
        public WaitForSeconds(float seconds) { sekunden = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour ziel;
        internal IEnumerator ablauf;
        internal float weiterAb;
    }

    /// <summary>
    /// The engine's part that the start program drives: scene builders, frames, destroy at the end
    /// of the frame, messages to scripts (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable,
    /// OnDestroy, OnApplicationQuit), Invoke, coroutines, clicks and pointer events.
    /// </summary>
    public static class Laufzeit
    {
        internal class Aufruf
        {
            internal MonoBehaviour ziel;
            internal string methode;
            internal float zeit, wiederholung;
        }

        internal static readonly List<GameObject> objekte = new();
        internal static readonly List<Aufruf> aufrufe = new();
        internal static readonly List<Coroutine> koroutinen = new();
        static readonly List<Object> zuZerstoeren = new();
        static readonly Dictionary<string, Action> szenen = new();
        static readonly Dictionary<(Type, string), MethodInfo> methoden = new();
        static readonly HashSet<string> einmaligeAchsen = new();
        static int aufbau;
        static string zuLadendeSzene;
        internal static bool beendenAngefordert;

        public static string AktiveSzene { get; private set; } = "";
        public static int LadeFrame { get; private set; }
        public static bool Beendet { get; private set; }

        public static void SzeneRegistrieren(string name, Action bauen) => szenen[name] = bauen;
        public static void SzeneLaden(string name) => zuLadendeSzene = name;

        /// <summary>Objects built inside get no messages and are not found; prefabs are built so.</summary>
        public static GameObject Vorlage(Func<GameObject> bauen)
        {
            aufbau++;
            try
            {
                GameObject vorlage = bauen();
                vorlage.vorlage = true;
                return vorlage;
            }
            finally { aufbau--; }
        }

        public static void AchseSetzen(string achse, float wert) => Input.achsen[achse] = wert;

        public static void AchseFuerEinenFrame(string achse, float wert)
        {
            Input.achsen[achse] = wert;
            einmaligeAchsen.Add(achse);
        }

        public static void TasteSetzen(KeyCode taste, bool gedrueckt)
        {
            if (gedrueckt) Input.tasten.Add(taste);
            else Input.tasten.Remove(taste);
        }

        public static IEnumerable<GameObject> Wurzeln() => objekte.Where(o => o.transform.parent == null && o.ImSpiel).ToList();

        // preorder: parents before their children, siblings in order
        internal static List<GameObject> Vorordnung(GameObject o)
        {
            var liste = new List<GameObject> { o };
            foreach (Transform kind in o.transform.kinder.ToList()) liste.AddRange(Vorordnung(kind.gameObject));
            return liste;
        }

        /// <summary>Every object in the scene (and those kept through loads) in drawing order.</summary>
        public static List<GameObject> AlleObjekte() => Wurzeln().SelectMany(Vorordnung).ToList();

        internal static GameObject Wurzel(GameObject o)
        {
            while (o.transform.parent != null) o = o.transform.parent.gameObject;
            return o;
        }

        public static bool PfadPasst(GameObject o, string pfad)
        {
            string[] teile = pfad.TrimStart('/').Split('/');
            Transform t = o.transform;
            for (int i = teile.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != teile[i]) return false;
            return !pfad.StartsWith("/") || t == null;
        }

        internal static Transform Ersetzen(Transform alt, Transform neu)
        {
            neu.go = alt.go;
            neu.localPosition = alt.localPosition;
            neu.localRotation = alt.localRotation;
            neu.localScale = alt.localScale;
            neu.eltern = alt.eltern;
            if (alt.eltern != null) alt.eltern.kinder[alt.eltern.kinder.IndexOf(alt)] = neu;
            neu.kinder.AddRange(alt.kinder);
            foreach (Transform kind in neu.kinder) kind.eltern = neu;
            alt.go.komponenten[alt.go.komponenten.IndexOf(alt)] = neu;
            return neu;
        }

        static MethodInfo Methode(Type typ, string name)
        {
            if (methoden.TryGetValue((typ, name), out MethodInfo m)) return m;
            for (Type t = typ; m == null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methoden[(typ, name)] = m;
        }

        /// <summary>Runs the action; an exception is logged as an error and the frame goes on, as in Unity.</summary>
        public static void Geschuetzt(Action aktion)
        {
            try { aktion(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Senden(Behaviour ziel, string nachricht)
        {
            MethodInfo m = Methode(ziel.GetType(), nachricht);
            if (m != null) Geschuetzt(() => m.Invoke(ziel, null));
        }

        /// <summary>Calls Awake, OnEnable and OnDisable where the activity of the objects below has changed.</summary>
        internal static void Abgleichen(GameObject wurzel)
        {
            if (aufbau > 0) return;
            foreach (GameObject o in Vorordnung(wurzel))
            {
                foreach (Behaviour b in o.komponenten.OfType<Behaviour>().ToList())
                {
                    if (o.ImSpiel && o.activeInHierarchy && !b.erwacht && !b.zerstoert)
                    {
                        b.erwacht = true;
                        Senden(b, "Awake");
                    }
                    bool an = b.erwacht && b.enabled && !b.zerstoert && o.ImSpiel && o.activeInHierarchy;
                    if (an != b.gemeldet)
                    {
                        b.gemeldet = an;
                        Senden(b, an ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        internal static T Klonen<T>(T original, Transform eltern, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject quelle = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var karte = new Dictionary<Object, Object>();
            GameObject kopie;
            aufbau++;
            try
            {
                kopie = KopiereObjekt(quelle, karte);
                // Every instance field of each copied component is carried over, private and
                // non-serialized ones included; Unity's Instantiate copies only serialized fields,
                // leaving the others at their initial values.
                foreach (var (alt, neu) in karte.Where(p => p.Key is Component && p.Key is not Transform).ToList())
                    for (Type t = neu.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo feld in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            feld.SetValue(neu, Umsetzen(feld.GetValue(alt), karte));
                kopie.name = quelle.name + "(Clone)";
                if (eltern != null) kopie.transform.SetParent(eltern, false);
                if (position.HasValue) kopie.transform.position = position.Value;
                if (rotation.HasValue) kopie.transform.rotation = rotation.Value;
            }
            finally { aufbau--; }
            Abgleichen(kopie);
            return (T)karte[original];
        }

        static GameObject KopiereObjekt(GameObject quelle, Dictionary<Object, Object> karte)
        {
            var kopie = new GameObject(quelle.name) { aktiv = quelle.aktiv };
            if (quelle.transform is RectTransform) kopie.AddComponent<RectTransform>();
            kopie.transform.localPosition = quelle.transform.localPosition;
            kopie.transform.localRotation = quelle.transform.localRotation;
            kopie.transform.localScale = quelle.transform.localScale;
            karte[quelle] = kopie;
            karte[quelle.transform] = kopie.transform;
            foreach (Component k in quelle.komponenten.Where(k => k is not Transform))
            {
                var neu = (Component)k.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(k, null);
                neu.go = kopie;
                if (neu is Behaviour b) b.erwacht = b.gemeldet = b.gestartet = false;
                kopie.komponenten.Add(neu);
                karte[k] = neu;
            }
            foreach (Transform kind in quelle.transform.kinder)
            {
                GameObject kindKopie = KopiereObjekt(kind.gameObject, karte);
                kindKopie.transform.eltern = kopie.transform;
                kopie.transform.kinder.Add(kindKopie.transform);
            }
            return kopie;
        }

        // References into the copied hierarchy point to the copy's own parts; lists are copied.
        static object Umsetzen(object wert, Dictionary<Object, Object> karte)
        {
            switch (wert)
            {
                case Object o:
                    return karte.TryGetValue(o, out Object neu) ? neu : o;
                case Events.UnityEvent ereignis:
                    return ereignis.Kopie(z => (Object)Umsetzen(z, karte));
                case Array feld:
                    var kopie = (Array)feld.Clone();
                    for (int i = 0; i < feld.Length; i++) kopie.SetValue(Umsetzen(feld.GetValue(i), karte), i);
                    return kopie;
                case IList liste when wert.GetType().IsGenericType:
                    var neueListe = (IList)Activator.CreateInstance(wert.GetType());
                    foreach (object element in liste) neueListe.Add(Umsetzen(element, karte));
                    return neueListe;
                default:
                    return wert;
            }
        }

        internal static void Zerstoeren(Object o)
        {
            if (!ReferenceEquals(o, null) && !zuZerstoeren.Contains(o)) zuZerstoeren.Add(o);
        }

        static void Entfernen(Object o)
        {
            if (o.zerstoert) return;
            if (o is GameObject g)
            {
                List<GameObject> baum = Vorordnung(g);
                foreach (Behaviour b in baum.SelectMany(x => x.komponenten).OfType<Behaviour>().ToList())
                {
                    if (b.gemeldet) { b.gemeldet = false; Senden(b, "OnDisable"); }
                    if (b.erwacht) Senden(b, "OnDestroy");
                }
                g.transform.eltern?.kinder.Remove(g.transform);
                g.transform.eltern = null;
                foreach (GameObject x in baum)
                {
                    x.zerstoert = true;
                    x.komponenten.ForEach(k => k.zerstoert = true);
                    objekte.Remove(x);
                }
            }
            else if (o is Component k && k is not Transform)
            {
                if (k is Behaviour b)
                {
                    if (b.gemeldet) { b.gemeldet = false; Senden(b, "OnDisable"); }
                    if (b.erwacht) Senden(b, "OnDestroy");
                }
                k.go.komponenten.Remove(k);
                k.zerstoert = true;
            }
            else o.zerstoert = true;
        }

        static List<Behaviour> Laufende() =>
            AlleObjekte().SelectMany(o => o.komponenten).OfType<Behaviour>().Where(b => b.gemeldet).ToList();

        internal static void Weiter(Coroutine k)
        {
            bool weiter = false;
            Geschuetzt(() => weiter = k.ablauf.MoveNext());
            if (!weiter) koroutinen.Remove(k);
            else k.weiterAb = Time.time + (k.ablauf.Current is WaitForSeconds w ? w.sekunden : 1e-4f);
        }

        /// <summary>One frame: Start, FixedUpdate, Update, due Invokes and coroutines, then the
        /// objects destroyed in this frame, a scene to load and a requested quit.</summary>
        public static void Schritt(float sekunden)
        {
            Time.deltaTime = sekunden;
            Time.time += sekunden;
            Time.frameCount++;
            List<Behaviour> laufende = Laufende();
            foreach (Behaviour b in laufende.Where(b => !b.gestartet))
            {
                if (!b.gemeldet) continue;
                b.gestartet = true;
                Senden(b, "Start");
            }
            // FixedUpdate runs exactly once per Schritt, whatever its length; Unity runs it at a
            // fixed timestep, so zero or several times in one frame.
            foreach (string nachricht in new[] { "FixedUpdate", "Update" })
                foreach (Behaviour b in laufende.Where(b => b.gestartet && b.gemeldet)) Senden(b, nachricht);
            foreach (string achse in einmaligeAchsen) Input.achsen[achse] = 0f;
            einmaligeAchsen.Clear();

            foreach (Aufruf a in aufrufe.Where(a => a.zeit <= Time.time).OrderBy(a => a.zeit).ToList())
            {
                if (a.wiederholung >= 0f) a.zeit += Math.Max(a.wiederholung, sekunden);
                else aufrufe.Remove(a);
                if (a.ziel == null) { aufrufe.Remove(a); continue; }
                MethodInfo m = Methode(a.ziel.GetType(), a.methode);
                // Unity logs this same message when the named method is not found.
                if (m == null) Debug.LogError("Trying to Invoke method: " + a.ziel.GetType().Name + "." + a.methode + " couldn't be called.");
                else Geschuetzt(() => m.Invoke(a.ziel, null));
            }
            koroutinen.RemoveAll(k => k.ziel == null || !k.ziel.gameObject.activeInHierarchy);
            foreach (Coroutine k in koroutinen.Where(k => k.weiterAb <= Time.time).ToList()) Weiter(k);

            while (zuZerstoeren.Count > 0)
            {
                Object o = zuZerstoeren[0];
                zuZerstoeren.RemoveAt(0);
                Entfernen(o);
            }
            if (zuLadendeSzene != null) SzeneWechseln();
            if (beendenAngefordert)
            {
                foreach (Behaviour b in Laufende()) Senden(b, "OnApplicationQuit");
                Beendet = true;
            }
        }

        // Loading destroys every object not kept, builds the scene, then wakes what was built.
        static void SzeneWechseln()
        {
            string name = zuLadendeSzene;
            zuLadendeSzene = null;
            if (!szenen.TryGetValue(name, out Action bauen))
            {
                // This is the same message Unity logs for a scene missing from the build settings;
                // the current scene stays as it is.
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject alt in Wurzeln().Where(o => !o.dauerhaft)) Entfernen(alt);
            AktiveSzene = name;
            LadeFrame = Time.frameCount;
            int vorher = objekte.Count;
            aufbau++;
            try { bauen(); }
            finally { aufbau--; }
            foreach (GameObject neu in objekte.Skip(vorher).Where(o => o.transform.parent == null).ToList()) Abgleichen(neu);
        }

        /// <summary>A click reaches a button only if it is shown, interactable and not covered by a
        /// raycast-blocking image (not a button) drawn after it. Returns why it did not, or null.</summary>
        public static string Klicken(UI.Button knopf)
        {
            if (!knopf.gameObject.activeInHierarchy || !knopf.enabled) return "nicht sichtbar";
            if (!knopf.interactable) return "gesperrt";
            GameObject deckel = Verdeckt(knopf.gameObject);
            if (deckel != null) return "verdeckt von " + deckel.name;
            Geschuetzt(knopf.onClick.Invoke);
            return null;
        }

        static GameObject Verdeckt(GameObject ziel)
        {
            List<GameObject> alle = AlleObjekte();
            List<GameObject> eigene = Vorordnung(ziel);
            // Only objects after the target in AllObjekte's drawing order can cover it, and its
            // own children never do; there is no Canvas sort order or screen-area test, so any
            // later raycast image counts.
            return alle.Skip(alle.IndexOf(ziel) + 1).FirstOrDefault(o => !eigene.Contains(o) && o.activeInHierarchy
                && o.GetComponent<UI.Button>() == null && o.GetComponent<UI.Image>() is UI.Image bild && bild.enabled && bild.raycastTarget);
        }

        /// <summary>Pointer down and up on an object: each goes to the first handler from it up through its parents.</summary>
        public static void Zeigen(GameObject ziel)
        {
            var daten = new EventSystems.PointerEventData { pointerEnter = ziel };
            // The pointer-up handler is searched for separately from the pointer-down one, whereas
            // Unity's input module sends pointer up to the object that received pointer down.
            for (Transform t = ziel.transform; t != null; t = t.parent)
                if (t.GetComponent<EventSystems.IPointerDownHandler>() is EventSystems.IPointerDownHandler h)
                {
                    Geschuetzt(() => h.OnPointerDown(daten));
                    break;
                }
            for (Transform t = ziel.transform; t != null; t = t.parent)
                if (t.GetComponent<EventSystems.IPointerUpHandler>() is EventSystems.IPointerUpHandler h)
                {
                    Geschuetzt(() => h.OnPointerUp(daten));
                    break;
                }
        }
    }
}
