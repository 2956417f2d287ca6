/*
 * Plain holder of a column name, its value as text and a data type name, used for keys, values and
 * bound parameters.
 */
namespace QueryRewriting
{
    internal class ColumnValue
    {
        public string Name;
        public string Value;
        public string DataType;

        public ColumnValue(string a, string b, string d)
        {
            Name = a;
            Value = b;
            DataType = d;
        }
    }
}
