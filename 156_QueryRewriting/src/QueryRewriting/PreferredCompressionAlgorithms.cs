/*
 * Tag 22 value packet; ToString names each value byte as a compression algorithm.
 */
namespace QueryRewriting
{
	internal sealed class PreferredCompressionAlgorithms : ValuePacket
	{
		public PreferredCompressionAlgorithms()
		{
			SetTagWithFlag(22, 4, false);
			indentDepth = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] array = StartReading();
			int num = 0;
			// Loops up to GetBytesLength() and writes ", " before every name, so two bytes give ",
			// A, B".
			while (num < GetBytesLength())
			{
				descriptionBuffer.R(", ");
				descriptionBuffer.R(PgpHelpers.GetCompressionName(array[num]));
				num++;
			}
			return descriptionBuffer.b();
		}
	}
}
