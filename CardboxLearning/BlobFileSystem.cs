/*
 * Mounts a read-only Dokan drive that shows each blob of the open learn package as a file under
 * \Blobs, with the bytes read on demand from an IStreamProvider. Apply is the entry point: it
 * unmounts the previous drive, mounts a new one on the highest free letter and gives its root to
 * TempFileHelper. Content parses a path with TryParse and reads each blob once through the
 * provider. It keeps the bytes in a case-insensitive cache that the Dokan callbacks share across
 * threads. A folder lists only the blobs read so far; Refresh empties the cache and tells Windows
 * the folder changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using Castle.Core.Logging;
using Common;
using DokanNet;
using GalaSoft.MvvmLight.Messaging;
using FileAccess = DokanNet.FileAccess;

namespace CardboxLearning
{
    /// <summary>
    /// A read-only Dokan file system that serves the blobs of the open learn package as
    /// Blobs\&lt;id&gt;.&lt;extension&gt;, their content coming from the stream provider. With it the
    /// answers' media are not copied to temporary files.
    /// </summary>
    public sealed class BlobFileSystem : IDokanOperations, IDisposable
    {
        /// <summary>
        /// Dokan hands paths relative to the drive root, so the folder name carries its leading
        /// backslash.
        /// </summary>
        private const string BlobFolder = "\\Blobs";
        /// <summary>
        /// At most one drive is mounted; Apply and Unmount always replace or clear it here.
        /// </summary>
        private static BlobFileSystem current;

        private readonly IStreamProvider streamProvider;
        /// <summary>
        /// Keyed by the path as Dokan gives it, ignoring case. A null value records a blob the
        /// provider lacked, so it is not asked for again until Refresh. Two threads reading the
        /// same uncached path may both fetch it, but only one array is kept.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> contents = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every entry reports this time for creation, access and writing, as the blobs carry no
        /// times of their own.
        /// </summary>
        private readonly DateTime mounted = DateTime.Now;
        private Dokan dokan;
        private DokanInstance instance;
        private string root;

        private BlobFileSystem(IStreamProvider streamProvider)
        {
            this.streamProvider = streamProvider;
        }

        /// <summary>
        /// Mounts the file system for the stream provider when settings.UseDokanFs is on, and
        /// unmounts the one mounted before. Without Dokan's driver the user is told, and the
        /// option is turned off.
        /// </summary>
        public static void Apply(ISettings settings, IStreamProvider streamProvider)
        {
            // Runs before the check, so turning the option off also removes a drive mounted
            // earlier.
            Unmount();
            if (settings.UseDokanFs)
            {
                try
                {
                    current = Mount(streamProvider);
                }
                catch (Exception ex)
                {
                    // The option is switched off in the settings and a warning goes out through
                    // the messenger to whatever shows user messages.
                    settings.UseDokanFs = false;
                    Messenger.Default.Send(new UserMessage(typeof(BlobFileSystem), "The Dokan file system could not be mounted; is Dokan installed?")
                    {
                        Category = LoggerLevel.Warn,
                        Exception = ex
                    });
                }
            }
            // Runs on both paths, so the temporary files follow whatever state the mount ended in.
            TempFileHelper.Default.UseDokanFs = settings.UseDokanFs;
        }

        public static void Unmount()
        {
            current?.Dispose();
            current = null;
        }

        /// <summary>
        /// Forgets the contents read so far, so blobs added to the learn package are served anew.
        /// </summary>
        public static void Refresh()
        {
            if (current != null)
            {
                // Clearing also drops the cached nulls, so blobs that were missing before are
                // looked up again.
                current.contents.Clear();
                // The notice needs the full drive path, built from root, for example Z:\Blobs.
                Dokan.Notify.Update(current.instance, Path.Combine(current.root, "Blobs"));
            }
        }

        /// <summary>
        /// The blob id and extension of a path such as \Blobs\42.png.
        /// </summary>
        public static bool TryParse(string path, out int id, out string extension)
        {
            // Example: \Blobs\42.png splits into "", "Blobs" and "42.png"; the dot at index 2
            // gives extension .png and id 42. \Blobs\.png fails because the dot comes first, and
            // \Blobs\42. fails because it comes last. \Blobs\0.png and \Blobs\-3.png fail on id >
            // 0, and deeper paths fail on the part count.
            id = 0;
            extension = null;
            var parts = (path ?? "").Split('\\');
            // parts[0] must be empty, so the path has to start with a backslash; the folder name
            // is compared ignoring case.
            if (parts.Length != 3 || parts[0] != "" || !string.Equals("\\" + parts[1], BlobFolder, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // The last dot counts, so 42.tar.gz gives extension .gz and the name 42.tar, which is
            // no id.
            var dot = parts[2].LastIndexOf('.');
            if (dot <= 0 || dot == parts[2].Length - 1)
            {
                return false;
            }
            extension = parts[2].Substring(dot);
            return int.TryParse(parts[2].Substring(0, dot), out id) && id > 0;
        }

        private static BlobFileSystem Mount(IStreamProvider streamProvider)
        {
            // Letters D to Z are tried from Z down, and the first with no existing root wins. When
            // all are taken, First throws, and Apply turns that into the warning.
            var drive = Enumerable.Range('D', 'Z' - 'D' + 1).Select(c => (char)c)
                                  .Reverse().First(c => !Directory.Exists(c + ":\\"));
            var fileSystem = new BlobFileSystem(streamProvider);
            fileSystem.dokan = new Dokan(new DokanNet.Logging.NullLogger());
            fileSystem.instance = new DokanInstanceBuilder(fileSystem.dokan)
                .ConfigureOptions(options =>
                {
                    options.MountPoint = drive + ":\\";
                    // WriteProtection makes the volume read-only, and CurrentSession mounts it for
                    // the current logon session.
                    options.Options = DokanOptions.WriteProtection | DokanOptions.CurrentSession;
                })
                .Build(fileSystem);
            fileSystem.root = drive + ":\\";
            // TempFileHelper gets the root so that it can build file paths on this drive.
            TempFileHelper.Default.DokanFsRoot = fileSystem.root;
            return fileSystem;
        }

        public void Dispose()
        {
            // The instance is disposed before the Dokan object it was built from.
            instance?.Dispose();
            dokan?.Dispose();
        }

        /// <summary>
        /// Returns null for paths that are no blob file and for ids the provider has no stream for.
        /// Otherwise the whole blob is read into memory once and served from the cache afterwards.
        /// </summary>
        private byte[] Content(string fileName)
        {
            if (!TryParse(fileName, out int id, out string extension))
            {
                return null;
            }
            return contents.GetOrAdd(fileName, _ =>
            {
                using (var stream = streamProvider.GetStream(id))
                using (var memory = new MemoryStream())
                {
                    // A null stream yields a cached null rather than an empty array, so the path
                    // counts as missing, not as a zero-length file.
                    stream?.CopyTo(memory);
                    return stream == null ? null : memory.ToArray();
                }
            });
        }

        private static bool IsFolder(string fileName)
        {
            // Only the root and \Blobs are folders; every other path is tried as a blob file.
            return fileName == "\\" || string.Equals(fileName, BlobFolder, StringComparison.OrdinalIgnoreCase);
        }

        private FileInformation Information(string fileName, byte[] content)
        {
            return new FileInformation
            {
                FileName = Path.GetFileName(fileName),
                Attributes = content == null ? FileAttributes.Directory | FileAttributes.ReadOnly : FileAttributes.ReadOnly,
                CreationTime = mounted,
                LastAccessTime = mounted,
                LastWriteTime = mounted,
                Length = content?.Length ?? 0
            };
        }

        #region IDokanOperations

        public NtStatus CreateFile(string fileName, FileAccess access, FileShare share, FileMode mode, FileOptions options, FileAttributes attributes, IDokanFileInfo info)
        {
            // Any mode other than opening an existing entry, such as Create or Truncate, is
            // refused, which keeps the volume read-only.
            if (mode != FileMode.Open && mode != FileMode.OpenOrCreate)
            {
                return DokanResult.AccessDenied;
            }
            if (IsFolder(fileName))
            {
                info.IsDirectory = true;
                return DokanResult.Success;
            }
            if (Content(fileName) == null)
            {
                return DokanResult.FileNotFound;
            }
            // A blob opened as a directory is refused with NotADirectory.
            return info.IsDirectory ? DokanResult.NotADirectory : DokanResult.Success;
        }

        public NtStatus ReadFile(string fileName, byte[] buffer, out int bytesRead, long offset, IDokanFileInfo info)
        {
            var content = Content(fileName);
            bytesRead = 0;
            if (content == null)
            {
                return DokanResult.FileNotFound;
            }
            if (offset < content.Length)
            {
                // Capped by both the buffer and what remains after offset. For example, a
                // 1000-byte blob read at offset 800 with a 4096-byte buffer yields 200 bytes. At
                // or past the end nothing is copied, and Success comes back with zero bytes.
                bytesRead = (int)Math.Min(buffer.Length, content.Length - offset);
                Array.Copy(content, offset, buffer, 0, bytesRead);
            }
            return DokanResult.Success;
        }

        public NtStatus GetFileInformation(string fileName, out FileInformation fileInfo, IDokanFileInfo info)
        {
            // Folders skip Content, which would give null for them anyway.
            var content = IsFolder(fileName) ? null : Content(fileName);
            fileInfo = Information(fileName, content);
            return IsFolder(fileName) || content != null ? DokanResult.Success : DokanResult.FileNotFound;
        }

        public NtStatus FindFiles(string fileName, out IList<FileInformation> files, IDokanFileInfo info)
        {
            // The root lists only the Blobs folder, and \Blobs lists the blobs cached so far. A
            // blob therefore shows up only after it has been opened by its name.
            files = fileName == "\\"
                ? new List<FileInformation> { Information(BlobFolder, null) }
                : contents.Where(c => c.Value != null).Select(c => Information(c.Key, c.Value)).ToList();
            return DokanResult.Success;
        }

        public NtStatus FindFilesWithPattern(string fileName, string searchPattern, out IList<FileInformation> files, IDokanFileInfo info)
        {
            files = new FileInformation[0];
            // NotImplemented makes Dokan fall back to FindFiles and apply the pattern itself.
            return DokanResult.NotImplemented;
        }

        public NtStatus GetVolumeInformation(out string volumeLabel, out FileSystemFeatures features, out string fileSystemName, out uint maximumComponentLength, IDokanFileInfo info)
        {
            volumeLabel = "CardboxLearning";
            features = FileSystemFeatures.ReadOnlyVolume | FileSystemFeatures.CasePreservedNames | FileSystemFeatures.UnicodeOnDisk;
            fileSystemName = "BlobFs";
            maximumComponentLength = 255;
            return DokanResult.Success;
        }

        public NtStatus GetDiskFreeSpace(out long freeBytesAvailable, out long totalNumberOfBytes, out long totalNumberOfFreeBytes, IDokanFileInfo info)
        {
            freeBytesAvailable = totalNumberOfFreeBytes = 0;
            // Reports the size of the cached blobs with nothing free, so the total grows as blobs
            // are read.
            totalNumberOfBytes = contents.Values.Where(c => c != null).Sum(c => (long)c.Length);
            return DokanResult.Success;
        }

        public NtStatus FindStreams(string fileName, out IList<FileInformation> streams, IDokanFileInfo info)
        {
            streams = new FileInformation[0];
            return DokanResult.NotImplemented;
        }

        public NtStatus GetFileSecurity(string fileName, out FileSystemSecurity security, AccessControlSections sections, IDokanFileInfo info)
        {
            security = null;
            return DokanResult.NotImplemented;
        }

        /// <summary>
        /// Nothing is held per open file, so cleanup and closing have no work to do.
        /// </summary>
        public void Cleanup(string fileName, IDokanFileInfo info) { }
        public void CloseFile(string fileName, IDokanFileInfo info) { }
        public NtStatus Mounted(string mountPoint, IDokanFileInfo info) => DokanResult.Success;
        public NtStatus Unmounted(IDokanFileInfo info) => DokanResult.Success;
        /// <summary>
        /// Locks are granted without effect, as nothing can write.
        /// </summary>
        public NtStatus LockFile(string fileName, long offset, long length, IDokanFileInfo info) => DokanResult.Success;
        public NtStatus UnlockFile(string fileName, long offset, long length, IDokanFileInfo info) => DokanResult.Success;
        public NtStatus FlushFileBuffers(string fileName, IDokanFileInfo info) => DokanResult.Success;

        // The file system is read-only: every change is refused.
        public NtStatus WriteFile(string fileName, byte[] buffer, out int bytesWritten, long offset, IDokanFileInfo info)
        {
            bytesWritten = 0;
            return DokanResult.AccessDenied;
        }

        public NtStatus SetFileAttributes(string fileName, FileAttributes attributes, IDokanFileInfo info) => DokanResult.AccessDenied;
        public NtStatus SetFileTime(string fileName, DateTime? creationTime, DateTime? lastAccessTime, DateTime? lastWriteTime, IDokanFileInfo info) => DokanResult.AccessDenied;
        public NtStatus DeleteFile(string fileName, IDokanFileInfo info) => DokanResult.AccessDenied;
        public NtStatus DeleteDirectory(string fileName, IDokanFileInfo info) => DokanResult.AccessDenied;
        public NtStatus MoveFile(string oldName, string newName, bool replace, IDokanFileInfo info) => DokanResult.AccessDenied;
        public NtStatus SetEndOfFile(string fileName, long length, IDokanFileInfo info) => DokanResult.AccessDenied;
        public NtStatus SetAllocationSize(string fileName, long length, IDokanFileInfo info) => DokanResult.AccessDenied;
        public NtStatus SetFileSecurity(string fileName, FileSystemSecurity security, AccessControlSections sections, IDokanFileInfo info) => DokanResult.AccessDenied;

        #endregion
    }
}
