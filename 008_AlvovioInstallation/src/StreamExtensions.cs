/*
 * Copies the rest of one stream into another through a 16 KB buffer until Read returns 0, without
 * flushing, rewinding or closing either stream.
 */
using System.IO;

namespace Alvovio.Installation
{
    public static class StreamExtensions
    {
        public static void CopyTo(this Stream input, Stream output)
        {
            byte[] buffer = new byte[16 * 1024];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }
    }
}
