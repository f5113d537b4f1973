/*
 * Master-file source that supplies a downloader. Import passes it to each helper it builds, so
 * cards carry sound data.
 */
namespace DataExchange
{
    using Common;
    using System;

    public class DownloadingLeoMasterSource : LeoMasterSource
    {
        public DownloadingLeoMasterSource(IApplication application, IDownloader downloader)
            : base(application)
        {
            if (downloader == null)
            {
                throw new ArgumentNullException("downloader");
            }
            this.downloader = downloader;
        }
    }
}
