namespace QueryEngine
{
    internal class TableTypeProvider : CacheConfig, IOwnedComponent
    {
        private IResultSource connection;

        public void SetConnection(IResultSource connection)
        {
            this.connection=connection;
        }

        public IResultSource GetConnection()
        {
            return this.connection;
        }

        /// <summary>
        /// Gets the supported table types
        /// </summary>
        /// <returns> the table types </returns>
        public virtual string[] GetTableTypes()
        {
            return new string[] { "TABLE" };
        }

        /// <summary>
        /// Gets the supported view types
        /// </summary>
        /// <returns> the view types </returns>
        public virtual string[] GetViewTypes()
        {
            return new string[] { "VIEW" };
        }
    }
}
