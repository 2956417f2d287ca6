/*
 * Adapts a chunk writer to a stream. Every write, including single bytes, goes to the writer's j
 * with a false flag, and Close sends a zero-length j call with a true flag, wrapping any failure
 * in StreamFailureException. If finishOnClose was set, Close then calls the writer's fI, even
 * after that final call fails.
 */
using System;
using System.Data.SqlTypes;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Transactions;
using System.Net.Security;
using System.Net.Sockets;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using CLU;
using CLU.Compress;
using CLU.Log;
using CLU.Config;
using CLU.Interface;
using CLU.Communicator;
using CLU.Communicator.HTTP;
using CLU.Security;
using CLU.Exceptions;
using CLU.Threading;
namespace App.Counters
{
	internal sealed class ChunkedOutputStream : OutputStreamBase
	{
		private ChunkWriter writer;
		private bool finishWriter = false;
		public ChunkedOutputStream(ChunkWriter chunkWriter, bool finishOnClose)
		{
			writer = chunkWriter;
			finishWriter = finishOnClose;
		}
		public override void WriteByte(int value)
		{
                    ChunkedOutputStream stream = this;
                    // Wraps the byte in a one-element array so single-byte writes take the same
                    // path as Write; the cast keeps only the low eight bits, so 0x1FF becomes
                    // 0xFF.
                    byte[] buffer = new byte[1];
                    buffer[0] = (byte)value;
                    stream.Write(buffer, 0, 1);
                }
		public override void Write(byte[] buffer, int offset, int count)
		{
                    writer.j(buffer, offset, count, false);
                }
		public override void Close()
		{
                    try
                    {
                        writer.j(ByteConstants.l, 0, 0, true);
                    }
                    catch (Exception ex)
                    {
                        throw new StreamFailureException(ex);
                    }
                    finally
                    {
                        // This runs in finally, so fI is still reached when the closing j call
                        // throws.
                        bool skipFinish = !finishWriter;
                        if (!skipFinish)
                        {
                            writer.fI();
                        }
                    }
                }
	}
}
