/*
 * Reads and writes a frame of two required parts, writer then encoder, followed by a context part
 * that is present only when the byte after encoder equals 2. ReadChunk can be resumed: whenever a
 * part is incomplete it returns the offset reached, and the next call carries on from there. The
 * seen flag makes the presence check run once per instance. Serialize writes the parts in the same
 * order into a nested stream with Channel 48, and leaves out context when it is inactive.
 */
using System.IO;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed class DerReader : FrameReader
	{
		internal ReadProcessor writer;

		internal BlockWriter encoder;

		internal ByteTableA context;

		/// <summary>
		/// Records that the presence byte for context has already been checked. Without it, a
		/// resumed call would test a byte from inside context's own data.
		/// </summary>
		private TokenEnumerator.FlagState seen;

		public DerReader()
		{
			this.seen = new TokenEnumerator.FlagState();
			this.writer = new ReadProcessor();
			this.encoder = new BlockWriter();
			this.context = new ByteTableA();
			this.seen.IsSet = false;
			this.Channel = 48;
		}

		static DerReader()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public override void Serialize(BerStream b)
		{
			BerStream stream = new BerStream();
			this.writer.Serialize(stream);
			this.encoder.Serialize(stream);
			if (this.context.IsActive())
			{
				this.context.Serialize(stream);
			}
			stream.SetStateLength(this.Channel);
			b.WriteSegment(stream.EncodeToSegment());
		}

		protected internal override int ReadChunk(byte[] b, int c)
		{
			c = this.writer.ReadFrame(b, c);
			if (!((FrameReader)this.writer).Completed)
			{
				return c;
			}
			c = this.encoder.ReadFrame(b, c);
			if (!this.encoder.Completed)
			{
				return c;
			}
			if (!this.seen.IsSet)
			{
				// If the buffer ends just after encoder, there is no byte to test yet, so
				// detection waits for the next call and seen stays false.
				if (c >= b.Length)
				{
					return c;
				}
				this.DetectContext(b, c);
			}
			if (this.context.IsActive())
			{
				c = this.context.ReadFrame(b, c);
			}
			return this.SkipBytes(b, c);
		}

		private void DetectContext(byte[] b, int c)
		{
			// For example, a next byte of 2 turns context on. Any other value leaves it off, and
			// those bytes go straight to SkipBytes.
			this.context.SetActive(this.ReadByte(b, c) == 2);
			this.seen.IsSet = true;
		}

		/// <summary>
		/// Only b and c are used. The cast throws InvalidCastException unless c is actually a
		/// string at runtime.
		/// </summary>
		internal static void WriteLineTo<T0, T1>(T1 b, T0 c, short e, char h) where T0 : class where T1 : TextWriter
		{
			b.WriteLine((string)(object)c);
		}

		/// <summary>
		/// Only b and c are used. e and h have no effect.
		/// </summary>
		internal static void ApplyTabStyle<T0>(T0 b, bool c, short e, char h) where T0 : TabPage
		{
			b.UseVisualStyleBackColor = c;
		}

		internal struct HashContext
		{
			internal byte[] Data;
			internal uint Offset;
			internal uint Length;
			internal bool IsFinal;
		}
	}
}
