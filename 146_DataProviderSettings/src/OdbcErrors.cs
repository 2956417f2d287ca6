/*
 * Catalogue of shared diagnostic records grouped by SQLSTATE family, plus a few message format
 * strings. Most records carry native code -1. StringDataRightTruncated carries 1, while
 * NoDataFound and DeferredResult carry 100 and 99 with empty state and message. Each field is a
 * single instance seen by every user. WithSuccessCode and DiagnosticRecord's With methods build
 * new records from these and leave them as they are.
 */
namespace DataProviderSettings
{
	using System;

	internal static class OdbcErrors
	{
		#region Public Methods

		/// <summary>
		/// Copies state and message into a new record with code 1, dropping source and origin.
		/// GeneralError gives (1, "HY000", "General error"). A null input gives code 1 with empty
		/// state and message.
		/// </summary>
		public static DiagnosticRecord WithSuccessCode(DiagnosticRecord d)
		{
			return new DiagnosticRecord(1, d != null ? d.SqlState : string.Empty, d != null ? d.Message : string.Empty);
		}

		#endregion

		#region Public Fields

		#region FeatureNotImplemented

		/// <summary>
		/// HYC00 is shared with the memory, encoding, schema, type and length-indicator records
		/// that follow. They differ only by Message, so SqlState alone cannot tell them apart, and
		/// SqlStateStandard reports ISO 9075 for all of them.
		/// </summary>
		public static DiagnosticRecord FeatureNotImplemented = new DiagnosticRecord(-1, "HYC00", "Optional feature not implemented");

		#endregion

		#region GeneralError

		public static DiagnosticRecord GeneralError = new DiagnosticRecord(-1, "HY000", "General error");

		#endregion

		#region MemoryCouldNotBeRead

		public static DiagnosticRecord MemoryReadError = new DiagnosticRecord(-1, "HYC00", "The memory could not be 'read'");

		#endregion

		#region MemoryCouldNotBeWritten

		public static DiagnosticRecord MemoryWriteError = new DiagnosticRecord(-1, "HYC00", "The memory could not be 'written'");

		#endregion

		#region MemoryCouldNotBeNull

		public static DiagnosticRecord NullMemoryPointer = new DiagnosticRecord(-1, "HYC00", "The memory could not be 'null'");

		#endregion

		#region DataCouldNotBeEncoded

		public static DiagnosticRecord DataEncodingError = new DiagnosticRecord(-1, "HYC00", "The data cannot be encoded");

		#endregion

		#region NoSchemaTableFound

		public static DiagnosticRecord NoSchemaTables = new DiagnosticRecord(-1, "HYC00", "No schema tables found");

		#endregion

		#region UnknowType

		public static DiagnosticRecord UnknownType = new DiagnosticRecord(-1, "HYC00", "Unknow type");

		#endregion

		#region StrLenOrIndNull

		public static DiagnosticRecord NullLengthIndicator = new DiagnosticRecord(-1, "HYC00", "The length indicator pointer is 'null'");

		#endregion

		#region SqlErrorStateHY

		#region MemoryAllocationError

		/// <summary>
		/// Shares HY009 with InvalidNullPointer; only the message differs.
		/// </summary>
		public static DiagnosticRecord MemoryAllocationError = new DiagnosticRecord(-1, "HY009", "Memory allocation error");

		#endregion

		#region HY003

		public static DiagnosticRecord InvalidApplicationBufferType = new DiagnosticRecord(-1, "HY003", "Invalid application buffer type The argument TargetType was neither a valid data type nor SQL_C_DEFAULT.");

		#endregion

		#region HY004

		public static DiagnosticRecord InvalidSqlDataType = new DiagnosticRecord(-1, "HY004", "Invalid SQL data type");

		#endregion

		#region HY008

		public static DiagnosticRecord OperationCanceled = new DiagnosticRecord(-1, "HY008", "Operation canceled");

		#endregion

		#region HY009

		public static DiagnosticRecord InvalidNullPointer = new DiagnosticRecord(-1, "HY009", "Invalid use of null pointer");

		#endregion

		#region HY010

		/// <summary>
		/// FindDiagnosticRoot returns this to refuse the release while a child connection is
		/// connected or still holds a GC handle.
		/// </summary>
		public static DiagnosticRecord FunctionSequenceError = new DiagnosticRecord(-1, "HY010", "Function sequence error");

