/*
 * Holds static tables, filled once by the static constructor, that map operation names to handler
 * types. It also holds the default table format and creates the data source for a connection.
 * FallbackTypes is left null. The default format repeats the settings of the ConnectorMetadata
 * profiles, except that it leaves ExpandWildcardColumns unset. It also adds a shared-document
 * table property and names ConnectorMetadata as the column-definition delegate.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
	internal class OperationRegistry
	{
		/// <summary>
		/// Mapping from procedure names to their respective handler classes.
		/// </summary>
		public static ColumnIndexMap<string, System.Type> OperationTypes;

		public static ColumnIndexMap<string, System.Type> FallbackTypes;

		/// <summary>
		/// Optional table properties for this connection's tables.
		/// </summary>
		public static Ldg DefaultFormat;

		static OperationRegistry()
		{
			OperationTypes = new ColumnIndexMap<string, System.Type>();
			FallbackTypes = null;
			DefaultFormat = new Ldg();
			DefaultFormat.V(ColumnKind.DateTimeFormat, new string[] {"dd/MM/yyyy'T'hh:mm:sszzz"});
			DefaultFormat.V(ColumnKind.Category, ExpressionClassifier.efk);
			DefaultFormat.V(ColumnKind.Searchable, "*");
			DefaultFormat.V(ColumnKind.Updateable, false);
			DefaultFormat.V(ColumnKind.Filterable, false);
			DefaultFormat.V(ColumnKind.Sortable, true);
			DefaultFormat.V(ColumnKind.IsPrimaryKey, false);
			DefaultFormat.V(ColumnKind.IsCaseSensitive, true);
			DefaultFormat.V(ColumnKind.CustomParentTableName, new string[] {"Workbook"});
			DefaultFormat.V(ColumnKind.OtherColumnType, typeof(ResourceKeyConfiguration));
			DefaultFormat.V(ColumnKind.TableProperties, new string[] {"IsSharedDocument=shareddocument"});
			DefaultFormat.V(ColumnKind.Description, new string[] {"CreateSchema.RSB"});
			DefaultFormat.V(ColumnKind.NotRequired, true);
			DefaultFormat.V(ColumnKind.ColumnDefinitionDelegate, typeof(ConnectorMetadata));
			// Keys are full operation-name strings. UPDATE resolves to UpdateRowsCommand, which
			// needs an Id column on each row it sends. The final schema-creation entry uses a
			// different prefix, COREOPS.
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.SELECT", typeof(WorksheetRowPager));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.DELETE", typeof(RangeDeleteCommand));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.UPDATE", typeof(UpdateRowsCommand));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.INSERT", typeof(RowInsertHandler));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.SHAREPOINTSITES", typeof(SharePointSiteSearch));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.LISTRESOURCES", typeof(DriveSchemaBase));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.EXECUTEOPERATION", typeof(AuthOperationHandler));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.TESTCONNECTION", typeof(ExcelOnlineProbe));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.LISTTABLES", typeof(WorkbookTableMetadata));
			OperationTypes.n("MELMETRO.EXCELONLINEADOOPS.LISTCOLUMNS", typeof(TableMetadataHandler));
            OperationTypes.n("COREOPS.CREATESCHEMA", typeof(gdN));
		}

		/// <summary>
		/// Creates the data source for the given connection.
		/// </summary>
		public static DataSourceBase CreateHandler(IDataProvider connection, LoT request)
		{
			// Each call builds a new heV from the same connection, with null as its second
			// argument, and passes it to hWF.A together with the connection and the request.
			DataSourceBase handler = hWF.A(connection, request, new heV(connection, null));
			return handler;
		}
	}
}
