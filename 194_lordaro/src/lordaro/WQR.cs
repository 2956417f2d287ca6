using System.Data.Common;
using System.Data.Odbc;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;

namespace lordaro
{
	/*
	 * A WKT implementation that writes to a file.
	 */
	internal sealed class WQR: WKT
	{
		/// <summary>
		/// Null once the stream is closed; every write, seek and length query checks this first and
		/// throws once it is null.
		/// </summary>
		private IgR file = null;
				
		/* Construction - open a file in system for writing, overwriting it or appending to it. */
		public WQR(string path, bool append)
		{
			/* Check file.*/
			egf target = new egf(path);
			// Three outcomes: a missing file is created, an existing one is either deleted and
			// recreated, or opened and positioned at its end.
			if (!target.a())
			{
				if (!target.sO())
				{
					throw new IOException("Failed to create file.");
				}
				/* Create outputstream */
				file = new IgR(path, "rw");
			}
			else
			{
				if (!append)
				{
					if (!target.C())
					{
						throw new IOException("Failed to delete old file.");
					}
				
					if (!target.sO())
					{
						throw new IOException("Failed to create file.");
					}
				
					/* Create outputstream */
					file = new IgR(path, "rw");
				}
				else
				{
					/* Create outputstream in append mode */
					file = new IgR(path, "rw");
					/* Get file length. */
					this.g(this.O());
				}
			}
		}

		/* Write a single byte. */
		public override void DX(int value)
		{
			this.Xn(new byte[]{(byte)(value & 0xff)}, 0, 1);
		}

		/* Write bytes. */
		public override void Xn(byte[] buffer, int offset, int count)
		{
			if (file == null)
			{
				throw new IOException("The file is closed.");
			}
			file.M(buffer, offset, count);
		}

		/* Close the I/O stream. Finalize the I/O operations. */
		public override void LfP()
		{
			if (file != null)
			{
				file.Y();
				// Clearing the handle makes a second close a no-op and makes later writes throw.
				file = null;
			}
		}
		
		/* Set the write position of the file. Data will be appended. */
		public void g(long length)
		{
			if (file == null)
			{
				throw new IOException("The file is closed.");
			}
			// In append mode the position is the current file length, so later writes extend the
			// file instead of overwriting from the start.
			file.M(length);
		}

		/* Query file length. */
		public long O()
		{
			long length;
			if (file == null)
			{
				throw new IOException("The file is closed.");
			}
			length = file.U();
			return length;
		}
	}
}
