/*
 * Provides the result record of a detached signature check and a quoted-printable decoder that
 * works chunk by chunk. DecodeQuotedPrintable puts PendingBytes in front of each new chunk and
 * saves any escape cut off at the chunk's end back into PendingBytes, so consecutive calls must
 * receive the stream in order.
 */
namespace QueryEngine
{
	internal sealed class VerificationOutput
	{
		public ByteStream Content = null;
		public byte[] DigestBytes = ByteConstants.M;
		public string HashAlgorithm = "";
		public string Capabilities = "";
		public string SigningScheme = "";
		public string ExtraText = "";

		public VerificationOutput()
		{
		}
	}

	internal sealed class QuotedPrintableDecoder
	{
		public QuotedPrintableDecoder()
		{
		}
		
		
		public byte[] DecodeQuotedPrintable(byte[] buffer, int offset, int count)
		{
			byte[] single = new byte[1];
			byte[] data = new byte[PendingBytes.Length + count];
			SystemUtil.CopyArray(PendingBytes, 0, data, 0, PendingBytes.Length);
			SystemUtil.CopyArray(buffer, offset, data, PendingBytes.Length, count);
			
			ByteBuilder output = new ByteBuilder();

			int current;
			int position = 0;
			byte[] hexPair = new byte[2];
			
			while (position < data.Length)
			{
				int cursor = position;
				current = data[cursor++];
				if ((current == '='))
				{
					// Each early break leaves position at the '=' that opened the escape, so the
					// whole incomplete escape waits in PendingBytes for the next call.
					if (!(cursor < data.Length))
						break;
					
					int next = data[cursor++];
					if ((next == '='))
					{
						// A second '=' must be followed by CR LF, which is skipped, and the byte
						// after it is taken as the first hex digit.
						if (!(cursor + 2 < data.Length))
							break;
						if (data[cursor++] == '\r' && data[cursor++] == '\n')
						{
							next = data[cursor++];
						}
						else
						{
							throw new CodecException(1, "Protocol error.");
						}
					}
					byte decoded;

					hexPair[0] = (byte)next;
					if (!(cursor < data.Length))
						break;

					hexPair[1] = data[cursor++];
					// An '=' followed by CR LF is a soft line break with no output; any other pair
					// must be two hex digits of either case, or CodecException code 1 is thrown
					// and PendingBytes keeps its old value.
					if (hexPair[0] == '\r' && hexPair[1] == '\n')
					{
						position = cursor;
						continue ;
					}
					if (((hexPair[0] >= '0' && hexPair[0] <= '9') || (hexPair[0] >= 'A' && hexPair[0] <= 'F') || (hexPair[0] >= 'a' && hexPair[0] <= 'f')) && ((hexPair[1] >= '0' && hexPair[1] <= '9') || (hexPair[1] >= 'A' && hexPair[1] <= 'F') || (hexPair[1] >= 'a' && hexPair[1] <= 'f')))
					{
						// Each digit is reduced by 87 for lowercase, 55 for uppercase or '0' for
						// digits: for =3D, '3' gives 3 shifted to 0x30 and 'D' (68) gives 13, so
						// 0x3D is emitted.
						decoded = (byte) (((hexPair[0] - (hexPair[0] > '`'?87:(hexPair[0] > '@' ? 55 : '0')) << 4) & 0xf0));
						decoded |= (byte) ((hexPair[1] - (hexPair[1] > '`'?87:(hexPair[1] > '@' ? 55 : '0')) & 0xf));
						single[0] = (byte) (decoded & 0xff);
						output.a(single, 0, 1);
					}
					else
					{
						throw new CodecException(1, "Protocol error.");
					}
				}
				else
				{
					output.k(current);
				}

				position = cursor;
			}
			PendingBytes = AsciiBytes.p(data, position, data.Length - position);
			byte[] result = output.C();
			
			return result;
		}

        #region member

        internal byte[] PendingBytes = new byte[0];

        #endregion
    }
}
