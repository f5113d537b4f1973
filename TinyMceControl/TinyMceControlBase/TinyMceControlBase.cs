/*
 * Hosts a TinyMCE editor in a browser page and switches between an editing page and a read-only
 * display page. Dependency properties hold the editor settings and the HTML content. Their changes
 * all pass through the static ParameterChanged to the instance one, but only EditorMode and
 * HtmlContent act at once; the other settings are read the next time CreateEditor builds its
 * config string. Each page is written as a file in the application base folder and then loaded
 * through the abstract SetUrl. A derived class calls OnLoadCompleted after a load, and that method
 * either styles the display page or pushes HtmlContent into the editor.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Common;
using Cyotek.ApplicationServices;

namespace TinyMceControlBase
{
    public abstract class TinyMceControlBase : UserControl, INotifyPropertyChanged, ITinyMceControl
    {
        /// <summary>
        /// The default is every Plugins flag except TextColor.
        /// </summary>
        public static readonly DependencyProperty PluginsProperty =
            DependencyProperty.Register(nameof(Plugins), typeof(Plugins), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(~Plugins.TextColor,
                    FrameworkPropertyMetadataOptions.None, ParameterChanged));

        public static readonly DependencyProperty ToolbarsProperty =
            DependencyProperty.Register(nameof(Toolbars), typeof(Toolbars), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(Toolbars.All, FrameworkPropertyMetadataOptions.None, ParameterChanged));

        public static readonly DependencyProperty SkinProperty =
            DependencyProperty.Register(nameof(Skin), typeof(Skin), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(Skin.PepperGrinder, FrameworkPropertyMetadataOptions.None,
                    ParameterChanged));

        public static readonly DependencyProperty StatusbarProperty =
            DependencyProperty.Register(nameof(Statusbar), typeof(bool), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, ParameterChanged));

        public static readonly DependencyProperty ContentCssProperty =
            DependencyProperty.Register(nameof(ContentCss), typeof(string), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata("tinymce/css/typo.css",
                    FrameworkPropertyMetadataOptions.None, ParameterChanged));

        /// <summary>
        /// This controls only whether the generated config contains a setup callback that switches
        /// the editor to full screen.
        /// </summary>
        public static readonly DependencyProperty FullScreenProperty =
            DependencyProperty.Register(nameof(FullScreen), typeof(bool), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None, ParameterChanged));

        /// <summary>
        /// CoerceValue forces this to false while the control is disabled, so a disabled control
        /// cannot enter editing.
        /// </summary>
        public static readonly DependencyProperty EditorModeProperty =
            DependencyProperty.Register(nameof(EditorMode), typeof(bool), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                    ParameterChanged, CoerceValue));

        public static readonly DependencyProperty HtmlContentProperty =
            DependencyProperty.Register(nameof(HtmlContent), typeof(string), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.None,
                    ParameterChanged));

        public static readonly DependencyProperty MathAllowedProperty =
            DependencyProperty.Register(nameof(MathAllowed), typeof(MathJax), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(MathJax.None,
                    FrameworkPropertyMetadataOptions.None, ParameterChanged));

        public static readonly DependencyProperty MathjaxOptionsProperty =
            DependencyProperty.Register(nameof(MathjaxOptions), typeof(string), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata("",
                    FrameworkPropertyMetadataOptions.None, ParameterChanged));


        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register(nameof(IsDragging), typeof(bool), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.None, ParameterChanged));

        public static readonly DependencyProperty DragTextProperty =
            DependencyProperty.Register(nameof(DragText), typeof(string), typeof(TinyMceControlBase),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.None, ParameterChanged));

        /// <summary>
        /// This is built in the constructor and given the file names of both pages; the derived
        /// class feeds it each loaded Uri.
        /// </summary>
        protected StateMachine stateMachine;
        /// <summary>
        /// While this is true, HtmlContent changes made in editor mode are not copied into the live
        /// editor.
        /// </summary>
        protected bool handlingBlocked;

        public Plugins Plugins
        {
            get => (Plugins) this.GetValue(PluginsProperty);
            set => this.SetValue(PluginsProperty, value);
        }

        public Toolbars Toolbars
        {
            get => (Toolbars) this.GetValue(ToolbarsProperty);
            set => this.SetValue(ToolbarsProperty, value);
        }

        public bool Statusbar
        {
            get => (bool) this.GetValue(StatusbarProperty);
            set => this.SetValue(StatusbarProperty, value);
        }

        public Skin Skin
        {
            get => (Skin) this.GetValue(SkinProperty);
            set => this.SetValue(SkinProperty, value);
        }

        public string ContentCss
        {
            get => (string) this.GetValue(ContentCssProperty);
            set => this.SetValue(ContentCssProperty, value);
        }

        public bool FullScreen
        {
            get => (bool) this.GetValue(FullScreenProperty);
            set => this.SetValue(FullScreenProperty, value);
        }

        public bool EditorMode
        {
            get => (bool) this.GetValue(EditorModeProperty);
            set => this.SetValue(EditorModeProperty, value);
        }

        public string HtmlContent
        {
            get => (string) this.GetValue(HtmlContentProperty);
            set => this.SetValue(HtmlContentProperty, value);
        }

        public MathJax MathAllowed
        {
            get => (MathJax) this.GetValue(MathAllowedProperty);
            set => this.SetValue(MathAllowedProperty, value);
        }

        public string MathjaxOptions
        {
            get => (string) this.GetValue(MathjaxOptionsProperty);
            set => this.SetValue(MathjaxOptionsProperty, value);
        }

        public bool IsDragging
        {
            get => (bool) this.GetValue(IsDraggingProperty);
            set => this.SetValue(IsDraggingProperty, value);
        }

        public string DragText
        {
            get => (string) this.GetValue(DragTextProperty);
            set => this.SetValue(DragTextProperty, value);
        }

        /// <summary>
        /// Changes that arrive before initialization are ignored; their values are picked up when
        /// the pages are first built. Entering editor mode builds the editor page. Leaving editor
        /// mode, or changing HtmlContent outside it, rewrites Answer.htm and reloads it.
        /// </summary>
        private void ParameterChanged(DependencyPropertyChangedEventArgs args)
        {
            if(!IsInitialized)
                return;

            if (args.Property == EditorModeProperty && EditorMode)
            {
                this.CreateEditor();
            }
            else if (args.Property == EditorModeProperty && !EditorMode)
            {
                this.WriteAndNavigate(this.DocumentNameDisplayMode, this.HtmlContent);
            }
            else if (args.Property == HtmlContentProperty && !this.EditorMode)
            {
                this.WriteAndNavigate(this.DocumentNameDisplayMode, this.HtmlContent);
            }
            else if (args.Property == HtmlContentProperty && this.EditorMode)
            {
                if (!handlingBlocked)
                {
                    // Inside editor mode, a new HtmlContent is pushed straight into the running
                    // editor instead of reloading a page.
                    this.HtmlContentEditor = this.HtmlContent;
                }
            }
        }

        private static void ParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is TinyMceControlBase)
            {
                (obj as TinyMceControlBase).ParameterChanged(args);
            }
        }

        private object CoerceValue(object value)
        {
            if (!IsEnabled)
                return false;
            else
                return value;
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            return (d is TinyMceControlBase) ? (d as TinyMceControlBase).CoerceValue(value) : null;
        }

        protected abstract string GetContent();
        protected abstract void SetContent(string content);
        protected abstract void SetUrl(Uri uri);
        protected abstract void NavigateToString(string content);
        protected abstract bool DocumentExists { get; }
        protected abstract void SetStyleSheet(string css);
        protected abstract void AddContextMenuHandler();


        public abstract void GoBack();
        public abstract void GoForward();
        public abstract bool CanGoBack { get; }
        public abstract bool CanGoForward { get; }

        public TinyMceControlBase()
        {
            // These run in the base constructor, before the derived class's InitializeComponent
            // creates its browser.
            IEBrowserEmulation.UpdateBrowserEmulationVersion();
            IEBrowserEmulation.SetBrowserPermissions();
            this.stateMachine = new StateMachine();
            this.stateMachine.ContentDocument = this.DocumentNameDisplayMode;
            this.stateMachine.EditorDocument = this.DocumentName;
            Loaded += TinyMceControlBase_Loaded;
        }

        public void CreateEditor()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            try
            {
                if (this.TinyMceScriptExists)
                {
                    // The template gets the script path as {0} with forward slashes, for example
                    // tinymce/js/tinymce/tinymce.min.js, the config fragments as {1}, and an empty
                    // string as {2}. A missing template file or a bad placeholder throws, and the
                    // catch below shows the error.
                    var augmentedContent = string.Format(this.DocumentTemplateContent, TinyMceScript.Replace("\\", "/"), TinyMceConfig, "");
                    this.WriteAndNavigate(this.DocumentName, augmentedContent);
                }
                else
                {
                    MessageBox.Show("Could not find the tinyMCE script directory. Please ensure the directory is in the same location as tinymce.htm",
                                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The path is resolved against the application base folder, the same folder the editor
        /// page is written to.
        /// </summary>
        public bool TinyMceScriptExists => File.Exists(Path.Combine(this.DocumentFolder, TinyMceScript));

        public string HtmlContentEditor
        {
            get
            {
                try
                {
                    // With no document loaded, or when the script call throws, the getter yields
                    // an empty string. It can still yield null if the derived GetContent returns
                    // null.
                    if (this.DocumentExists)
                        return this.GetContent();
                }
                catch (Exception ex)
                {
                }
                return "";
            }
            // This has no document check, so setting it before the editor page has loaded reaches
            // SetContent unguarded.
            set { this.SetContent(value); }
        }
    
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string prop)
        {
            if(this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private void WriteAndNavigate(string file, string content)
        {
            var fullPathToFile = Path.Combine(this.DocumentFolder, file);
            // This overwrites any earlier copy, so each switch rebuilds the page from current
            // values.
            File.WriteAllText(fullPathToFile, content);

            var uri = new Uri("file:///" + fullPathToFile.Replace('\\', '/'));
            this.SetUrl(uri);
        }
        private bool ContentToHtml()
        {
            var htmlContent = this.HtmlContent;
            // Only an exact "<!DOCTYPE" prefix counts as a full document; anything else, including
            // null, is wrapped.
            if (htmlContent != null && htmlContent.StartsWith("<!DOCTYPE"))
                return false;

            // Assigning HtmlContent raises ParameterChanged. In editor mode with handlingBlocked
            // false, that already pushes the wrapped content into the editor.
            this.HtmlContent = this.ContentToHtml(htmlContent);
            return true;
        }
        protected string ContentToHtml(string content)
        {
            var templ = @"<!DOCTYPE html><html><head><title>Answer</title></head><body>{0}</body></html>";
            // For example, "Hi" becomes the template with <p>Hi</p> in its body, while null or ""
            // leaves the body empty. The content goes in as a Format argument, so braces inside it
            // are kept.
            content = string.IsNullOrEmpty(content) ? string.Empty : "<p>" + content + "</p>";
            return string.Format(templ, content);
        }
        /// <summary>
        /// The template is read from disk on every access, so edits to tinymce.templ take effect at
        /// the next CreateEditor.
        /// </summary>
        protected string DocumentTemplateContent => File.ReadAllText(Path.Combine(this.DocumentFolder, this.DocumentTemplateName));
        protected string DocumentFolder => AppDomain.CurrentDomain.BaseDirectory;
        protected string DocumentName { get { return "tinymce.htm"; } }
        protected string TinyMceScript { get { return @"tinymce\js\tinymce\tinymce.min.js"; } }
        private string DocumentTemplateName { get { return "tinymce.templ"; } }
        private string DocumentNameDisplayMode { get { return "Answer.htm"; } }

        protected void OnLoadCompleted()
        {
            // When HtmlContent is null outside editor mode, neither branch runs and the page is
            // left as loaded.
            if (this.HtmlContent != null && !this.EditorMode)
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.ContentCss))
                    {
                        // ContentCss is relative to the application base folder, matching how the
                        // editor page resolves content_css.
                        var cssFile = Path.Combine(this.DocumentFolder, this.ContentCss);
                        var css = File.ReadAllText(cssFile);
                        this.SetStyleSheet(css);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The context menu is taken over with or without the style sheet.
                this.AddContextMenuHandler();
            }
            else if (this.EditorMode)
            {
                // When ContentToHtml returned true, its assignment has already filled the editor
                // through ParameterChanged. Only an unchanged full document needs the explicit
                // push.
                Helper.InvokeDelayed(100, () =>
                {
                    if (!this.ContentToHtml())
                    {
                        this.HtmlContentEditor = this.HtmlContent;
                    }
                });
            }
        }

        private void TinyMceControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            RaisePropertyChanged("TinyMceScriptExists");
           
        }


        protected string TinyMceConfig
        {
            get
            {
                // Each fragment ends with ", \n", so together they form consecutive entries of the
                // init object inside the template.
                return this.PluginsConfig +
                this.StatusbarConfig +
                this.ToolbarsConfig +
                this.SkinConfig +
                this.LanguageConfig +
                this.ContentCssConfig +
                this.FullScreenConfig;
            }
        }

        private string FullScreenConfig
        {
            get
            {
                // The callback looks up the editor by the id 'tinyMceEditor', so the template's
                // editor element must carry that id.
                var setup = "setup: function(ed) \r\n" +
                        "                    {\r\n" +
                        "                        ed.on('init', function(e) \r\n" +
                        "                        {\r\n" +
                        "                            tinyMCE.get('tinyMceEditor').execCommand('mceFullScreen');\r\n" +
                        "                        });\r\n" +
                        "                    }, \n";

                return this.FullScreen ? setup : "";
            }
        }

        private string LanguageConfig
        {
            get
            {
                // Only German and English are passed through; any other UI language, for example
                // "fr", falls back to "en". This gives, for instance, language: "de", \n.
                var lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                switch (lang)
                {
                    case "de":
                    case "en":
                        break;
                    default:
                        lang = "en";
                        break;
                };

                return string.Format("language: \"{0}\", \n", lang);
            }
        }

        private string ContentCssConfig
        {
            get
            {
                // Only the empty string omits the entry. A null ContentCss is not equal to "" and
                // yields content_css: "".
                return this.ContentCss == "" ? "" : string.Format("content_css: \"{0}\", \n", this.ContentCss);
            }
        }

        /// <summary>
        /// The flag is written as a lowercase script literal, for example statusbar: false, \n.
        /// </summary>
        private string StatusbarConfig => string.Format("statusbar: {0}, \n", this.Statusbar ? "true" : "false");

        private string SkinConfig
        {
            get
            {
                string skin = "";
                switch (this.Skin)
                {
                    case Skin.Charcoal:
                        skin = "charcoal";
                        break;
                    case Skin.PepperGrinder:
                        skin = "pepper-grinder";
                        break;
                    case Skin.Tundora:
                        skin = "tundora";
                        break;
                    case Skin.Xenmce:
                        skin = "xenmce";
                        break;
                    // Any Skin value not matched above falls back to the lightgray skin.
                    default:
                        skin = "lightgray";
                        break;
                }
                return string.Format("skin: \"{0}\", \n", skin);
            }
        }

        private string ToolbarsConfig
        {
            get
            {
                string toolbar = "";
                // For example, Undo plus Lists gives toolbar: "undo redo | bullist numlist | ",
                // with the trailing separator kept.
                if ((this.Toolbars & Toolbars.Undo) != 0)
                    toolbar += "undo redo | ";
                if ((this.Toolbars & Toolbars.Fonts) != 0)
                    toolbar += "styleselect fontselect fontsizeselect | ";
                if ((this.Toolbars & Toolbars.Formatting) != 0)
                    toolbar += "bold italic forecolor backcolor | ";
                if ((this.Toolbars & Toolbars.Justify) != 0)
                    toolbar += "alignleft aligncenter alignright alignjustify indent outdent | ";
                if ((this.Toolbars & Toolbars.Lists) != 0)
                    toolbar += "bullist numlist | ";
                if ((this.Toolbars & Toolbars.Objects) != 0)
                    toolbar += "hr link image emoticons | ";

                // With no toolbar flags set, the entry is toolbar: "".
                return string.Format("toolbar: \"{0}\", \n", toolbar);
            }
        }

        private string PluginsConfig
        {
            get
            {
                var plugins = "";
                // Enum.GetValues returns members ordered by their unsigned value, so plugin names
                // appear in that order.
                foreach (var itm in Enum.GetValues(this.Plugins.GetType()))
                {
                    // All and None are skipped because they are not plugin names; any other member
                    // counts when it shares a bit with Plugins.
                    if (((Plugins) itm) == Plugins.All || ((Plugins) itm) == Plugins.None ||
                        ((Plugins & ((Plugins) itm)) == 0))
                        continue;

                    // Names are lowercased and each is followed by a comma. For example, TextColor
                    // alone gives plugins: "textcolor,".
                    plugins += Enum.GetName(typeof (Plugins), itm).ToLower() + ",";
                }
                return string.Format("plugins: \"{0}\", \n", plugins);
            }
        }
    }
}
