using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Castle.DynamicProxy;
using Common;
using Database;
using GalaSoft.MvvmLight.CommandWpf;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;

namespace CardboxLearning {
    /// <summary>
    /// Holds one media slot for the text side (index 0) and one for the answer side (index 1), and
    /// serves as a drag source for the current slot.
    /// </summary>
    public class MultimediaViewModel : NotifyPropertyChanged, IDragSource, IMultimediaViewModel {
		IDatabaseDataContext dataContext = null;
		string[] multimediaFile = null;
		MultimediaType[] multimediaType = null;
		bool pulse = false;
		bool isPlaying = true;

		double height;
		double width;

		bool isDragging = false;
		DragFeedback dragFeedback;

		public MultimediaViewModel(IDatabaseDataContext dataContext) {
			if (dataContext == null) {
				throw new ArgumentNullException("dataContext");
			}
			this.dataContext = dataContext;

			Gnostice.Documents.Framework.ActivateLicense("YOUR-LICENSE-KEY");

			// Two slots each, indexed by Mode.
			multimediaFile = new string[2];
			multimediaType = new MultimediaType[2];
			dragFeedback = new DragFeedback();
		}

		/// <summary>
		/// Gets or sets a value whether we operate with text or answer
		/// </summary>
		private int mode = -1;

		public IDatabaseDataContext DatabaseDataContext {
			get {
				return dataContext;
			}
		}

		/// <summary>
		/// Selects the slot, 0 or 1; while it is still -1, MultimediaFile and MultimediaType throw
		/// IndexOutOfRangeException.
		/// </summary>
		public int Mode {
			private get {
				return mode;
			}

			set {
				if (value != mode) {
					mode = value;
					// FireEvents raises notifications only for slot 0 and its derived properties,
					// not for slot 1.
					FireEvents();
				}
			}
		}

		/// <summary>
		/// Return the file related to text or answer
		/// </summary>
		public string MultimediaFile {
			get {
				return multimediaFile[Mode];
			}
		}

		/// <summary>
		/// Return the type related to text or answer
		/// </summary>
		public MultimediaType MultimediaType {
			get {
				return multimediaType[Mode];
			}
		}

		#region Properties

		/// <summary>
		/// Every setter raises change events only when the value actually changes.
		/// </summary>
		public string MultimediaFile0 {
			get {
				return multimediaFile[0];
			}

			set {
				if (value != multimediaFile[0]) {
					multimediaFile[0] = value;
					FireEvents();
				}
			}
		}

		public MultimediaType MultimediaType0 {
			get {
				return multimediaType[0];
			}

			set {
				if (value != multimediaType[0]) {
					multimediaType[0] = value;
					FireEvents();
				}
			}
		}

		public string MultimediaFile1 {
			get {
				return multimediaFile[1];
			}

			set {
				if (value != multimediaFile[1]) {
					multimediaFile[1] = value;
					FireEvents();
				}
			}
		}

		public MultimediaType MultimediaType1 {
			get {
				return multimediaType[1];
			}

			set {
				if (value != multimediaType[1]) {
					multimediaType[1] = value;
					FireEvents();
				}
			}
		}

		public string MimeType {
			get {
				// The MIME type comes from the slot that Mode selects, like the dragged file.
				return MimeTypes.GetContentType(MultimediaFile);
			}
		}

		/// <summary>
		/// Return string indicating current media file in MultimediaFile0. That depends on current multimedia mode displayed at CardSide0Control.
		/// </summary>
		public string MediaSource {
			get {
				// Destroy media control for resume to pulse image icon
				if (IsMedia && !pulse) {
					return MultimediaFile0;
				} else {
					return "";
				}
			}
		}

		/// <summary>
		/// Return bool indicating, whether action is set to img, audio or video
		/// </summary>
		public bool IsMedia {
			get {
				// Only mode 0 can count as media.
				return Mode == 0 && CheckFile(MultimediaFile0, MultimediaType0);
			}
		}

		public bool HasDimension {
			get {
				return IsMedia && ElementRepository.Instance[MultimediaType0].HasDimension;
			}
		}

		public bool UseDimensions {
			private get;
			set;
		}

		public double Height {
			private get {
				return height;
			}

			set {
				// Zero and negative sizes are ignored, so the last positive value is kept.
				if (value > 0) {
					height = value;
				}
			}
		}

