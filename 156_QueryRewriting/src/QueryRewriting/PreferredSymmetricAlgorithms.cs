/*
 * Tag 11 value packet; ToString names each value byte as a symmetric algorithm.
 */
namespace QueryRewriting
{
	internal sealed class PreferredSymmetricAlgorithms : ValuePacket
	{
		public PreferredSymmetricAlgorithms()
		{
			SetTagWithFlag(11, 4, false);
			indentDepth = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] array = StartReading();
			int num = 0;
			// The bound is GetBytesLength(), not array.Length, and ", " comes before every name.
			while (num < GetBytesLength())
			{
				descriptionBuffer.R(", ");
				descriptionBuffer.R(PgpHelpers.GetSymmetricName(array[num]));
				num++;
			}
			return descriptionBuffer.b();
		}
	}
}
