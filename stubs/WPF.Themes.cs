// Stand-in for the theme library WPF.Themes, which no package registry serves: the themes the
// settings name, each a resource dictionary of plain brushes and styles.
namespace WPF.Themes
{
    public enum Themes
    {
        None
    }
}
