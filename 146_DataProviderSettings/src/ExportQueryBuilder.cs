using System;

namespace DataProviderSettings
{
	sealed class ExportQueryBuilder : CachingQueryBuilder
	{
		private ClientInfo targetTable;
		private String targetUrl;
		private String targetProtocol;
		private String targetConnection;

		protected internal override void PrepareSchema()
		{
			IUpdateStatement p_bbd = query.AsDeleteModel();
			targetTable = p_bbd.GetTarget();
			targetUrl = p_bbd.GetTargetUrl();

			String quickTar = targetUrl;
			ClientInfo item = targetTable;

			if (KeywordHelper.IsNullOrEmpty(quickTar))
				quickTar = item.GetCatalog();

			if (KeywordHelper.IsNullOrEmpty(quickTar))
				quickTar = item.GetSchema();

			if (KeywordHelper.IsNullOrEmpty(quickTar))
				quickTar = item.GetTable();

			String[] scheme_and_name = SplitUrl(quickTar);

			// Without "://" SplitUrl returns null, targetProtocol stays unset, and BuildStatement
			// then returns the base result unchanged.
			if (scheme_and_name != null && scheme_and_name.Length == 2)
			{
				targetProtocol = scheme_and_name[0];
				targetConnection = scheme_and_name[1];
			}

			if (!KeywordHelper.IsNullOrEmpty(targetProtocol))
			{
				// The raw option may be absent, a ServiceContext or a provider name string. In
				// each case the statement is rendered for that provider and reparsed, replacing
				// query before the base PrepareSchema sees it; absent falls back to a fixed
				// default provider name.
				Object p_o = connection.GetRawOption(CacheFeature.CacheProvider);

				if (null == p_o)
				{
					query = ParsedStatement.Parse(RequestSender.ForProvider("Sqlite").Render(p_bbd.GetStatement()));
				}
				else if (p_o is ServiceContext)
				{
					query = ParsedStatement.ParseWithContext(RequestSender.ForContext((ServiceContext)p_o).Render(p_bbd.GetStatement()), (ServiceContext)p_o);
				}
				else
				{
					query = ParsedStatement.Parse(RequestSender.ForProvider((String)p_o).Render(p_bbd.GetStatement()));
				}
			}

			base.PrepareSchema();
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();

			// Rejects the operation when allowOperation is set and the connection lacks the
			// SelectInto permission flag.
			if (allowOperation && !connection.HasPermission(PermissionFlags.SelectInto))
			{
				throw ErrorFactory.Create("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", "SELECT INTO");
			}
		}

		protected internal override IRowSet BuildStatement()
		{
			IRowSet src = base.BuildStatement();

			// No scheme means no external target, so the source result is returned before the try
			// block and is not closed here.
			if (KeywordHelper.IsNullOrEmpty(targetProtocol))
			{
				return src;
			}

			try
			{
				ConnectionStringPair repObj = null;
				ConnectionStringBuilder newOsrStr = new ConnectionStringBuilder();
				ConnectionStringParser m = new ConnectionStringParser(targetConnection);

				// create new connection string from the old one with added BOM attribute
				while ((repObj = m.Next()) != null)
				{
					newOsrStr.Append(repObj.Key, repObj.Value);
				}
				// The value comes from the source connection's OutputBom setting, true when unset,
				// converted by KeywordHelper.ToBoolString.
				newOsrStr.Append("OutputBom", KeywordHelper.ToBoolString(connection.GetBoolSetting("OutputBom", true)));

				targetConnection = newOsrStr.Build(); // Set destination string

				ProviderContext dest = OpenTarget(targetProtocol, targetConnection);
				dest.LoadOptions();

				ColumnInfo[] src_type = src.GetColumns();
				ParsedStatement ddkType_org = ParsedStatement.Parse(BuildCreateTable(targetTable, src_type));

				dataReader = dest.CreateCursor(new CommandRequest(ddkType_org, 1, null, null));	// Create external table
				IRowSet insert = dest.ExecuteStatement(dataReader, null, 0);
				// The create-table result is closed at once, and dataReader now refers to the
				// target cursor rather than a source one.
				insert.CloseSource();

				ParsedStatement qdk2 = ParsedStatement.Parse(BuildInsert(targetTable, src_type));

				CommandRequest ki = new CommandRequest(qdk2, 1, null, null);
				IDocumentContext gen = dest.CreateCursor(ki);	// Create insert statement
				// The insert is prepared once and re-executed for every source row with new
				// parameter values.
				dest.PrepareCursor(gen);

				ColumnBinder param = CreateParameters(src_type);
				int count = 0;
				while (src.MoveNext())
				{
					// Initialize parameters
					for (int i = 0; i < param.Size(); i++)
					{
						// Parameters are positional: source column i fills parameter i. This holds
						// because CreateParameters and BuildInsert both follow the src_type order.
						param.ItemAt(i).SetValue(src.GetValue(i));
					}

					IRowSet res = dest.ExecuteStatement(gen, param, 0);
					// Sums the row counts reported by each execution, so an empty source yields 0.
					count += res.GetSourceRowCount();
					res.CloseSource();
				}

				dest.Close(); // disconnect

				// The caller receives an update count rather than the copied rows.
				return (new ResultBuilder(connection, null)).ForUpdateCount(count).Build();
			}
			finally
			{
				src.CloseSource(); // auto close source
			}
		}

