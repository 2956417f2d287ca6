/*
 * Compares two ColumnDefinition values and returns a bool.
 */
namespace DataProvider
{
	internal interface IPairComparer
	{
		bool AreEqual(ColumnDefinition left, ColumnDefinition right);
	}
}
