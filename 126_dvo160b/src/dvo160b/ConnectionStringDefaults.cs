namespace dvo160b {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data.Common;
	using System.Reflection;
	using System.Text;

	/// <summary>
	/// Connection strings of the databases the daemon surfaces.
	/// </summary>
	internal sealed class ConnectionStringDefaults
	{
		/// <summary>
		/// Completes a connection string with the driver's defaults: keys come out in lower case,
		/// quoted where needed, the given values first, then each setting of the driver's connection-string builder
		/// that is not given and has a non-empty default.
		/// </summary>
		internal static string AddDefaults(string connectionString)
		{
			DbConnectionStringBuilder given = new DbConnectionStringBuilder();
			given.ConnectionString = connectionString;
			Dictionary<string, string> settings = new Dictionary<string, string>();
			foreach (string key in given.Keys)
			{
				settings[key.ToLower()] = Convert.ToString(given[key]).Trim();
			}
			foreach (PropertyInfo property in EvdeFen.ODBC.Remoting.ODBCRemotingConfig.RSB_ODBC_CONNNECTION_BUILDER.GetProperties())
			{
				DisplayNameAttribute[] names = (DisplayNameAttribute[])property.GetCustomAttributes(typeof(DisplayNameAttribute), true);
				DefaultValueAttribute[] defaults = (DefaultValueAttribute[])property.GetCustomAttributes(typeof(DefaultValueAttribute), false);
				if (names.Length > 0 && defaults.Length > 0)
				{
					string key = names[0].DisplayName.ToLower();
					string value = defaults[0].Value == null ? "" : defaults[0].Value.ToString();
					if (!settings.ContainsKey(key) && !KlH.IsNullOrEmpty(value))
					{
						settings[key] = value;
					}
				}
			}
			StringBuilder result = new StringBuilder();
			foreach (string key in settings.Keys)
			{
				DbConnectionStringBuilder.AppendKeyValuePair(result, key, settings[key]);
			}
			return result.ToString();
		}
	}

}
