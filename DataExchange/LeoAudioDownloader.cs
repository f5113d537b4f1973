/*
 * Fetches an audio file by id from a fixed web address with WebClient and returns its bytes.
 * Network errors reach the caller.
 */
namespace DataExchange
{
    using System.Net;

    public class LeoAudioDownloader : IDownloader
    {
        public byte[] DownloadData(string fileId)
        {
            string format = "https://dict.leo.org/media/audio/{0}.mp3";
            using (WebClient wc = new WebClient())
            {
                return wc.DownloadData(string.Format(format, fileId));
            }
        }
    }
}
