// Stands in for the Unity player: creates the scene's root objects, calls their Awake/OnEnable/
// Start, runs frames (game-thread continuations, Update, coroutines, Time), and sends clicks,
// taps, inspector-wired calls and the pause and quit messages. Program (below) reads the same
// commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UniRx.Async;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Player
{
    /// <summary>Every exception reported while this player ran ("Type: message").</summary>
    public readonly List<string> Errors = new List<string>();

    static Player current;
    static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();
    static readonly Assembly game = typeof(LanreBex.Main).Assembly;
    readonly List<object> pending = new List<object>();   // awaiters of Start and of calls, not yet complete

    public Player(string dataFolder = null)
    {
        if (dataFolder != null) Environment.SetEnvironmentVariable("GAME_DATA", dataFolder);
        foreach (var go in GameObject.roots) Object.Destroy(go);
        FreshStatics();
        Time.time = 0f;
        Time.deltaTime = 1f / 60f;
    }

    /// <summary>
    /// A new player is a new process: the game's static fields of plain values (numbers, enums,
    /// dates, strings, arrays of them or of the game's own records), its empty collections and its null fields get back the values they had
    /// before the first game, so a second game in one test run starts as a fresh one. Their
    /// initial values are read once, before the first game (Grade.Init first, as Main.Start does,
    /// since reading them builds the object catalogues, which are kept).
    /// </summary>
    static void FreshStatics()
    {
        if (initial == null)
        {
            LanreBex.Grade.Init();
            initial = new Dictionary<FieldInfo, object>();
            foreach (var t in game.GetTypes())
            {
                if (t.ContainsGenericParameters || t.Name.StartsWith("<") || catalogues.Contains(t)) continue;
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    var v = f.GetValue(null);
                    var type = f.FieldType;
                    if (type.IsValueType || type == typeof(string)) initial[f] = v;
                    else if (v is Array a && (type.GetElementType().IsValueType || type.GetElementType().Assembly == game)) initial[f] = Copy(a);
                    else if (v is System.Collections.ICollection c && c.Count == 0 && type.GetConstructor(Type.EmptyTypes) != null) initial[f] = type;
                    else if (v == null) initial[f] = DBNull.Value;
                }
            }
            return;
        }
        foreach (var (f, v) in initial)
        {
            if (v is Array a) f.SetValue(null, Copy(a));
            else if (v is Type type) f.SetValue(null, Activator.CreateInstance(type));
            else if (v is DBNull) f.SetValue(null, null);
            else f.SetValue(null, v);
        }
    }

    /// <summary>A copy of the array whose elements of the game's own classes are copies too (their fields as they were).</summary>
    static Array Copy(Array a)
    {
        var c = (Array)a.Clone();
        for (int i = 0; i < c.Length; i++)
            if (c.GetValue(i) is object e && e.GetType().Assembly == game) c.SetValue(memberwiseClone.Invoke(e, null), i);
        return c;
    }

    static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    static Dictionary<FieldInfo, object> initial;
    static readonly Type[] catalogues = { typeof(LanreBex.Grade), typeof(LanreBex.MapObjectGroups), typeof(LanreBex.MapObjects) };

    /// <summary>Makes the scene's roots, calls Awake, OnEnable and Start on them, and runs frames
    /// (without Update) until every Start that returned an awaitable has completed.</summary>
    public void Start()
    {
        GameThread.Install();
        if (current == null) Application.logMessageReceived += (condition, stack, type) => { if (type == LogType.Exception) current?.Report(condition); };
        current = this;
        var scene = new[] { typeof(LanreBex.Main), typeof(ShowAdVideo), typeof(LanreBex.ExceptionHandler) }
            .Select(t => new GameObject(t.Name).AddComponent(t)).ToList();
        foreach (var step in new[] { "Awake", "OnEnable", "Start" })
            foreach (var b in scene) Invoke(b, step);
        while (pending.Count > 0) Frame(false);
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n; i++) Frame(true);
    }

    /// <summary>Clicks the n-th active object NAME in tree order (down, up, click, each going to the nearest
    /// object up the tree that handles it), or else the object carrying the listener class NAME. False if
    /// neither exists.</summary>
    public bool Click(string name, int n = 1)
    {
        var go = All(true).Where(g => g.name == name).Skip(n - 1).FirstOrDefault() ?? (n == 1 ? Carrier(name) : null);
        if (go == null || !go.activeInHierarchy) return false;
        EventSystem.SetLastPointer(true);
        var data = new PointerEventData(EventSystem.current);
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        return true;
    }

    /// <summary>A touch press at screen point (x, y) over the map for one frame, released the next.</summary>
    public void Tap(float x, float y)
    {
        var at = new Vector3(x, y, 0f);
        EventSystem.SetLastPointer(false);
        Input.SetMouse(0, true, at);
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
        Frame(true);
        Input.SetMouse(0, false, at);
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = at });
        Frame(true);
    }

    /// <summary>Calls the public TYPE.METHOD (a game class; an instance method goes to the live object carrying
    /// it, made if none), as a button wired in the inspector would: the overload taking as many arguments as
    /// given, with ARG converted to the parameter's type. Returns what it returned, if anything.</summary>
    public string Call(string typeAndMethod, string arg = null)
    {
        int dot = typeAndMethod.LastIndexOf('.');
        var type = dot < 0 ? null : GameType(typeAndMethod.Substring(0, dot));
        int given = arg == null ? 0 : 1;
        var m = type?.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).FirstOrDefault(x => x.Name == typeAndMethod.Substring(dot + 1)
            && x.GetParameters().Count(q => !q.IsOptional) <= given && given <= x.GetParameters().Length);
        if (m == null) return "no method " + typeAndMethod;
        object target = m.IsStatic ? null : Carrier(type.Name).GetComponents<Component>().First(c => type.IsInstanceOfType(c));
        var args = m.GetParameters().Select(p => arg == null ? p.DefaultValue : Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        var result = Invoke(target, m, args);
        return m.ReturnType.GetMethod("GetAwaiter") != null ? null : result?.ToString();
    }

    /// <summary>Every non-empty Text on an active object, as "path: text", in tree order.</summary>
    public List<string> Texts() => All(true).SelectMany(g => Drawn(g, false)).ToList();

    /// <summary>Whether NAME is active, then the texts and sprite names drawn in its tree.</summary>
    public List<string> Show(string name)
    {
        var go = All(true).FirstOrDefault(g => g.name == name) ?? All(false).FirstOrDefault(g => g.name == name);
        if (go == null) return new List<string> { name + ": not found" };
        var lines = new List<string> { name + (go.activeInHierarchy ? ": active" : ": inactive") };
        lines.AddRange(Tree(go, true).SelectMany(g => Drawn(g, true)));
        return lines;
    }

    /// <summary>OnApplicationQuit on every active MonoBehaviour, as the player does when closing.</summary>
    public void Quit()
    {
        foreach (var b in Behaviours()) Invoke(b, "OnApplicationQuit");
        Pump();
    }

    /// <summary>OnApplicationPause(pause) on every active MonoBehaviour, as the player does when the app
    /// goes to the background (true) and comes back (false).</summary>
    public void Pause(bool pause)
    {
        foreach (var b in Behaviours()) Invoke(b, "OnApplicationPause", pause);
        Pump();
    }

    void Frame(bool update)
    {
        Pump();
        foreach (var a in pending.ToList().Where(a => (bool)a.GetType().GetProperty("IsCompleted").GetValue(a)))
        {
            pending.Remove(a);
            Invoke(a, a.GetType().GetMethod("GetResult"), null);
        }
        if (update) foreach (var b in Behaviours()) Invoke(b, "Update");
        MonoBehaviour.StepCoroutines();
        GameThread.Settle(50);
        GameThread.EndFrame();
        Input.EndFrame();
        Time.time += Time.deltaTime;
    }

    static void Pump()
    {
        while (true)
        {
            try { GameThread.Pump(); return; }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    void Report(string condition)
    {
        Console.WriteLine("exception: " + condition);
        Errors.Add(condition);
    }

    static IEnumerable<string> Drawn(GameObject go, bool sprites)
    {
        foreach (var t in go.GetComponents<Text>().Where(t => t.enabled && t.text != ""))
            yield return Path(go) + ": " + t.text.Replace("\n", "\\n");
        if (sprites) foreach (var s in go.GetComponents<Image>().Where(i => i.enabled).Select(i => i.sprite)
            .Concat(go.GetComponents<SpriteRenderer>().Where(r => r.enabled).Select(r => r.sprite)).Where(s => s != null))
            yield return Path(go) + ": sprite " + s.name;
    }

    static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

    static IEnumerable<GameObject> All(bool activeOnly) => GameObject.roots.SelectMany(r => Tree(r, activeOnly));

    static IEnumerable<GameObject> Tree(GameObject go, bool activeOnly)
    {
        if (activeOnly && !go.activeSelf) yield break;
        yield return go;
        for (int i = 0; i < go.transform.childCount; i++)
            foreach (var g in Tree(go.transform.GetChild(i).gameObject, activeOnly)) yield return g;
    }

    static List<MonoBehaviour> Behaviours() => All(true).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b.enabled).ToList();

    static Type GameType(string name) => game.GetTypes().FirstOrDefault(t => t.Name == name);

    /// <summary>The object carrying the game component class NAME: an active one, else any live one,
    /// else one made for it, as the scene would have held it. Null when NAME is no component class.</summary>
    static GameObject Carrier(string name)
    {
        var type = GameType(name);
        if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
        return All(true).FirstOrDefault(g => g.GetComponents<Component>().Any(type.IsInstanceOfType))
            ?? All(false).FirstOrDefault(g => g.GetComponents<Component>().Any(type.IsInstanceOfType))
            ?? new GameObject(name).AddComponent(type).gameObject;
    }

    static void Send<T>(GameObject go, Action<T> action)
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            var handlers = t.gameObject.GetComponents<T>();
            if (handlers.Length == 0) continue;
            foreach (var h in handlers)
            {
                try { action(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return;
        }
    }

    object Invoke(object target, string method, params object[] args)
    {
        var key = (target.GetType(), method);
        if (!lifecycle.TryGetValue(key, out var m))
        {
            for (var t = target.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, args.Select(a => a.GetType()).ToArray());
            lifecycle[key] = m;
        }
        return m == null ? null : Invoke(target, m, args);
    }

    /// <summary>Invokes m, reporting what it throws; an awaitable result's awaiter joins the pending list.</summary>
    object Invoke(object target, MethodInfo m, object[] args)
    {
        try
        {
            var result = m.Invoke(target, args);
            var getAwaiter = result?.GetType().GetMethod("GetAwaiter", Type.EmptyTypes);
            if (getAwaiter == null) return result;
            var awaiter = getAwaiter.Invoke(result, null);
            pending.Add(awaiter);
            return awaiter;
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
            return null;
        }
    }
}

public static class Program
{
    public static void Main()
    {
        var player = new Player();
        player.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            try
            {
                switch (w[0])
                {
                    case "wait": player.Frames(int.Parse(w[1])); break;
                    case "click": if (!player.Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1)) Console.WriteLine("click: no active " + string.Join(" ", w.Skip(1))); break;
                    case "tap": player.Tap(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); break;
                    case "call":
                        var r = player.Call(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
                        if (r != null) Console.WriteLine(r);
                        break;
                    case "texts": player.Texts().ForEach(Console.WriteLine); break;
                    case "show": player.Show(w[1]).ForEach(Console.WriteLine); break;
                    case "quit": player.Quit(); return;
                    default: Console.WriteLine("unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                // A command that cannot run (a wrong argument) is one line, and the player goes on.
                Console.WriteLine("exception: " + e.Message);
            }
        }
        player.Quit();
    }
}
