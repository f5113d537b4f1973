/*
 * Hands out file paths that hold blob contents. Normally it writes each blob into a fresh temp
 * file. When UseDokanFs is set, it instead builds a path under DokanFsRoot\Blobs from the blob id
 * and writes nothing. Default supplies one shared instance. Written paths are recorded in
 * tempFiles so Dispose can delete them, and tempFileMap gives one path per IBlob id until Dispose
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;

namespace Common
{
    public class TempFileHelper : IDisposable
    {
        #region Singleton
        static TempFileHelper _default;
        public static TempFileHelper Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new TempFileHelper();
                }
                return _default;
            }
        }
        #endregion

        public bool UseDokanFs { get; set; }
        public string DokanFsRoot { private get; set; }

        ICollection<string> tempFiles;
        /// <summary>
        /// Maps a blob id to the temp file already written for it; only GetTempFile(IBlob) reads or
        /// fills it.
        /// </summary>
        IDictionary<int, string> tempFileMap;

        private TempFileHelper()
        {
            tempFiles = new HashSet<string>();
            tempFileMap = new Dictionary<int, string>();
        }


        private string GetTempFileName(string extension)
        {
            // Path.GetTempFileName creates an empty .tmp file; it keeps the name taken and is
            // deleted with the others, while changing the extension returns the name used.
            var tempFile = Path.GetTempFileName();
            tempFiles.Add(tempFile);
            if (!string.IsNullOrEmpty(extension))
            {
                tempFile = Path.ChangeExtension(tempFile, extension);
            }
            return tempFile;
        }
        private string GetDokanFileName(int id, string extension)
        {
            // Example: id 42 with extension ".pdf" gives 42.pdf inside the Blobs folder under
            // DokanFsRoot.
            var tempFile = id.ToString() + ".tmp";
            tempFile = Path.ChangeExtension(tempFile, extension);
            return Path.Combine(DokanFsRoot, "Blobs", tempFile);
        }
        public string GetTempFile(string extension, Binary blob)
        {
            string tempFile = GetTempFileName(extension);
            // With a null blob no file is written, but the path is still returned and recorded.
            if (blob != null)
            {
                File.WriteAllBytes(tempFile, blob.ToArray());
            }
            // tempFiles is a HashSet, so adding a name that is already there has no effect.
            tempFiles.Add(tempFile);
            return tempFile;
        }
        public string GetTempFile(string extension, Stream blob, int id)
        {
            if (UseDokanFs)
            {
                return GetDokanFileName(id, extension);
            }
            string tempFile = GetTempFileName(extension);
            Stream tempStream = new FileStream(tempFile, FileMode.Create);
            // Copies from the stream's current position; the stream is not rewound first.
            blob.CopyTo(tempStream);
            tempStream.Close();
            tempFiles.Add(tempFile);
            return tempFile;
        }
        public string GetTempFile(IBlob blob)
        {
            if (UseDokanFs)
            {
                return GetDokanFileName(blob.Id, blob.Extension);
            }
            // Only the first request for an id writes the content; later requests get the same
            // path, even if the blob's content has changed since.
            if (!tempFileMap.ContainsKey(blob.Id))
            {
                var tempFile = GetTempFile(blob.Extension, blob.Content);
                tempFileMap[blob.Id] = tempFile;
            }
            return tempFileMap[blob.Id];
        }
        /// <summary>
        /// Deletes only the files it wrote, and forgets their ids, so a blob is written again when
        /// asked for later.
        /// </summary>
        public void Dispose()
        {
            foreach (string file in tempFiles)
            {
                // The check skips names that were recorded but never written, such as those
                // returned for a null blob.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            tempFiles.Clear();
            tempFileMap.Clear();
        }
    }
}
