/*
 * Streams an element's content into an IByteSink chunk by chunk and counts the bytes passed on in
 * BytesWritten. Decode can be called again with more data. The header length is read once and kept
 * in expectedLength, and consumedLength carries progress between calls. A length of -1 reads
 * chunks until IsEndOfContents; any other length reads until consumedLength reaches it. Encode
 * always throws.
 */
using System;

namespace QueryRewriting
{
	internal sealed class CompressedDataStream : Asn1StreamParser
	{
		#region Internal Fields
		internal IByteSink Output = null;
		internal int BytesWritten = 0;
		#endregion

		#region Private Data
		/// <summary>
		/// The value -2 means the tag and length are not read yet. It is replaced once by
		/// ReadLength's result. If the header read throws, the original offset is returned and -2
		/// remains.
		/// </summary>
		private long expectedLength = -2;
		private long consumedLength = 0;
		#endregion

		#region Constructors
		public CompressedDataStream()
		{
			fqj = 0x04;
		}

		public CompressedDataStream(IByteSink sink)
		{
			fqj = 0x04;
			Output = sink;
			BytesWritten = 0;
		}
		#endregion

		public override int Decode(byte[] data, int offset)
		{
			AsnParser parser;
			if(O)
			{
				return offset;
			}

			parser = new AsnParser(data, offset);
			if(expectedLength == -2)
			{
				try
				{
					parser.ReadTag();
					expectedLength = parser.ReadLength();
				}
				catch(Exception)
				{
					return offset;
				}
			}

			if(expectedLength == -1)
			{
				while(!parser.IsEndOfContents())
				{
					byte[] chunk;
					try
					{
						offset = parser.GetPosition();
						chunk = parser.ReadContent();
						BytesWritten += chunk.Length;
						Output.nV(chunk, 0, chunk.Length);
					}
					catch(Exception)
					{
						// On a throw, offset holds the position before the failed chunk, so the
						// next call starts there. Chunks already given to Output are not sent
						// again.
						return offset;
					}
				}
				O = true;
				return parser.GetPosition() + 2;
			}
			else
			{
				while(consumedLength < expectedLength)
				{
					byte[] chunk;
					try
					{
						offset = parser.GetPosition();
						chunk = parser.ReadContent();
						// This counts everything ReadContent moved over, not just chunk.Length.
						// Example: moving from 40 to 52 with a 10-byte chunk adds 12 here but only
						// 10 to BytesWritten.
						consumedLength += parser.GetPosition() - offset;
						BytesWritten += chunk.Length;
						Output.nV(chunk, 0, chunk.Length);
					}
					catch(Exception)
					{
						return offset;
					}
				}
				O = true;
				return parser.GetPosition();
			}
		}

		public override void Encode(ExtensionBuilder writer)
		{
			throw new As4Exception(702,
				"CompressedDataContent.append() is not supported.");
		}
	}
}
