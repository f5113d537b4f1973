/*
 * Returns the bytes of the file identified by the given id.
 */
using System;

namespace DataExchange
{
    public interface IDownloader
    {
        Byte[] DownloadData(String fileId);
    }
}
