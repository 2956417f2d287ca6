/*
 * Internal class with only a default constructor and no state.
 */
namespace rxo220u
{
	internal class Slu
	{
		public Slu()
		{
		}
	}
}
