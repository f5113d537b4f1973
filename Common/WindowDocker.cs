/*
 * Keeps secondary windows snapped to the edges of a main window and remembers each snap across
 * sessions. Windows register through Attach, and attaching the main window loads the saved snap
 * modes for each title from settings. When a loaded secondary window moves or resizes, the first
 * horizontal and vertical snap targets within DockingRange are recorded under its title. When the
 * main window moves or resizes, every registered secondary window is moved to its recorded
 * targets. Closing a secondary window unregisters it and writes both mode tables back to settings
 * as JSON.
 */
namespace Common {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using System.Windows;

	public class WindowDocker {

		private ISettings settings;
		private Window mainWindow;
		/// <summary>
		/// Registered non-main windows; each one is repositioned whenever the main window moves or
		/// resizes.
		/// </summary>
		private IList<Window> subOrdinateWindows = new List<Window>();
		/// <summary>
		/// Snap mode per window title, so windows with the same title share one entry.
		/// </summary>
		private IDictionary<string, HorizontalDockingMode> horizontalDockingModes;
		private IDictionary<string, VerticalDockingMode> verticalDockingModes;
		/// <summary>
		/// True while this class moves a window itself. The LocationChanged raised by that move
		/// then neither re-records the mode nor starts a nested dock.
		/// </summary>
		private bool docking;

		public WindowDocker(ISettings settings) {
		
			this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
			// Both tables start empty and are replaced when the main window attaches and settings
			// hold saved JSON.
			this.horizontalDockingModes = new Dictionary<string, HorizontalDockingMode>();
			this.verticalDockingModes = new Dictionary<string, VerticalDockingMode>();
		}

		/// <summary>
		/// SizeChanged shares the LocationChanged handler because a size change also shifts the
		/// snap targets. The main window must be attached before a secondary window loads or moves,
		/// because every target is computed from mainWindow.
		/// </summary>
		public void Attach(Window window, bool main = false) {
		
			window.LocationChanged += this.Window_LocationChanged;
			window.SizeChanged += this.Window_LocationChanged;
			window.Closing += this.Window_Closing;
			window.Loaded += this.Window_Loaded;

			if (main) {
				this.mainWindow = window;
				// Loading here lets saved modes be in place before secondary windows finish
				// loading and dock.
				this.DeserializeDocking();
			} else {
				this.subOrdinateWindows.Add(window);
			}
		}

		/// <summary>
		/// Runs on Closing and unhooks all four handlers. Only a secondary window's close saves the
		/// tables. Its table entries are kept, so a later window with the same title docks the same
		/// way.
		/// </summary>
		private void Detach(Window window) {
		
			if (window == this.mainWindow) {
			
				this.mainWindow = null;
			
			} else if (this.subOrdinateWindows.Contains(window)) {
			
				this.subOrdinateWindows.Remove(window);
				this.SerializeDocking();
			}

			window.LocationChanged -= this.Window_LocationChanged;
			window.SizeChanged -= this.Window_LocationChanged;
			window.Closing -= this.Window_Closing;
			window.Loaded -= this.Window_Loaded;
		}

		/// <summary>
		/// By Loaded the window has its real size, so the saved modes for its title can be applied;
		/// the main window itself is never docked.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e) {
		
			if (sender != this.mainWindow) {
			
				var window = sender as Window;
				this.DockHorizontal(window);
				this.DockVertical(window); }
		}

		private void Window_Closing(object sender, CancelEventArgs e) {
		
			this.Detach(sender as Window);
		}

		private void Window_LocationChanged(object sender, EventArgs e) {

			if (sender == this.mainWindow) {
			
				foreach (var window in this.subOrdinateWindows) {
					
					this.DockHorizontal(window);
					this.DockVertical(window);
				}

			} else {

				var window = sender as Window;

				// Recording before load would overwrite the saved mode before Window_Loaded
				// applies it. Skipping while docking ignores the move this class just made.
				if (window.IsLoaded && !this.docking) {
				
					// When no target is in range, None is stored. Docking to None returns the
					// window's own position, so moving a window away effectively undocks it.
					this.horizontalDockingModes[window.Title] = this.FindHorizontalDockingMode(window);
					this.verticalDockingModes[window.Title] = this.FindVerticalDockingMode(window);
				}
			}
		}

