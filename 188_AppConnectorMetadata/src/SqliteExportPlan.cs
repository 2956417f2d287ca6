namespace App.Connector.Metadata
{
	internal sealed class SqliteExportPlan : CachedQueryPlan
	{
		private TableName targetTable;

		private string intoTarget;

		private string exportScheme;

		private string exportConnection;

		protected internal override void ResolveProvider()
		{
			eHT into = base.C.g();
			this.targetTable = into.v();
			this.intoTarget = into.b();
			// The target text is the first non-empty one of b(), then h(), v() and J() of the
			// table name.
			string text = this.intoTarget;
			TableName table = this.targetTable;
			bool flag = StringHelper.Ov(text);
			if (flag)
			{
				text = table.h();
			}
			bool flag2 = StringHelper.Ov(text);
			if (flag2)
			{
				text = table.v();
			}
			bool flag3 = StringHelper.Ov(text);
			if (flag3)
			{
				text = table.J();
			}
			string[] parts = SplitUrl(text);
			bool flag4 = parts != null && parts.Length == 2;
			if (flag4)
			{
				this.exportScheme = parts[0];
				this.exportConnection = parts[1];
			}
			// Without a scheme, the source is left as it is and the plan behaves like its base.
			bool flag5 = !StringHelper.Ov(this.exportScheme);
			if (flag5)
			{
				object obj = this.bbd.CV(ConnectionFlag.e);
				bool flag6 = null == obj;
				if (flag6)
				{
					base.C = TableSource.v(ProviderFactory.E("Sqlite").vD(into.m()));
				}
				else
				{
					bool flag7 = obj is uV;
					if (flag7)
					{
						base.C = TableSource.c(ProviderFactory.v((uV)obj).vD(into.m()), (uV)obj);
					}
					else
					{
						base.C = TableSource.v(ProviderFactory.E((string)obj).vD(into.m()));
					}
				}
			}
			base.ResolveProvider();
		}

		protected internal override void PrepareExecution()
		{
			base.PrepareExecution();
			bool flag = !this.I || this.bbd.Kt(IH.S);
			if (!flag)
			{
				throw LicenseErrors.A("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"SELECT INTO"
				});
			}
		}

		protected internal override IPlanResult BuildCommand()
		{
			IPlanResult source = base.BuildCommand();
			// Without a scheme, the base result is returned untouched. Otherwise HT() is called on
			// it in the finally block, even when the export fails.
			bool flag = StringHelper.Ov(this.exportScheme);
			IPlanResult result;
			if (flag)
			{
				result = source;
			}
			else
			{
				try
				{
					sz property = null;
					IQ settings = new IQ();
					IR reader = new IR(this.exportConnection);
					// The properties are re-read into IQ and OutputBom (default true) is added.
					// The rebuilt text replaces exportConnection before the stage is created.
					while ((property = reader.A()) != null)
					{
						settings.g(property.b, property.C);
					}
					settings.g("OutputBom", StringHelper.Hs(this.bbd.xM("OutputBom", true)));
					this.exportConnection = settings.v();
					DataStage export = CreateExportStage(this.exportScheme, this.exportConnection);
					export.xK();
					ResultColumn[] columns = source.Ha();
					TableSource createSource = TableSource.v(BuildCreateTableSql(this.targetTable, columns));
					// The statement from BuildCreateTableSql runs and is released before the
					// insert is prepared.
					this.Y = export.xw(new SourceSpec(createSource, 1, null, null));
					IPlanResult created = export.xC(this.Y, null, 0);
					created.HT();
					TableSource insertSource = TableSource.v(BuildInsertSql(this.targetTable, columns));
					SourceSpec insertSpec = new SourceSpec(insertSource, 1, null, null);
					Im insert = export.xw(insertSpec);
					export.xM(insert);
					ParameterList parameters = CreateParameters(columns);
					int num = 0;
					// Parameters are filled by position, one per source column in the same order.
					// The HV() of each insert is added to num; for example, three rows reporting 1
					// each give 3.
					while (source.HS())
					{
						for (int i = 0; i < parameters.p(); i++)
						{
							parameters.y(i).k(source.CG(i));
						}
						IPlanResult inserted = export.xC(insert, parameters, 0);
						num += inserted.HV();
						inserted.HT();
					}
					export.xj();
					result = new PlanFactory(this.bbd, null).s(num).X();
				}
				finally
				{
					source.HT();
				}
			}
			return result;
		}

		private static string BuildCreateTableSql(TableName table, ResultColumn[] columns)
		{
			ProviderFactory factory = ProviderFactory.W();
			factory.i(new ebg(null));
			factory.J(table);
			ItemList<ens> definitions = new ItemList<ens>();
			for (int i = 0; i < columns.Length; i++)
			{
				ResultColumn column = columns[i];
				ens definition = new ens();
				definition.Y = column.KI();
				definition.B = string.Concat(column.m());
				definition.c = string.Concat(column.c());
				definition.F = GetSqlTypeName(column.p());
				definition.bpy = column.xA();
				definitions.Add(definition);
			}
			factory.L(definitions);
			return factory.m();
		}

		/// <summary>
		/// Codes 9, 13 and 14, and any unlisted code other than 3, fall through to VARCHAR.
		/// </summary>
		private static string GetSqlTypeName(int type)
		{
			string result;
			switch (type)
			{
			case 1:
				result = "BINARY";
				return result;
			case 5:
				result = "DATE";
				return result;
			case 6:
				result = "TIMESTAMP";
				return result;
			case 7:
				result = "DECIMAL";
				return result;
			case 8:
				result = "DOUBLE";
				return result;
			case 9:
			case 13:
			case 14:
				break;
			case 10:
				result = "SMALLINT";
				return result;
			case 11:
				result = "INT";
				return result;
			case 12:
				result = "BIGINT";
				return result;
			case 15:
				result = "FLOAT";
				return result;
			case 16:
				result = "VARCHAR";
				return result;
			case 17:
				result = "TIME";
				return result;
			default:
				if (type == 3)
				{
					result = "BIT";
					return result;
				}
				break;
			}
			result = "VARCHAR";
			return result;
		}

		private static string BuildInsertSql(TableName table, ResultColumn[] columns)
		{
			ProviderFactory factory = ProviderFactory.W();
			factory.O(new ebY(null));
			factory.J(table);
			ItemList<ColumnDef> values = new ItemList<ColumnDef>();
			for (int i = 0; i < columns.Length; i++)
			{
				ResultColumn column = columns[i];
				// Each column gets a "?" placeholder, matching the parameter order from
				// CreateParameters.
				values.Add(new ebH(column.KI(), new euu("?")));
			}
			factory.X(values);
			factory.s(values);
			return factory.m();
		}

		private static ParameterList CreateParameters(ResultColumn[] columns)
		{
			ParameterList parameters = new ParameterList();
			for (int i = 0; i < columns.Length; i++)
			{
				ResultColumn column = columns[i];
				parameters.Add(new ess(column.KI(), column.p(), null));
			}
			return parameters;
		}

		/// <summary>
		/// Properties are copied until the reader returns null or throws; those added before a
		/// failure are kept. Only a URL that UrlHelper.L matches with "csv" yields a stage; any
		/// other URL throws.
		/// </summary>
		private static DataStage CreateExportStage(string url, string connection)
		{
			DataConnectionBase settings = new NativeDataConnection("Data Export Provider");
			settings.xP("_connection", connection);
			IR reader = new IR(connection);
			while (true)
			{
				try
				{
					sz property = reader.A();
					bool flag = property == null;
					if (flag)
					{
						break;
					}
					settings.xP(property.S, property.C);
				}
				catch (System.Exception)
				{
					break;
				}
			}
			bool flag2 = UrlHelper.L(url, "csv");
			DataStage result;
			if (flag2)
			{
				result = new Wc(settings, null);
			}
			else
			{
				throw new ConnectorException("", LicenseErrors.g("Invalid database URL: '{0}'", new object[]
				{
					url
				}));
			}
			return result;
		}

		private static string[] SplitUrl(string url)
		{
			bool flag = url != null;
			string[] result;
			if (flag)
			{
				string text = url.ToLower();
				int num = text.IndexOf("://");
				bool flag2 = num > -1;
				if (flag2)
				{
					result = new string[]
					{
						UrlHelper.h(url, 0, num),
						UrlHelper.h(url, num + 3, url.Length)
					};
					return result;
				}
			}
			result = null;
			return result;
		}
	}
}
