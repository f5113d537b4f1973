/*
 * Presents one attached RecordCard to the views. It renders HTML answers for display and turns
 * editor output back into stored HTML with linked database blobs. Attach and Detach swap the card,
 * subscribe to its change events and re-raise property notifications. Reading Answer passes stored
 * HTML through ToRenderer, using a cache keyed by the stored text. Writing Answer passes editor
 * HTML through FromEditor, which saves new local media files as Blob rows. Dropping a string on an
 * HTML card appends it through the Answer setter, and CleanDb deletes links and blobs that are no
 * longer referenced.
 */
using Common;
using Database;
using GalaSoft.MvvmLight.CommandWpf;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TinyMceControlBase;

namespace CardboxLearning
{
    public class RecordCardViewModel : NotifyPropertyChanged, IRecordCardViewModel, IDropTarget
    {
        #region Fields

        private ICommand _GoBack;

        private RecordCard recordCard;
        private bool reverseMode;

        /// <summary>
        /// Maps a stored HTML answer to its rendered form. The Answer setter drops the entry for
        /// the answer it replaces, and ClearCache drops all entries; entries rendered with earlier
        /// settings remain until one of these runs.
        /// </summary>
        private Cache<string, string> answers = new Cache<string, string>();

        private IMultimediaViewModel multimediaViewModel;
        private ISettings settings;

        #endregion

        #region Construction

        public RecordCardViewModel(IMultimediaViewModel multimediaViewModel, ISettings settings)
        {
            if (multimediaViewModel == null)
            {
                throw new ArgumentNullException(nameof(multimediaViewModel));
            }
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }
            this.multimediaViewModel = multimediaViewModel;
            this.settings = settings;
        }
        #endregion

        #region Interface IRecordCardViewModel
        /// <summary>
        /// Detaches the current card without notifying, subscribes to the new one, then raises
        /// every card property. IsHtmlContent is raised only when the HTML kind differs, e.g. plain
        /// to HTML. Returns the previous card, which is null on the first call.
        /// </summary>
        public RecordCard Attach(RecordCard recordCard)
        {
            var oldRecordCard = this.Detach(false);
            // Attach
            this.recordCard = recordCard;
            Connect(true);
            // Update IsHtmlContent only on relevant changes
            this.FirePropertyChanged(!oldRecordCard.IsHtmlContent().Equals(recordCard.IsHtmlContent()));
            return oldRecordCard;
        }

        /// <summary>
        /// Unsubscribes before clearing the field, because Connect reads this.recordCard. With no
        /// card, IsHtmlContent becomes false, so that notification fires only when the old card was
        /// HTML.
        /// </summary>
        public RecordCard Detach(bool fire = true)
        {
            Connect(false);
            var oldRecordCard = this.recordCard;
            this.recordCard = null;
            if (fire)
            {
                FirePropertyChanged(oldRecordCard.IsHtmlContent());
            }
            return oldRecordCard;
        }

        /// <summary>
        /// Without a card, reads give an empty string and writes are ignored; Sound below behaves
        /// the same way but returns null.
        /// </summary>
        public string Question
        {
            get
            {
                if (recordCard == null)
                {
                    return "";
                }
                return recordCard.Question;
            }
            set
            {
                if (recordCard == null)
                {
                    return;
                }
                recordCard.Question = value;
            }
        }

