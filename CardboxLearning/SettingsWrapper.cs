/*
 * Holds an editable copy of an ISettings instance for a settings dialog. The constructor copies
 * the editor and MathJax values into its own properties through Load. Bindings change only this
 * copy until Save writes it back to the wrapped instance. Two commands restore the MathJax CDN and
 * the math editor URL to their defaults, and Okay closes the dialog with a true result. The
 * remaining ISettings members are plain properties that Load and Save leave untouched.
 */
using Common;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Input;
using WPF.Themes;

namespace CardboxLearning {
    public class SettingsWrapper : NotifyPropertyChanged, ISettings
    {
        private ICommand resetMathjaxCdn;
        private ICommand resetMathEditorUrl;
        private ICommand okay;

        private MathEditorSkin mathEditorSkin;
        private string mathEditorUrl;
        private Themes theme;

        /// <summary>
        /// The wrapped settings; only Load and Save read or write it.
        /// </summary>
        private ISettings settings;

        private Window host;

        /// <summary>
        /// Load runs immediately, so the copy holds the wrapped values as soon as the constructor
        /// returns.
        /// </summary>
        public SettingsWrapper(ISettings settings, Window host = null)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            this.settings = settings;
            this.host = host;

            Load();
        }

        #region ISettings

        public Plugins Plugins { get; set; }
        public Toolbars Toolbars { get; set; }
        public Skin Skin { get; set; }

        public bool Statusbar { get; set; }
        public bool EditorMode { get; set; }

        public string ContentCss { get; set; }
        public MathJax MathJax { get; set; }
        public string MathjaxOptions { get; set; }
        /// <summary>
        /// Filled by Load and never written back, since Save leaves the defaults alone; the reset
        /// command compares against this value.
        /// </summary>
        public string MathjaxDefaultCdn { get; private set; }
        public string MathjaxCdn { get; set; }

        /// <summary>
        /// Raises a change only when the value actually differs, so repeated equal assignments from
        /// Load stay silent.
        /// </summary>
        public MathEditorSkin MathEditorSkin
        {
            get { return mathEditorSkin; }
            set
            {
                if (value != mathEditorSkin)
                {
                    mathEditorSkin = value;
                    OnPropertyChanged(nameof(MathEditorSkin));
                }
            }
        }

        /// <summary>
        /// Read-only default, copied by Load and used by the ResetMathEditorUrl command.
        /// </summary>
        public string MathEditorDefaultUrl { get; private set; }
        public string MathEditorUrl
        {
            get { return mathEditorUrl; }
            set
            {
                if (value != mathEditorUrl)
                {
                    mathEditorUrl = value;
                    OnPropertyChanged(nameof(MathEditorUrl));
                }
            }
        }

        public Themes Theme
        {
            get { return theme; }
            set
            {
                if (value != theme)
                {
                    theme = value;
                }
            }
        }

        /// <summary>
        /// Only MathEditorSkin and MathEditorUrl raise notifications here, and only when the loaded
        /// value differs from the current one; the auto-properties raise nothing.
        /// </summary>
        public void Load()
        {
            Plugins = settings.Plugins;
            Toolbars = settings.Toolbars;
            Skin = settings.Skin;
            Statusbar = settings.Statusbar;
            EditorMode = settings.EditorMode;
            ContentCss = settings.ContentCss;
            MathJax = settings.MathJax;
            MathjaxOptions = settings.MathjaxOptions;
            MathjaxCdn = settings.MathjaxCdn;
            MathjaxDefaultCdn = settings.MathjaxDefaultCdn;
            MathEditorSkin = settings.MathEditorSkin;
            MathEditorDefaultUrl = settings.MathEditorDefaultUrl;
            MathEditorUrl = settings.MathEditorUrl;
            Theme = settings.Theme;
        }

