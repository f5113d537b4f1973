/*
 * Tests for DataExchangeViewModel and BlobFileSystem. A fixed list of providers stands in for both
 * factories, and the dialog reads its selections by index into those lists.
 */
using Common;
using DataExchange;
using Xunit;

namespace CardboxLearning.Tests
{
    public class DialogTests
    {
        private class Providers : IDataExchangeFactory, IDynamicWindowFactory
        {
            /// <summary>
            /// Sinks in order: 0 CSV, 1 SQL database, 2 the open database updated in place.
            /// Sources: 0 CSV, 1 the open database.
            /// </summary>
            public ICardDataSink[] CardDataSinks { get; } =
            {
                CardDataFactory.Create<CsvSink>(),
                CardDataFactory.Create<SqlDatabaseSink>(),
                CardDataFactory.Create<OpenUpdatingSqlDatabaseSink>(),
            };

            public ICardDataSource[] CardDataSources { get; } =
            {
                CardDataFactory.Create<CsvSource>(),
                CardDataFactory.Create<OpenSqlDatabaseSource>(),
            };

            /// <summary>
            /// No test opens a window, so every name resolves to null.
            /// </summary>
            public IDynamicWindow GetWindow(string name) => null;
        }

        [Fact]
        public void DataExchangeTellsWhichLearnPackageToOpenAfterACopy()
        {
            var providers = new Providers();
            var dialog = new DataExchangeViewModel(providers, providers) { SinkFile = "/data/other.mdf" };

            dialog.SinkProviderSelectedIndex = 0;
            // A CSV sink gives OpenDbAction.None for the open database.
            Assert.Equal(OpenDbAction.None, dialog.GetOpenDbAction("/data/open.mdf"));

            // Selecting a sink by item moves the index to its position in CardDataSinks.
            dialog.SinkProviderSelectedItem = providers.CardDataSinks[1];
            Assert.Equal(1, dialog.SinkProviderSelectedIndex);
            // The SQL sink gives Read when it writes a different file. The path is compared after
            // normalising ".." and ignoring case, so "/data/../data/OTHER.mdf" matches
            // "/data/other.mdf" and gives Write.
            Assert.Equal(OpenDbAction.Read, dialog.GetOpenDbAction("/data/open.mdf"));
            Assert.Equal(OpenDbAction.Write, dialog.GetOpenDbAction("/data/../data/OTHER.mdf"));

            dialog.SinkProviderSelectedIndex = 2;
            // The in-place sink gives Write whatever file is open.
            Assert.Equal(OpenDbAction.Write, dialog.GetOpenDbAction("/data/open.mdf"));
        }

        [Fact]
        public void DataExchangeCopiesOnlyWhenEachRequiredFileIsChosen()
        {
            var providers = new Providers();
            var dialog = new DataExchangeViewModel(providers, providers);

            dialog.SourceProviderSelectedIndex = 0;
            dialog.SinkProviderSelectedIndex = 0;
            // The CSV providers need both files, so CanCopy turns true only once the source and
            // the sink file are both set.
            Assert.False(dialog.CanCopy);
            dialog.SourceFile = "in.csv";
            Assert.False(dialog.CanCopy);
            dialog.SinkFile = "out.csv";
            Assert.True(dialog.CanCopy);

            dialog.SourceProviderSelectedIndex = 1;
            dialog.SinkProviderSelectedIndex = 2;
            dialog.SourceFile = dialog.SinkFile = null;
            // The open-database providers need no files, so null file names still allow copying.
            Assert.True(dialog.CanCopy);

            // An index past the list selects no item, and copying is then refused.
            dialog.SinkProviderSelectedIndex = 5;
            Assert.Null(dialog.SinkProviderSelectedItem);
            Assert.False(dialog.CanCopy);
        }

        [Fact]
        public void BlobFileSystemMapsPathsToBlobs()
        {
            // A valid path is "\Blobs\" plus a positive id plus an extension. The folder name is
            // matched regardless of case, and ids that are missing, non-numeric, zero or without
            // an extension are rejected.
            Assert.True(BlobFileSystem.TryParse("\\Blobs\\42.png", out int id, out string extension));
            Assert.Equal(42, id);
            Assert.Equal(".png", extension);
            Assert.True(BlobFileSystem.TryParse("\\blobs\\7.MP3", out id, out extension));
            Assert.Equal(7, id);

            Assert.False(BlobFileSystem.TryParse("\\Blobs", out id, out extension));
            Assert.False(BlobFileSystem.TryParse("\\Blobs\\x.png", out id, out extension));
            Assert.False(BlobFileSystem.TryParse("\\Blobs\\42", out id, out extension));
            Assert.False(BlobFileSystem.TryParse("\\Other\\42.png", out id, out extension));
            Assert.False(BlobFileSystem.TryParse("\\Blobs\\0.png", out id, out extension));
        }
    }
}