        public string Answer
        {
            get
            {
                Logger.Debug("Request for Answer in RecordCardViewModel");
                if (recordCard == null)
                {
                    return "";
                }

                // Not HTML?
                if (!IsHtmlContent)
                {
                    // Return Answer of SQL
                    return recordCard.Answer;
                }

                // The lock serializes cache use between this getter and the setter, so a read
                // cannot render an answer the setter is replacing.
                lock (this)
                {
                    // Else: return Renderer of Answer of SQL
                    return answers.Get(recordCard.Answer, ToRenderer);
                }
            }
            set
            {
                if (recordCard == null)
                {
                    return;
                }

                // Captured before the write, because storing a new answer can switch the card
                // between plain and HTML. For example, a plain value that starts with "<!DOCTYPE"
                // and contains "</html>" makes IsHtmlContent true.
                var wasHtmlContent = IsHtmlContent;
                // Not HTML?
                if (!IsHtmlContent)
                {
                    recordCard.Answer = value;
                }
                else
                {
                    // Set Answer
                    lock (this)
                    {
                        // Editor
                        // First clear cached Answer
                        answers.Invalidate(recordCard.Answer);
                        // Then store transformed Editor Content in SQL
                        recordCard.Answer = FromEditor(value);
                    }
                }
                // Another kind of answer is shown by the other view.
                if (IsHtmlContent != wasHtmlContent)
                {
                    OnPropertyChanged(nameof(IsHtmlContent));
                }
            }
        }

        public System.Data.Linq.Binary Sound
        {
            get
            {
                if (recordCard == null)
                {
                    return null;
                }

                return recordCard.Sound;
            }
            set
            {
                if (recordCard == null)
                {
                    return;
                }

                recordCard.Sound = value;
            }
        }

        public IMultimediaViewModel MultimediaViewModel
        {
            get
            {
                return multimediaViewModel;
            }
        }

        /// <summary>
        /// Can be assigned by the view, but nothing shown here reads it.
        /// </summary>
        public string ControlTag
        {
            private get; set;
        }

        /// <summary>
        /// HTML cards are never reversed, so reverse mode only swaps plain-text questions and
        /// answers.
        /// </summary>
        public bool ReverseMode
        {
            private get => !IsHtmlContent && reverseMode;
            set => reverseMode = value;
        }

        public string QuestionGui
        {
            get
            {
                return ReverseMode ? Answer : Question;
            }
        }

        public string AnswerGui
        {
            get
            {
                return ReverseMode ? Question : Answer;
            }
        }
        #endregion

        #region RecordCardViewModel specific

        /// <summary>
        /// False when no card is attached, because the extension method treats a null card as plain
        /// text.
        /// </summary>
        public bool IsHtmlContent => recordCard.IsHtmlContent();

        public ICommand GoBack
        {
            get
            {
                if (_GoBack == null)
                {
                    // Created once on first access. The command parameter is the editor control
                    // whose GoBack is called.
                    _GoBack = new RelayCommand<TinyMceControlBase.TinyMceControlBase>((control) =>
                    {
                        control.GoBack();
                    });

                }
                return _GoBack;
            }
        }

        /// <summary>
        /// Drags that do not match leave dropInfo unchanged, so the drop is not offered.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            Logger.Debug(() => $"Visual Target is {dropInfo.VisualTarget.ToString()}");
            Logger.Debug(() => $"Visual Target Item is {(dropInfo.VisualTargetItem != null ? dropInfo.VisualTargetItem.ToString() : "EMPTY")}");

            // Only string payloads dropped on a RecordCardControl with an HTML answer are accepted,
            // as a link.
            if (dropInfo.Data is string && dropInfo.VisualTarget is RecordCardControl && IsHtmlContent)
            {
                dropInfo.Effects = DragDropEffects.Link;
                dropInfo.DropTargetAdorner = RecordCardAdorner.Highlight;
                dropInfo.DestinationText = "Drop to append content";
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            var file = dropInfo.Data as string;

            // Reads the rendered answer, appends the dropped string, and writes it back through
            // the setter. FromEditor then rewrites the references and stores the result. No type
            // check happens here; DragOver accepts only string data.
            Answer = Modify(Answer, file);

            Logger.Info($"Drag Source dropped onto target.");
        }
        /// <summary>
        /// Runs in two passes with a submit after each, so the blob query sees the deleted links. A
        /// link is removed when its card's answer has no multimedia references at all. The links
        /// are loaded with ToList first because the filter calls a C# extension method. A blob is
        /// then removed once no link points to it.
        /// </summary>
        public void CleanDb()
        {
            DatabaseDataContext db = RecordCard.DataContext;

            // Delete unused RecordCardBlobLinks
            IEnumerable<RecordCardBlobLink> unused = db.RecordCardBlobLink.ToList().Where(lnk => !lnk.RecordCard.GetMultimediaReferences().Any());
            db.RecordCardBlobLink.DeleteAllOnSubmit(unused);
            db.SubmitChanges();

            // Delete unused Blobs
            List<Blob> notUsedByRecordCardBlobLink = db.Blob.Where(b => !b.RecordCardBlobLink.Any()).ToList();
            db.Blob.DeleteAllOnSubmit(notUsedByRecordCardBlobLink);
            db.SubmitChanges();
        }

