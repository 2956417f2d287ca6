/*
 * Declares an internal class with only a public parameterless constructor.
 */
namespace QueryEngine
{
	internal class EmptyHelper
	{
		public EmptyHelper()
		{
		}
	}
}