		/// <summary>
		/// Titles with no recorded mode are left alone. The docking flag brackets the move so its
		/// LocationChanged is ignored, and it also stops a second dock from starting during the
		/// first.
		/// </summary>
		private void DockVertical(Window window) {
		
			if (this.docking) {
				return;
			}

			if (this.verticalDockingModes.ContainsKey(window.Title)) {
			
				this.docking = true;
				this.Dock(this.verticalDockingModes[window.Title], window);
				this.docking = false;
			}
		}

		/// <summary>
		/// Horizontal counterpart of DockVertical, setting Left instead of Top.
		/// </summary>
		private void DockHorizontal(Window window) {
		
			if (this.docking) {
				return;
			}

			if (this.horizontalDockingModes.ContainsKey(window.Title)) {
			
				this.docking = true;
				this.Dock(this.horizontalDockingModes[window.Title], window);
				this.docking = false;
			}
		}

		/// <summary>
		/// With docking disabled nothing moves, though modes are still recorded on each move.
		/// </summary>
		private void Dock(HorizontalDockingMode mode, Window window) {
		
			if (!this.settings.IsDockingEnabled) {
				return;
			}

			window.Left = this.GetDockingPosition(mode, window);
		}

		/// <summary>
		/// Returns the first mode whose target is in range, in declaration order. Example: main
		/// Left 100, main ActualWidth 815 (corrected 800), window ActualWidth 315 (corrected 300),
		/// range 10. The targets are -200, 100, 600 and 900, so a window at Left 905 is 5 away from
		/// 900 and gets RightOutside.
		/// </summary>
		private HorizontalDockingMode FindHorizontalDockingMode(Window window) {
		
			foreach (var mode in Enum.GetValues(typeof(HorizontalDockingMode)).Cast<HorizontalDockingMode>()) {
				
				if (this.IsInRange(mode, window)) {
					return mode;
				}
			}

			return HorizontalDockingMode.None;
		}

		/// <summary>
		/// None is skipped because its target is the window's own Left, which would always match.
		/// </summary>
		private bool IsInRange(HorizontalDockingMode mode, Window window) {
		
			if (mode == HorizontalDockingMode.None) {
				return false;
			}

			var position = this.GetDockingPosition(mode, window);

			return this.IsInRange(window.Left, position);
		}

		/// <summary>
		/// Outside modes put the window just beyond the main window's edge; Inside modes align the
		/// matching edges. Both use corrected widths. The default case covers None.
		/// </summary>
		private double GetDockingPosition(HorizontalDockingMode mode, Window window) {
		
			switch (mode) {

				case HorizontalDockingMode.LeftOutside:
					return this.mainWindow.Left - window.GetActualWidth();

				case HorizontalDockingMode.LeftInside:
					return this.mainWindow.Left;

				case HorizontalDockingMode.RightInside:
					return this.mainWindow.Left + this.mainWindow.GetActualWidth() - window.GetActualWidth();

				case HorizontalDockingMode.RightOutside:
					return this.mainWindow.Left + this.mainWindow.GetActualWidth();

				default:
					return window.Left;
			}
		}

		private void Dock(VerticalDockingMode mode, Window window) {

			if (!this.settings.IsDockingEnabled) {
				return;
			}

			window.Top = this.GetDockingPosition(mode, window);
		}

		/// <summary>
		/// Same scan as the horizontal search, comparing Top with the vertical targets.
		/// </summary>
		private VerticalDockingMode FindVerticalDockingMode(Window window) {
		
			foreach (var mode in Enum.GetValues(typeof(VerticalDockingMode)).Cast<VerticalDockingMode>()) {
				
				if (this.IsInRange(mode, window)) {
					return mode;
				}
			}

			return VerticalDockingMode.None;
		}