		#endregion

		#region HY017

		public static DiagnosticRecord InvalidAutoDescriptor = new DiagnosticRecord(-1, "HY017", "Invalid use of an automatically allocated descriptor handle");

		#endregion

		#region HY021

		public static DiagnosticRecord InconsistentDescriptor = new DiagnosticRecord(-1, "HY021", "Inconsistent descriptor information");

		#endregion

		#region HY024

		public static DiagnosticRecord InvalidAttributeValue = new DiagnosticRecord(-1, "HY024", "Invalid attribute value");

		#endregion

		#region HY091

		public static DiagnosticRecord InvalidDescriptorField = new DiagnosticRecord(-1, "HY091", "Invalid descriptor field identifier");

		#endregion

		#region HY092

		/// <summary>
		/// SetEnvAttr and GetEnvAttr return this for any identifier their switches do not handle.
		/// </summary>
		public static DiagnosticRecord InvalidAttributeIdentifier = new DiagnosticRecord(-1, "HY092", "Invalid attribute/option identifier");

		#endregion

		#region HY096

		public static DiagnosticRecord InfoTypeOutOfRange = new DiagnosticRecord(-1, "HY096", "Information type out of range The value specified for the argument InfoType was not valid for the version of ODBC supported by the driver.");

		#endregion

		#region HY103

		/// <summary>
		/// DataSources and Drivers return this for a direction they do not accept. HY103 is not in
		/// SqlStateStandard's list, so that property reports ISO 9075.
		/// </summary>
		public static DiagnosticRecord InvalidRetrievalCode = new DiagnosticRecord(-1, "HY103", "Invalid retrieval code");

		#endregion

		#region HY105

		/// <summary>
		/// HY105 is in SqlStateStandard's list and reads ODBC 3.0 there, but Standard, which only
		/// tests the IM prefix, reads ISO 9075.
		/// </summary>
		public static DiagnosticRecord InvalidParameterType = new DiagnosticRecord(-1, "HY105", "Invalid parameter type");

		#endregion

		#region HY106

		public static DiagnosticRecord FetchTypeOutOfRange = new DiagnosticRecord(-1, "HY106", "Fetch type out of range");

		#endregion

		#region HY109

		public static DiagnosticRecord InvalidCursorPosition = new DiagnosticRecord(-1, "HY109", "Invalid cursor position");

		#endregion

		#endregion

		#region SqlErrorStateS1

		#region S0002

		/// <summary>
		/// Same message as TableOrViewNotFound, under S0002 instead of 42S02; only 42S02 is in
		/// SqlStateStandard's list.
		/// </summary>
		public static DiagnosticRecord BaseTableNotFound = new DiagnosticRecord(-1, "S0002", "Base table or view not found");

		#endregion

		#region S1107

		public static DiagnosticRecord RowValueOutOfRange = new DiagnosticRecord(-1, "S1107", "Row value out of range");

		#endregion

		#region S1108

		public static DiagnosticRecord ConcurrencyOutOfRange = new DiagnosticRecord(-1, "S1108", "Concurrency option out of range");

		#endregion

		#region S1002

		public static DiagnosticRecord InvalidDescriptorIndex = new DiagnosticRecord(-1, "S1002", "Invalid descriptor index");

		#endregion

		#region S1008

		/// <summary>
		/// Same message as OperationCanceled, under S1008 instead of HY008.
		/// </summary>
		public static DiagnosticRecord StatementOperationCanceled = new DiagnosticRecord(-1, "S1008", "Operation canceled");

		#endregion

		#region S1C00

		public static DiagnosticRecord DriverNotCapable = new DiagnosticRecord(-1, "S1C00", "Driver not capable");

		#endregion

		#endregion

		#region SqlErrorProxyConnectionBehaviour

		/// <summary>
		/// 01S00 is in SqlStateStandard's list, so that property reports ODBC 3.0 for this record
		/// while Standard reports ISO 9075.
		/// </summary>
		public static DiagnosticRecord InvalidConnectionStringAttribute = new DiagnosticRecord(-1, "01S00", "Invalid connection string attribute");

		#region 01002

		public static DiagnosticRecord DisconnectError = new DiagnosticRecord(-1, "01002", "Disconnect error");

		#endregion

		#region String data, right truncated

