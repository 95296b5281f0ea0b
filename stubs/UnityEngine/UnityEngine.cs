// Stand-in of the Unity engine and player, not Unity: only what PaymentKit's scripts use, and the
// player's plugin part. A script's DllImport name resolves to the native library of that name beside
// the program (__Internal, the plugin that an iOS build links into the app, to UnityPaymentKit), and
// the plugin's UnitySendMessage is joined to GameObject.Find(name).SendMessage(method, message).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
/// The players that a build runs on.
public enum RuntimePlatform
{
    Android,
    IPhonePlayer,
}

/// The running player.
public static class Application
{
    /// The player's platform: the start sets it, as a build for that platform would.
    public static RuntimePlatform platform { get; set; }
}

/// Unity's log, written to the console.
public static class Debug
{
    public static void
    Log(object message)
    {
        Console.WriteLine(message);
    }

    public static void
    LogError(object message)
    {
        Console.Error.WriteLine(message);
    }
}

/// A script that a GameObject holds.
public class MonoBehaviour
{
    public GameObject gameObject { get; internal set; }
}

/// An object of the scene and the components that it holds.
public class GameObject
{
    const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// The plugin that an iOS build links into the app, which __Internal names.
    const string LinkedPlugin = "UnityPaymentKit";

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void SendMessageFunction([MarshalAs(UnmanagedType.LPUTF8Str)] string gameObjectName,
                                      [MarshalAs(UnmanagedType.LPUTF8Str)] string methodName,
                                      [MarshalAs(UnmanagedType.LPUTF8Str)] string message);

    /// Kept alive for as long as the plugins hold its function pointer.
    static readonly SendMessageFunction unitySendMessage = UnitySendMessage;
    static readonly List<GameObject> scene = new List<GameObject>();
    static readonly HashSet<Assembly> scripts = new HashSet<Assembly>();

    readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

    public string name { get; set; }

    public GameObject(string name)
    {
        this.name = name;
        scene.Add(this);
    }

    public static GameObject
    Find(string name)
    {
        return scene.Find(o => o.name == name);
    }

    /// Adds a component and awakes it, as Unity does.
    public T
    AddComponent<T>() where T : MonoBehaviour, new()
    {
        if (scripts.Add(typeof(T).Assembly)) {
            NativeLibrary.SetDllImportResolver(typeof(T).Assembly, LoadPlugin);
        }
        var component = new T { gameObject = this };
        components.Add(component);
        typeof(T).GetMethod("Awake", Methods)?.Invoke(component, null);
        return component;
    }

    /// Calls the named one-argument method on each component that has it.
    public void
    SendMessage(string methodName, object value)
    {
        foreach (var component in components) {
            var method = component.GetType().GetMethod(methodName, Methods);
            if (method != null && method.GetParameters().Length == 1) {
                method.Invoke(component, new[] { value });
            }
        }
    }

    static IntPtr
    LoadPlugin(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        string name = libraryName == "__Internal" ? LinkedPlugin : libraryName;
        IntPtr plugin = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "lib" + name + ".so"));
        if (NativeLibrary.TryGetExport(plugin, "UnitySendMessage", out IntPtr slot)) {
            Marshal.WriteIntPtr(slot, Marshal.GetFunctionPointerForDelegate(unitySendMessage));
        }
        return plugin;
    }

    /// Delivers a plugin's message at once; what a handler throws is logged, as Unity logs it.
    static void
    UnitySendMessage(string gameObjectName, string methodName, string message)
    {
        try {
            // The handler runs at once on the plugin's thread, unlike Unity, which queues the
            // message and delivers it on the main thread later.
            Find(gameObjectName).SendMessage(methodName, message);
        } catch (Exception e) {
            Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
        }
    }
}
}
