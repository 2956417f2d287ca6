/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace QueryEngine {
	internal class EmptyHelper {
		public EmptyHelper()
		{
		}
	}
}
