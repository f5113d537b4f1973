/*
 * Imports one vocabulary XML file as a two-level tree. Each cyclelisting element becomes a level-1
 * group and each cycle inside it a level-2 group, both named by their id attribute, and the
 * helper's cards are emitted inside the lesson group. Each card fires its started and complete
 * events back to back, with no blobs. The helper built here has no downloader, so its cards carry
 * no sound; a subclass may replace the helper.
 */
namespace DataExchange
{
    using Common;
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    public class LeoDictionarySource : CardDataSource
    {
        public LeoDictionarySource(IApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }
            this.application = application;
            
            // The de side becomes each card's answer and the en side its question.
            leoDictionaryHelper = new LeoDictionaryHelper("de", "en", null);
        }
        public override int GroupingDepth
        {
            get
            {
                return 2;       // Category : Lesson
            }
        }
        public override string FileExtension
        {
            get
            {
                return "xml";
            }
        }
        public override bool Import(string file)
        {
            // A package that cannot be read is refused before the sink is started.
            XDocument document;
            try
            {
                document = XDocument.Load(file);
            }
            catch (Exception e) when (e is IOException || e is XmlException)
            {
                return false;
            }
            FireStart();

            var categories = document.Root.Descendants("cyclelisting");
            foreach (XElement category in categories)
            {
                FireGroupStarted(1, (string)category.Attribute("id"));

                var lessons = category.Descendants("cycle");
                foreach (XElement lesson in lessons)
                {
                    FireGroupStarted(2, (string)lesson.Attribute("id"));

                    // The helper enumerates lazily, so any sound download for a card happens just
                    // before that card's events fire.
                    var vocs = leoDictionaryHelper.GetCardData(lesson);
                    foreach (CardDataEventArgs args in vocs)
                    {
                        FireCardDataStarted(args.Question, args.Answer, args.Sound);
                        FireCardDataComplete(args.Question, args.Answer, args.Sound);
                    }
                    // Each GroupComplete closes the innermost open group, so the lesson is closed
                    // before the next lesson starts and before the category closes.
                    FireGroupComplete();
                }
                FireGroupComplete();
            }

            FireEnd();
            return true;
        }

        protected IDownloader downloader;
        protected LeoDictionaryHelper leoDictionaryHelper;
    }
}
