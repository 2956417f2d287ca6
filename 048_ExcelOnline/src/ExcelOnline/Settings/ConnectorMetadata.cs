/*
 * Registers two column-definition profiles, keyed "true" and "false", that differ only in
 * ExpandWildcardColumns, and returns the UsePagination connection property. Both profiles share
 * the same settings otherwise: columns that cannot be updated or filtered but can be sorted, are
 * case-sensitive and not primary keys, sit under a Workbook parent and use a fixed day-first
 * date-time pattern.
 */
namespace ExcelOnline.Settings
{
	internal class ConnectorMetadata : Lpd
	{
		/// <summary>
		/// Customize the client side SqlColumn definition object.
		/// </summary>
		public override void Configure()
		{
			Ldg param = new Ldg();
			param.V(ColumnKind.ExpandWildcardColumns, true);
			param.V(ColumnKind.DateTimeFormat, new string[] {"dd/MM/yyyy'T'hh:mm:sszzz"});
			param.V(ColumnKind.Category, ExpressionClassifier.efk);
			param.V(ColumnKind.Searchable, "*");
			param.V(ColumnKind.Updateable, false);
			param.V(ColumnKind.Filterable, false);
			param.V(ColumnKind.Sortable, true);
			param.V(ColumnKind.IsPrimaryKey, false);
			param.V(ColumnKind.IsCaseSensitive, true);
			param.V(ColumnKind.CustomParentTableName, new string[] {"Workbook"});
			param.V(ColumnKind.OtherColumnType, typeof(ResourceKeyConfiguration));
			param.V(ColumnKind.Description, new string[] {"CreateSchema.RSB"});
			param.V(ColumnKind.NotRequired, true);
			// The key passed to L is the text form of the ExpandWildcardColumns value set in this
			// profile.
			L("true", param);
			// A new Ldg is created instead of changing param, so nothing set below can reach the
			// object already handed to L.
			param = new Ldg();
			param.V(ColumnKind.ExpandWildcardColumns, false);
			param.V(ColumnKind.DateTimeFormat, new string[] {"dd/MM/yyyy'T'hh:mm:sszzz"});
			param.V(ColumnKind.Category, ExpressionClassifier.efk);
			param.V(ColumnKind.Searchable, "*");
			param.V(ColumnKind.Updateable, false);
			param.V(ColumnKind.Filterable, false);
			param.V(ColumnKind.Sortable, true);
			param.V(ColumnKind.IsPrimaryKey, false);
			param.V(ColumnKind.IsCaseSensitive, true);
			param.V(ColumnKind.CustomParentTableName, new string[] {"Workbook"});
			param.V(ColumnKind.OtherColumnType, typeof(ResourceKeyConfiguration));
			param.V(ColumnKind.Description, new string[] {"CreateSchema.RSB"});
			param.V(ColumnKind.NotRequired, true);
			L("false", param);
		}

		/// <summary>
		/// Returns the value of the UsePagination connection property.
		/// </summary>
		protected internal override string GetUsePagination()
		{
			// The raw UsePagination value read from the connection goes through ValueHelper.kj
			// before it is returned.
			string paginationLabel = ValueHelper.kj(hN().DQ("UsePagination"));
			return paginationLabel;
		}
	}
}
