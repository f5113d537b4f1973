/*
 * Carries one blob (a content stream with its reference, extension, MIME type and hash) from a
 * card source to a sink's BlobComplete handler. It can be built from explicit values or from a
 * file on disk. ToString(no) turns it back into a numbered file name.
 */
using System;
using System.IO;

using Common;

namespace DataExchange
{
    public class BlobCompleteEventArgs
    {
        public BlobCompleteEventArgs(int hash, String reference, String extension, String type, Stream content)
        {
            this.Hash = hash;
            this.Reference = reference;
            this.Extension = extension;
            this.Type = type;
            this.Content = content;
        }

        /// <summary>
        /// Builds the event from a file path; when the file is missing, Content is null, Hash is 0
        /// and Type is empty, but Reference and Extension are still taken from the name.
        /// </summary>
        public BlobCompleteEventArgs(String filePath)
        {
            var reference = Path.GetFileNameWithoutExtension(filePath);
            Extension = Path.GetExtension(filePath);
            // Keeps only the last two characters of the file name without extension, e.g.
            // "blob-0007-ab.png" gives "ab"; a name shorter than two characters makes Substring
            // throw.
            Reference = reference.Substring(reference.Length - 2);
            if (File.Exists(filePath))
            {
                Content = new FileStream(filePath, FileMode.Open);
                // Here the hash is the file length in bytes, cast to Int32.
                Hash = (Int32)Content.Length;
                Type = MimeTypes.GetContentType(filePath); 
            }
            else
            {
                Content = null;
                Hash = 0;
                Type = String.Empty;
            }
        }

        public Int32 Hash { get; private set; }
      
        public String Reference { get; private set; }

        public String Extension { get; private set; }

        public String Type { get; private set; }

        public Stream Content { get; private set; }

        public String ToString(Int32 no)
        {
            // For example, no = 7, Reference "ab" and Extension ".png" give "blob-0007-ab.png".
            return Path.ChangeExtension("blob-" + no.ToString("d4") + "-" + Reference, Extension ?? "tmp");
        }
    }
}
