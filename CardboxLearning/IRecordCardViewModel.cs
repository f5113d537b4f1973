/*
 * Declares a view model that holds one RecordCard at a time through Attach and Detach. It exposes
 * the card's question, answer, sound and multimedia, plus display forms of the question and
 * answer.
 */
using System.Data.Linq;
using Common;
using Database;
using GalaSoft.MvvmLight;

namespace CardboxLearning
{
    public interface IRecordCardViewModel
    {
        IMultimediaViewModel MultimediaViewModel { get; }

        string Answer { get; set; }
        string AnswerGui { get; }
        RecordCard Attach(RecordCard recordCard);
        RecordCard Detach(bool fire = true);
        bool IsHtmlContent { get; }
        string Question { get; set; }
        string QuestionGui { get; }
        bool ReverseMode { set; }
        Binary Sound { get; set; }

        void CleanDb();
        void ClearCache();
    }
}
