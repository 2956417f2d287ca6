using System;

namespace App.Hcm
{
	/// <summary>
	/// Write-only stream that forwards all written data to a processor.
	/// </summary>
	internal sealed class ForwardingStream : uGy
	{
		private fnb processor;
		private bool closeUnderlying = false;

	    /// <summary>
		/// Create a ForwardingStream over the given processor.
		/// </summary>
		/// <param name="processor">The processor that receives the written data.</param>
		/// <param name="closeUnderlying"><c>True</c> if closing the underlying stream is required.</param>
		public ForwardingStream(fnb processor, bool closeUnderlying)
		{
			this.processor = processor;
			this.closeUnderlying = closeUnderlying;
		}

		/// <summary>
		/// Write a single Byte
		/// </summary>
		/// <param name="b">Input byte value</param>
		public override void WriteByte(int b)
		{
			// Routes through Write so single bytes and blocks reach the processor the same way.
			Write(new byte[] { (byte)b }, 0, 1);
		}

	    /// <summary>
		/// Write data to the primary stream
		/// </summary>
		/// <param name="buf">Input block</param>
		/// <param name="offset">Offset within buffer</param>
		/// <param name="buflen">Sets how much of buffer should be processed in bytes</param>
		public override void Write(byte[] buf, int offset, int buflen)
		{
			processor.f(buf, offset, buflen, false);
		}

	    /// <summary>
		/// Finish processing and, if required, close the underlying stream
		/// </summary>
		public override void Close()
		{
			try
			{
				// Closing sends an empty final block flagged as last, which lets the processor
				// complete any pending output.
				processor.f(yst.evw, 0, 0, true);
			}
			catch (Exception ex)
			{
				// Any failure while finishing is rethrown wrapped, so callers see the driver's own
				// exception type.
				throw new fyt(ex);
			}
			finally
			{
				// Runs even when finishing throws, so the underlying stream is still released if
				// requested.
				if (closeUnderlying)
				{
					processor.lS();
				}
			}
		}
	}
}