		/// <summary>
		/// None is skipped for the same reason as in the horizontal check.
		/// </summary>
		private bool IsInRange(VerticalDockingMode mode, Window window) {
		
			if (mode == VerticalDockingMode.None) {
				return false;
			}

			var position = this.GetDockingPosition(mode, window);

			return this.IsInRange(window.Top, position);
		}

		/// <summary>
		/// Example: main Top 50, main ActualHeight 607.5 (corrected 600), window ActualHeight 207.5
		/// (corrected 200). The targets are TopOutside -150, TopInside 50, BottomInside 450 and
		/// BottomOutside 650.
		/// </summary>
		private double GetDockingPosition(VerticalDockingMode mode, Window window) {
		
			switch (mode) {

				case VerticalDockingMode.TopOutside:
					return this.mainWindow.Top - window.GetActualHeight();

				case VerticalDockingMode.TopInside:
					return this.mainWindow.Top;

				case VerticalDockingMode.BottomInside:
					return this.mainWindow.Top + this.mainWindow.GetActualHeight() - window.GetActualHeight();

				case VerticalDockingMode.BottomOutside:
					return this.mainWindow.Top + this.mainWindow.GetActualHeight();

				default:
					return window.Top;
			}
		}

		/// <summary>
		/// Inclusive test: a range of 0 needs an exact match, and a negative range never matches.
		/// </summary>
		private bool IsInRange(double pos1, double pos2) {
			return Math.Abs(pos1 - pos2) <= this.settings.DockingRange;
		}

		/// <summary>
		/// Replaces each table with the dictionary parsed from its setting; a blank setting keeps
		/// the current table. The text must be in DataContractJsonSerializer's dictionary form, an
		/// array of Key/Value objects with enum values as numbers. Malformed JSON makes ReadObject
		/// throw out of Attach.
		/// </summary>
		private void DeserializeDocking() {
		
			var json = this.settings.HorizontalDocking;

			if (!string.IsNullOrWhiteSpace(json)) {
			
				var serializer = new DataContractJsonSerializer(this.horizontalDockingModes.GetType());
				var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
				this.horizontalDockingModes = (IDictionary<string, HorizontalDockingMode>)serializer.ReadObject(stream);
			}

			json = this.settings.VerticalDocking;

			if (!string.IsNullOrWhiteSpace(json)) {
			
				var serializer = new DataContractJsonSerializer(this.verticalDockingModes.GetType());
				var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
				this.verticalDockingModes = (IDictionary<string, VerticalDockingMode>)serializer.ReadObject(stream);
			}
		}

		/// <summary>
		/// Writes both tables into settings as UTF-8 JSON, keeping entries for titles that are no
		/// longer open. settings.Save is not called here.
		/// </summary>
		private void SerializeDocking() {
		
			var serializer = new DataContractJsonSerializer(this.horizontalDockingModes.GetType());

			using (var stream = new MemoryStream()) {
				
				serializer.WriteObject(stream, this.horizontalDockingModes);
				this.settings.HorizontalDocking = Encoding.UTF8.GetString(stream.ToArray());
			}

			serializer = new DataContractJsonSerializer(this.verticalDockingModes.GetType());

			using (var stream = new MemoryStream()) {
				
				serializer.WriteObject(stream, this.verticalDockingModes);
				this.settings.VerticalDocking = Encoding.UTF8.GetString(stream.ToArray()); }
		}
	}

	/// <summary>
	/// Subtracts 15 from ActualWidth and 7.5 from ActualHeight before every docking calculation, so
	/// targets sit that much closer than the raw sizes would put them.
	/// </summary>
	internal static class DimensionCorrector {

		public static double GetActualWidth(this Window window) {
			return window.ActualWidth - 15;
		}

		public static double GetActualHeight(this Window window) {
			return window.ActualHeight - 7.5;
		}
	}
}
