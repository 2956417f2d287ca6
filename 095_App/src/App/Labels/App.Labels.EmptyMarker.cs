/*
 * Declares another stateless class with no fields and an empty constructor.
 */
namespace App.Labels
{
	class EmptyMarker
	{
		public EmptyMarker()
		{
		}
	}
}