		/// <summary>
		/// The only record here with code 1, the same code WithSuccessCode assigns.
		/// </summary>
		public static DiagnosticRecord StringDataRightTruncated = new DiagnosticRecord(1, "01004", "String data, right truncated");

		#endregion

		#endregion

		#region SqlErrorProxyStatementBehaviour

		#region 24000

		public static DiagnosticRecord InvalidCursorState = new DiagnosticRecord(-1, "24000", "Invalid cursor state");

		#endregion

		#region 22002

		public static DiagnosticRecord IndicatorVariableRequired = new DiagnosticRecord(-1, "22002", "Indicator variable required but not supplied");

		#endregion

		#region 42000

		public static DiagnosticRecord SyntaxOrAccessViolation = new DiagnosticRecord(-1, "42000", "Syntax error or access violation");
		
		#endregion

		#region 42S02

		public static DiagnosticRecord TableOrViewNotFound = new DiagnosticRecord(-1, "42S02", "Base table or view not found");
		
		#endregion

		#region 07006

		public static DiagnosticRecord RestrictedDataTypeViolation = new DiagnosticRecord(-1, "07006", "Restricted data type attribute violation ");

		#endregion

		#region 07009

		/// <summary>
		/// Same message as InvalidDescriptorIndex, under 07009 instead of S1002.
		/// </summary>
		public static DiagnosticRecord InvalidDescriptorRecordIndex = new DiagnosticRecord(-1, "07009", "Invalid descriptor index");

		#endregion

		#region 07005

		public static DiagnosticRecord PreparedStatementNotCursor = new DiagnosticRecord(-1, "07005", "Prepared statement not a cursor-specification");

		#endregion

		#endregion

		#region SqlErrorProxyConnectionBehaviour

		#region 08001

		public static DiagnosticRecord ConnectionEstablishFailed = new DiagnosticRecord(-1, "08001", "Client unable to establish connection");

		#endregion

		#region 08002

		public static DiagnosticRecord ConnectionNameInUse = new DiagnosticRecord(-1, "08002", "Connection name in use");

		#endregion

		#region 08003

		public static DiagnosticRecord ConnectionDoesNotExist = new DiagnosticRecord(-1, "08003", "Connection does not exist");

		#endregion

		#region 28000

		public static DiagnosticRecord InvalidAuthorization = new DiagnosticRecord(-1, "28000", "Invalid authorization specification");

		#endregion

		#region IM001

		/// <summary>
		/// IM states make Standard return ODBC 3.0. IM001 and IM002 are also in SqlStateStandard's
		/// list, so both properties agree on these two records.
		/// </summary>
		public static DiagnosticRecord DriverFunctionUnsupported = new DiagnosticRecord(-1, "IM001", "Driver does not support this function");

		#endregion

		#region IM002

		public static DiagnosticRecord DataSourceNotFound = new DiagnosticRecord(-1, "IM002", "Data source not found and no default driver specified");

		#endregion

		#endregion

		#region Internal Variables

		#region NoData

		/// <summary>
		/// MoveToNextEntry returns this when a name list is empty or finished. Its empty state
		/// makes both properties report ISO 9075.
		/// </summary>
		public static DiagnosticRecord NoDataFound = new DiagnosticRecord(100, string.Empty, string.Empty);

		#endregion

		#region NeedData

		/// <summary>
		/// Code 99 with empty state and message, shaped like NoDataFound.
		/// </summary>
		public static DiagnosticRecord DeferredResult = new DiagnosticRecord(99, string.Empty, string.Empty);

		#endregion

		#region AttributeValueIsInvalidMessage

		/// <summary>
		/// {0} takes the rejected value; the formatted text can be passed to WithMessage.
		/// </summary>
		public static string AttributeValueMessageFormat = "The attribute value '{0}' is invalid.";

		#endregion

		#region TableNameIsNotMatchedWithTheCatalogOrSchemaNameMessage

		/// <summary>
		/// Placeholders in order: {0} table or view name, {1} catalog, {2} schema name.
		/// </summary>
		public static string TableNameMismatchFormat = "The table or view name '{0}' is not matched with the catalog '{1}' or the schema name '{2}'";

		#endregion

		#region InvalidCursorNameMessage

		public static string CursorNameInvalidFormat = "The cursor name '{0}' is invalid.";

		#endregion

		#endregion

		#endregion
	}
}
