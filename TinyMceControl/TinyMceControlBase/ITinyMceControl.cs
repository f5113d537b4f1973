using Common;

namespace TinyMceControlBase
{
    /// <summary>
    /// The HTML editor control as the program uses it: its options, the answer it shows or edits,
    /// and the browser's page history.
    /// </summary>
    public interface ITinyMceControl
    {
        Plugins Plugins { get; set; }
        Toolbars Toolbars { get; set; }
        Skin Skin { get; set; }
        bool Statusbar { get; set; }
        string ContentCss { get; set; }
        bool FullScreen { get; set; }
        bool EditorMode { get; set; }
        string HtmlContent { get; set; }
        MathJax MathAllowed { get; set; }
        string MathjaxOptions { get; set; }
        bool IsDragging { get; set; }
        string DragText { get; set; }
        string HtmlContentEditor { get; set; }
        bool TinyMceScriptExists { get; }

        void CreateEditor();
        void GoBack();
        void GoForward();
        bool CanGoBack { get; }
        bool CanGoForward { get; }
    }
}
