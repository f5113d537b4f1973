// Stand-in for the theme library WPF.Themes, which no package registry serves: the themes the
// settings offer, each a resource dictionary of plain brushes and styles.
namespace WPF.Themes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public enum Themes
    {
        None,
        Light,
        Dark
    }

    public static class ThemeManager
    {
        /// <summary>
        /// The theme's resources: window and control colours; None has none.
        /// </summary>
        public static ResourceDictionary GetResourceDictionary(Themes theme)
        {
            var dictionary = new ResourceDictionary();
            if (theme == Themes.None)
            {
                return dictionary;
            }
            var dark = theme == Themes.Dark;
            var background = new SolidColorBrush(dark ? Color.FromRgb(0x2D, 0x2D, 0x30) : Color.FromRgb(0xF7, 0xF7, 0xF2));
            var foreground = new SolidColorBrush(dark ? Color.FromRgb(0xF1, 0xF1, 0xF1) : Color.FromRgb(0x1E, 0x1E, 0x1E));
            var control = new SolidColorBrush(dark ? Color.FromRgb(0x3E, 0x3E, 0x42) : Colors.White);
            foreach (var type in new[] { typeof(Window), typeof(TextBox), typeof(ListBox), typeof(TreeView), typeof(TabItem), typeof(Menu), typeof(CheckBox) })
            {
                var style = new Style(type);
                style.Setters.Add(new Setter(Control.BackgroundProperty, type == typeof(Window) ? background : control));
                style.Setters.Add(new Setter(Control.ForegroundProperty, foreground));
                dictionary.Add(type, style);
            }
            dictionary.Add(SystemColors.WindowBrushKey, background);
            dictionary.Add(SystemColors.WindowTextBrushKey, foreground);
            dictionary.Add(SystemColors.ControlTextBrushKey, foreground);
            return dictionary;
        }
    }
}
