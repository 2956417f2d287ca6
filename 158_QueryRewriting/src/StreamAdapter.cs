/*
 * Feeds written bytes into the engine: each Write passes its range to B with false, and Close
 * makes one last zero-length call with true, then calls qr only when the adapter owns the engine.
 */
using System;

namespace QueryRewriting
{
	internal sealed class StreamAdapter : CipherStream
	{
		private CompressionEngine _engine;

		private bool _ownsEngine = false;

		public StreamAdapter(CompressionEngine engine, bool ownsEngine)
		{
			_engine = engine;
			_ownsEngine = ownsEngine;
		}

		public override void WriteByte(int value)
		{
			StreamAdapter self = this;
			// Single bytes go through the same Write path.
			byte[] buffer = new byte[1];
			buffer[0] = (byte)value;
			self.Write(buffer, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_engine.B(buffer, offset, count, false);
		}

		public override void Close()
		{
			try
			{
				try
				{
					_engine.B(EmptyArrays.edg, 0, 0, true);
				}
				catch (Exception ex)
				{
					// Any failure in the final call surfaces as an As4Exception.
					throw new As4Exception(ex);
				}
			}
			finally
			{
				// This runs even when the final call throws.
				bool keepEngine = !_ownsEngine;
				if (!keepEngine)
				{
					_engine.qr();
				}
			}
		}
	}
}
