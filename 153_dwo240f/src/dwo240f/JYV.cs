/*
 * Declares an empty type with only a parameterless constructor.
 */
namespace dwo240f
{
	internal class JYV
	{
		public JYV()
		{
		}
	}
}