		private static String BuildCreateTable(ClientInfo t, ColumnInfo[] fields)
		{
			// create destination table
			RequestSender b = RequestSender.Create();
			b.SetCreateTable(new InsertStatement(null));
			b.SetTarget(t);
			ColumnList<CacheColumn> columns = new ColumnList<CacheColumn>();

			for (int i = 0; i < fields.Length; i++)
			{
				ColumnInfo field = fields[i];

				CacheColumn column = new CacheColumn();
				column.Name = field.GetName();
				// Precision and scale are stored as strings through String.Concat; for example, a
				// precision of 10 becomes "10".
				column.Precision = String.Concat(field.GetPrecision());
				column.Scale = String.Concat(field.GetScale());
				column.TypeName = GetSqlType(field.GetDataType());
				column.Size = field.GetColumnSize();
				columns.Add(column);
			}

			b.SetColumns(columns);

			return b.Build();
		}

		/// <summary>
		/// Maps numeric data type codes to SQL type names; any code not listed falls back to
		/// VARCHAR.
		/// </summary>
		private static String GetSqlType(int type)
		{
			switch (type)
			{
				case 16:
					return "VARCHAR";
				case 11:
					return "INT";
				case 12:
					return "BIGINT";
				case 10:
					return "SMALLINT";
				case 3:
					return "BIT";
				case 15:
					return "FLOAT";
				case 8:
					return "DOUBLE";
				case 7:
					return "DECIMAL";
				case 6:
					return "TIMESTAMP";
				case 5:
					return "DATE";
				case 17:
					return "TIME";
				case 1:
					return "BINARY";
				default:
					return "VARCHAR";
			}
		}

		private static String BuildInsert(ClientInfo id, ColumnInfo[] fields)
		{
			RequestSender b = RequestSender.Create();
			b.SetStatement(new InsertCommand(null));
			b.SetTarget(id);

			ColumnList<CommandNode> columns = new ColumnList<CommandNode>();

			for (int i = 0; i < fields.Length; i++)
			{
				ColumnInfo field = fields[i];
				columns.Add(new ColumnNode(field.GetName(), new ValueExpression("?")));
			}

			// The same node list feeds both the insert columns and the VALUES list, so each column
			// name is paired with its own "?" placeholder.
			b.SetInsertColumns(columns);
			b.SetValues(columns);

			return b.Build();
		}

		private static ColumnBinder CreateParameters(ColumnInfo[] fields)
		{
			ColumnBinder param = new ColumnBinder();

			for (int i = 0; i < fields.Length; i++)
			{
				ColumnInfo field = fields[i];
				// Each value starts as null and is filled per row in BuildStatement; name and data
				// type are copied from the source column.
				param.Add(new ColumnValue(field.GetName(), field.GetDataType(), null));
			}
			return param;
		}

		private static ProviderContext OpenTarget(String src, String dest)
		{
			SageConnection settings = new LicenseSession("Data Export Provider");

			// The whole connection string is stored under "_connection", and each parsed pair is
			// also stored under its normalized key.
			settings.SetProperty("_connection", dest);

			ConnectionStringParser conn = new ConnectionStringParser(dest);
			while (true)
			{
				// A parse error stops reading further pairs but keeps those already set.
				try
				{
					ConnectionStringPair rep = conn.Next();

					if (rep == null)
						break;

					settings.SetProperty(rep.NormalizedKey, rep.Value);
				}
				catch (Exception)
				{
					break;
				}
			}

			// Only the csv scheme, compared case-insensitively, is accepted; any other scheme
			// throws.
			if (StringHelper2.EqualsIgnoreCase(src, "csv")) return new CsvDataContext(settings, null);

			throw new ProviderException("", ErrorFactory.Format("Invalid database URL: '{0}'", src));
		}

		private static String[] SplitUrl(String url)
		{
			// The marker is searched in a lower-cased copy, but the parts are sliced from the
			// original text, so their case is kept. The result holds the parts before and after
			// the first "://", or is null for null input or a missing marker.
			String lu = url != null ? url.ToLower() : null;
			int mi = url != null ? lu.IndexOf("://") : -1;
			return url != null && mi > -1 ? new String[] { StringHelper2.Slice(url, 0, mi), StringHelper2.Slice(url, mi + 3, url.Length) } : null;
		}
	}
}
