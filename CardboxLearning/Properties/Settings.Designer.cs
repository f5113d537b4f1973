using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Common;

namespace CardboxLearning.Properties
{
    // This class allows you to handle specific events on the settings class:
    //  The SettingChanging event is raised before a setting's value is changed.
    //  The PropertyChanged event is raised after a setting's value is changed.
    //  The SettingsLoaded event is raised after the setting values are loaded.
    //  The SettingsSaving event is raised before the setting values are saved.
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.5.0.0")]
    internal sealed class Settings : ApplicationSettingsBase, ISettings, INotifyPropertyChanged
    {
        private static Settings defaultInstance = (Settings) SettingsBase.Synchronized(new Settings());

        public Settings()
        {
        }

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        public UIMode UIMode
        {
            get
            {
                return (UIMode) Mode;
            }
            set
            {
                Mode = (int) value;
            }
        }

        public string ConnectionString
        {
            get
            {
                return this.BuildConnectionString(DatabaseProvider, DatabaseFile);
            }
        }

        public string BuildConnectionString(string databaseFile)
        {
            return this.BuildConnectionString(DatabaseProvider, databaseFile);
        }

        public string BuildConnectionString(string databaseProvider, string databaseFile)
        {
            var template = ConnectionStringTemplate;

            if (string.IsNullOrEmpty(databaseFile))
                databaseFile = DefaultDatabaseFile;

            if (string.IsNullOrEmpty(databaseProvider))
                databaseProvider = DatabaseProvider;

            return string.Format(template, databaseProvider, databaseFile);
        }

        public string DefaultDatabaseFolder
        {
            get
            {
                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                folder = System.IO.Path.Combine(folder, "CardboxLearning");
                if (!System.IO.Directory.Exists(folder))
                    System.IO.Directory.CreateDirectory(folder);

                return folder;
            }
        }

        public string DefaultDatabaseFile
        {
            get
            {
                return System.IO.Path.Combine(DefaultDatabaseFolder, "Default.mdf");
            }
        }

        public void Check()
        {
            Width = System.Math.Min(Width, SystemParameters.PrimaryScreenWidth);
            Height = System.Math.Min(Height, SystemParameters.PrimaryScreenHeight);
            Top = System.Math.Min(System.Math.Max(Top, 0), SystemParameters.PrimaryScreenHeight - Height);
            Left = System.Math.Min(System.Math.Max(Left, 0), SystemParameters.PrimaryScreenWidth - Width);
            Mode = System.Math.Min(System.Math.Max(Mode, 0), 3);
            this.Save();
        }

