/*
 * Lists files in a fixed CardboxLearning folder under the user's personal documents folder, as
 * FileInfo objects sorted by lower-cased file name. GetFiles searches that folder and all its
 * subfolders for one extension. GetLearnPackages asks the data context for package paths in that
 * folder.
 */
namespace DataExchange
{
    using Database;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;


    public class PresentFilesProvider
    {
        public static IEnumerable<FileInfo> GetLearnPackages(IDatabaseDataContext dataContext)
        {
            return dataContext
                .GetLearnPackages(ApplicationDirectory)
                .Select(s => new FileInfo(s))
                .OrderBy(fi => fi.Name.ToLower());
        }

        public static IEnumerable<FileInfo> GetFiles(string ext)
        {
            // The base extension "*" gives the pattern "*.*", which matches all files.
            // Directory.EnumerateFiles throws when the folder does not exist.
            return Directory
                .EnumerateFiles(ApplicationDirectory, "*." + ext, SearchOption.AllDirectories)
                .Select(s => new FileInfo(s))
                .OrderBy(fi => fi.Name.ToLower());
        }

        private static string ApplicationDirectory
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "CardboxLearning");
            }
        }
    }
}
