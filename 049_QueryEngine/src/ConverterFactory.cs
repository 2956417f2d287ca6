/*
 * Picks the value converter for a source and target type code pair.
 */
namespace QueryEngine
{
	internal sealed class ConverterFactory
	{
		public static ValueCaster SelectConverter(int sourceType, int targetType)
		{
			// Only the pair 1 to 16 gets a fresh HexBinaryConverter; every other pair shares
			// Identity.
			if (sourceType == 1 && targetType == 16)
			{
				return new HexBinaryConverter();
			}
			return Identity;
		}

		public static ValueCaster Identity = new IdentityConverter();
	}
}