        public string GetInfo()
        {
            var info = string.Empty;

            foreach (LocalFileSettingsProvider provider in Providers)
            {
                info += provider.ApplicationName + "\n" + provider.Name + "\n" + provider.Description;
            }
            return info;
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "Mode")
                base.OnPropertyChanged(sender, new System.ComponentModel.PropertyChangedEventArgs("UIMode"));
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Data Source={0};AttachDbFilename=\"{1}\";Integrated Security=True;Connect Timeout=20;Pooling=False")]
        public string ConnectionStringTemplate
        {
            get { return (string) this["ConnectionStringTemplate"]; }
            set { this["ConnectionStringTemplate"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string DatabaseFile
        {
            get { return (string) this["DatabaseFile"]; }
            set { this["DatabaseFile"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("200")]
        public double Left
        {
            get { return (double) this["Left"]; }
            set { this["Left"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("100")]
        public double Top
        {
            get { return (double) this["Top"]; }
            set { this["Top"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("1200")]
        public double Width
        {
            get { return (double) this["Width"]; }
            set { this["Width"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("800")]
        public double Height
        {
            get { return (double) this["Height"]; }
            set { this["Height"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("*")]
        public GridLength LeftColumnWidth
        {
            get { return (GridLength) this["LeftColumnWidth"]; }
            set { this["LeftColumnWidth"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("4*")]
        public GridLength RightColumnWidth
        {
            get { return (GridLength) this["RightColumnWidth"]; }
            set { this["RightColumnWidth"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int Mode
        {
            get { return (int) this["Mode"]; }
            set { this["Mode"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool Random
        {
            get { return (bool) this["Random"]; }
            set { this["Random"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool Reverse
        {
            get { return (bool) this["Reverse"]; }
            set { this["Reverse"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("*")]
        public GridLength TopRowHeight
        {
            get { return (GridLength) this["TopRowHeight"]; }
            set { this["TopRowHeight"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("*")]
        public GridLength BottomRowHeight
        {
            get { return (GridLength) this["BottomRowHeight"]; }
            set { this["BottomRowHeight"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string DatabaseProvider
        {
            get { return (string) this["DatabaseProvider"]; }
            set { this["DatabaseProvider"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue(".\\SQLEXPRESS")]
        public string SecondaryDatabaseProvider
        {
            get { return (string) this["SecondaryDatabaseProvider"]; }
            set { this["SecondaryDatabaseProvider"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("(LocalDB)\\v11.0")]
        public string PrimaryDatabaseProvider
        {
            get { return (string) this["PrimaryDatabaseProvider"]; }
            set { this["PrimaryDatabaseProvider"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool Migrated
        {
            get { return (bool) this["Migrated"]; }
            set { this["Migrated"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool IsEditingEnabled
        {
            get { return (bool) this["IsEditingEnabled"]; }
            set { this["IsEditingEnabled"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool Statusbar
        {
            get { return (bool) this["Statusbar"]; }
            set { this["Statusbar"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("tinymce/css/typo.css")]
        public string ContentCss
        {
            get { return (string) this["ContentCss"]; }
            set { this["ContentCss"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool FullScreen
        {
            get { return (bool) this["FullScreen"]; }
            set { this["FullScreen"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool EditorMode
        {
            get { return (bool) this["EditorMode"]; }
            set { this["EditorMode"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("All")]
        public Plugins Plugins
        {
            get { return (Plugins) this["Plugins"]; }
            set { this["Plugins"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("All")]
        public Toolbars Toolbars
        {
            get { return (Toolbars) this["Toolbars"]; }
            set { this["Toolbars"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("LightGray")]
        public Skin Skin
        {
            get { return (Skin) this["Skin"]; }
            set { this["Skin"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("CDN")]
        public MathJax MathJax
        {
            get { return (MathJax) this["MathJax"]; }
            set { this["MathJax"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string MathjaxOptions
        {
            get { return (string) this["MathjaxOptions"]; }
            set { this["MathjaxOptions"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://cdnjs.cloudflare.com/ajax/libs/mathjax/2.7.1/MathJax.js?config=TeX-MML-AM_CHTML")]
        public string MathjaxDefaultCdn
        {
            get { return (string) this["MathjaxDefaultCdn"]; }
            set { this["MathjaxDefaultCdn"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://cdnjs.cloudflare.com/ajax/libs/mathjax/2.7.1/MathJax.js?config=TeX-MML-AM_CHTML")]
        public string MathjaxCdn
        {
            get { return (string) this["MathjaxCdn"]; }
            set { this["MathjaxCdn"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Aguas")]
        public MathEditorSkin MathEditorSkin
        {
            get { return (MathEditorSkin) this["MathEditorSkin"]; }
            set { this["MathEditorSkin"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("http://visualmatheditor.equatheque.net/VisualMathEditor.html?codeType=Latex&encloseAllFormula=false&saveOptionInCookies=true")]
        public string MathEditorDefaultUrl
        {
            get { return (string) this["MathEditorDefaultUrl"]; }
            set { this["MathEditorDefaultUrl"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("http://visualmatheditor.equatheque.net/VisualMathEditor.html?codeType=Latex&encloseAllFormula=false&saveOptionInCookies=true")]
        public string MathEditorUrl
        {
            get { return (string) this["MathEditorUrl"]; }
            set { this["MathEditorUrl"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("20")]
        public int DockingRange
        {
            get { return (int) this["DockingRange"]; }
            set { this["DockingRange"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool IsDockingEnabled
        {
            get { return (bool) this["IsDockingEnabled"]; }
            set { this["IsDockingEnabled"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string HorizontalDocking
        {
            get { return (string) this["HorizontalDocking"]; }
            set { this["HorizontalDocking"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string VerticalDocking
        {
            get { return (string) this["VerticalDocking"]; }
            set { this["VerticalDocking"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("None")]
        public WPF.Themes.Themes Theme
        {
            get { return (WPF.Themes.Themes) this["Theme"]; }
            set { this["Theme"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool UseDokanFs
        {
            get { return (bool) this["UseDokanFs"]; }
            set { this["UseDokanFs"] = value; }
        }
    }
}
