/*
 * Dictionary source whose helper fetches pronunciation audio through the given downloader. It
 * replaces the base helper, which downloads nothing, and keeps the same fixed de/en language pair.
 */
namespace DataExchange
{
    using Common;
    using System;

    public class DownloadingLeoDictionarySource : LeoDictionarySource
    {
        public DownloadingLeoDictionarySource(IApplication application, IDownloader downloader)
            : base(application)
        {
            if (downloader == null)
            {
                throw new ArgumentNullException("downloader");
            }
            this.downloader = downloader;

            leoDictionaryHelper = new LeoDictionaryHelper("de", "en", downloader);
        }
    }
}
