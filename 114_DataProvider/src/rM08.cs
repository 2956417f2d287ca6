using System;

namespace DataProvider
{
	/// <summary>
	///  Class that encapsulates the connection options specified in the connection
	///  string
	/// </summary>
	internal sealed class ConnectionSettings
	{
		/// <summary>
		/// Builds the settings from the connection string. Each numeric or boolean option is parsed
		/// inside its own try block, so a value that fails to parse leaves that field at its
		/// initializer and the remaining options are still read.
		/// </summary>
		internal static ConnectionSettings Load(IDataSource source)
		{
			ConnectionSettings settings = new ConnectionSettings();
			settings.Server = source.GetSetting("server");
			try
			{
				// Falls back to 27017 when the port is absent. An unparsable port is swallowed,
				// and the field keeps its own initializer, which is also 27017.
				settings.Port = NameUtil.l(source.GetSetting("port"), 27017);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.Timeout = NameUtil.l(source.GetSetting("Timeout"), 30);
			}
			catch (Exception)
			{
			}
			try
			{
				// The default for UseSSL comes from the provider-wide configuration rather than a
				// constant, so an absent value follows the global setting.
				settings.UseSsl = NameUtil.TT(source.GetSetting("UseSSL"), ProviderBootstrap.Settings.f(ConfigKey.UseSsl));
			}
			catch (Exception)
			{
			}
			try
			{
				settings.SslClientCertType = NameUtil.fq(source.GetSetting("SSLClientCertType"));
			}
			catch (Exception)
			{
			}
			settings.SslClientCert = source.GetSetting("SSLClientCert");
			settings.SslClientCertPassword = source.GetSetting("SSLClientCertPassword");
			settings.SslClientCertSubject = source.GetSetting("SSLClientCertSubject");
			settings.SslServerCert = source.GetSetting("SSLServerCert");
			settings.FirewallServer = source.GetSetting("FirewallServer");
			try
			{
				// -1 is the fallback used when no firewall port is given.
				settings.FirewallPort = NameUtil.l(source.GetSetting("FirewallPort"), -1);
			}
			catch (Exception)
			{
			}
			settings.FirewallUser = source.GetSetting("FirewallUser");
			settings.FirewallPassword = source.GetSetting("FirewallPassword");
			settings.FirewallType = source.GetSetting("FirewallType");
			settings.User = source.GetSetting("user");
			settings.Password = source.GetSetting("password");
			
			try
			{
				settings.PageSize = NameUtil.l(source.GetSetting("PageSize"), 4096);
			}
			catch (Exception)
			{
				
			}
			
			settings.LogFile = source.GetSetting("Logfile");
			
			try
			{
				settings.Verbosity = NameUtil.l(source.GetSetting("Verbosity"), 0);
			}
			catch (Exception)
			{
				
			}
			
			settings.MaxLogFileSize = source.GetSetting("maxlogfilesize");
			settings.AuthDatabase = source.GetSetting("authdatabase");
			settings.AuthMechanism = source.GetSetting("authmechanism");
			settings.Database = source.GetSetting("database");
			try
			{
				settings.SlaveOk = NameUtil.TT(source.GetSetting("slaveok"), false);
			}
			catch (Exception)
			{
			}
			settings.ReadPreference = source.GetSetting("readpreference");
			try
			{
				settings.StrictMode = NameUtil.TT(source.GetSetting("strictmode"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.GenerateId = NameUtil.TT(source.GetSetting("generateid"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.FlattenObjects = NameUtil.TT(source.GetSetting("FlattenObjects"), false);
			}
			catch (Exception)
			{
			}
			// The fallback used here is "0", which differs from the field initializer "-1". Only a
			// path that never calls Load would see "-1".
			settings.FlattenArrays = NameUtil.TW(source.GetSetting("FlattenArrays"), "0");
			// Only the first character of this separator is used when the select plan builds
			// column paths. A multi-character value is therefore truncated there, and an empty
			// value would make that indexing throw.
			settings.PeriodsSeparator = NameUtil.TW(source.GetSetting("PeriodsSeparator"), ".");
			try
			{
				settings.ContinueOnError = NameUtil.TT(source.GetSetting("continueonerror"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.SingleRemove = NameUtil.TT(source.GetSetting("singleremove"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				// The fallback here is true, while the field initializer is false. Load always
				// assigns this field, so the initializer only matters if parsing throws.
				settings.MultiUpdate = NameUtil.TT(source.GetSetting("multiupdate"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.Upsert = NameUtil.TT(source.GetSetting("upsert"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				// RowScanDepth must be read before TypeDetection, because ScanOptions.Parse
				// receives the depth that has already been parsed.
				settings.RowScanDepth = NameUtil.l(source.GetSetting("RowScanDepth"), 100);
			}
			catch (Exception)
			{
			}
			string typeDetectionScheme = source.GetSetting("TypeDetectionScheme");
			// TypeDetectionScheme is passed through unparsed; ScanOptions.Parse handles a missing
			// value together with the scan depth.
			settings.TypeDetection = ScanOptions.Parse(typeDetectionScheme, settings.RowScanDepth);
			
			try
			{
				settings.SerializeDateTimeAsUnixTs = NameUtil.TT(source.GetSetting("serializedatetimeasunixts"), false);
			}
			catch (Exception)
			{
				
			}
			return settings;
		}
		public string Server;
		internal int SslClientCertType;
		internal string SslClientCert;
		internal string SslClientCertPassword;
		internal string SslClientCertSubject;
		internal string SslServerCert;
		public string FirewallServer;
		public int FirewallPort;
		public string FirewallUser;
		public string FirewallPassword;
		public string FirewallType;
		public string User;
		public string Password;
		public string AuthMechanism;

		public string AuthDatabase;
		public string Database;
		public string ReadPreference;
		public ScanOptions TypeDetection;
		public string LogFile;
		public string MaxLogFileSize;
		public int Port = 27017;
		public bool UseSsl = false;
		public int Timeout = 30;
		public bool SlaveOk = false;
		public bool StrictMode = true;
		public bool GenerateId = false;
		public bool FlattenObjects = false;
		public string FlattenArrays = "-1";
		public string PeriodsSeparator = ".";
		public bool ContinueOnError = true;
		public bool SingleRemove = false;
		public bool MultiUpdate = false;
		public bool Upsert = false;
		public int RowScanDepth = 100;
		/// <summary>
		/// Load never assigns this field, so it always stays at version 3.0.0.
		/// </summary>
		public ServerVersion MinServerVersion = ServerVersion.Version3;
		public int PageSize = 4096;
		public int Verbosity = 0;
		
		public bool SerializeDateTimeAsUnixTs = false;

		private ConnectionSettings()
		{
		}
	}

	/// <summary>
	///  represents the MongoDB server version
	/// </summary>
	internal sealed class ServerVersion
	{
		/// <summary>
		/// Parses a dotted "major.minor.patch" string. Any failure (null input, fewer than three
		/// parts, non-numeric text) keeps whatever was parsed up to that point, with the major
		/// defaulting to 3 and the others to 0. For example, "4.2" gives 4.2.0 and "x" gives 3.0.0.
		/// </summary>
		protected internal ServerVersion(string version)
		{
			int[] array = new int[3];
			array[0] = 3;
			try
			{
				string[] array2 = NameUtil.TM(version, ".");
				array[0] = int.Parse(array2[0]);
				array[1] = int.Parse(array2[1]);
				array[2] = int.Parse(array2[2]);
			}
			catch (Exception)
			{
			}
			this.Major = array[0];
			this.Minor = array[1];
			this.Patch = array[2];
		}
		public readonly int Major;
		public readonly int Minor;
		public readonly int Patch;
		public static ServerVersion Version2 = new ServerVersion("2.0.0");
		public static ServerVersion Version3 = new ServerVersion("3.0.0");
	}

	/// <summary>
	///  Processes the specified command against the data source.
	/// </summary>
	internal sealed class UnsupportedSyntaxChecker : OY
	{
		/// <summary>
		///  Processes the specified command against the MongoDB data source.
		/// </summary>
		/// 
		/// <param name="command">
		///  Command object.
		/// </param>
		/// 
		/// <returns>
		///  Indication of whether the specified command is a valid
		///  command for the MongoDB data source.
		/// </returns>
		protected internal override IMetadataSource ac(SourceNode2 command)
		{
			IMetadataSource oSVar;
			// A BinaryExpression command is always accepted without any further checks.
			if (command is BinaryExpression)
			{
				oSVar = new OY.fK(XW.Accepted);
			}
			else
			{
				try
				{
					// When the property named L is set, every other command is rejected. The same
					// rejection happens if reading or parsing that property throws.
					if (!NameUtil.TT(ay().GetSetting(PropertyNames.L), false))
					{
						oSVar = base.ac(command);
						return oSVar;
					}
				}
				catch (Exception)
				{
				}
				oSVar = new OY.fK(XW.Rejected);
			}
			return oSVar;
		}

		/// <summary>
		///  Processes the specified test for the MongoDB data source.
		/// </summary>
		/// 
		/// <param name="column">
		///  generic query test.
		/// </param>
		/// 
		/// <returns>
		///  indication of whether we are able to support the command
		/// </returns>
		protected internal override bool at(ColumnDefinition column)
		{
			bool flag;
			// This check rejects only a column whose function name passes RelationChecker.j and
			// whose first argument is a binding or another column expression. Every other column
			// is left to the base check.
			if (!(column is ColumnExpression2) || !RelationChecker.j(column.A()))
			{
				flag = base.at(column);
				return flag;
			}
			ColumnExpression2 expression = (ColumnExpression2)column;
			TableSource operand = expression.j().X(0);
			if (!(operand is BindingExpression) && !(operand is ColumnExpression2))
			{
				flag = base.at(column);
				return flag;
			}
			p(XW.Unsupported);
			v(column);
			flag = false;
			return flag;
		}

		/// <summary>
		///  Processes the specified search condition while searching against
		///  the MongoDB data source.
		/// </summary>
		/// 
		/// <param name="condition">
		///  query search condition.
		/// </param>
		/// 
		/// <returns>
		///  indication of whether we are able to support the query search
		///  condition
		/// </returns>
		protected internal override bool ax(TableSource condition)
		{
			bool flag;
			if (!(condition is global::BinaryExpression))
			{
				flag = base.ax(condition);
				return flag;
			}
			global::BinaryExpression binary = (global::BinaryExpression)condition;
			TableSource left = binary.ih();
			TableSource right = binary.iZ();
			if (!(left is ColumnExpression2))
			{
				// A non-function left side compared against a SourceMapping is rejected outright.
				if (right is SourceMapping)
				{
					p(XW.Unsupported);
					v(binary);
					flag = false;
					return flag;
				}
				flag = base.ax(condition);
				return flag;
			}
			// A comparison with a function on its left side is supported only when the function
			// name matches an aggregate name or a content kind. Any other function is marked
			// unsupported.
			string funcName = NameUtil.qd(((ColumnExpression2)left).A());
			bool known = false;
			foreach (string name in SearchHelpers.AggregateNames)
			{
				if (NameUtil.TF(name, funcName))
				{
					known = true;
				}
			}
			foreach (string name in SearchHelpers.ContentKinds)
			{
				if (NameUtil.TF(name, funcName))
				{
					known = true;
				}
			}
			if (known)
			{
				flag = true;
				return flag;
			}
			p(XW.Unsupported);
			v(binary);
			flag = false;
			return flag;
		}

		/// <summary>
		///  Processes the specified query for the MongoDB data source.
		/// </summary>
		/// 
		/// <param name="table">
		///  query object.
		/// </param>
		/// 
		/// <returns>
		///  indication of whether the specified command is a valid
		///  command for the MongoDB data source.
		/// </returns>
		protected internal override bool aP(TableRef table)
		{
			bool flag;
			if (table.B())
			{
				// A table reference is accepted only if CollectionInfo.TryCreate can map it to a
				// collection; otherwise the reference is reported as unsupported.
				CollectionInfo collection = CollectionInfo.TryCreate(table, aww);
				if (collection != null)
				{
					flag = true;
				}
				else
				{
					p(XW.Unsupported);
					v(table);
					flag = false;
				}
			}
			else
			{
                flag = base.aP(table);
			}
			return flag;
		}

		/// <summary>
		///  Processes the orderby expression while issuing a query against
		///  the MongoDB data source.
		/// </summary>
		/// 
		/// <param name="orderBy">
		///  order by search condition.
		/// </param>
		/// 
		/// <returns>
		///  indication of whether we are able to support this OrderBy clause
		/// </returns>
		protected internal override bool am(TableSource orderBy)
		{
			bool flag;
			// Only plain SourceMapping expressions may be used for ordering.
			if (!(orderBy is SourceMapping))
			{
				p(XW.Unsupported);
				v(orderBy);
				flag = false;
			}
			else
			{
                flag = base.am(orderBy);
			}
			return flag;
		}

		/// <summary>
		///  Processes the GroupBy expression while issuing a query against
		///  the MongoDB data source.
		/// </summary>
		/// 
		/// <param name="groupBy">
		///  group by search condition.
		/// </param>
		/// 
		/// <returns>
		///  indication of whether we are able to support this GroupBy clause
		/// </returns>
		protected internal override bool aS(FilterNode groupBy)
		{
			TableSource expression = groupBy.B();
			bool flag;
			// Grouping by a function expression is rejected; any other expression is left to the
			// base check.
			if (!(expression is ColumnExpression2))
			{
				flag = base.aS(groupBy);
                return flag;
            }
            p(XW.Unsupported);
            v(groupBy);
            bool flag2 = false;
            return flag2;
		}
	}
}
