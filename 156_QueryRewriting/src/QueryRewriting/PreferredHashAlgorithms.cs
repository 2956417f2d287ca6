/*
 * Tag 21 value packet; ToString names each value byte as a hash algorithm.
 */
namespace QueryRewriting
{
	internal sealed class PreferredHashAlgorithms : ValuePacket
	{
		public PreferredHashAlgorithms()
		{
			SetTagWithFlag(21, 4, false);
			indentDepth = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] array = StartReading();
			int num = 0;
			// Each name is preceded by ", ", so the list opens with a separator.
			while (num < GetBytesLength())
			{
				descriptionBuffer.R(", ");
				descriptionBuffer.R(PgpHelpers.GetHashName(array[num]));
				num++;
			}
			return descriptionBuffer.b();
		}
	}
}
