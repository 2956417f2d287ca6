/*
 * Plain data holder for a column's name, data type text and details.
 */
namespace QueryEngine
{
	internal class ColumnDefinition2
	{
		public string Name;

		public string DataType;

		public ColumnDetails Details;
	}
}
