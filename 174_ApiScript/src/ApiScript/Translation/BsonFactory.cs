/*
 * Empty internal class with only a parameterless constructor and no state.
 */
namespace ApiScript.Translation
{
	internal class BsonFactory
	{
		public BsonFactory()
		{
		}
	}

}
