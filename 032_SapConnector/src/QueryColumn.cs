/*
 * Holds one result column's name and its upper-cased data type, which defaults to STRING.
 */
namespace SapConnector
{
	internal sealed class QueryColumn
	{
		public string dataType = "STRING";
		public string columnName = "";
	}
}
