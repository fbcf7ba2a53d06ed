namespace Tobii.GameHub.Next.Infrastructure.FileSystem
{
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Class for <see cref="Stream"/> async extensions methods.
    /// </summary>
    internal static class AsyncStreamExtensions
    {
        /// <summary>
        /// Asynchronously reads all bytes from the stream.
        /// </summary>
        /// <param name="stream">A readable stream.</param>
        /// <returns>a task which resolves to a byte array with the contents of the stream.</returns>
        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream)
        {
            // The buffer is sized once from Length, so the stream must report a length, and at
            // most Length bytes are ever returned.
            var buffer = new byte[stream.Length];
            var offset = 0;
            int bytesRead;
            // ReadAsync may return fewer bytes than asked, so reads repeat until the buffer is
            // full or a read returns 0 at end of stream; a 10-byte stream may arrive as 6 then 4
            // bytes.
            do
            {
                bytesRead = await stream.ReadAsync(buffer, offset, buffer.Length - offset);
                offset += bytesRead;
            }
            while (offset < buffer.Length && bytesRead != 0);

            return buffer;
        }

        /// <summary>
        /// Asynchronously writes all bytes to the stream.
        /// </summary>
        /// <param name="stream">A writable stream.</param>
        /// <param name="bytes">The bytes to write.</param>
        /// <returns>a task which resolves after the bytes have been written.</returns>
        public static Task WriteAllBytesAsync(this Stream stream, byte[] bytes)
            => stream.WriteAsync(bytes, 0, bytes.Length);

        /// <summary>
        /// Async reading all <see cref="string"/> from stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns>An awaitable <see cref="string"/>.</returns>
        public static async Task<string> ReadAllTextAsync(this Stream stream, Encoding encoding)
        {
            var preamble = encoding.GetPreamble();
            var bytes = await stream.ReadAllBytesAsync();

            // The preamble is skipped only when the bytes really start with it; with a 3-byte
            // preamble, a 10-byte input that starts with it decodes the last 7 bytes. Encodings
            // with an empty preamble decode everything.
            if (preamble.Length > 0
                && bytes.Take(preamble.Length).SequenceEqual(preamble))
            {
                return encoding.GetString(bytes, preamble.Length, bytes.Length - preamble.Length);
            }
            else
            {
                return encoding.GetString(bytes);
            }
        }

        /// <summary>
        /// Async writes all bytes in the stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="text">The text.</param>
        /// <param name="encoding">The encoding.</param>
        /// <param name="includePreamble">set to <c>true</c> to include the preamble.</param>
        /// <returns>An awaitable task.</returns>
        public static async Task WriteAllTextAsync(
            this Stream stream, string text, Encoding encoding, bool includePreamble)
        {
            var preamble = encoding.GetPreamble();
            var bytes = encoding.GetBytes(text);

            // The preamble is prepended only when asked for, when the encoding has one, and when
            // the encoded text does not already start with it, so it is never written twice.
            if (includePreamble
                && preamble.Length > 0
                && !bytes.Take(preamble.Length).SequenceEqual(preamble))
            {
                await stream.WriteAllBytesAsync(preamble.Concat(bytes).ToArray());
            }
            else
            {
                await stream.WriteAllBytesAsync(bytes);
            }
        }
    }
}