        /// <summary>
        /// Writes back everything Load copies except the two defaults. The ISettings members
        /// declared further down are neither loaded nor saved.
        /// </summary>
        public void Save()
        {
            settings.Plugins = Plugins;
            settings.Toolbars = Toolbars;
            settings.Skin = Skin;
            settings.Statusbar = Statusbar;
            settings.EditorMode = EditorMode;
            settings.ContentCss = ContentCss;
            settings.MathJax = MathJax;
            settings.MathjaxOptions = MathjaxOptions;
            settings.MathjaxCdn = MathjaxCdn;
            settings.MathEditorSkin = MathEditorSkin;
            settings.MathEditorUrl = MathEditorUrl;
            settings.Theme = Theme;
        }
        #endregion

        /// <summary>
        /// Enabled while the CDN differs from the default. For example, with CDN "a" and default
        /// "b" it is enabled, and after running both are "b" so it is disabled. The notification is
        /// raised by hand because MathjaxCdn is an auto-property.
        /// </summary>
        public ICommand ResetMathjaxCdn
        {
            get
            {
                if (resetMathjaxCdn == null)
                {
                    resetMathjaxCdn = new RelayCommand(() =>
                    {
                        MathjaxCdn = MathjaxDefaultCdn;
                        OnPropertyChanged(nameof(MathjaxCdn));
                    }, () => MathjaxCdn != MathjaxDefaultCdn);
                }
                return resetMathjaxCdn;
            }
        }

        /// <summary>
        /// Enabled while the URL differs from its default. The setter already notifies when the
        /// value changes, and the explicit call notifies again.
        /// </summary>
        public ICommand ResetMathEditorUrl
        {
            get
            {
                if (resetMathEditorUrl == null)
                {
                    resetMathEditorUrl = new RelayCommand(() =>
                    {
                        MathEditorUrl = MathEditorDefaultUrl;
                        OnPropertyChanged(nameof(MathEditorUrl));
                    }, () => MathEditorUrl != MathEditorDefaultUrl);
                }
                return resetMathEditorUrl;
            }
        }

        /// <summary>
        /// The command parameter is the dialog window. In WPF, setting DialogResult to true closes
        /// a window opened with ShowDialog, and the caller decides whether to call Save.
        /// </summary>
        public ICommand Okay
        {
            get
            {
                if (okay == null)
                {
                    okay = new RelayCommand<Window>((wnd) =>
                    {
                        wnd.DialogResult = true;
                    });
                }
                return okay;
            }
        }


        /// <summary>
        /// Plain ISettings members with no link to the wrapped instance; the get-only ones keep
        /// their default values.
        /// </summary>
        public bool Migrated { get; set; }
        public string ConnectionStringTemplate { get; set; }
        public string DatabaseFile { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public GridLength LeftColumnWidth { get; set; }
        public GridLength RightColumnWidth { get; set; }
        public double Top { get; set; }
        public double Width { get; set; }
        public int Mode { get; set; }
        public bool Random { get; set; }
        public bool Reverse { get; set; }
        public bool IsEditingEnabled { get; set; }
        public string DatabaseProvider { get; set; }
        public string PrimaryDatabaseProvider { get; }
        public string SecondaryDatabaseProvider { get; }
        public UIMode UIMode { get; set; }
        public string ConnectionString { get; }
        public string DefaultDatabaseFile { get; }
        public bool IsDockingEnabled { get; set; }
        public int DockingRange { get; set; }
        public string HorizontalDocking { get; set; }
        public string VerticalDocking { get; set; }
        public string DefaultDatabaseFolder { get; }
        public bool UseDokanFs { get; set; }

        public string BuildConnectionString(string databaseFile)
        {
            return null;
        }

        public string BuildConnectionString(string databaseProvider, string databaseFile)
        {
            return null;
        }

        public void Upgrade()
        {
        }

        #region IUpgradable

        public void Check()
        {
        }

        public string GetInfo()
        {
            return null;
        }
        #endregion
    }
}
