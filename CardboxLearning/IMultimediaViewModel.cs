/*
 * Declares a multimedia view model with read-only media state, a file-selection command, and
 * write-only size settings (Height, Width, UseDimensions) that callers push in.
 */
using System.Windows.Input;
using Common;

namespace CardboxLearning
{
    public interface IMultimediaViewModel
    {
        bool HasDimension { get; }
        double Height { set; }
        bool IsDragging { get; set; }
        bool IsMedia { get; }
        bool IsPlaying { get; }
        string MediaSource { get; }
        string MimeType { get; }
        string MultimediaFile { get; }
        MultimediaType MultimediaType { get; }
        ICommand SelectFile { get; }
        bool UseDimensions { set; }
        double Width { set; }
    }
}
