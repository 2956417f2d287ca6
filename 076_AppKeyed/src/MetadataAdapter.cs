/*
 * Adapts a ConnectionInfo to the DataSource base by forwarding Initialize, Refresh, Close and the
 * catalog queries straight to it. Each of the three execute methods builds a fresh batch builder
 * from a new BuilderFactory for the request and runs it with the given parameters. The execute
 * methods differ only in what they hand back.
 */
namespace App.Keyed
{
    internal sealed class MetadataAdapter : DataSource
    {
        private ConnectionInfo connection;

        public MetadataAdapter(ConnectionInfo connection, string name, string settings) : base(name, settings)
        {
            this.connection = connection;
        }

        public override void Close()
        {
            connection.Close();
        }

        public override void Initialize()
        {
            connection.Open();
        }

        public override void Refresh()
        {
            connection.Refresh();
        }

        public override ColumnInfo2[] GetTables(string catalog, string schema)
        {
            ColumnInfo2[] tables = connection.GetTables(catalog, schema);
            return tables;
        }

        public override ColumnInfo2[] GetProcedures(string catalog, string schema)
        {
            ColumnInfo2[] procedures = connection.GetProcedures(catalog, schema);
            return procedures;
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            ColumnInfo[] columns = connection.GetColumns(catalog, schema, table);
            return columns;
        }

        public override IExecutionHandle ExecuteQuery(BatchRequest request, ParameterList<Parameter> parameters, int maxRows)
        {
            IBatchBuilder builder = new BuilderFactory().Create(connection, request);
            IExecutionHandle handle = builder.Execute(parameters);
            return handle;
        }

        /// <summary>
        /// Runs the batch and reports only the handle's update count; the handle itself is not
        /// returned to the caller.
        /// </summary>
        public override int ExecuteUpdate(BatchRequest request, ParameterList<Parameter> parameters)
        {
            IBatchBuilder builder = new BuilderFactory().Create(connection, request);
            IExecutionHandle handle = builder.Execute(parameters);
            int count = handle.GetUpdateCount();
            return count;
        }

        /// <summary>
        /// Same path as ExecuteQuery but without a row limit argument; the caller reads rows from
        /// the returned handle.
        /// </summary>
        public override IExecutionHandle ExecuteReader(BatchRequest request, ParameterList<Parameter> parameters)
        {
            IBatchBuilder builder = new BuilderFactory().Create(connection, request);
            IExecutionHandle handle = builder.Execute(parameters);
            return handle;
        }
    }
}
