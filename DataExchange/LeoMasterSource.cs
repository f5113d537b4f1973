/*
 * Imports a master XML file that lists categories and their lessons; each lesson points to a
 * separate vocabulary file, resolved relative to the master file's folder. Categories become
 * level-1 groups and lessons level-2 groups, both named by their name attributes. Each lesson's
 * cards come from a helper built from the root's native and foreign attributes. The helper is
 * created anew on every Import with the downloader field, which is set only by a subclass; in that
 * case cards carry downloaded sound.
 */
namespace DataExchange
{
    using Common;
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    public class LeoMasterSource : CardDataSource
    {
        public LeoMasterSource(IApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }
            this.application = application;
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

            // The native side becomes each card's answer and the foreign side its question.
            string nativeLanguageId = (string)document.Root.Attribute("native");
            string foreignLanguageId = (string)document.Root.Attribute("foreign");
            leoDictionaryHelper = new LeoDictionaryHelper(nativeLanguageId, foreignLanguageId, downloader);

            var categories = document.Root.Descendants("category");
            foreach (XElement category in categories)
            {
                FireGroupStarted(1, (string)category.Attribute("name"));

                var vocables = category.Descendants("lesson");
                foreach (XElement vocable  in vocables)
            {
                    FireGroupStarted(2, (string)vocable.Attribute("name"));
                    string xmlFile = (string)vocable.Attribute("vocabulary");
                    // The vocabulary file is loaded right at this call, outside the guarded master
                    // load, while its cards are read lazily in the loop below.
                    string path = Path.Combine(Path.GetDirectoryName(file), xmlFile);
                    var vocs = leoDictionaryHelper.GetCardData(path);
                    foreach (CardDataEventArgs args in vocs)
                    {
                        FireCardDataStarted(args.Question, args.Answer, args.Sound);
                        FireCardDataComplete(args.Question, args.Answer, args.Sound);
                    }
                    FireGroupComplete();
                }
                // Closes the category after all its lessons have been closed.
                FireGroupComplete();
            }

            FireEnd();
            return true;
        }

        protected IDownloader downloader;
        protected LeoDictionaryHelper leoDictionaryHelper;
    }
}
