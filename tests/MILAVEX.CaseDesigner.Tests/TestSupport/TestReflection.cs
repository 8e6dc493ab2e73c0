using System.Reflection;

namespace MILAVEX.CaseDesigner.Tests.TestSupport;

/// <summary>Reaches members the tests need but the code keeps to itself (<c>using static</c> it).</summary>
public static class TestReflection
{
    /// <summary>Reads a field or property, or calls a method, of the object, public or not.</summary>
    public static T Member<T>(object target, string name, params object?[] args)
    {
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var type = target.GetType();
        return (T)(type.GetField(name, any)?.GetValue(target) ?? type.GetProperty(name, any)?.GetValue(target) ?? type.GetMethod(name, any)!.Invoke(target, args))!;
    }
}
