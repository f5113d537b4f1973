using System;
using System.IO;

namespace TinyMceControlBase
{
    /// <summary>
    /// The kind of page the browser shows: the answer, the editor, or a page that a link in the
    /// answer led to.
    /// </summary>
    public enum PageType
    {
        Content,
        Editor,
        User
    }

    /// <summary>
    /// Follows the browser's navigations and tells which kind of page is loaded.
    /// </summary>
    public class StateMachine
    {
        public StateMachine()
        {
            PageType = PageType.Content;
        }

        /// <summary>
        /// File name of the page that shows the answer.
        /// </summary>
        public string ContentDocument { get; set; }

        /// <summary>
        /// File name of the editor page.
        /// </summary>
        public string EditorDocument { get; set; }

        public PageType PageType { get; private set; }

        /// <summary>
        /// True while a User page is shown, so going back returns towards the answer.
        /// </summary>
        public bool CanGoBack => PageType == PageType.User;

        public void OnNavigated(Uri uri)
        {
            var file = uri != null && uri.IsAbsoluteUri && uri.Scheme == Uri.UriSchemeFile ? Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath)) : null;
            if (string.Equals(file, ContentDocument, StringComparison.OrdinalIgnoreCase))
            {
                PageType = PageType.Content;
            }
            else if (string.Equals(file, EditorDocument, StringComparison.OrdinalIgnoreCase))
            {
                PageType = PageType.Editor;
            }
            else
            {
                PageType = PageType.User;
            }
        }
    }
}
