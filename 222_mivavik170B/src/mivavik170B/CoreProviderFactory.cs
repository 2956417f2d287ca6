/*
 * Implements a DbProviderFactory singleton whose Create methods each return a new instance of an
 * internal type. These cover the command, builder, connection, adapter, data-source enumerator,
 * parameter and connection-string-builder counterparts of a single provider.
 */
using System.Data.Common;
using System.Security.Permissions;
using System.Security;

namespace mivavik170B {	
	internal class CoreProviderFactory : DbProviderFactory {
		/// <summary>
		/// The private constructor leaves the static Instance as the only route to a factory.
		/// </summary>
		private CoreProviderFactory() {}

		public static CoreProviderFactory Instance=null;
		public static object SyncLock=new object();
		
		/// <summary>
		/// The static constructor runs once, before the type's statics are first used, so Instance
		/// is set by the time callers first read it.
		/// </summary>
		static CoreProviderFactory() {
			lock(SyncLock) {
				if(Instance==null) {
					Instance = new CoreProviderFactory();
				}
			}
		}
		
		public override bool CanCreateDataSourceEnumerator {
			get {
				bool r=false;
				return r;
			}
		}

		public override DbCommand CreateCommand() {
			DbCommand v = new gAM();
			return v;
		}

		public override DbCommandBuilder CreateCommandBuilder() {
			DbCommandBuilder v = new gAI();
			return v;
		}

		public override DbConnection CreateConnection() {
			DbConnection v = new gAs();
			return v;
		}

		public override DbDataAdapter CreateDataAdapter() {
			DbDataAdapter v = new gAJ();
			return v;
		}
		
		public override DbDataSourceEnumerator CreateDataSourceEnumerator() {
			DbDataSourceEnumerator v = new gAA();
			return v;
		}

		public override DbParameter CreateParameter() {
			DbParameter v = new gzV();
			return v;
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
			DbConnectionStringBuilder B = new gAC();
			return B;
		}
	}
}
