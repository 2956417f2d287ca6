namespace Compression
{
	#region using

	using System;
	using System.IO;

	#endregion

	/// <summary>
	/// Just a wrapper around a compression stream to provide easy compression.
	/// </summary>
	internal sealed class DeflateTransform
	{
		#region Static Declarations
		static byte[] extraBytes = { 0x00, 0x00, 0xff, 0xff };
		#endregion

		#region Fields

		private DeflateSink stream = null;
		private CompressionStream compressor = null;

		#endregion

		#region Constructors and Destructors

		public DeflateTransform()
		{
			stream = new DeflateSink();
			compressor = new CompressionStream(stream);
		}

		#endregion

		#region Public and Overridden Functions

		/// <summary>
		/// i true closes the stream for good; false does a sync flush so the context stays for
		/// later messages. Output is only the bytes made by this call.
		/// </summary>
		public byte[] Compress(byte[] a, int d, int h, bool i)
		{
			byte[] retVal;
			try
			{
				compressor.Write(a, d, h);
				if (i)
				{
					compressor.Close();
				}
				else
				{
					compressor.ZZ();
				}

				retVal = stream.ToArray();
			}
			catch (Exception e)
			{
				throw new PgpException(0, "Failed to compress the data: " + PgpException.o(e));
			}
			return retVal;
		}

		/// <summary>
		/// Removes the 00 00 FF FF bytes from the end of the array if present,
		/// otherwise appends a 00 byte.
		/// </summary>
		public static byte[] StripTrailer(byte[] a)
		{
			if (a == null || a.Length == 0)
			{
				return a;
			}
			else if (ResultBuffer.P(a, extraBytes))
			{
				a = ArrayUtilities.Q(a, 0, a.Length - 4);
				return a;
			}
			else
			{
				byte[] tmp = new byte[a.Length + 1];
				Array.Copy(a, 0, tmp, 0, a.Length);
				tmp[a.Length] = 0x00;
				return tmp;
			}
		}
		/// <summary>
		/// Adds 00 00 FF FF unless already there; inflating permessage-deflate data needs this
		/// tail. Null is returned as is.
		/// </summary>
		public static byte[] AppendTrailer(byte[] a)
		{
			if (a != null && !ResultBuffer.P(a, extraBytes))
			{
				byte[] tmp = new byte[a.Length + 4];
				Array.Copy(a, 0, tmp, 0, a.Length);
				Array.Copy(extraBytes, 0, tmp, a.Length, 4);
				return tmp;
			}
			else
			{
				return a;
			}
		}

		#endregion
	}

	#region BufferStream
	/// <summary>
	/// A write only output stream that maintains a buffer of all written bytes.
	/// You can retrieve the buffer with ToArray().
	/// </summary>
	internal sealed class DeflateSink : ByteStream
	{
		#region Fields

		private ResultBuffer buffer = new ResultBuffer();
		private bool closed = false;

		#endregion

		#region Constructors and Destructors

		public DeflateSink()
		{
		}

		#endregion

		#region Public and Overridden Functions

		/// <summary>
		/// Writing after Close throws, so a compressor closed with i true cannot be used again.
		/// </summary>
		public override void Write(byte[] a, int e, int h)
		{
			if (closed)
			{
				throw new IOException("Output stream was already closed.");
			}
			buffer.G(a, e, h);
		}

		public override void Close()
		{
			closed = true;
		}

		/// <summary>
		/// Returns and clears what was written, so each call gives only new output.
		/// </summary>
		public byte[] ToArray()
		{
			byte[] retVal = buffer.G();
			buffer.m();
			return retVal;
		}

		#endregion
	}

	#endregion
}
