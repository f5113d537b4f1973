/*
 * Compares two seekable streams byte by byte, and derives a hash code from stream length alone.
 * The two agree with each other, because streams with equal contents have equal lengths.
 */
using System;
using System.IO;
using System.Linq;

namespace Common
{
    public static class StreamExtension
    {
        public static bool BinaryEquals(this Stream stream, Stream other)
        {
            if (stream.Length != other.Length) { return false; }
            long bufferSize = 1024 * 1024;
            // The buffers are capped at 1 MiB; a 300-byte stream uses two 300-byte buffers, and
            // empty streams return true without comparing anything.
            long size = Math.Min(stream.Length, bufferSize);
            var buffer = new byte[size];
            var abuffer = new byte[size];
            var read = 0;
            stream.Seek(0, SeekOrigin.Begin);
            other.Seek(0, SeekOrigin.Begin);
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                other.Read(abuffer, 0, abuffer.Length);
                // Only the bytes the first stream returned in this pass are compared.
                if (!buffer.Take(read).SequenceEqual(abuffer.Take(read)))
                {
                    return false;
                }
            }
            return true;
        }
        public static int GetStreamHashCode(this Stream stream)
        {
            return (int)stream.Length;
        }
    }
}
