/*
 * Provides one shared factory, built by the static constructor, that hands out this connector's
 * ADO.NET provider objects. Each Create method returns a new instance of the matching Provider
 * class on every call, so callers never share commands, connections, adapters, parameters,
 * builders or enumerators through the factory.
 */
using System.Data.Common;
namespace SalesforceConnector
{
	internal class ConnectorProviderFactory : DbProviderFactory
	{
		/// <summary>
		/// Public and writable; the private constructor means only the static constructor below
		/// fills it.
		/// </summary>
		public static ConnectorProviderFactory Instance = null;
		public static object SyncRoot = new object();
		public override bool CanCreateDataSourceEnumerator
		{
			get
			{
				bool result = false;
				return result;
			}
		}
		/// <summary>
		/// Private so instances come only through the static constructor.
		/// </summary>
		private ConnectorProviderFactory()
		{
		}
		/// <summary>
		/// Runs once per type, filling Instance under SyncRoot and only while it is still null.
		/// </summary>
		static ConnectorProviderFactory()
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(ConnectorProviderFactory.SyncRoot, ref lockTaken);
				bool flag = ConnectorProviderFactory.Instance == null;
				if (flag)
				{
					ConnectorProviderFactory.Instance = new ConnectorProviderFactory();
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ConnectorProviderFactory.SyncRoot);
				}
			}
		}
		public override DbCommand CreateCommand()
		{
			DbCommand result = new ProviderCommand();
			return result;
		}
		public override DbCommandBuilder CreateCommandBuilder()
		{
			DbCommandBuilder result = new ProviderCommandBuilder();
			return result;
		}
		public override DbConnection CreateConnection()
		{
			DbConnection result = new ProviderConnection();
			return result;
		}
		public override DbDataAdapter CreateDataAdapter()
		{
			DbDataAdapter result = new ProviderDataAdapter();
			return result;
		}
		public override DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			DbDataSourceEnumerator result = new ProviderDataSourceEnumerator();
			return result;
		}
		public override DbParameter CreateParameter()
		{
			DbParameter result = new ProviderParameter();
			return result;
		}
		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			DbConnectionStringBuilder result = new ProviderConnectionStringBuilder();
			return result;
		}
	}
}
