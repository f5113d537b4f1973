/*
 * Reads the semicolon-separated layout written by CsvSink and replays it as source events. The
 * first three columns hold group names: a non-empty cell opens a group at that level after closing
 * the open groups at that level and below, and empty cells keep the row in the current groups.
 * Column four holds the question, column five the answer, column six an optional sound file and
 * later columns blob files. All file references are resolved relative to the CSV file's folder,
 * and the sink's escape markers are decoded back into newlines, semicolons and braces.
 */
namespace DataExchange
{
    using Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;


    public class CsvSource : CardDataSource
    {
        public CsvSource(IApplication application)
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
                // Computed once per import by scanning the whole file. The depth is the highest of
                // the first three columns that holds text in any row; for example, the rows
                // "A;;;q;a" and ";B;;q;a" give 2. Import resets the value to zero so that the next
                // read scans again.
                if (groupingDepth == 0 && file != null)
                {
                    TextReader csvFile = new StreamReader(file, Encoding.UTF8);   // guess encoding
                    string line;
                    while ((line = csvFile.ReadLine()) != null)
                    {
                        int grouping = new List<string>(line.Split(';'))
                            .Select((s, i) => new { str = s, idx = i + 1 })
                            .Where(cmp => cmp.idx <= 3)
                            .Max(cmp => string.IsNullOrWhiteSpace(cmp.str) ? 0 : cmp.idx);
                        groupingDepth = Math.Max(groupingDepth, grouping);
                    }
                    csvFile.Close();
                }
                return groupingDepth;
            }
        }
        public override string FileExtension
        {
            get
            {
                return "csv";
            }
        }
        public override bool Import(string file)
        {
            this.file = file;
            groupingDepth = 0;
            currentLevel = 0;

            // A file that cannot be opened is refused before the sink is started.
            TextReader csvFile;
            try
            {
                csvFile = new StreamReader(file, Encoding.UTF8);   // guess encoding
            }
            catch (IOException)
            {
                return false;
            }
            FireStart();

            string line;
            while ((line = csvFile.ReadLine()) != null)
            {
                string[] fields = line.Split(';');
                // Levels beyond the grouping depth or the row's width are ignored, so columns
                // after the third never open groups.
                for (int level = 1; level <= Math.Min(GroupingDepth, fields.Length); level++)
                {
                    if (!string.IsNullOrWhiteSpace(fields[level - 1]))
                    {
                        // Closing from currentLevel down to this level ends the previous sibling
                        // and any deeper groups. For example, moving from level 3 to a new level 2
                        // fires two GroupComplete events.
                        CloseGroups(level);
                        FireGroupStarted(level, Decode(fields[level - 1]));
                        currentLevel = level;
                    }
                }
                // Rows with fewer than five columns carry only group names and no card.
                if (fields.Length >= 5)
                {
                    string question = Decode(fields[3]);
                    string answer = Decode(fields[4]);
                    byte[] content = null;
                    // A missing or unresolvable sound file leaves content null, and the card is
                    // still imported.
                    if (fields.Length > 5)
                    {
                        content = ReadBinaryFile(fields[5]);
                    }
                    FireCardDataStarted(question, answer, content);

                    // Each existing blob file becomes a blob pair between the card's started and
                    // complete events. Missing files are skipped without notice.
                    for (int idx = 6; idx < fields.Length; idx++)
                    {
                        string path = BuildPath(fields[idx]);
                        if (path != null)
                        {
                            FireBlobStarted();
                            FireBlobComplete(path);
                        }
                    }
                    FireCardDataComplete(question, answer, content);
                }
            }
            csvFile.Close();

            // Closes every group still open, from currentLevel down to level 1, before End fires.
            CloseGroups(1);

            Logger.Info(string.Format("Learning Package imported from csv: {0} groups, {1} record cards and {2} blobs.", groups, recordCards, blobs));
            FireEnd();
            return true;
        }

        private void CloseGroups(int downTo)
        {
            for (int i = currentLevel; i >= downTo; i--)
            {
                FireGroupComplete();
            }
        }
        private string Decode(string content)
        {
            // Reverses the sink's encoding in the opposite order, so "{brace}semi}" decodes to the
            // text "{semi}" rather than to a semicolon.
            return content.Replace("{newline}", "\r\n")
                          .Replace("{semi}", ";")
                          .Replace("{brace}", "{");
        }
        private byte[] ReadBinaryFile(string fileReference)
        {
            if (string.IsNullOrEmpty(fileReference))
            {
                return null;
            }
            string path = ResolvePath(fileReference);
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            return File.ReadAllBytes(path);
        }
        private string BuildPath(string fileReference)
        {
            if (string.IsNullOrEmpty(fileReference))
            {
                return null;
            }
            string path = ResolvePath(fileReference);
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            return path;
        }
        /// <summary>
        /// Resolves the reference against the CSV file's folder, or against the current folder when
        /// the path has none. Returns null when the result lies outside that folder, compared
        /// case-insensitively. For a file in /data, "a/file-0001.mp3" resolves, while "../x.mp3"
        /// gives null.
        /// </summary>
        private string ResolvePath(string fileReference)
        {
            string directory = Path.GetDirectoryName(file);
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            // The trailing separator stops a sibling such as /database from passing as a path
            // under /data.
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(basePath, fileReference));
            if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return path;
        }

        private int groupingDepth;
        private int currentLevel;
        private string file;
    }
}
