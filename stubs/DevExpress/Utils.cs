// Stand-in for DevExpress.Utils (deserialization settings) and DevExpress.Xpf.Utils (keyboard helper): small working replacement written from this project's callers.
using System.Reflection;
using System.Windows.Input;

namespace DevExpress.Utils
{
    public static class DeserializationSettings
    {
        private static readonly HashSet<Assembly> TrustedAssemblies = [];
        public static void RegisterTrustedAssembly(Assembly assembly) { lock (TrustedAssemblies) TrustedAssemblies.Add(assembly); }
    }
}

namespace DevExpress.Xpf.Utils
{
    public static class KeyboardHelper
    {
        public static bool IsControlPressed => (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        public static bool IsAltPressed => (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
    }
}
