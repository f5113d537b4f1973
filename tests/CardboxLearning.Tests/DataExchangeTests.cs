/*
 * Tests for the import and export pipeline. DataExchanger.Copy takes the sink file first and the
 * source file second, reads the source and passes its groups and cards to the sink. CSV rows hold
 * three group columns, then question, answer, a sound path and blob paths. The placeholders
 * {semi}, {newline} and {brace} stand for ";", a line break and "{". Exported media are copied
 * into a folder named after the output file and numbered from 0001. A failed import must leave the
 * sink unchanged and raise no Start event. The Leo sources read vocabulary XML, and the master
 * source also fetches pronunciations through an IDownloader.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Castle.Core.Logging;
using DataExchange;
using Xunit;

namespace CardboxLearning.Tests
{
    public class DataExchangeTests
    {
        /// <summary>
        /// Creates a provider through the factory with no dependencies; the Leo sources are created
        /// with a named dependency instead.
        /// </summary>
        private static T Csv<T>() where T : CardData => CardDataFactory.Create<T>();

        private static string[] Lines(string file) => File.ReadAllLines(file, Encoding.UTF8);

        [Fact]
        public void CsvRoundTripKeepsGroupsTextSoundAndBlobs()
        {
            using (var folder = new TempFolder())
            {
                Directory.CreateDirectory(folder.File("media"));
                File.WriteAllBytes(folder.File("media/sound.mp3"), new byte[] { 1, 2, 3 });
                File.WriteAllBytes(folder.File("media/picture-#1.png"), new byte[] { 9, 8 });
                File.WriteAllLines(folder.File("in.csv"), new[]
                {
                    ";;;Q0;A0",
                    "Animals;Mammals;Cats;Q{semi}1;line1{newline}line2 {brace}x};media/sound.mp3;media/picture-#1.png",
                    ";;;Q2;A2",
                    "Plants;;;Q3;A3",
                }, Encoding.UTF8);

                // An empty group column keeps the previous row's group, so Q2 stays under
                // Animals/Mammals/Cats and "Plants" opens a new top-level group. A row with no
                // sound is written with an empty trailing column.
                new DataExchanger(Csv<CsvSink>(), Csv<CsvSource>()).Copy(folder.File("out.csv"), folder.File("in.csv"));

                Assert.Equal(new[]
                {
                    ";;;Q0;A0;",
                    "Animals;Mammals;Cats;Q{semi}1;line1{newline}line2 {brace}x};out" + Path.DirectorySeparatorChar + "file-0001.mp3;out" + Path.DirectorySeparatorChar + "blob-0001-#1.png",
                    ";;;Q2;A2;",
                    "Plants;;;Q3;A3;",
                }, Lines(folder.File("out.csv")));
                // Media are copied, not linked. The sound becomes file-0001.mp3, and the blob
                // becomes blob-0001-#1.png, which keeps its "#1" reference in the name.
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(folder.File("out/file-0001.mp3")));
                Assert.Equal(new byte[] { 9, 8 }, File.ReadAllBytes(folder.File("out/blob-0001-#1.png")));

                // ...and back: the exported file imports to the same export again.
                new DataExchanger(Csv<CsvSink>(), Csv<CsvSource>()).Copy(folder.File("again.csv"), folder.File("out.csv"));
                // The second export writes into "again", so only the folder prefix of the media
                // paths may differ.
                Assert.Equal(Lines(folder.File("out.csv")).Select(l => l.Replace("out" + Path.DirectorySeparatorChar, "again" + Path.DirectorySeparatorChar)), Lines(folder.File("again.csv")));
            }
        }

        [Fact]
        public void CsvSourceRaisesTheDecodedCardsInTheirGroups()
        {
            using (var folder = new TempFolder())
            {
                // The second row's sound leads out of the CSV's folder; the card event below
                // reports no sound for it.
                File.WriteAllLines(folder.File("in.csv"), new[] { "A;B;;Q{semi}1;x{newline}y{brace}", "C;;;Q2;A2;../outside.mp3" });
                var source = Csv<CsvSource>();
                var events = new StringBuilder();
                source.GroupStarted += (s, e) => events.Append("<" + e.Level + e.Name);
                source.GroupComplete += (s, e) => events.Append(">");
                source.CardDataStarted += (s, e) => events.Append("[" + e.Question + "|" + e.Answer + "|" + (e.Sound == null ? "-" : "s") + "]");

                Assert.True(source.Import(folder.File("in.csv")));

                Assert.Equal(2, source.GroupingDepth);
                // Levels start at 1, and an empty third column opens no third level. Both open
                // groups close before C starts. Placeholders arrive decoded: "Q{semi}1" becomes
                // "Q;1" and the answer becomes "x", CRLF, "y{".
                Assert.Equal("<1A<2B[Q;1|x\r\ny{|-]>><1C[Q2|A2|-]>", events.ToString());
            }
        }

        [Fact]
        public void CsvSourceGroupingDepthIsTheDeepestGroupColumn()
        {
            using (var folder = new TempFolder())
            {
                // The depth comes from the last non-empty group column of any row: ";;C" gives 3
                // even though its first two columns are empty. Empty columns after the answer add
                // nothing.
                File.WriteAllLines(folder.File("in.csv"), new[] { "A;;;Q;A", ";;C;Q;A", ";;;Q;A;;;;" });
                var source = Csv<CsvSource>();
                source.Import(folder.File("in.csv"));
                Assert.Equal(3, source.GroupingDepth);
            }
        }

        /// <summary>
        /// cyclelisting and cycle supply the two group levels, and each side's lang picks question
        /// or answer. Text in &lt;i&gt; becomes "(luggage)". The pron url is only fetched when a
        /// downloader is present.
        /// </summary>
        private const string LeoLesson =
            "<vocabulary><cyclelisting id='Travel'><cycle id='Airport'>" +
            "<vocable><side lang='en'><repr>to check in<i>luggage</i></repr><pron url='abc'/></side><side lang='de'><repr>einchecken</repr></side></vocable>" +
            "<vocable><side lang='en'><repr>flight</repr></side><side lang='de'><repr>der Flug</repr></side></vocable>" +
            "</cycle></cyclelisting></vocabulary>";

        [Fact]
        public void LeoDictionaryImportsCategoriesLessonsAndVocables()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("leo.xml"), LeoLesson);

                // With these helper arguments the English side becomes the question and the German
                // side the answer. With a null third argument, no sound column is filled.
                new DataExchanger(Csv<CsvSink>(), CardDataFactory.Create<LeoDictionarySource>("leoDictionaryHelper", new LeoDictionaryHelper("de", "en", null))).Copy(folder.File("out.csv"), folder.File("leo.xml"));

                Assert.Equal(new[] { "Travel;Airport;;to check in (luggage);einchecken;", ";;;flight;der Flug;" }, Lines(folder.File("out.csv")));
            }
        }

        [Fact]
        public void LeoMasterImportsEachLessonFromItsVocabularyFile()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("lesson1.xml"), LeoLesson);
                File.WriteAllText(folder.File("master.xml"),
                    "<master native='de' foreign='en'><category name='English'><lesson name='One' vocabulary='lesson1.xml'/></category></master>");

                // The master file names the category and the lesson itself, so its names replace
                // the cycle ids from the vocabulary file. The vocabulary file is found relative to
                // the master file.
                var source = CardDataFactory.Create<DownloadingLeoMasterSource>("downloader", new FixedDownloader());
                new DataExchanger(Csv<CsvSink>(), source).Copy(folder.File("out.csv"), folder.File("master.xml"));

                // The pron id "abc" is downloaded through FixedDownloader and stored as
                // out/file-0001.mp3; the second vocable has no pron, so it gets no sound.
                Assert.Equal(new[] { "English;One;;to check in (luggage);einchecken;out" + Path.DirectorySeparatorChar + "file-0001.mp3", ";;;flight;der Flug;" }, Lines(folder.File("out.csv")));
                Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(folder.File("out/file-0001.mp3")));
            }
        }

        [Fact]
        public void ARefusedFileCopiesNothingAndTheSinkStartsCleanNextTime()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("broken.xml"), "<vocabulary><cyclelisting>");
                File.WriteAllLines(folder.File("in.csv"), new[] { "A;;;Q;A" });
                // One sink is reused across all four copies, so the last copy shows that no
                // refused attempt left rows behind.
                var sink = Csv<CsvSink>();
                var started = 0;
                var dictionary = CardDataFactory.Create<LeoDictionarySource>("leoDictionaryHelper", new LeoDictionaryHelper("de", "en", null));
                var master = Csv<LeoMasterSource>();
                var csv = Csv<CsvSource>();
                dictionary.Start += (s, e) => started++;
                master.Start += (s, e) => started++;
                csv.Start += (s, e) => started++;

                Assert.False(new DataExchanger(sink, dictionary).Copy(folder.File("out.csv"), folder.File("broken.xml")));
                Assert.False(new DataExchanger(sink, master).Copy(folder.File("out.csv"), folder.File("missing.xml")));
                Assert.False(new DataExchanger(sink, csv).Copy(folder.File("out.csv"), folder.File("missing.csv")));
                // Broken XML and missing files make Copy return false before any source raises
                // Start.
                Assert.Equal(0, started);

                Assert.True(new DataExchanger(sink, csv).Copy(folder.File("out.csv"), folder.File("in.csv")));
                Assert.Equal(new[] { "A;;;Q;A;" }, Lines(folder.File("out.csv")));
            }
        }

        private class FixedDownloader : IDownloader
        {
            /// <summary>
            /// Only the id "abc" is known; any other id throws, so an unexpected download would
            /// fail the test.
            /// </summary>
            public byte[] DownloadData(string fileId) => fileId == "abc" ? new byte[] { 7 } : throw new InvalidOperationException();
        }

        [Fact]
        public void NullSinkLogsTheImportAndDetaches()
        {
            using (var folder = new TempFolder())
            using (var log = new MemoryStream())
            {
                File.WriteAllLines(folder.File("in.csv"), new[] { "A;;;Q;A" });
                var sink = Csv<NullSink>();
                sink.Logger = new StreamLogger("null", log);
                var source = Csv<CsvSource>();

                // No sink file is passed, since NullSink reports that it needs none; everything
                // the sink receives goes to the log.
                new DataExchanger(sink, source).Copy(null, folder.File("in.csv"));

                var text = Encoding.UTF8.GetString(log.ToArray());
                Assert.Contains("Group started at level 1 : A", text);
                Assert.Contains("NullSink Import complete.", text);
                Assert.False(sink.IsFileNameRequired);
            }
        }

        [Fact]
        public void OptionsNameTheirChoicesByTypeAndValue()
        {
            var option = new ExportModeOption(null);
            Assert.Equal("ExportModeOption", option.Name);
            Assert.Equal(new[] { "ExportMode-Copy", "ExportMode-Update", "ExportMode-Add", "ExportMode-Merge" }, option.ValueIds);
            // Options name themselves after their type, and their choices as "<enum>-<value>". A
            // CategoryOption built with null offers no choices.
            Assert.Empty(new CategoryOption(null).ValueIds);
            Assert.Equal("CsvSink-Type (*.csv)|*.csv", Csv<CsvSink>().FileType);
        }
    }
}