        public void ClearCache()
        {
            answers.InvalidateAll();
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Adds or removes the forwarding handler on the attached card; does nothing when no card
        /// is attached.
        /// </summary>
        private void Connect(bool connect)
        {
            var notificationServer = this.recordCard;
            if (notificationServer == null)
            {
                return;
            }

            if (connect)
            {
                notificationServer.PropertyChanged += notificationServer_PropertyChanged;
            }
            else
            {
                notificationServer.PropertyChanged -= notificationServer_PropertyChanged;
            }
        }

        /// <summary>
        /// Re-raises each card property name on this view model, except the selection flag.
        /// </summary>
        private void notificationServer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignore selection
            if (e.PropertyName == "IsSelected")
            {
                return;
            }

            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Raises notifications for all properties that depend on the card, including the reversed
        /// Gui variants.
        /// </summary>
        private void FirePropertyChanged(bool isHtmlContentChanged = true)
        {
            if (isHtmlContentChanged)
            {
                OnPropertyChanged(nameof(IsHtmlContent));
            }
            OnPropertyChanged(nameof(Question));
            OnPropertyChanged(nameof(QuestionGui));
            OnPropertyChanged(nameof(Answer));
            OnPropertyChanged(nameof(AnswerGui));
            OnPropertyChanged(nameof(Sound));
        }

        /// <summary>
        /// Builds display HTML from stored HTML. It removes scripts, inserts the MathJax script and
        /// options when configured, and replaces stylesheets with the configured content CSS. Each
        /// multimedia reference is then pointed at a temp file.
        /// </summary>
        private string ToRenderer(string htmlAnswer)
        {
            var helper = new HtmlHelper();

            helper.Load(htmlAnswer);

            // Clean up
            helper.StripScripts();

            // Insert CDN
            if (settings.MathJax != MathJax.None)
            {
                helper.InsertCdn(MathJaxUrl);
            }

            if (!string.IsNullOrWhiteSpace(settings.MathjaxOptions))
            {
                helper.InsertMathjaxOptions(settings.MathjaxOptions);
            }

            // Clean up all default CSS definitions
            helper.StripStylesheet();
            // Insert own default CSS definitions
            if (!string.IsNullOrEmpty(settings.ContentCss))
            {
                helper.InsertStylesheet(settings.ContentCss);
            }

            // Update references
            foreach (var multimedia in helper.MultimediaReferences)
            {
                // Get Blob of relevant RecordCardBlobLink

                RecordCardBlobLink lnk = recordCard.RecordCardBlobLinks
                                                    .Where(bl => bl.Reference == multimedia)
                                                    .FirstOrDefault();

                if (lnk == null)
                {
                    continue;
                }

                Blob blob = lnk.Blob;

                if (blob == null)
                {
                    continue;
                }

                Stream stream = null;
                // Blob content is read from the database only when the virtual file system is off.
                // Result blocks until the read finishes; otherwise GetTempFile receives a null
                // stream.
                if (!TempFileHelper.Default.UseDokanFs)
                {
                    Task<Stream> task = RecordCard.DataContext.GetStream("Blobs", "Content", blob.Id);
                    stream = task.Result;
                }

                var result = TempFileHelper.Default.GetTempFile(blob.Extension, stream, blob.Id);

                helper.Src = result;

                if (!string.IsNullOrEmpty(blob.Type))
                {
                    helper.Type = blob.Type;
                }
            }

            return helper.ToString();
        }

        /// <summary>
        /// Reverses the renderer's additions by stripping scripts and stylesheets, then normalizes
        /// media sources before the HTML is stored. Any exception is logged and swallowed, and
        /// whatever the helper holds at that point is still returned.
        /// </summary>
        private string FromEditor(string htmlAnswer)

        {
            var helper = new HtmlHelper();

            helper.Load(htmlAnswer);

            // Cleanup
            helper.StripScripts();
            helper.StripStylesheet();

            // Update references

            try
            {
                foreach (var file in helper.RelativeMultimediaFiles)
                {
                    var cwd = @"file:///" + DocumentFolder.Replace(" ", "%20").Replace("\\", "/");

                    helper.Src = file.Replace(cwd, "");
                }

                foreach (var file in helper.TempMultimediaFiles)
                {
                    // Temp-file sources shown by the renderer are set back to their stored
                    // reference name.
                    helper.Src = helper.Reference;
                }

                // Checked before the loop; it decides whether the virtual file system needs a
                // refresh afterwards.
                var anyNewFiles = helper.LocalMultimediaFiles.Any();
                // Each local file becomes a new Blob with its MIME type and a link under a free
                // reference name. Both the source and the reference are then set to that name.
                foreach (var file in helper.LocalMultimediaFiles)
                {
                    var type = Common.MimeTypes.GetContentType(file);
                    Blob blob = RecordCard.DataContext.InsertBlob(file, type);
                    var reference = helper.FreeReference;
                    RecordCard.DataContext.InsertBlobLink(recordCard, blob, reference);

                    // Needed to materialize Id
                    RecordCard.DataContext.Refresh(RefreshMode.KeepChanges, blob);

                    helper.Src = reference;
                    helper.Reference = reference;
                }
                RefreshDokanFs(anyNewFiles);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception in RecordCardViewModel.FromEditor", ex);
            }

            return helper.ToString();
        }

        /// <summary>
        /// Refreshes only when blobs were added and settings enable the virtual file system.
        /// </summary>
        private void RefreshDokanFs(bool anyNewFiles)
        {
            if (anyNewFiles && settings.UseDokanFs)
            {
                BlobFileSystem.Refresh();
            }
        }

        /// <summary>
        /// Parses the answer, appends the multimedia string, and serializes it again.
        /// </summary>
        private string Modify(string htmlAnswer, string multimedia)
        {
            var helper = new HtmlHelper();

            helper.Load(htmlAnswer);

            helper.AppendMultimedia(multimedia);

            return helper.ToString();
        }

        /// <summary>
        /// Local gives the bundled relative path and CDN gives the configured address. Any other
        /// value gives an empty string, but ToRenderer reads this only when MathJax is not None.
        /// </summary>
        private string MathJaxUrl
        {
            get
            {
                switch (settings.MathJax)
                {
                    case MathJax.Local:
                        return LocalMathJaxUrl;
                    case MathJax.CDN:
                        return CdnMathJaxUrl;
                    default:
                        return "";
                }
            }
        }

        private string LocalMathJaxUrl
        {
            get
            {
                return @"MathJax/MathJax.js?config=default";
            }
        }

        /// <summary>
        /// Used by FromEditor to strip the file-URL prefix of the application folder from media
        /// sources.
        /// </summary>
        private string DocumentFolder => AppDomain.CurrentDomain.BaseDirectory;

        private string CdnMathJaxUrl
        {
            get
            {
                return settings.MathjaxCdn;
            }
        }
        #endregion
    }
}
