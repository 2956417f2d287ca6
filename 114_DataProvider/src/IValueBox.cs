/*
 * Exposes current, original and default values as object.
 */
namespace DataProvider
{
	internal interface IValueBox
	{
		object GetValue();
		object GetOriginalValue();
		object GetDefaultValue();
	}
}
