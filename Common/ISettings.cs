/*
 * Declares the application settings, which raise change notification through
 * INotifyPropertyChanged. They cover the database connection, main window geometry and column
 * layout, editor toolbars and plugins as flag sets, math rendering options, theme and UI mode.
 * They also hold the docking options WindowDocker reads and the JSON strings it reads and writes.
 */
namespace Common {
	using System.ComponentModel;
	using System.Windows;
	using WPF.Themes;

	public interface ISettings: INotifyPropertyChanged {
		
		bool Migrated { get; set; }

		string ConnectionStringTemplate { get; set; }
		string DatabaseFile { get; set; }
		double Height { get; set; }
		double Left { get; set; }
		GridLength LeftColumnWidth { get; set; }
		GridLength RightColumnWidth { get; set; }
		double Top { get; set; }
		double Width { get; set; }
		int Mode { get; set; }
		bool Random { get; set; }
		bool Reverse { get; set; }
		bool IsEditingEnabled { get; set; }
		string DatabaseProvider { get; set; }
		string PrimaryDatabaseProvider { get; }
		string SecondaryDatabaseProvider { get; }
		Plugins Plugins { get; set; }
		Toolbars Toolbars { get; set; }
		Skin Skin { get; set; }
		MathJax MathJax { get; set; }
		bool Statusbar { get; set; }
		bool EditorMode { get; set; }
		string ContentCss { get; set; }
		string MathjaxOptions { get; set; }
		string MathjaxDefaultCdn { get; }
		string MathjaxCdn { get; set; }
		MathEditorSkin MathEditorSkin { get; set; }
		string MathEditorDefaultUrl { get; }
		string MathEditorUrl { get; set; }
		bool IsDockingEnabled { get; set; }
		/// <summary>
		/// Tolerance in window position units: a window edge within this distance of a docking
		/// target, inclusive, counts as docked.
		/// </summary>
		int DockingRange { get; set; }
		/// <summary>
		/// JSON dictionary from window title to HorizontalDockingMode; WindowDocker reads it when
		/// the main window attaches and rewrites it when a secondary window closes.
		/// </summary>
		string HorizontalDocking { get; set; }
		string VerticalDocking { get; set; }
		Themes Theme { get; set; }
		bool UseDokanFs { get; set; }
		UIMode UIMode { get; set; }
		string ConnectionString { get; }
		string DefaultDatabaseFolder { get; }
		string DefaultDatabaseFile { get; }

		string BuildConnectionString(string databaseFile);
		string BuildConnectionString(string databaseProvider, string databaseFile);
		void Save();
		void Upgrade();
		void Check();
		string GetInfo();
	}
}
