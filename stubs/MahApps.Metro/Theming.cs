// Stand-in for ControlzEx.Theming (ThemeManager, Theme, LibraryTheme): small working replacement that keeps themes in a list and merges the chosen theme's resource dictionary into the application's resources.
using System.IO;
using System.Windows;

namespace ControlzEx.Theming
{
    /// <summary>A theme dictionary named by its file, "BaseColor.ColorScheme.xaml" (e.g. Light.Zendevel.xaml).</summary>
    public class LibraryTheme
    {
        private ResourceDictionary? _resources;

        public LibraryTheme(Uri resourceAddress, object? libraryThemeProvider)
        {
            ResourceAddress = resourceAddress;
            var parts = Path.GetFileNameWithoutExtension(resourceAddress.OriginalString.Split('/').Last()).Split('.');
            BaseColorScheme = parts[0];
            ColorScheme = parts.Length > 1 ? parts[1] : string.Empty;
        }

        public Uri ResourceAddress { get; }
        public string BaseColorScheme { get; }
        public string ColorScheme { get; }
        public ResourceDictionary Resources => _resources ??= new ResourceDictionary { Source = ResourceAddress };
    }

    public class Theme
    {
        public Theme(LibraryTheme libraryTheme) => LibraryTheme = libraryTheme;

        public LibraryTheme LibraryTheme { get; }
        public string BaseColorScheme => LibraryTheme.BaseColorScheme;
        public string ColorScheme => LibraryTheme.ColorScheme;
    }

    public class ThemeManager
    {
        private readonly List<Theme> _themes = [];
        private Theme? _applied;

        public static ThemeManager Current { get; } = new();

        public void ClearThemes() => _themes.Clear();

        public Theme AddTheme(Theme theme)
        {
            _themes.Add(theme);
            return theme;
        }

        /// <summary>Applies the theme with the given base colour and the current colour scheme (the first such theme if none is applied yet).</summary>
        public Theme? ChangeThemeBaseColor(Application application, string baseColorScheme)
        {
            var theme = _themes.FirstOrDefault(t => t.BaseColorScheme == baseColorScheme && (_applied == null || t.ColorScheme == _applied.ColorScheme));
            if (theme == null)
                return null;
            var dictionaries = application.Resources.MergedDictionaries;
            if (_applied != null)
                dictionaries.Remove(_applied.LibraryTheme.Resources);
            dictionaries.Add(theme.LibraryTheme.Resources);
            return _applied = theme;
        }
    }
}
