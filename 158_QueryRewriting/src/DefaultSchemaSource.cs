/*
 * Stores a config reader connection and reports fixed type names, "TABLE" for tables and "VIEW"
 * for views. A new array is returned on every call, and both methods are virtual so a subclass can
 * report other types.
 */
namespace QueryRewriting {
    internal class DefaultSchemaSource : ISchemaSource, IRecordStore
    {
        private ConfigReader connection;

        public void SetConnection(ConfigReader a)
        {
            connection = a;
        }


        public ConfigReader GetConnection()
        {
            ConfigReader result = connection;
            return result;
        }

        public virtual string[] GetTableTypes()
        {
            string[] types = new string[] { "TABLE" };
            return types;
        }

        public virtual string[] GetViewTypes()
        {
            string[] types = new string[] { "VIEW" };
            return types;
        }
    }
}
