/*
 * Gives a value plus minimum and maximum objects.
 */
namespace QueryRewriting {
	internal interface IValueSource
	{
		object GetValue();

		object GetMinimum();

		object GetMaximum();
	}
}
