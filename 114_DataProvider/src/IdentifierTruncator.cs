/*
 * Joins the second and third name parts; when factory.Qt() is true and the joined length reaches a
 * positive permitted length, the result is rebuilt from ColumnDefinitionBuilder.W over the second
 * part, bounded by the permitted length less the third part's length, followed by the third part.
 */
namespace DataProvider
{



	internal class IdentifierTruncator
	{
		public static System.String TruncateIdentifier(CacheAdapter factory, int permittedSecondaryLength, System.String secondPart, System.String thirdPart)
		{
			System.String combined = secondPart + thirdPart;
			if (factory.Qt() == true)
			{
				if (permittedSecondaryLength > 0)
				{
					if (combined.Length >= permittedSecondaryLength)
					{
						combined = ColumnDefinitionBuilder.W(secondPart, 0, permittedSecondaryLength - thirdPart.Length) + thirdPart;
					}
				}
			}
			return combined;
		}
	}
}
