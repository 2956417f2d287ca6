/*
 * Encodes and decodes a four-part element in fixed order: a LookupTable, a RecordCodec, a
 * TextMatcher and a CipherSettings. Serialize nests all four in one segment tagged with Channel
 * 48, and ReadChunk reads them back in the same order, returning early at the first part that is
 * not yet completed.
 */
using Ciphers;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace Ciphers
{
	internal sealed class CompositeTransform : FrameReader
	{
		internal LookupTable Lead = new LookupTable();

		internal RecordCodec Middle = new RecordCodec();

		internal TextMatcher Tail = new TextMatcher();

		internal CipherSettings Final = new CipherSettings();

		public CompositeTransform()
		{
			Channel = 48;
		}

		public override void Serialize(BerStream output)
		{
			BerStream inner = new BerStream();
			Lead.Serialize(inner);
			Middle.Serialize(inner);
			Tail.Serialize(inner);
			Final.Serialize(inner);
			inner.SetStateLength(Channel);
			output.WriteSegment(inner.EncodeToSegment());
		}

		protected internal override int ReadChunk(byte[] data, int offset)
		{
			offset = Lead.ReadFrame(data, offset);
			if (!Lead.Completed)
			{
				return offset;
			}
			offset = Middle.ReadFrame(data, offset);
			if (!Middle.Completed)
			{
				return offset;
			}
			offset = Tail.ReadFrame(data, offset);
			if (!Tail.Completed)
			{
				return offset;
			}
			offset = Final.ReadFrame(data, offset);
			if (!Final.Completed)
			{
				return offset;
			}
			// Reached only after all four parts report Completed.
			offset = SkipBytes(data, offset);
			return offset;
		}

		[System.Security.SecuritySafeCritical]
		static CompositeTransform()
		{
			// The static constructor registers the resource resolver once, before the type is
			// first used.
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
