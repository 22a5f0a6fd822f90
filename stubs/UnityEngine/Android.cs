// Stand-in for Unity's AndroidJavaClass: CallStatic[<T>](method, args) calls the public static method of the C# type
// whose full name is the Java class name (the Java side's stand-ins in stubs/Android), found across the loaded
// assemblies; a missing type or method does nothing and returns the default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine;

public class AndroidJavaObject : IDisposable
{
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
    internal Type javaType;

    internal static Type Lookup(string name)
    {
        if (!types.TryGetValue(name, out var t))
            types[name] = t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
        return t;
    }

    public void CallStatic(string methodName, params object[] args) => CallStatic<object>(methodName, args);
    public T CallStatic<T>(string methodName, params object[] args)
    {
        args ??= new object[0];
        var m = javaType?.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
        if (m == null) return default;
        var ps = m.GetParameters();
        var values = args.Select((a, i) => a == null || ps[i].ParameterType.IsInstanceOfType(a) ? a : Convert.ChangeType(a, ps[i].ParameterType)).ToArray();
        object r = null;
        try { r = m.Invoke(null, values); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return r is T t ? t : r == null ? default : (T)Convert.ChangeType(r, typeof(T));
    }

    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) { javaType = Lookup(className); }
}
