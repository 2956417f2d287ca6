/*
 * Produces the catalog-listing rowset. Initialize defines a single CatalogName column, and
 * BuildRows asks the connection for its visible views. Each CatalogInfo becomes one row: its E()
 * value goes in the first column, and any customized columns configured under
 * OptionKey.CatalogsQuery follow it. Initialize must run before BuildRows, because Columns stays
 * null until then.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
	internal sealed class CatalogsRowset : SchemaRowsetBase
	{
		public static readonly int CatalogNameColumn = 0;

		public CatalogsRowset() : base("sys_catalogs")
		{
		}

		public override void Initialize()
		{
			base.Columns = new ColumnInfo2[1];
			base.Columns[CatalogNameColumn] = CreateColumn(CatalogNameColumn, "CatalogName", 255);

			base.Initialize();
		}

		protected internal override Nullable<OptionKey> GetSchemaId()
		{
			// Names the connection option that GetCustomizedColumns reads to add extra columns to
			// this rowset.
			Nullable<OptionKey> reOut = new Nullable<OptionKey>(OptionKey.CatalogsQuery);
			return reOut;
		}

		public override ResultList<ResultRow> BuildRows (IQuerySource source, ColumnSetNode query, BindParameterList parameters)
		{
			CatalogInfo[] catalogs = null;

			try
			{
				// IsIgnorableError returns true for errors that must be rethrown. Any other failure
				// is swallowed and leaves catalogs null, which gives an empty result.
				catalogs = ((Connection)((ConnectionAdapter)source).gn()).GetVisibleViews();
			}
			catch (System.Exception e)
			{
                if (IsIgnorableError(source, e))
                    throw;
			}

			ResultList<ResultRow> r = new ResultList<ResultRow>();
			if (null != catalogs)
			{
				XmlNodeBase[] customized_columns = GetCustomizedColumns(source);
                // The merged array puts the customized columns after CatalogName, so each row is
                // sized to the merged length and not to base.Columns.Length.
                ColumnInfo2[] columns = MergeColumns(base.Columns, customized_columns);
				FPS columns_metadata = BuildColumnIndex(columns);

				foreach (CatalogInfo catalog in catalogs)
				{
					RowValues row = new RowValues(columns.Length);
					row.R(columns.Length);
					row.W(CatalogNameColumn, catalog.E());

					FillCustomValues(customized_columns, row, catalog);

					ResultRow d = new RowResult(new ResultSource("", new RowSource(false, columns_metadata, row, null)), true);
					r.Add(d);
				}
			}

			return r;
		}
	}
}
