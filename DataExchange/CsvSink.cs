/*
 * Writes the event stream to a semicolon-separated UTF-8 file. Each row has up to three group
 * columns, then question, answer, an optional sound file reference and further blob references. A
 * group name is written only when it changes, so a row that continues the groups of the row above
 * leaves those cells empty. A small state machine (Begin, Group, RecordCard, End) decides whether
 * a line break and padding are needed before each group name or card. Binary data goes into files
 * in a folder named after the CSV file, placed beside it, and the row references them by relative
 * path.
 */
namespace DataExchange
{
    using Common;
    using System;
    using System.IO;
    using System.Text;


    public class CsvSink : CardDataSink
    {
        /// <summary>
        /// Fixed number of group columns, so the question always lands in column four.
        /// </summary>
        private const int MaxGroupDepth = 3;

        public CsvSink(IApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }
            this.application = application;
        }
        public override string FileExtension
        {
            get
            {
                return "csv";
            }
        }
        /// <summary>
        /// Must run before the sink is attached and the import starts, because every handler writes
        /// through the writer opened here. It also resets the numbering, so each export starts
        /// again at file-0001.
        /// </summary>
        public override void Create(string file)
        {
            base.Create(file);
            writer = new StreamWriter(file, false, Encoding.UTF8);
            state = CsvExportState.Begin;
            currentName = "";
            previousGroupLevel = 0;
            fileNo = blobFileNo = 0;
        }
        public override void CardDataSink_GroupStarted(object sender, GroupStartedEventArgs args)
        {
            base.CardDataSink_GroupStarted(sender, args);

            // Because level 0 is skipped, levels 1 to 3 map to group columns 1 to 3.
            if (args.Level == 0) return;      // Don't export root name

            switch (state)
            {
                case CsvExportState.Group:
                    // A deeper group continues the current line. A sibling or shallower group
                    // starts a new line padded with Level-1 empty cells so that its name lands in
                    // column Level; for example, a new level 2 group after level 2 gets one
                    // leading semicolon.
                    if (args.Level <= previousGroupLevel)
                    {
                        writer.WriteLine();
                        WriteDelimiters(args.Level - 1);
                    }
                    break;
                // After a card row, every group starts a new line, padded the same way.
                case CsvExportState.RecordCard:
                    writer.WriteLine();
                    WriteDelimiters(args.Level - 1);
                    break;
                default:
                    break;
            }
            writer.Write(Encode(args.Name));
            writer.Write(";");

            state = CsvExportState.Group;
            currentName = args.Name;
            previousGroupLevel = args.Level;
        }
        public override void CardDataSink_GroupComplete(object sender, EventArgs args)
        {
            base.CardDataSink_GroupComplete(sender, args);
        }
        public override void CardDataSink_CardDataStarted(object sender,
                                                          CardDataEventArgs args)
        {
            base.CardDataSink_CardDataStarted(sender, args);
            switch (state)
            {
                case CsvExportState.Begin:
                case CsvExportState.Group:
                    // Pads from the last group column written up to column four. For example,
                    // after groups A and B the line reads "A;B;", and one more semicolon puts the
                    // question in column four. In the Begin state, three semicolons are written.
                    WriteDelimiters(MaxGroupDepth - previousGroupLevel);
                    break;
                case CsvExportState.RecordCard:
                    writer.WriteLine();
                    // A further card under the same groups starts a new line with three empty
                    // group cells.
                    WriteDelimiters(MaxGroupDepth);
                    break;
                default:
                    break;
            }

            state = CsvExportState.RecordCard;

            writer.Write(Encode(args.Question));
            writer.Write(";");
            writer.Write(Encode(args.Answer));
            writer.Write(";");
            // An absent or empty sound writes nothing, which leaves the sound cell empty ahead of
            // any blob references.
            WriteBinary(args.Sound);
        }
        public override void CardDataSink_BlobComplete(object sender, BlobCompleteEventArgs args)
        {
            base.CardDataSink_BlobComplete(sender, args);
            WriteBinary(args);
        }
        public override void CardDataSink_End(object sender, EventArgs args)
        {
            state = CsvExportState.End;
            writer.WriteLine();
            // The file is closed before the base detaches, so it is complete by the time the
            // subscription ends.
            writer.Close();
            base.CardDataSink_End(sender, args);
            Logger.Info(string.Format("Learning Package export to csv file {0} finished.", Path.GetFileName(file)));
        }
        private void WriteDelimiters(int count)
        {
            for (int i = 0; i < count; i++)
            {
                writer.Write(";");
            }
        }

        private string Encode(string content)
        {
            if (content == null) content = "";
            // Braces are escaped first so that the braces introduced by the later markers are not
            // escaped again; for example, "a;b{" becomes "a{semi}b{brace}". CRLF is replaced
            // before LF, so it yields one marker rather than a marker plus a stray CR.
            return content.Replace("{", "{brace}")
                          .Replace(";", "{semi}")
                          .Replace("\r\n", "{newline}")
                          .Replace("\n", "{newline}");
        }
        private void WriteBinary(byte[] binaryContent)
        {
            if (binaryContent == null)
                return;
            if (binaryContent.Length == 0)
                return;

            // Numbered per export. For example, the third sound of export.csv is referenced as
            // export/file-0003.mp3, using the platform separator.
            fileNo++;

            string filename = BuildFileReference();
            writer.Write(filename);

            CreateFolder(GetFolderName());
            // The reference is relative, so the file lands in the folder beside the CSV file.
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(file), filename), binaryContent);
        }

        private void WriteBinary(BlobCompleteEventArgs args)
        {
            if (args.Content == null)
                return;

            blobFileNo++;

            // The name comes from the event args formatted with their own counter, which is
            // separate from the sound numbering.
            string filename = BuildBlobFileReference(args);
            writer.Write(";");
            writer.Write(filename);

            CreateFolder(GetFolderName());
            var file = new FileStream(Path.Combine(Path.GetDirectoryName(this.file), filename), System.IO.FileMode.Create);
            // Copies in 1 MiB chunks. The incoming stream is neither rewound nor closed here.
            args.Content.CopyTo(file, 1048576);
            file.Close();
        }

        private string BuildFileReference()
        {
            return GetFolderName()
                + Path.DirectorySeparatorChar
                + string.Format("file-{0:d4}.mp3", fileNo);
        }
        private string BuildBlobFileReference(BlobCompleteEventArgs args)
        {
            return GetFolderName()
                + Path.DirectorySeparatorChar
                + args.ToString(blobFileNo);
        }
        private string GetFolderName()
        {
            return Path.GetFileNameWithoutExtension(file);
        }
        private void CreateFolder(string folderName)
        {
            string folder = Path.Combine(Path.GetDirectoryName(file), folderName);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        private CsvExportState state;
        private int previousGroupLevel;
        private string currentName;
        private TextWriter writer;
        private int fileNo;
        private int blobFileNo;
    }
}
