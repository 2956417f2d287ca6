/*
 * Creates a SqlValue from a TableSource.
 */
namespace DataProvider
{
	internal interface IResultFactory
	{
		SqlValue Create(TableSource source);
	}
}
