/*
 * Declares an empty type whose only member is a public parameterless constructor.
 */
namespace dzo150j
{
	internal class GhG
	{
		public GhG()
		{
		}
	}
}
