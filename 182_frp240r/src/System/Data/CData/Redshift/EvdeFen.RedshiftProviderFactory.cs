using System;
using System.Collections.Generic;
using frp240r;
namespace System.Data.CData.Redshift
{
    /// <summary>
	/// A factory class used for creating instances of the other ADO.NET classes.
	/// </summary>
	public class RedshiftProviderFactory:frp240r.JN,IServiceProvider
	{
		/// <summary>
		/// Returns a new connection object.
		/// </summary>
		/// <returns>A new connection object.</returns>
		public override System.Data.Common.DbConnection CreateConnection()
		{
			System.Data.Common.DbConnection new_connection = new RedshiftConnection();
			return new_connection;
		}

		/// <summary>
		/// Returns a new command object.
		/// </summary>
		/// <returns>A new command object.</returns>
		public override System.Data.Common.DbCommand CreateCommand()
		{
			System.Data.Common.DbCommand new_command = new RedshiftCommand();
			return new_command;
		}
		/// <summary>
		/// Returns a new connection string builder object.
		/// </summary>
		/// <returns>A new connection string builder object.</returns>
		public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			System.Data.Common.DbConnectionStringBuilder new_connection_string_builder = new ZenraRa.RedshiftConnectionStringBuilder();
			return new_connection_string_builder;
		}

		/// <summary>
		/// Returns a new parameter object.
		/// </summary>
		/// <returns>A new parameter object.</returns>
		public override System.Data.Common.DbParameter CreateParameter()
		{
			System.Data.Common.DbParameter new_parameter = new RedshiftParameter();
			return new_parameter;
		}

		///<summary>
		///Returns a new DbDataAdapter class.
		///</summary>
		///
		///<returns> A new DbDataAdapter class. </returns>
		public override System.Data.Common.DbDataAdapter CreateDataAdapter()
		{
			System.Data.Common.DbDataAdapter new_adapter = new RedshiftDataAdapter();
			return new_adapter;
		}


		/// <summary>
		/// Returns a new command builder object
		/// </summary>
		/// <returns> A new command builder </returns>
		public override System.Data.Common.DbCommandBuilder CreateCommandBuilder()
		{
			System.Data.Common.DbCommandBuilder new_builder = new RedshiftCommandBuilder();
			return new_builder;
		}

		public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			throw new NotSupportedException();
		}


		/// <summary>
		/// Returns a new permission object.
		/// </summary>
		/// <param name="state"> A permission state.</param>
		/// <returns> A new permission object. </returns>
		public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns commonly used information about the CData ADO.NET Provider for Redshift.
		/// </summary>
		/// <param name="platform"> The platform being used (i.e. dotnet) </param>
		/// <returns>
		/// A dictionary, where the key is a string indicating the name of the property and the value
		/// is a string representing the value of that property.
		/// </returns>
		public static Dictionary<System.String, System.String> GetInformation(string platform)
		{
			Dictionary<String, String> result = new Dictionary<String, String>();
			result.Add("Product",N.c("Product"));
			result.Add("Version",N.c("Version"));
			result.Add("Datasource",N.c("Datasource"));
			result.Add("NodeId",N.c("NodeId"));
			result.Add("HelpURL",N.c("HelpURL"));
			result.Add("SKU",N.c("SKU"));
			result.Add("Location",N.c("Location"));
			result.Add("Environment",N.c("Environment"));
			result.Add("AppCfg",N.c("AppCfg"));
			result.Add("MarketingCategory",N.c("MarketingCategory"));
			result.Add("RealDB",N.c("RealDB"));
			if (cJ.DE("sync",platform)) {
				result.Add(((TTr)92).ToString(),Olc.R.f((TTr)92));
				result.Add("DataSyncVersion",N.c("DataSyncVersion"));
				result.Add("DataSyncCategory",N.c("DataSyncCategory"));
			}
			if (!(cJ.DE("cloudhub",platform) || cJ.DE("enterprisehub",platform) || cJ.DE("sync",platform))) {
				result.Add("License",N.c("License"));
			}
			return result;
		}

		/// <summary>
		/// Returns a service object for the given type.
		/// This is used to allow for the retrieval of the IDbProviderServices implementation if the
		/// user has Entity Framework installed.
		/// The returned class is a RedshiftProviderServices class from the System.Data.CData.Redshift.Entities.EF6 assembly.
		/// </summary>
		/// <returns> A RedshiftProviderServices instance, or null.</returns>
		object IServiceProvider.GetService(Type serviceType)
		{
			//if the IDbProviderServices has been requested and we can retrieve the RedshiftProviderServices,
			//retrieve and return it.
			if (serviceType == dbProviderServicesType)
			{
				//attempt to grab the Instance field from the RedshiftProviderServices class
				System.Reflection.Assembly asm = System.Reflection.Assembly.Load("System.Data.CData.Redshift.Entities.EF6, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
				Type type = asm.GetType("System.Data.CData.Redshift.RedshiftProviderServices");

				if (type != null) {
					System.Reflection.FieldInfo field_info = type.GetField("Instance");
					if (field_info != null)
					{
						object instance = field_info.GetValue(null);
						return instance;
					}
				}
			}

			return null;
		}
		static RedshiftProviderFactory()
		{
			RedshiftProviderFactory.Instance = new RedshiftProviderFactory();
			dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
		}
		/// <summary>
		/// Gets an instance of the RedshiftProviderFactory.Use this property to create IDbProviderFactory interface. 
		/// </summary>
		public static RedshiftProviderFactory Instance = null;

		private static Type dbProviderServicesType;
	}
}
