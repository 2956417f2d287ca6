using System;

namespace DataProviderSettings
{
	/// <summary>
	/// System metadata 'Procedures' query.
	///
	/// - Describes the procedures available from the data source.
	///
	/// - Procedures associated with a given catalog and schema are returned which match the specified search pattern(s).
	/// </summary>
	internal sealed class ProceduresTable : SystemTable
	{
		public static readonly int CatalogOrdinal = 0;
		public static readonly int SchemaOrdinal = 1;
		public static readonly int ProcedureNameOrdinal = 2;
		public static readonly int DescriptionOrdinal = 3;
		public static readonly int ProcedureTypeOrdinal = 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProceduresTable" /> class.
		/// </summary>
		public ProceduresTable() : base("sys_procedures")
		{
			this.FixedColumnCount = 5;
			// No custom extra columns for procedures.
			this.extraColumns = new ColumnFactory[0];
			this.columns = new ColumnInfo[this.FixedColumnCount + this.extraColumns.Length];

			// Required columns

			this.columns[ProceduresTable.CatalogOrdinal] = this.CreateVarcharColumn(ProceduresTable.CatalogOrdinal, "CatalogName", 255);
			this.columns[ProceduresTable.SchemaOrdinal] = this.CreateVarcharColumn(ProceduresTable.SchemaOrdinal, "SchemaName", 255);
			this.columns[ProceduresTable.ProcedureNameOrdinal] = this.CreateVarcharColumn(ProceduresTable.ProcedureNameOrdinal, "ProcedureName", 255);
			this.columns[ProceduresTable.DescriptionOrdinal] = this.CreateVarcharColumn(ProceduresTable.DescriptionOrdinal, "Description", 512);
			this.columns[ProceduresTable.ProcedureTypeOrdinal] = this.CreateVarcharColumn(ProceduresTable.ProcedureTypeOrdinal, "ProcedureType", 512);

			this.InitializeColumns();
		}

		/// <summary>
		/// Retrieves a resultset containing list of procedures for the given catalogs and schemas.
		/// </summary>
		/// <param name="context">Provider context.</param>
		/// <param name="query">The current query.</param>
		/// <param name="parameters">The parameters provided with the request.</param>
		public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag query, ColumnBinder parameters)
		{
			SageConnection jdbcConn = (SageConnection)((ConnectionMetadataProvider)context).GetContext();

			string catalogName = this.ResolveName(query, "CatalogName", parameters);
			string schemaName = this.ResolveName(query, "SchemaName", parameters);
			string procName = this.ResolveName(query, "ProcedureName", parameters);
			// Procedure type is filtered here after the fetch, because the fetch call takes no
			// type argument.
			string procType = this.ResolveName(query, "ProcedureType", parameters);

			Gx opts = new Gx();
			opts.V = false;
			opts.T = false;
			opts.P = true;
			opts.H = ProviderSetup.LicenseCatalog.J(CacheFeature.GetProcedureColumns, true);

			ProcedureInfo[] procedures;

			try
			{
				procedures = jdbcConn.GetProcedureRows(catalogName, schemaName, procName, opts);
			}
			catch (Exception exception)
			{
				throw new ProviderException("", KeywordHelper.WA(exception), exception);
			}

			if (procedures == null)
			{
				return new RowList<IValueTree>();
			}

			RowList<IValueTree> results = new RowList<IValueTree>();

			foreach (ProcedureInfo procedure in procedures)
			{
				RowValues row = new RowValues(this.columns.Length);
				row.M(this.columns.Length);

				// Compared with nF, the same name comparison the table lookup uses.
				if (procType != null && !KeywordHelper.nF(procType, procedure.n()))
				{
					continue;
				}

				row.R(ProceduresTable.CatalogOrdinal, (object)procedure.S());
				row.R(ProceduresTable.SchemaOrdinal, (object)procedure.M());
				row.R(ProceduresTable.ProcedureNameOrdinal, (object)procedure.A());
				row.R(ProceduresTable.DescriptionOrdinal, (object)procedure.X());
				row.R(ProceduresTable.ProcedureTypeOrdinal, (object)procedure.n());

				this.FillRowValues(row, procedure);

				RowSource li = new RowSource("", new RowOptions(false, this.columnIndex, row, null));
				IValueTree item = new DataRowWrapper(li, true);

				results.Add(item);
			}

			return results;
		}
	}
}
