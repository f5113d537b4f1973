/*
 * Concrete editor control that fills TinyMceControlBase's abstract hooks using the
 * webBrowserControl element. Content moves in and out of the loaded page by calling its GetContent
 * and SetContent script functions. Pages are shown by setting Source, and back-navigation state
 * comes from the shared stateMachine. After each completed load, stateMachine is updated and, for
 * any page it does not classify as User, the base OnLoadCompleted runs. The OK and Cancel handlers
 * end editing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using TinyMceControlBase;

namespace TinyMceControl
{
    /// <summary>
    /// Interaction logic for TinyMceControl.xaml
    /// </summary>
    public partial class TinyMceControl : TinyMceControlBase.TinyMceControlBase
    {
        public TinyMceControl()
        {
            InitializeComponent();
            // This subscribes through the forwarding event below, so it must follow
            // InitializeComponent, which creates webBrowserControl.
            this.LoadCompleted += TinyMceControl_LoadCompleted;
        }

        public event System.Windows.Navigation.LoadCompletedEventHandler LoadCompleted
        {
            add { this.webBrowserControl.LoadCompleted += value; }
            remove { this.webBrowserControl.LoadCompleted -= value; }
        }

        protected override string GetContent()
        {
            // Dispatcher.Invoke runs the script call on the browser's thread, so the base class
            // may read content from another thread. A result that is not a string comes back as
            // null.
            var result =
                this.webBrowserControl.Dispatcher.Invoke(() => this.webBrowserControl.InvokeScript("GetContent")) as
                    string;
            return result;
        }

        protected override void SetContent(string content)
        {
            this.webBrowserControl.Dispatcher.Invoke(() => this.webBrowserControl.InvokeScript("SetContent", new object[] { content }));
        }

        protected override void SetUrl(Uri uri)
        {
            this.webBrowserControl.Source = uri;
        }

        protected override void NavigateToString(string content)
        {
            this.webBrowserControl.NavigateToString(content);
        }

        protected override bool DocumentExists => this.webBrowserControl.Document != null;

        protected override void SetStyleSheet(string css)
        {
        }

        protected override void AddContextMenuHandler()
        {
            // The document is reached through its script interface, so no interop assembly is needed.
            dynamic document = this.webBrowserControl.Document;
            // The callback returns false, and for an oncontextmenu handler that cancels the
            // browser's own context menu.
            document.oncontextmenu = new ScriptCallback(this.TinyMceControl_oncontextmenu);
        }

        public override void GoBack()
        {
            this.webBrowserControl.GoBack();
        }

        public override void GoForward()
        {
            this.webBrowserControl.GoForward();
        }

        public override bool CanGoBack => this.stateMachine.CanGoBack;
        public override bool CanGoForward => this.webBrowserControl.CanGoForward;

        private bool TinyMceControl_oncontextmenu()
        {
            return false;
        }

        private void TinyMceControl_LoadCompleted(object sender,
            System.Windows.Navigation.NavigationEventArgs e)
        {
            Console.WriteLine($"Navigated, Uri: {e.Uri}");
            // This is recorded before the PageType check and the CanGoBack notification, because
            // both read the updated stateMachine.
            this.stateMachine.OnNavigated(e.Uri);
            if (this.stateMachine.PageType != PageType.User)
            {
                base.OnLoadCompleted();
            }

            RaisePropertyChanged(nameof(this.CanGoBack));
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The editor is read while its page is still loaded. Clearing EditorMode afterwards
            // writes the new HtmlContent to the display page and navigates there.
            base.HtmlContent = base.HtmlContentEditor;
            EditorMode = false;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // HtmlContent is left unchanged, so the display page shows the content from before
            // editing.
            EditorMode = false;
        }
    }

    /// <summary>
    /// A function the page's script calls: its default member runs the handler.
    /// </summary>
    [ComVisible(true)]
    public class ScriptCallback
    {
        private readonly Func<bool> handler;

        public ScriptCallback(Func<bool> handler)
        {
            this.handler = handler;
        }

        [DispId(0)]
        public bool Invoke()
        {
            return this.handler();
        }
    }
}
