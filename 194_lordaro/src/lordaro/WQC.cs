using System.IO;
using System.Data.Common;
using System.Data.Odbc;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace lordaro
{
	/**
	 * A WKT implementation that writes to a memory buffer
	 * and hands the collected bytes to the session when closed.
	 */
	internal sealed class WQC: WKT
	{
		private WQl session = null;
		private eSd buffer = null;
		
		/* Construction - optionally start with the session's cached data. */
		public WQC(WQl session, bool useCache) : base()
		{
			this.session = session;
			buffer = new eSd();
			byte[] cached;
			
			// With the cache, new writes are appended after the session's earlier data.
			if (useCache)
			{
				/* Read in cached data. */
				cached = session.h();
				if (cached != null && cached.Length > 0)
				{
					buffer.Xn(cached, 0, cached.Length);
				}
			}
		}
		
		/* Write a single byte. */
		public override void DX(int value)
		{
			this.Xn(new byte[]{(byte)(value & 0xff)}, 0, 1);
		}

		/* Write bytes. */
		public override void Xn(byte[] data, int offset, int count)
		{
			if (buffer == null)
			{
				throw new IOException("The stream is closed.");
			}
			buffer.Xn(data, offset, count);
		}

		/* Close the I/O stream. Finalize the I/O operations. */
		public override void LfP()
		{
			if (buffer != null)
			{
				buffer.Lfi();
				// The whole buffer goes to the session only on close; data written to a closed
				// stream throws.
				session.F(buffer.r());
				buffer.LfP();
				// Nulling the buffer makes a repeated close a no-op, so the session is handed the
				// data once.
				buffer = null;
			}
		}		
	}
}
