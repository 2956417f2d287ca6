/*
 * Holds a name, alias, schema, execution mode and column list as plain fields behind get and set
 * methods. Nothing is checked, so each value stays exactly as set, null included. Alias and
 * columns have setters only.
 */
namespace QueryRewriting
{
    internal class RequestSettings
    {
        private string name;
        private string alias;
        private ColumnSpec2 schema;
        private ExecutionMode mode;
        /// <summary>
        /// Stays null until SetColumns is called.
        /// </summary>
        private ItemList<string> columns = null;

        public RequestSettings()
        {
        }

        public string GetName()
        {
            string result = name;
            return result;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public ExecutionMode GetMode()
        {
            ExecutionMode result = mode;
            return result;
        }

        public void SetMode(ExecutionMode value)
        {
            mode = value;
        }

        public void SetAlias(string value)
        {
            alias = value;
        }

        public ColumnSpec2 GetSchema()
        {
            ColumnSpec2 result = schema;
            return result;
        }

        public void SetSchema(ColumnSpec2 value)
        {
            schema = value;
        }

        public void SetColumns(ItemList<string> value)
        {
            columns = value;
        }
    }
}
