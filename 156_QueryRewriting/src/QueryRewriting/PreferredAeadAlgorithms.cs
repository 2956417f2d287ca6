/*
 * Tag 34 value packet; its description formats the value bytes through
 * PgpHelpers.FormatPreferences.
 */
namespace QueryRewriting
{
	internal sealed class PreferredAeadAlgorithms : ValuePacket
	{
		public PreferredAeadAlgorithms()
		{
			SetTagWithFlag(34, 4, false);
			indentDepth = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] bytes = StartReading();
			descriptionBuffer.R("\r\n\t\t\tPreferred AEAD algorithms: ");
			descriptionBuffer.R(PgpHelpers.FormatPreferences(34, bytes));
			return descriptionBuffer.b();
		}
	}
}
