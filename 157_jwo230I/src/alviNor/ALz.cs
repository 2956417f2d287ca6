namespace alviNor
{
	/// <summary>
	/// <para>The in-memory stream used in Mode Z; its contents are handed to the protocol interpreter when closed.</para>
	/// </summary>
	internal sealed class ALz : AHg
	{
		/// <summary>
		/// The protocol interpreter that receives the collected bytes.
		/// </summary>
		private ALL owner = null;

		/// <summary>
		/// The buffer that collects the written bytes.
		/// </summary>
		private tQB buffer = null;

		/// <summary>
		/// Constructs the stream object. 
		/// </summary>
		/// <param name="core">The protocol interpreter to be used in Mode Z. </param>
		/// <param name="writeHeader">True to write the initial bytes supplied by the protocol interpreter, false otherwise. </param>
		public ALz(ALL core, bool writeHeader)
		{
			// The bytes are collected in memory and handed to the session in one call when the
			// stream closes.
			owner = core;
			buffer = new tQB();
			byte[] header;
			bool skip = !writeHeader;
			if (!skip)
			{
				// The header is optional; a null or empty header adds nothing.
				header = core.C();
				skip = header == null || !(header.Length > 0);
				if (!skip)
				{
					buffer.by(header, 0, header.Length);
				}
			}
		}
		/// <summary>
		/// Writes a byte to the stream. 
		/// </summary>
		/// <param name="value">The byte to write. </param>
		public override void Sr(int value)
		{
			ALz self = this;
			byte[] bytes = new byte[1];
			// Only the low eight bits are kept.
			bytes[0] = (byte)(value & 255);
			self.by(bytes, 0, 1);
		}
		/// <summary>
		/// Writes bytes to the stream. 
		/// </summary>
		/// <param name="data">The buffer that contains bytes to be written. </param>
		/// <param name="offset">The index of the first byte to write. </param>
		/// <param name="count">The number of bytes to write. </param>
		public override void by(byte[] data, int offset, int count)
		{
			bool open = !(buffer == null);
			if (!open)
			{
				throw new System.IO.IOException("The stream is closed.");
			}
			buffer.by(data, offset, count);
		}
		/// <summary>
		/// Flushes and closes the stream and hands the collected bytes to the protocol interpreter. 
		/// </summary>
		public override void vNd()
		{
			bool closed = buffer == null;
			if (!closed)
			{
				// The buffer is flushed before its contents are read, so core.R gets every byte
				// written.
				buffer.vNW();
				owner.R(buffer.C());
				buffer.vNd();
				// After closing, writes throw and further closes do nothing, so the contents reach
				// the session only once.
				buffer = null;
			}
		}
	}
	
}
