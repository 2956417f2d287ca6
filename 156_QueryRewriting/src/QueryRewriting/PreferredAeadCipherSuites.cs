/*
 * Tag 39 value packet whose description treats the value as pairs of bytes.
 */
namespace QueryRewriting
{
	internal sealed class PreferredAeadCipherSuites : ValuePacket
	{
		public PreferredAeadCipherSuites()
		{
			SetTagWithFlag(39, 4, false);
			indentDepth = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] array = StartReading();
			int num = array.Length;
			// An odd length cannot split into pairs, so 5 bytes, for example, are dumped raw under
			// "Invalid data".
			if (num % 2 != 0)
			{
				descriptionBuffer.R("\r\n\t\t\tInvalid data: ");
				PgpHelpers.AppendEncodedBytes(array, num, descriptionBuffer);
			}
			else
			{
				descriptionBuffer.R("\r\n\t\t\tPreferred AEAD cipher suites: ");
				descriptionBuffer.R(PgpHelpers.FormatPreferences(39, array));
			}
			return descriptionBuffer.b();
		}
	}
}
