/*
 * Abstract data source that keeps a driver name and connection string for subclasses, which supply
 * the lifecycle, the table, procedure and column lookups, and query and update execution.
 */
namespace App.Keyed
{
	internal abstract class DataSource
	{
		protected string DriverName;
		protected string ConnectionString;

		public abstract void Close();

		public abstract void Initialize();

		public abstract void Refresh();

		public abstract ColumnInfo2[] GetTables(string a, string b);

		public abstract ColumnInfo2[] GetProcedures(string a, string b);

		public abstract ColumnInfo[] GetColumns(string a, string b, string c);

		public abstract IExecutionHandle ExecuteQuery(BatchRequest a, ParameterList<Parameter> b, int c);

		public abstract int ExecuteUpdate(BatchRequest a, ParameterList<Parameter> b);

		public abstract IExecutionHandle ExecuteReader(BatchRequest a, ParameterList<Parameter> b);

		/// <summary>
		/// DataSourceManager calls Initialize on a new instance before it caches it.
		/// </summary>
		protected DataSource(string a, string b)
		{
			this.DriverName = a;
			this.ConnectionString = b;
		}
	}
}
