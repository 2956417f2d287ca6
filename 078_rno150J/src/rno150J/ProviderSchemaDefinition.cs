/*
 * Holds an integer kind together with column and parameter definition arrays, and gives
 * bounds-checked access to each array. The arrays are kept by reference, so later changes made by
 * the caller show through. A null array makes its count and its accessor throw
 * NullReferenceException.
 */
namespace rno150J
{
    internal sealed class ProviderSchemaDefinition
    {
        private ColumnDefinition[] columns;
        private ColumnDefinition[] parameters;
        private int kind;

        public ProviderSchemaDefinition(int kind, ColumnDefinition[] columns, ColumnDefinition[] parameters)
        {
            this.columns = columns;
            this.parameters = parameters;
            this.kind = kind;
        }

        public int GetKind()
        {
            int result = kind;
            return result;
        }

        public int GetParameterCount()
        {
            int count = parameters.Length;
            return count;
        }

        public int GetColumnCount()
        {
            int count = columns.Length;
            return count;
        }

        public ColumnDefinition GetParameter(int index)
        {
            ColumnDefinition parameter;
            // Valid indexes run from 0 to count minus one. Any negative value, or the count
            // itself, raises XZS with code 3 and a message built by XSY.p from the index.
            bool outOfRange = index <= -1 || !(index < GetParameterCount());
            if (!outOfRange)
            {
                parameter = parameters[index];
            }
            else
            {
                int errorCode = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = index;
                throw new XZS(errorCode, XSY.p(message, args));
            }
            return parameter;
        }

        public ColumnDefinition GetColumn(int index)
        {
            ColumnDefinition column;
            // Applies the same range rule as GetParameter to the column array.
            bool outOfRange = index <= -1 || !(index < GetColumnCount());
            if (!outOfRange)
            {
                column = columns[index];
            }
            else
            {
                int errorCode = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = index;
                throw new XZS(errorCode, XSY.p(message, args));
            }
            return column;
        }
    }
}
