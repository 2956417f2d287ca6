/*
 * Declares a stateless class with an empty public parameterless constructor.
 */
namespace App.Labels
{
	class EmptyBase
	{
		public EmptyBase()
		{
		}
	}
}
