/*
 * Encodes and decodes a group of two parts under the outer tag outputOffset. Both methods handle
 * HeaderWriter before BodyFramer, and decoding stops at the first incomplete part and returns its
 * offset so the caller can resume. The static helpers read a file's creation time and compare two
 * values with object.Equals.
 */
using System;

#pragma warning disable 1591
namespace Codec
{
    using System.IO;

	sealed class ReaderWriterEncoder : Base64Decoder
	{
		internal RawBytesValue HeaderWriter = new RawBytesValue();

		internal ChunkDecoder BodyFramer = new ChunkDecoder();

		public ReaderWriterEncoder()
		{
			this.outputOffset = 48;
		}

		public override void WriteTo(BerCodec b)
		{
			object c = 
                new BerCodec();

			HeaderWriter.WriteTo(c as BerCodec);
			BodyFramer.WriteTo((BerCodec)c);

			(c as BerCodec).WriteTag(this.outputOffset);

			b.WriteBytes((c as BerCodec).ReadHeader());
		}

		protected internal override int DecodeTail(byte[] b, int c)
		{
			c = HeaderWriter.DecodeBytes(b, c);
			if (!HeaderWriter.isComplete)
			{
				return c;
			}

			c = BodyFramer.DecodeBytes(b, c);
			if (!BodyFramer.isComplete)
			{
				return c;
			}

			// DecodeGroup runs only after both parts have finished decoding.
			c = this.DecodeGroup(b, c);
			return c;
		}

        static ReaderWriterEncoder()
        {
            PacketCodec.RegisterResourceResolver();
        }

		internal static System.DateTime ReadCreationTime<T0>(T0 b, short c, char e) where T0 : class
		{
			System.DateTime result;

			// b must be a string path; any other type makes the cast throw.
			result = File.GetCreationTime((string)(object)b);

			return result;
		}

		internal static bool AreEqual<T0, T1>(T1 b, T0 c, int e, short h)
		{
			// object.Equals returns true when both values are null and otherwise uses the first
			// value's Equals.
			bool result = object.Equals((object)b, (object)c);
			return result;
		}
	}
}
