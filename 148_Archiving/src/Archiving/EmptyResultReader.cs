/*
 * Declares a subclass of ErrorDetail that adds only a public parameterless constructor.
 */
namespace Archiving
{
	internal class EmptyResultReader : ErrorDetail
	{
		public EmptyResultReader()
		{
		}
	}
}
