		
/*
 * Holds one column's name and its data type, which defaults to STRING.
 */
namespace SapConnector
{
    internal sealed class ColumnInfo2
    {
        public ColumnInfo2() {}
        public string DataType = "STRING";
        public string Name = "";
    }
}
