/*
 * Handles a choice element whose low tag nibble selects the payload form, and keeps the payload as
 * PayloadText. DecodeBytes reads the first byte, decodes the matching frame type and converts its
 * result to text. WriteTo turns PayloadText back into bytes under the current outputOffset for
 * nibbles 1, 2, 6 and 7. LastNibble holds the nibble seen by the latest call of either method.
 */
using System;
using MelmeTro.core;
using MelmeTro.core.j2cs;

namespace Codec
{
	internal sealed class RecordFrame : Base64Decoder
	{
		public override void WriteTo(BerCodec codec)
		{
			BerCodec content = new BerCodec();
			content.WriteTag(outputOffset);
			LastNibble = outputOffset & 15;
			// Nibble 0, which the constructor's 0xA0 gives, has no case here and throws.
			switch (outputOffset & 15)
			{
				case 1:
				case 2:
				case 6:
					content.WriteBytes(DataConverter.StringToBytes(PayloadText));
					break;
				case 7:
					string[] parts = (string[]) DataConverter.Split(PayloadText,
						CollectionVisitor.DecodeString(1539191419, 15, 7, '7'));
					// Text for nibble 7 must split into exactly four parts. Each part is parsed
					// and masked to its low eight bits, so 300 becomes 44.
					if (parts.Length != 4)
					{
						throw new DecodeException(StreamWriter.JoinStrings<string, string>(PayloadText,
							AssemblyLoader.DecodeString(127049801, 8, null), 951, 981));
					}

					byte[] address = new byte[4];
					address[0] = (byte) (CertificateEncoder.ParseInt<string>(parts[0], 6, 63) &
					                     0xff);
					address[1] = (byte) (CertificateEncoder.ParseInt<string>(parts[1], 530, 555) &
					                     0xff);
					address[2] = (byte) (CertificateEncoder.ParseInt<string>(parts[2], 70, 127) &
					                     0xff);
					address[3] = (byte) (CertificateEncoder.ParseInt<string>(parts[3], 114, 75) &
					                     0xff);
					content.WriteBytes(address);
					break;
				default:
					throw new DecodeException(string.Concat(
						StringResolver.Decode(4, typeof(Marker), 2007800558, null),
						outputOffset,
						BlockTransformer.DecodeString(208581900, null, 4, 0)));
			}

			codec.WriteRaw(content.ReadHeader());
		}

		internal string PayloadText = StringResolver.Decode(2, typeof(InitializeLayout),
		                          2007796682, null);
		internal int LastNibble = 0;

		public RecordFrame()
		{
			outputOffset = 0xA0;
		}

		public override int DecodeBytes(byte[] data, int offset)
		{
			if (offset >= data.Length)
			{
				return offset;
			}

			int start = offset;
			Base64Decoder frame = null;
			// Only the low four bits choose the frame; a first byte of 0xA7, for example, gives 7
			// and a RawBytesValue.
			int tag = ReadUnsignedByte(data, offset) & 15;
			LastNibble = tag;
			switch (tag)
			{
				case 0:
					frame = new CompositeFrame();
					break;
				case 1:
				case 2:
				case 6:
					frame = new ArcBlockValue();
					break;
				case 7:
					frame = new RawBytesValue();
					break;
				default:
					throw new DecodeException(446, AssemblyLoader.DecodeString(127056518, 3, null));
			}

			// Stores the tag with the high bit set, so 6 becomes 0x86, while the inner frame keeps
			// the raw first byte.
			outputOffset = tag | 128;
			frame.SetOutputOffset(ReadUnsignedByte(data, offset));
			offset = frame.DecodeBytes(data, offset);
			if (!frame.isComplete)
			{
				// An incomplete inner frame returns the starting offset, so nothing counts as
				// consumed.
				return start;
			}

			if (tag == 0 && EqualityChecker.AreEqual<string, string>(((CompositeFrame) frame).Inner.Oid,
				    ConfigSetting.Ⴅ(7, 233227077, typeof(ServiceNameReader)), 988, 932))
			{
				byte[] text = ((CompositeFrame) frame).Outer.Next.outputBuffer;
				int length = 0;
				// The text stops at the first zero byte, or at the end of the buffer if there is
				// none.
				while (length < text.Length && text[length] != 0)
				{
					length++;
				}

				PayloadText = DataConverter.DecodeUtf8String(text, 0, length);
			}
			else if (tag != 7)
			{
				PayloadText = DataConverter.BytesToString(frame.outputBuffer);
			}
			else
			{
				// A nibble 7 payload must be exactly four bytes, each shown as a number from 0 to
				// 255 between separators.
				if (frame.outputBuffer.Length != 4)
				{
					throw new DecodeException(446, AssemblyLoader.DecodeString(127056518, 3, null));
				}

				object[] parts = new object[7];
				parts[0] = frame.outputBuffer[0] & 255;
				parts[1] = CollectionVisitor.DecodeString(1539191421, offset, 1, '\u000C');
				parts[2] = frame.outputBuffer[1] & 255;
				parts[3] = CollectionVisitor.DecodeString(1539191416, 11, 4, 'ð');
				parts[4] = frame.outputBuffer[2] & 255;
				parts[5] = CollectionVisitor.DecodeString(1539191422, offset, 2, 'E');
				parts[6] = frame.outputBuffer[3] & 255;
				// 865 XOR 810 is 75, which meets JoinToString's check, so the seven parts are
				// concatenated.
				PayloadText = CompositeFrame.JoinToString(parts, 865, 810);
			}

			// Copies the inner frame's position fields before DecodeGroup continues from the new
			// offset.
			savedIndex = frame.savedIndex;
			chunkLength = frame.chunkLength;
			offset = DecodeGroup(data, offset);
			return offset;
		}

		static RecordFrame()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static int Decode(char high, char low, int first, int second)
		{
			// Combines the surrogate pair only when first XOR second is 87; otherwise it returns
			// 5.
			if ((first ^ second) - 87 == 0)
			{
				return char.ConvertToUtf32(high, low);
			}

			return 5;
		}
	}
}
