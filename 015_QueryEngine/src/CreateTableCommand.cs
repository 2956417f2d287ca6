/*
 * Runs a CREATE statement and, when the GenerateSchemaFiles setting asks for it, first writes a
 * schema description of the new table. ValidateOperation must run before CreateCommand because it
 * sets __pbs, and __pbs decides whether print runs. print fills a record from the CreateSchema.rsb
 * package and hands it to one ExtensionColumnReader that is created on first use and then reused.
 */
namespace QueryEngine {
internal sealed class CreateTableCommand : CommandBase
{
	private ExtensionColumnReader formatter = null;
	
	protected internal override IResultSet CreateCommand()
	{
		DbCommandRequest ptPart = new DbCommandRequest(this.f, cno, null, null);
		if (__pbs)
		{
			print();
		}
		IResultSet rt = this.q().CreateCommandWith(ptPart, base.X, cnn);
		return rt;
	}

	private bool __pbs = false;

	protected internal override void ValidateOperation()
	{
		base.ValidateOperation();


		string __st;
		if (cns && !R.Ij(ProviderCapabilityFlags.H))
		{
			string CreateTableStatement = "CreateTableStatement";
			__st = "The provider does not allow the \"{0}\" operation.";
			throw ErrorFactory.q(CreateTableStatement, __st, new object[] {"CREATE"});
		}

		string type = R.ResolveConnection("GenerateSchemaFiles");
		bool disable = R.HasOption("_ignore_generateschemafiles", false);
		// __pbs is true only when StringHelper.mW accepts "OnCreate" against the setting and
		// _ignore_generateschemafiles is false; schema output then also needs capability W.
		this.__pbs = StringHelper.mW("OnCreate", type) && !disable;

		if (this.__pbs)
		{
			if (cns && !R.Ij(ProviderCapabilityFlags.W))
			{
				string CreateTableStatement = "CreateTableStatement";
				__st = "The provider does not allow the \"{0}\" operation.";
				throw ErrorFactory.q(CreateTableStatement, __st, new object[] {"CREATE SCHEMA"});
			}
		}
	}

	private void print()
	{
		ConnectionOption db = this.f.x();
		IReferenceList<global::ColumnDefinition> knownCols = db.C();
		ExtensionColumnReader formater = getFormater();
		ExtensionColumnRow pkg = formater.p("CreateSchema.rsb");

		// Without the CreateSchema.rsb package nothing is written and SetContextValue is not
		// called.
		if (null != pkg)
		{
			ybl cpk = new ybl();
			IDocumentNode rdp = formater.d(null, cpk);
			ResultRecord rds = ((BagAdapter)rdp.hP()).B();
			IQueryClause fromPart = db.vK();

			// Catalog and schema fall back to the connection and database names, but
			// SetContextValue below still receives the statement's own values.
			if (StringHelper.Ev(fromPart.t()))
			{
				rds.sg("CatalogName", R.GetConnectionName());
			}
			else
			{
				rds.sg("CatalogName", fromPart.t());
			}

			if (StringHelper.Ev(fromPart.L()))
			{
				rds.sg("SchemaName", R.GetDatabaseName());
			}
			else
			{
				rds.sg("SchemaName", fromPart.L());
			}

			rds.sg("TableName", fromPart.a());

			// Each column fills slot i of every indexed field. A null scale is written as an empty
			// string, and the key and null flags as their text form.
			for (int i = 0; i < knownCols.H(); i++)
			{
				global::ColumnDefinition Col = knownCols.r(i);
				rds.JT("ColumnNames#", Col.N, i);
				rds.JT("ColumnDataTypes#", Col.H, i);
				rds.JT("ColumnSizes#", Col.r, i);
				rds.JT("ColumnScales#", Col.U == null ? "" : Col.U, i);
				rds.JT("ColumnIsKeys#", string.Concat("" + Col.h), i);
				rds.JT("ColumnIsNulls#", string.Concat("" + Col.J), i);
				rds.JT("ColumnDefaults#", Col.s, i);
				rds.JT("ColumnAutoIncrements#", Col.cxw, i);
			}

			rds.sg("location", R.Ef());

			formater.U(rdp, pkg);

			R.SetContextValue(fromPart.t(), fromPart.L(), fromPart.a());
		}
	}

	private ExtensionColumnReader getFormater()
	{
		ExtensionColumnReader rt;
		if (null == formatter)
		{
			formatter = new ExtensionColumnReader(R, q());
		}
		rt = formatter;
		return rt;
	}
}
}
