/*
 * A DbProviderFactory that hands out a new Cmz, Cqw, CqC, CqF, Cqy, Cqj or CqU on each Create
 * call. Callers reach it through the single Instance, which is built when the type is first used.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal class DataProviderFactory : System.Data.Common.DbProviderFactory
	{
		/// <summary>
		/// Set by the static constructor. The field itself is public and writable, so other code
		/// can reassign it.
		/// </summary>
		public static DataProviderFactory Instance = null;

		public static object SyncRoot = new object();

		/// <summary>
		/// Private, so code outside the class cannot create factories besides Instance.
		/// </summary>
		private DataProviderFactory() : base()
		{
		}

		static DataProviderFactory()
		{
			object b;
			// Field initializers run before this block, so SyncRoot is already set when it is
			// locked. The lock plus the null check assign Instance once.
			System.Threading.Monitor.Enter(b = DataProviderFactory.SyncRoot);
			try
			{
				bool c = !(DataProviderFactory.Instance == null);
				if (!c)
				{
					DataProviderFactory.Instance = new DataProviderFactory();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(b);
			}
		}

		public override bool CanCreateDataSourceEnumerator
		{
			get
			{
				bool b = false;
				return b;
			}
		}

		public override System.Data.Common.DbCommand CreateCommand()
		{
			System.Data.Common.DbCommand b = new Cmz();
			return b;
		}

		public override System.Data.Common.DbCommandBuilder CreateCommandBuilder()
		{
			System.Data.Common.DbCommandBuilder b = new Cqw();
			return b;
		}

		public override System.Data.Common.DbConnection CreateConnection()
		{
			System.Data.Common.DbConnection b = new CqC();
			return b;
		}

		public override System.Data.Common.DbDataAdapter CreateDataAdapter()
		{
			System.Data.Common.DbDataAdapter b = new CqF();
			return b;
		}

		public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			System.Data.Common.DbDataSourceEnumerator b = new Cqy();
			return b;
		}

		public override System.Data.Common.DbParameter CreateParameter()
		{
			System.Data.Common.DbParameter b = new Cqj();
			return b;
		}

		public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			System.Data.Common.DbConnectionStringBuilder b = new CqU();
			return b;
		}
	}
}
