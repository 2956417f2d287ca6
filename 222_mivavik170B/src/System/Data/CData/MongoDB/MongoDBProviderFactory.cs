using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using mivavik170B;

namespace System.Data.CData.MongoDB {
	/// <summary>
	/// A factory to create instances of various MongoDB.NET objects.
	/// </summary>
	public class MongoDBProviderFactory : LN, IServiceProvider {
		/// <summary>
		///	The singleton instance of the MongoDB.NET factory.
		/// </summary>
		public static MongoDBProviderFactory Instance = new MongoDBProviderFactory();

		// This is a hack that allows EF to work generically across .Net 3.5 and 4.0.
		static Type dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);

		static MongoDBProviderFactory() {
		}

		/// <summary>
		/// Returns a strongly-typed <see cref="MongoDBConnection"/> instance.
		/// </summary>
		public override DbConnection CreateConnection() {
			DbConnection c = new MongoDBConnection();
			return c;
		}

		/// <summary>
		/// Returns a strongly-typed <see cref="MongoDBCommand"/> instance.
		/// </summary>
		public override DbCommand CreateCommand() {
			DbCommand c = new MongoDBCommand();
			return c;
		}

		/// <summary>
		/// Returns a strongly-typed <see cref="MongoDBConnectionStringBuilder"/> instance.
		/// </summary>
		public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
			DbConnectionStringBuilder c = new MongoDBConnectionStringBuilder();
			return c;
		}

		/// <summary>
		/// Returns a strongly-typed <see cref="MongoDBParameter"/> instance.
		/// </summary>
		public override DbParameter CreateParameter() {
			DbParameter p = new MongoDBParameter();
			return p;
		}

		/// <summary>
		/// Returns a strongly-typed <see cref="MongoDBDataAdapter"/> instance.
		/// </summary>
		public override DbDataAdapter CreateDataAdapter() {
			DbDataAdapter a = new MongoDBDataAdapter();
			return a;
		}

		/// <summary>
		/// Returns a strongly-typed <see cref="MongoDBCommandBuilder"/> instance.
		/// </summary>
		public override DbCommandBuilder CreateCommandBuilder() {
			DbCommandBuilder b = new MongoDBCommandBuilder();
			return b;
		}

		/// <summary>
		/// Code access permissions are not offered by this provider.
		/// </summary>
		public override CodeAccessPermission CreatePermission(PermissionState state) {
			throw new NotSupportedException();
		}

		public override DbDataSourceEnumerator CreateDataSourceEnumerator() {
			throw new NotSupportedException();
		}

		object IServiceProvider.GetService(Type serviceType) {
			// Matches only when the version 3.5 System.Data.Entity type loaded; otherwise the
			// field is null and this method always returns null.
			if (serviceType == dbProviderServicesType) {
				// Assembly.Load throws if the assembly is not found, so the null check below does
				// not cover a missing assembly.
				var cdataAssembly = System.Reflection.Assembly.Load("System.Data.CData.MongoDB.Entities, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf");
				if (cdataAssembly != null) {
					var cdataServices = cdataAssembly.GetType("System.Data.CData.MongoDB.MongoDBProviderServices");
					if (cdataServices != null) {
						// Reads the static Instance field, so null is passed as the target object.
						var instanceField = cdataServices.GetField("Instance");
						if (instanceField != null)
							return instanceField.GetValue(null);
					}
				}
			}
			return null;
		}
	}
}
