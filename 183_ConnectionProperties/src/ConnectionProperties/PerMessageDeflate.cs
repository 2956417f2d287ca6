/*
 * Wraps a DeflateStreamWriter that writes into a DeflateOutputStream, so Compress can push input
 * through the deflater and then collect exactly the output of that call with TakeBytes. The static
 * helpers strip and restore the four-byte Tail around payloads: WebSocketConnection removes it
 * after compressing and adds it back before inflating.
 */
using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Compresses websocket payloads with the permessage-deflate extension.
	/// </summary>
	internal sealed class PerMessageDeflate
	{
		/// <summary>
		/// Initializes a new compressor instance.
		/// </summary>
		public PerMessageDeflate()
		{
			this.output = new DeflateOutputStream();
			this.deflater = new DeflateStreamWriter(this.output);
		}

		/// <summary>
		/// Compresses the packet.
		/// </summary>
		/// <param name="packet">
		/// The packet.
		/// </param>
		public byte[] Compress(byte[] packet, int offset, int length, bool finished)
		{
			// With finished false the deflater is sync-flushed rather than closed, so the output
			// so far is complete and the same instance can compress later messages; every caller
			// shown passes false. Any failure is rethrown as PgpException code 0.
			byte[] value;

			try
			{
				this.deflater.WriteBytes(packet, offset, length);

				if (finished)
				{
					this.deflater.CloseOutput();
				}
				else {
					this.deflater.SyncFlush();
				}

				value = this.output.TakeBytes();
			}
			catch (Exception ex)
			{
				throw new PgpException(0, "Failed to compress the data: " + PgpException.Describe(ex));
			}

			return value;
		}

		/// <summary>
		/// Input ending with Tail loses those four bytes; any other input gets one zero byte
		/// appended. Null or empty input comes back unchanged.
		/// </summary>
		public static byte[] RemoveTrailer(byte[] srcData)
		{
            byte[] squeezed;
            byte[] result;

            if (srcData != null && srcData.Length != 0)
            {
                if (ByteBuffer.EndsWith(srcData, Tail))
                {
                    squeezed = StringUtil.SubArray(srcData, 0, srcData.Length - 4);
                    result = squeezed;
                }
                else
                {
                    squeezed = new byte[srcData.Length + 1];
                    IoUtil.CopyArray(srcData, 0, squeezed, 0, srcData.Length);
                    squeezed[srcData.Length] = 0;
                    result = squeezed;
                }
            }
            else
            {
                result = srcData;
            }

            return result;
        }

        /// <summary>
        /// Tail is appended only when absent, so a payload that already ends with it is returned as
        /// is; null is returned unchanged.
        /// </summary>
        public static byte[] AddTrailer(byte[] srcData)
        {
            byte[] newData;
            byte[] result;

            if (srcData != null && !ByteBuffer.EndsWith(srcData, Tail))
            {
                newData = new byte[srcData.Length + 4];
                IoUtil.CopyArray(srcData, 0, newData, 0, srcData.Length);
                IoUtil.CopyArray(Tail, 0, newData, srcData.Length, 4);
                result = newData;
            }
            else
            {
                result = srcData;
            }

            return result;
        }

        private static byte[] Tail = new byte[4] { 0, 0, 255, 255 };
        private DeflateOutputStream output = null;
		private DeflateStreamWriter deflater = null;
	}
}