		public double Width {
			private get {
				return width;
			}

			set {
				if (value > 0) {
					width = value;
				}
			}
		}

		public bool IsPlaying {
			get {
				return isPlaying;
			}

			private set {
				if (value != isPlaying) {
					isPlaying = value;
					OnPropertyChanged("IsPlaying");
				}
			}
		}
		#endregion

		#region IDragSource

		public bool IsDragging {
			get {
				return isDragging;
			}

			set {
				if (value != isDragging) {
					isDragging = value;
					OnPropertyChanged("IsDragging");
				}
			}
		}

		public bool CanStartDrag(IDragInfo dragInfo) {
			// Dragging is only offered when the current slot's file exists on disk.
			if (dragInfo.SourceItem is MultimediaViewModel && File.Exists(MultimediaFile)) {
				Logger.Info(() => string.Format("Drag of {0} enabled.", MultimediaType));
				return true;
			}

			return false;
		}

		public void StartDrag(IDragInfo dragInfo) {
			dragInfo.Data = BuildMediaElement();
			// A Link effect tells the drop target to reference the media rather than copy it.
			dragInfo.Effects = DragDropEffects.Link;

			PulseMedia();
			IsDragging = true;

			Logger.Info(() => string.Format("Drag of {0} initiated.", MultimediaType));
		}

		public void DragCancelled() {
			IsDragging = false;

			Logger.Info(() => string.Format("Drag was canceled."));
		}

		public void Dropped(IDropInfo dropInfo) {
			IsDragging = false;

			Logger.Info(() => string.Format("Drag Source was dropped."));
		}

		/// <summary>
		/// Returning true marks the exception as handled after the drag state has been reset.
		/// </summary>
		public bool TryCatchOccurredException(Exception exception) {
			IsDragging = false;

			Logger.Error("Exception during Drag&Drop", exception);
			return true;
		}

		#endregion

		ICommand _SelectFile;
		public ICommand SelectFile {
			get {
				if (_SelectFile == null) {
					_SelectFile = new RelayCommand(() => {
						OpenFileDialog dialog = new OpenFileDialog();
						dialog.CheckFileExists = true;
						dialog.CheckPathExists = true;
						// The dialog opens in the user folder that matches slot 0's media type.
						dialog.InitialDirectory = SpecialFolder;
						if (dialog.ShowDialog() == true) {
							MultimediaFile0 = dialog.FileName;
						}
					});
				}
				return _SelectFile;
			}
		}

		/// <summary>
		/// Provide user specific path for stored multimedia input.
		/// </summary>
		private string SpecialFolder {
			get {
				Environment.SpecialFolder folder = Environment.SpecialFolder.Personal;

				switch (MultimediaType0) {
					case MultimediaType.Audio:
						folder = Environment.SpecialFolder.MyMusic;
						break;
					case MultimediaType.Image:
						folder = Environment.SpecialFolder.MyPictures;
						break;
					case MultimediaType.Video:
						folder = Environment.SpecialFolder.MyVideos;
						break;
					default:
						folder = Environment.SpecialFolder.Personal;
						break;
				}

				return Environment.GetFolderPath(folder);
			}
		}

		/// <summary>
		/// Check if file of given type or unknown type, but one of permitted types.
		/// </summary>
		/// <param name="file">In quotes enclosed multimedia file path.</param>
		/// <param name="type">Enum MultimediaType with current multimedia type at current multimedia mode.</param>
		/// <returns>Bool indicating if file of type or unkown type.</returns>
		private bool CheckFile(string file, MultimediaType type) {
			return ElementRepository.Instance.IsOneOf(file, type);
		}

		private void PulseMedia() {
		}

		private string BuildMediaElement() {
			// The repository entry for the type is shared, so it is reset before it is filled in
			// and serialised.
			ElementInfo elementInfo = ElementRepository.Instance[MultimediaType];
			elementInfo.Reset();
			elementInfo.Source = MultimediaFile;
			elementInfo.Type = MimeType;
			// Width and height are written only when UseDimensions is set.
			if (UseDimensions) {
				elementInfo.Height = Height;
				elementInfo.Width = Width;
			}
			return elementInfo.ToString();
		}

		private void FireEvents() {
			OnPropertyChanged("MultimediaFile0");
			OnPropertyChanged("MultimediaType0");

			OnPropertyChanged("MediaSource");
			OnPropertyChanged("IsMedia");
			OnPropertyChanged("HasDimension");
		}
	}
}
