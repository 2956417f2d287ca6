/*
 * Reads a frame whose first part, reader, yields a string that decides how the second part, nodes,
 * is decoded. One known value uses EncodingResolver, a second uses ResponseProcessor, and any
 * other value throws. After nodes, an optional bits part follows when its first byte is 49. Like
 * the other frame readers, ReadChunk returns early with the current offset while a part is
 * incomplete. Serialize writes reader, nodes and an active bits part in that order, inside a
 * nested stream with Channel 48.
 */
using System;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed class SequenceReader : FrameReader
	{
		internal ScratchBuffers reader;

		internal ChainedTransform nodes;

		internal ListProcessor bits;

		private TokenEnumerator.FlagState seen;

		public SequenceReader()
		{
			this.seen = new TokenEnumerator.FlagState();
			this.reader = new ScratchBuffers();
			this.nodes = new ChainedTransform(160);
			this.bits = new ListProcessor();
			this.seen.IsSet = false;
			this.Channel = 48;
		}

		static SequenceReader()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public override void Serialize(BerStream b)
		{
			BerStream stream = new BerStream();
			this.reader.Serialize(stream);
			this.nodes.Serialize(stream);
			if (this.bits.IsActive())
			{
				// Forcing channel 49 makes the written lead byte match the 49 that DetectBits
				// looks for, so a stream this class writes reads back with bits active.
				this.bits.SetChannel(49);
				this.bits.Serialize(stream);
			}
			stream.SetStateLength(this.Channel);
			b.WriteSegment(stream.EncodeToSegment());
		}

		protected internal override int ReadChunk(byte[] b, int c)
		{
			c = this.reader.ReadFrame(b, c);
			if (!this.reader.Completed)
			{
				return c;
			}
			// The choice is made again on every resumed call. A new resolver object is passed each
			// time, while nodes keeps its own progress.
			if (PrimeSieve.StringEquals<string, string>(this.reader.Value, CertificateSlot.ResolveString(7L, 1, 417222751), 632, 'ɲ'))
			{
				c = this.nodes.TransformChained(b, c, new EncodingResolver());
				if (!this.nodes.Completed)
				{
					return c;
				}
			}
			else if (PrimeSieve.StringEquals<string, string>(this.reader.Value, StringDecoder.DecodeString(657491256, typeof(CipherTransform), 0), 425, 'ƣ'))
			{
				c = this.nodes.TransformChained(b, c, new ResponseProcessor());
				if (!this.nodes.Completed)
				{
					return c;
				}
			}
			else
			{
				// The message includes the unrecognised value from reader.
				throw new TextCodecException(224, DirectoryScanner.ConcatPaths<string, string>(StringDecoder.DecodeString(657496260, typeof(ReflectiveCryptoProvider), 0), this.reader.Value, 'Ƈ', 466));
			}
			// Unlike DerReader, reaching the end of the buffer here still goes through SkipBytes.
			// seen stays false, so bits is detected on a later call.
			if (c >= b.Length)
			{
				return this.SkipBytes(b, c);
			}
			if (!this.seen.IsSet)
			{
				this.DetectBits(b, c);
			}
			if (this.bits.IsActive())
			{
				c = this.bits.ReadFrame(b, c);
			}
			return this.SkipBytes(b, c);
		}

		private void DetectBits(byte[] b, int c)
		{
			// For example, a lead byte of 49 marks bits present. Any other value leaves it
			// inactive.
			this.bits.SetActive(this.ReadByte(b, c) == 49);
			this.seen.IsSet = true;
		}

		internal static long CloseStream<T0>(T0 b, short c, short e) where T0 : class
		{
			// long.Parse throws FormatException or OverflowException on bad input. c and e are
			// unused.
			return long.Parse((string)(object)b);
		}

		internal static void RefreshControl<T0>(T0 b, short c, char e) where T0 : Control
		{
			// Invalidate only marks the control for repainting; the repaint happens later on the
			// UI thread.
			b.Invalidate();
		}

		internal static string ReplaceText<T0, T1, T2>(T1 b, T2 c, T0 e, short h, char i) where T0 : class where T1 : class where T2 : class
		{
			// Replaces every occurrence of c in b with e. All three must be strings at runtime.
			return ((string)(object)b).Replace((string)(object)c, (string)(object)e);
		}
	}
}
