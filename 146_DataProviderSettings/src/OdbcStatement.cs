/*
 * Implements an ODBC statement handle. Most public methods carry out one statement-level ODBC
 * call: they log their arguments, change the handle's state and turn a DiagnosticRecord into a
 * return code through RecordReturnCode. Bindings live in four descriptors, application and
 * implementation for parameters and for rows; each starts as an implicit descriptor from the
 * connection and SetStmtAttr can replace it. Statement text goes through PrepareQuery (parse, call
 * rewrite, validation) and RunStatement, which builds parameter values, runs one statement or a
 * batch, keeps the rows in resultSet and describes them into the row implementation descriptor.
 * Fetch calls and GetData then convert rows into application buffers through one DataConverter and
 * per-column caches, while catalog calls query system tables and rebuild the answers in ODBC
 * catalog layouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace DataProviderSettings
{
	/// <summary>
	/// Implements IColumnHost, through which GetData and FetchRows get per-column caches.
	/// Initialize registers the handle as observer of both row descriptors, and ReleaseHandle
	/// removes it.
	/// </summary>
	internal sealed class OdbcStatement : OdbcHandle, IColumnHost
	{
		/// <summary>
		/// All state, including the four implicit descriptors, is set by Initialize, which uses
		/// conn straight away.
		/// </summary>
		public OdbcStatement(DriverConnection conn)
		{
			this.Initialize(conn);
		}

		/// <summary>
		/// Returns the owning connection. Most methods reach connection settings, the session and
		/// attributes through this call rather than through the field.
		/// </summary>
		internal DriverConnection ClearDiagnostics()
		{
			return this.connection;
		}

		/// <summary>
		/// SQLExecDirect: prepares and runs in one call. The handle is reset before the text is
		/// read, so any open result or prepared description is gone even if reading fails. A read
		/// failure, or a PrepareQuery result other than 0 (SQL_SUCCESS) or 1
		/// (SQL_SUCCESS_WITH_INFO), is returned without running anything.
		/// </summary>
		public int ExecDirect(IntPtr statementText, int textLength, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLExecDirect", "statementText: {0}, textLength: {1}, codepage: {2}", new object[]
			{
				statementText,
				textLength,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory Dump(statementText): {0}", new object[]
			{
				statementText,
				textLength,
				codepage
			});
			base.ClearDiagnostics();
			base.ClearDiagnostics();
			this.ResetStatement();
			string text = null;
			DiagnosticRecord record = null;
			if ((record = HandleInvoker.ReadString(statementText, textLength, out text, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			this.WriteLog(OdbcHandle.LogDataDump, "SQLExecDirect", "statementText: {0}", new object[]
			{
				text
			});
			// Only this call and the name reads in GetColumns pass text through NormalizeText;
			// Prepare parses the text exactly as read.
			text = HandleInvoker.NormalizeText(text);
			// Codes 0 and 1 are the ODBC success codes, and both let execution go ahead; any other
			// code is returned as it is.
			int num = this.RecordReturnCode(this.PrepareQuery(text, codepage));
			if (num == 0 || num == 1)
			{
				return this.RecordReturnCode(this.RunStatement());
			}
			return num;
		}

		/// <summary>
		/// SQLExecute: runs the text left by Prepare. canceled is cleared first, so an SQLCancel
		/// from an earlier run does not make the following fetch report cancellation.
		/// </summary>
		public int Execute()
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLExecute", "", new object[0]);
			base.ClearDiagnostics();
			this.canceled = false;
			return this.RecordReturnCode(this.RunStatement());
		}

		/// <summary>
		/// SQLBindParameter: writes the C-side description (type, buffer, length and indicator
		/// pointers) into the application parameter record and the SQL-side description into the
		/// implementation record. Nothing is read from the buffers here; BuildParameters takes the
		/// values at execution.
		/// </summary>
		public int BindParameter(ushort parameter, short type, short cType, short sqlType, ulong precision, short scale, IntPtr ptr, long bufferLength, IntPtr length)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLBindParameter", "parameter: {0}, type: {1}, cType: {2}, sqlType: {3}, precision: {4}, scale: {5}, ptr: {6}, bufferLength: {7}, length: {8}", new object[]
			{
				parameter,
				type,
				cType,
				sqlType,
				precision,
				scale,
				ptr,
				bufferLength,
				length
			});
			base.ClearDiagnostics();
			// The parameter number is unsigned, so this check only rejects 0; parameters are
			// numbered from 1.
			if (parameter <= 0)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidDescriptorRecordIndex);
			}
			// An SQL type of 0 is treated as 1, which is SQL_CHAR.
			if (sqlType == 0)
			{
				sqlType = 1;
			}
			// 99 is SQL_C_DEFAULT. The C type is then taken from SqlTypeMap for the SQL type,
			// after the type code has been adjusted for the ODBC version and the connection
			// attributes. A lookup result of 0 means there is no mapping.
			if (cType == 99)
			{
				int typeCode = SqlTypeMap.AdjustTypeCode((int)sqlType, this.odbcVersion, 0, this.ClearDiagnostics().GetAttributes());
				cType = (short)SqlTypeMap.LookupTypeCode(MapDirection.Sql, MapDirection.CType, typeCode, 0);
				if (cType == 0)
				{
					return this.RecordReturnCode(OdbcErrors.InvalidSqlDataType);
				}
			}
			// TypeMapper must know both the C type and the SQL type, and both must be marked
			// supported. Every failure reports the same invalid application buffer type error,
			// even an unknown SQL type.
			TypeInfoHolder<SqlCType> cTypeInfo = TypeMapper.GetCTypeInfo((SqlCType)cType);
			if (cTypeInfo == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidApplicationBufferType);
			}
			if (!cTypeInfo.IsSupported())
			{
				return this.RecordReturnCode(OdbcErrors.InvalidApplicationBufferType);
			}
			TypeInfoHolder<SqlType> sqlTypeInfo = TypeMapper.GetSqlTypeInfo((SqlType)sqlType);
			if (sqlTypeInfo == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidApplicationBufferType);
			}
			if (!sqlTypeInfo.IsSupported())
			{
				return this.RecordReturnCode(OdbcErrors.InvalidApplicationBufferType);
			}
			// The record is fetched with true, as everywhere a record is written; readers pass
			// false and check for null.
			ParamInfo appRecord = this.appParamDesc.GetRecord((int)parameter, true);
			// Verbose types 9 and 10 are SQL_DATETIME and SQL_INTERVAL. Only these carry a
			// datetime or interval subcode; every other type stores 0.
			switch (cTypeInfo.GetVerboseType())
			{
			case 9:
			case 10:
				appRecord.SetTypes(cTypeInfo.GetVerboseType(), (short)cTypeInfo.GetConciseType(), (short)cTypeInfo.GetSubcode());
				break;
			default:
				appRecord.SetTypes(cTypeInfo.GetVerboseType(), (short)cTypeInfo.GetConciseType(), 0);
				break;
			}
			appRecord.DataPtr = ptr;
			appRecord.OctetLength = (int)bufferLength;
			appRecord.OctetLengthPtr = length;
			appRecord.SetIndicatorPtr(length);
			// Verbose type 2 is SQL_NUMERIC. The record takes the C type's default scale and
			// precision wherever TypeMapper supplies them.
			if (cTypeInfo.GetVerboseType() == 2 && cTypeInfo.GetDefaults() != null)
			{
				if (cTypeInfo.GetDefaults().DefaultScale != null)
				{
					appRecord.Scale = cTypeInfo.GetDefaults().DefaultScale.Value;
				}
				if (cTypeInfo.GetDefaults().DefaultPrecision != null)
				{
					appRecord.SetPrecision(cTypeInfo.GetDefaults().DefaultPrecision.Value);
				}
			}
			// The implementation record keeps the parameter direction, which BuildParameters and
			// BindOutputParameters switch on.
			ParamInfo impRecord = this.impParamDesc.GetRecord((int)parameter, true);
			impRecord.ParameterType = type;
			switch (sqlTypeInfo.GetVerboseType())
			{
			case 9:
			case 10:
				impRecord.SetTypes(sqlTypeInfo.GetVerboseType(), (short)sqlTypeInfo.GetConciseType(), (short)sqlTypeInfo.GetSubcode());
				break;
			default:
				impRecord.SetTypes(sqlTypeInfo.GetVerboseType(), (short)sqlTypeInfo.GetConciseType(), 0);
				break;
			}
			// For character and binary types (codes -10 to -1, 1 and 12) the column size becomes
			// the length. For numeric, decimal and floating types it becomes the precision. Any
			// other type ignores the precision argument.
			switch (sqlTypeInfo.GetVerboseType())
			{
			case -10:
			case -9:
			case -8:
			case -4:
			case -3:
			case -2:
			case -1:
			case 1:
			case 12:
				impRecord.Length = (int)precision;
				break;
			case 2:
			case 3:
			case 6:
			case 7:
			case 8:
			case 1005:
				impRecord.SetPrecision((short)precision);
				break;
			}
			// Scale applies to NUMERIC and DECIMAL (2, 3). For time, timestamp and the interval
			// types that have a seconds field (92, 93, 106, 110, 112, 113), the decimal-digits
			// argument is the fractional-seconds precision and is stored as precision.
			switch ((int)sqlTypeInfo.GetConciseType())
			{
			case 2:
			case 3:
				impRecord.Scale = scale;
				break;
			case 92:
			case 93:
			case 106:
			case 110:
			case 112:
			case 113:
				impRecord.SetPrecision(scale);
				break;
			}
			return this.RecordReturnCode(null);
		}

		/// <summary>
		/// SQLBindCol: records a result column's target buffer in the application row descriptor;
		/// FetchRows converts each fetched row into it.
		/// </summary>
		public int BindCol(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr strLen_or_Ind)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLBindCol", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}", new object[]
			{
				columnNumber,
				targetType,
				targetValue,
				bufferLength,
				strLen_or_Ind
			});
			base.ClearDiagnostics();
			if (columnNumber < 0)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidDescriptorRecordIndex);
			}
			// A null target pointer unbinds the column by resetting its record, and the call
			// reports success.
			if (targetValue == IntPtr.Zero)
			{
				this.appRowDesc.ResetRecord((int)columnNumber);
				return this.RecordReturnCode(null);
			}
			TypeInfoHolder<SqlCType> cTypeInfo = TypeMapper.GetCTypeInfo((SqlCType)targetType);
			if (cTypeInfo == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidApplicationBufferType);
			}
			if (!cTypeInfo.IsSupported())
			{
				return this.RecordReturnCode(OdbcErrors.InvalidApplicationBufferType);
			}
			// Type and concise type both take targetType as given. A bound 99 (SQL_C_DEFAULT)
			// therefore stays in the record, and FetchRows resolves it per column from the column
			// cache.
			ParamInfo record = this.appRowDesc.GetRecord((int)columnNumber, true);
			record.ParameterType = 4;
			record.Type = targetType;
			record.ConciseType = targetType;
			record.DataPtr = targetValue;
			record.OctetLength = (int)bufferLength;
			// The same pointer serves as indicator and as octet-length pointer, so FetchRows
			// writes a single value there: the length, or -1 for null.
			record.SetIndicatorPtr(strLen_or_Ind);
			record.OctetLengthPtr = strLen_or_Ind;
			return this.RecordReturnCode(null);
		}

		/// <summary>
		/// SQLBulkOperations: needs an open result set. A helper statement on the same connection
		/// gets this handle's row descriptors copied into its parameter descriptors, so the bound
		/// row buffers become insert parameters. Operation 4 (SQL_ADD) inserts, 5 to 7 are
		/// unsupported, and any other value does nothing and reports success.
		/// </summary>
		public int BulkOperations(short oper)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLBulkOperations", "operation: {0}", new object[]
			{
				oper
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			if (this.resultSet == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidCursorState);
			}
			OdbcStatement statement = new OdbcStatement(this.connection);
			DescriptorHandle.CopyStateTo(this.appRowDesc, statement.appParamDesc);
			DescriptorHandle.CopyStateTo(this.impRowDesc, statement.impParamDesc);
			switch (oper)
			{
			case 4:
				record = statement.BulkInsert(this.resultSet, this.codepage);
				break;
			case 5:
			case 6:
			case 7:
				return this.RecordReturnCode(OdbcErrors.DriverFunctionUnsupported);
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLCancel: sets the canceled flag that FetchRows and PutData check, then cancels the
		/// running statement. If that throws, the message is logged and -1 is returned directly,
		/// without a diagnostic record; the flag stays set.
		/// </summary>
		public int Cancel()
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLCancel", "", new object[0]);
			base.ClearDiagnostics();
			this.canceled = true;
			if (this.statement != null)
			{
				try
				{
					this.statement.Cancel();
				}
				catch (Exception e)
				{
					this.WriteLog(OdbcHandle.LogDataDump, "SQLCancel", "Cancel statement failed: {0}", new object[]
					{
						e.Message
					});
					return -1;
				}
			}
			return 0;
		}

		/// <summary>
		/// SQLCloseCursor: closes the result source and clears the prepared description, the row
		/// implementation records and the column caches. The parsed query stays, so Execute can run
		/// it again.
		/// </summary>
		public int CloseCursor()
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLCloseCursor", "", new object[0]);
			base.ClearDiagnostics();
			this.CloseResults();
			return this.RecordReturnCode(null);
		}

		/// <summary>
		/// SQLColumnPrivileges is unsupported, but the handle is still reset first, so an open
		/// result set is closed.
		/// </summary>
		public int ColumnPrivileges(IntPtr szCatalogName, short cbCatalogName, IntPtr szSchemaName, short cbSchemaName, IntPtr szTableName, short cbTableName, IntPtr szColumnName, short cbColumnName, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLColumnPrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", new object[]
			{
				szCatalogName,
				cbCatalogName,
				szSchemaName,
				cbSchemaName,
				szTableName,
				cbTableName,
				szColumnName,
				cbColumnName,
				codepage
			});
			base.ClearDiagnostics();
			this.ResetStatement();
			return this.RecordReturnCode(OdbcErrors.DriverFunctionUnsupported);
		}

		/// <summary>
		/// SQLColAttribute: the column is described afresh into a temporary record, from the open
		/// result set or, before execution, from the prepared description. With neither, nothing is
		/// written and success is returned. Numeric fields go to numericAttribute and text fields
		/// to characterAttribute; an unknown field identifier is an invalid descriptor field error.
		/// </summary>
		public int ColAttribute(ushort columnNumber, ushort fieldIdentifier, IntPtr characterAttribute, short bufferLength, IntPtr stringLength, IntPtr numericAttribute, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLColAttribute", "columnNumber: {0}, fieldIdentifier: {1}, characterAttribute: {2}, bufferLength: {3}, stringLength: {4}, numericAttribute: {5}, codepage: {6}", new object[]
			{
				columnNumber,
				fieldIdentifier,
				characterAttribute,
				bufferLength,
				stringLength,
				numericAttribute,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			ColumnInfo[] columns = null;
			if (this.resultSet != null)
			{
				columns = this.resultSet.GetColumns();
			}
			else if (this.preparedInfo != null)
			{
				columns = this.preparedInfo.Columns;
			}
			if (columns != null)
			{
				// Columns are numbered from 1, so 0, the bookmark column, is also rejected. ODBC 3
				// applications get the descriptor record index error and older ones the descriptor
				// index error.
				if (columnNumber <= 0 || (int)columnNumber > columns.Length)
				{
					return this.RecordReturnCode((this.odbcVersion == 3) ? OdbcErrors.InvalidDescriptorRecordIndex : OdbcErrors.InvalidDescriptorIndex);
				}
				ParamInfo info = new ParamInfo(null, (int)(columnNumber - 1));
				this.DescribeColumn(info, columns[(int)(columnNumber - 1)]);
				long? num = null;
				string text = null;
				if (info != null)
				{
					// Low identifiers and the 1000-range descriptor identifiers are both accepted;
					// where two name the same property they share a case, for example 3 and 1003
					// both give Length. The count fields report the record count of the row
					// implementation descriptor.
					switch (fieldIdentifier)
					{
					case 0:
					case 1001:
						num = new long?((long)this.impRowDesc.GetRecordCount());
						break;
					case 1:
					case 1011:
						text = info.Name;
						break;
					case 2:
						num = new long?((long)info.ConciseType);
						break;
					case 3:
					case 1003:
						num = new long?(info.Length);
						break;
					case 4:
					case 1005:
						num = new long?((long)info.GetPrecision());
						break;
					case 5:
					case 1006:
						num = new long?((long)info.Scale);
						break;
					case 6:
						num = new long?(info.DisplaySize);
						break;
					case 7:
					case 1008:
						num = new long?((long)info.Nullable);
						break;
					case 8:
						num = new long?((long)info.GetUnsigned());
						break;
					case 9:
						num = new long?((long)info.FixedPrecScale);
						break;
					case 10:
						num = new long?((long)info.Updatable);
						break;
					case 11:
						num = new long?((long)info.AutoUniqueValue);
						break;
					case 12:
						num = new long?((long)info.CaseSensitive);
						break;
					case 13:
						num = new long?((long)info.Searchable);
						break;
					case 14:
						text = info.TypeName;
						break;
					case 15:
						text = info.TableName;
						break;
					case 16:
						text = info.SchemaName;
						break;
					case 17:
						text = info.CatalogName;
						break;
					case 18:
						text = info.Label;
						break;
					case 22:
						text = info.BaseColumnName;
						break;
					case 23:
						text = info.BaseTableName;
						break;
					case 27:
						text = info.LiteralPrefix;
						break;
					case 28:
						text = info.LiteralSuffix;
						break;
					case 29:
						text = info.LocalTypeName;
						break;
					case 32:
						num = new long?((long)info.GetNumPrecRadix());
						break;
					case 35:
						num = new long?((long)info.RowVer);
						break;
					case 1002:
						num = new long?((long)info.Type);
						break;
					case 1012:
						num = new long?((long)info.Unnamed);
						break;
					case 1013:
						num = new long?(info.OctetLength);
						break;
					default:
						return this.RecordReturnCode(OdbcErrors.InvalidDescriptorField);
					}
				}
				// A numeric value is written as a length-sized integer. When characterAttribute is
				// also given, a short holding the pointer size (8 on 64-bit, else 4) is written
				// there.
				if (num != null && numericAttribute != IntPtr.Zero)
				{
					this.WriteLog(OdbcHandle.LogDataDump, null, "Value: {0}", new object[]
					{
						num.Value
					});
					record = HandleInvoker.WriteLength(num.Value, numericAttribute, 0);
					if (record == null && characterAttribute != IntPtr.Zero)
					{
						HandleInvoker.WriteShort((IntPtr.Size == 8) ? (short)8 : (short)4, characterAttribute);
					}
				}
				else if (text != null)
				{
					this.WriteLog(OdbcHandle.LogDataDump, null, "Value: {0}", new object[]
					{
						text
					});
					// Text is written with the byte size of the buffer and a short length. Right
					// truncation becomes success with information instead of an error.
					record = HandleInvoker.WriteString(text, characterAttribute, (int)bufferLength, stringLength, typeof(short), true, codepage);
					if (record == OdbcErrors.StringDataRightTruncated)
					{
						return this.RecordReturnCode(OdbcErrors.WithSuccessCode(OdbcErrors.StringDataRightTruncated));
					}
				}
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLColAttributes passes its arguments unchanged to ColAttribute, so the call is logged
		/// under both names.
		/// </summary>
		public int ColAttributes(ushort icol, ushort fDescType, IntPtr rgbDesc, short cbDescMax, IntPtr pcbDesc, IntPtr pfDesc, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLColAttributes", "icol: {0}, fDescType: {1}, rgbDesc: {2}, cbDescMax: {3}, pcbDesc: {4}, pfDesc: {5}, codepage: {6}", new object[]
			{
				icol,
				fDescType,
				rgbDesc,
				cbDescMax,
				pcbDesc,
				pfDesc,
				codepage
			});
			return this.ColAttribute(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage);
		}

		/// <summary>
		/// SQLColumns: reads and normalizes the four names and resolves the current-schema marker.
		/// It then lists the columns of the named table or, with no table name, of every table the
		/// catalog and schema select. The result set is built even after an exception, so the rows
		/// gathered before the failure come back with a general error.
		/// </summary>
		public int GetColumns(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, IntPtr columnName, short nameLength4, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLColumns", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, columnName: {6}, nameLength4: {7}, codepage: {8}", new object[]
			{
				catalogName,
				nameLength1,
				schemaName,
				nameLength2,
				tableName,
				nameLength3,
				columnName,
				nameLength4,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			this.ResetStatement();
			string catalog = null;
			string schema = null;
			string table = null;
			string column = null;
			if (catalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(catalogName, (int)nameLength1, out catalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			catalog = HandleInvoker.NormalizeText(catalog);
			if (schemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(schemaName, (int)nameLength2, out schema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			schema = HandleInvoker.NormalizeText(schema);
			if (tableName != IntPtr.Zero && (record = HandleInvoker.ReadString(tableName, (int)nameLength3, out table, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			table = HandleInvoker.NormalizeText(table);
			if (columnName != IntPtr.Zero && (record = HandleInvoker.ReadString(columnName, (int)nameLength4, out column, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			column = HandleInvoker.NormalizeText(column);
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory Dump(catalogName): {0}", new object[]
			{
				catalogName,
				nameLength1,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory Dump(schemaName): {0}", new object[]
			{
				schemaName,
				nameLength2,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory Dump(tableName): {0}", new object[]
			{
				tableName,
				nameLength3,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory Dump(columnName): {0}", new object[]
			{
				columnName,
				nameLength4,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "CatalogName: {0} , SchemaName: {1} , TableName: {2} , ColumnName: {3}", new object[]
			{
				catalog,
				schema,
				table,
				column
			});
			this.ResolveCurrentNames(ref catalog, ref schema);
			if (this.connection == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidNullPointer);
			}
			ColumnsBuilder builder = new ColumnsBuilder(this.ClearDiagnostics().GetAttributes(), this.odbcVersion, this.metadataId);
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			try
			{
				// Bit 1 of the connection's catalog and schema return modes decides whether those
				// arguments take part in table metadata calls; when the bit is clear the argument
				// is dropped.
				bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 1) > 0;
				bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 1) > 0;
				catalog = (flag ? catalog : null);
				schema = (flag2 ? schema : null);
				IndexedStringList<string> tables = new IndexedStringList<string>();
				// An empty table name first lists the matching tables (column 2 of QueryTableList
				// is TABLE_NAME) and then queries each table's columns separately.
				if (string.IsNullOrEmpty(table))
				{
					IRowSet tableRows = this.QueryTableList(catalog, schema, string.Empty, null);
					while (tableRows.MoveNext())
					{
						tables.Add(tableRows.GetValue(2));
					}
				}
				else
				{
					tables.Add(table);
				}
				for (int i = 0; i < tables.GetCount(); i++)
				{
					IRowSet columnRows = this.QueryTableColumns(catalog, schema, tables.Get(i), column);
					builder.AddColumns(columnRows, catalog, schema, table, flag, flag2);
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(OdbcHandle.LogError, null, "GetColumns is failed. Error:{0}.", new object[]
				{
					ex.Message
				});
				record = OdbcErrors.GeneralError;
			}
			// As in the other catalog calls, DescribeColumns fills the row implementation
			// descriptor from the built result, so describe and fetch calls treat catalog results
			// like query results.
			this.resultSet = builder.Build(this.ClearDiagnostics().GetSession());
			this.DescribeColumns(this.resultSet.GetColumns());
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLDescribeCol: with an open result set the column comes from the row implementation
		/// descriptor filled by DescribeColumns; before execution it is described from the prepared
		/// column list. Having neither gives PreparedStatementNotCursor, and a column that cannot
		/// be found gives an invalid record index error.
		/// </summary>
		public int DescribeCol(ushort columnNumber, IntPtr columnName, short bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLDescribeCol", "columnNumber: {0}, columnName: {1}, bufferLength: {2}, nameLength: {3}, dataType: {4}, columnSize: {5}, decimalDigits: {6}, nullable: {7}, codepage: {8}", new object[]
			{
				columnNumber,
				columnName,
				bufferLength,
				nameLength,
				dataType,
				columnSize,
				decimalDigits,
				nullable,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			ParamInfo info = null;
			if (this.resultSet == null && this.preparedInfo == null)
			{
				record = OdbcErrors.PreparedStatementNotCursor;
			}
			else
			{
				if (this.resultSet != null)
				{
					info = this.impRowDesc.GetRecord((int)columnNumber, false);
				}
				else if (this.preparedInfo != null)
				{
					ColumnInfo[] columns = this.preparedInfo.Columns;
					ColumnInfo column = (columns != null && columnNumber > 0 && (int)columnNumber <= columns.Length) ? columns[(int)(columnNumber - 1)] : null;
					if (column != null)
					{
						info = new ParamInfo(null, (int)columnNumber);
						this.DescribeColumn(info, column);
					}
				}
				if (info != null)
				{
					DiagnosticRecord truncation = null;
					string text = info.Name;
					// nameLength later gets the full name length in characters, taken before
					// truncation, so a caller can size a second buffer.
					int num = (info.Name == null) ? 0 : info.Name.Length;
					if (columnName != IntPtr.Zero)
					{
						int num2;
						// TruncateForBuffer may shorten text to fit bufferLength in this codepage
						// and gives the size passed to WriteString; a non-null result marks
						// truncation.
						truncation = this.TruncateForBuffer(ref text, bufferLength, codepage, out num2);
						record = HandleInvoker.WriteString(text, columnName, num2, nameLength, typeof(short), false, codepage);
					}
					if (nameLength != IntPtr.Zero)
					{
						HandleInvoker.WriteShortAt((short)num, nameLength, 0);
					}
					// Every output pointer is optional. The first failed write ends the call with
					// its record, even if earlier fields were already written.
					if (dataType != IntPtr.Zero && (record = HandleInvoker.WriteShort(info.Type, dataType)) != null)
					{
						return this.RecordReturnCode(record);
					}
					if (columnSize != IntPtr.Zero && (record = HandleInvoker.WriteLength((int)info.Length, columnSize, 0)) != null)
					{
						return this.RecordReturnCode(record);
					}
					if (decimalDigits != IntPtr.Zero && (record = HandleInvoker.WriteShort(info.Scale, decimalDigits)) != null)
					{
						return this.RecordReturnCode(record);
					}
					if (nullable != IntPtr.Zero && (record = HandleInvoker.WriteShort(info.Nullable, nullable)) != null)
					{
						return this.RecordReturnCode(record);
					}
					// A truncated name still leaves the other fields filled, and the call reports
					// success with information.
					if (record == OdbcErrors.StringDataRightTruncated || truncation != null)
					{
						return this.RecordReturnCode(OdbcErrors.WithSuccessCode(OdbcErrors.StringDataRightTruncated));
					}
					if (!this.diagnosticsSuppressed)
					{
						StringBuilder stringBuilder = new StringBuilder();
						stringBuilder.Append(string.Format("columnName: {0}, ", info.Name));
						stringBuilder.Append(string.Format("dataType: {0}, ", info.Type));
						stringBuilder.Append(string.Format("columnSize: {0}, ", info.Length));
						stringBuilder.Append(string.Format("decimalDigits: {0}, ", info.Scale));
						stringBuilder.Append(string.Format("nullable: {0}, ", info.Nullable));
						this.WriteLog(OdbcHandle.LogDataDump, null, stringBuilder.ToString(), new object[0]);
					}
				}
				else
				{
					record = OdbcErrors.InvalidDescriptorRecordIndex;
				}
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLDescribeParam: needs a prepared description and uses its column list as the parameter
		/// list, parameter ipar taking column ipar. When no column matches, the answer falls back
		/// to a character type, size 2000 and scale 0.
		/// </summary>
		public int DescribeParam(ushort ipar, IntPtr pfSqlType, IntPtr pcbParamDef, IntPtr pibScale, IntPtr pfNullable)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLDescribeParam", "ipar: {0}, pfSqlType: {1}, pcbParamDef: {2}, pibScale: {3}, pfNullable: {4}", new object[]
			{
				ipar,
				pfSqlType,
				pcbParamDef,
				pibScale,
				pfNullable
			});
			base.ClearDiagnostics();
			if (this.preparedInfo == null)
			{
				// With nothing prepared, the error reported is NoSchemaTables.
				return this.RecordReturnCode(OdbcErrors.NoSchemaTables);
			}
			try
			{
				ColumnInfo column = null;
				ColumnInfo[] columns = this.preparedInfo.Columns;
				if (columns != null && columns.Length > 0 && ipar > 0 && (int)ipar <= columns.Length)
				{
					column = columns[(int)(ipar - 1)];
				}
				this.WriteLog(OdbcHandle.LogDataDump, "Info", "columnName: {0}", new object[]
				{
					(column == null) ? null : column.GetColumnName()
				});
				// The fallback SQL type is -8 (SQL_WCHAR) when the statement codepage is Unicode
				// and 1 (SQL_CHAR) otherwise.
				short sqlType = ZenraRa.OdbcEncoding.IsUnicode(this.codepage) ? (short)(-8) : (short)1;
				int size = 2000;
				short scale = 0;
				if (column != null)
				{
					sqlType = (short)TypeMapper.ToSqlType(column.GetDataType(), this.odbcVersion, ZenraRa.OdbcEncoding.IsUnicode(this.codepage), this.ClearDiagnostics().GetAttributes().UseLegacyTypeMapping());
					try
					{
						// Integer types (-6, -5, 4, 5) report the numeric precision as size.
						// DECIMAL, REAL and DOUBLE (3, 7, 8) also report the numeric scale. Every
						// other type reports the column size. A conversion failure is only logged,
						// and the values not yet assigned keep their fallbacks.
						switch (sqlType)
						{
						case -6:
						case -5:
						case 4:
						case 5:
							size = Convert.ToInt32(column.GetNumericPrecision());
							break;
						case 3:
						case 7:
						case 8:
							size = Convert.ToInt32(column.GetNumericPrecision());
							scale = Convert.ToInt16(column.GetNumericScale());
							break;
						default:
							size = Convert.ToInt32(column.GetColumnSize());
							break;
						}
					}
					catch (Exception)
					{
						this.WriteLog(OdbcHandle.LogError, "Error", "NumericPrecision: {0}, NumericScale: {1}, ColumnSize: {2}", new object[]
						{
							column.GetNumericPrecision(),
							column.GetNumericScale(),
							column.GetColumnSize()
						});
					}
				}
				this.WriteLog(OdbcHandle.LogDataDump, "Info", "sqlType: {0}, size: {1}, scale: {2}", new object[]
				{
					sqlType,
					size,
					scale
				});
				DiagnosticRecord record;
				if ((record = HandleInvoker.WriteShortAt(sqlType, pfSqlType, 0)) != null)
				{
					return this.RecordReturnCode(record);
				}
				if ((record = HandleInvoker.WriteLength(size, pcbParamDef, 0)) != null)
				{
					return this.RecordReturnCode(record);
				}
				if ((record = HandleInvoker.WriteShortAt(scale, pibScale, 0)) != null)
				{
					return this.RecordReturnCode(record);
				}
			}
			catch (Exception ex2)
			{
				// Any exception in this block is logged and the call still reports success.
				this.WriteLog(OdbcHandle.LogError, "Error:", ex2.Message, new object[0]);
			}
			return this.RecordReturnCode(null);
		}

		/// <summary>
		/// SQLExtendedFetch: a forward-only cursor (cursorType 0) accepts only fetch type 1,
		/// SQL_FETCH_NEXT. The next rowset is fetched into the bound buffers, and the row count and
		/// per-row status go to the caller's pointers.
		/// </summary>
		public unsafe int ExtendedFetch(ushort fFetchType, long irow, IntPtr pcrow, IntPtr rgfRowStatus)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLExtendedFetch", "fFetchType: {0}, irow: {1}, pcrow: {2}, rgfRowStatus: {3}", new object[]
			{
				fFetchType,
				irow,
				pcrow,
				rgfRowStatus
			});
			base.ClearDiagnostics();
			if (this.cursorType == 0 && fFetchType != 1)
			{
				return this.RecordReturnCode(OdbcErrors.FetchTypeOutOfRange);
			}
			return this.FetchRows((byte*)((void*)pcrow), (byte*)((void*)rgfRowStatus));
		}

		/// <summary>
		/// SQLForeignKeys: builds rows in the 14-column foreign key layout: primary key table
		/// parts, foreign key table parts, KEY_SEQ, two rules, FK_NAME, PK_NAME and deferrability.
		/// Rows come only when the session setting enableforeignkeydetection is true; otherwise, or
		/// when neither table is named, the result is empty. Constraint names are generated: for
		/// tables A and B and column Id they are FK_A_B and A_PRIMARYKEY_Id.
		/// </summary>
		public int ForeignKeys(IntPtr szPkCatalogName, short cbPkCatalogName, IntPtr szPkSchemaName, short cbPkSchemaName, IntPtr szPkTableName, short cbPkTableName, IntPtr szFkCatalogName, short cbFkCatalogName, IntPtr szFkSchemaName, short cbFkSchemaName, IntPtr szFkTableName, short cbFkTableName, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLForeignKeys", "szPkCatalogName: {0}, cbPkCatalogName: {1}, szPkSchemaName: {2}, cbPkSchemaName: {3}, szPkTableName: {4}, cbPkTableName: {5}, szFkCatalogName: {6}, cbFkCatalogName: {7}, szFkSchemaName: {8}, cbFkSchemaName: {9}, szFkTableName: {10}, cbFkTableName: {11}, codepage{12}", new object[]
			{
				szPkCatalogName,
				cbPkCatalogName,
				szPkSchemaName,
				cbPkSchemaName,
				szPkTableName,
				cbPkTableName,
				szFkCatalogName,
				cbFkCatalogName,
				szFkSchemaName,
				cbFkSchemaName,
				szFkTableName,
				cbFkTableName,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			this.ResetStatement();
			string pkCatalog = null;
			string fkCatalog = null;
			string pkSchema = null;
			string fkSchema = null;
			string pkTable = null;
			string fkTable = null;
			if (szPkCatalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(szPkCatalogName, (int)cbPkCatalogName, out pkCatalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szFkCatalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(szFkCatalogName, (int)cbFkCatalogName, out fkCatalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szPkSchemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(szPkSchemaName, (int)cbPkSchemaName, out pkSchema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szFkSchemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(szFkSchemaName, (int)cbFkSchemaName, out fkSchema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szPkTableName != IntPtr.Zero && (record = HandleInvoker.ReadString(szPkTableName, (int)cbPkTableName, out pkTable, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szFkTableName != IntPtr.Zero && (record = HandleInvoker.ReadString(szFkTableName, (int)cbFkTableName, out fkTable, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "szPkCatalogName: {0}", new object[]
			{
				szPkCatalogName,
				cbPkCatalogName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "szPkSchemaName: {0}", new object[]
			{
				szPkSchemaName,
				cbPkSchemaName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "szPkTableName: {0}", new object[]
			{
				szPkTableName,
				cbPkTableName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "szFkCatalogName: {0}", new object[]
			{
				szFkCatalogName,
				cbFkCatalogName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "szFkSchemaName: {0}", new object[]
			{
				szFkSchemaName,
				cbFkSchemaName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "szFkTableName: {0}", new object[]
			{
				szFkTableName,
				cbFkTableName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "PkCatalogName: {0}, PkSchemaName: {1}, PkTableName: {2}, FkCatalogName: {3}, FkSchemaName: {4}, FkTableName: {5}", new object[]
			{
				pkCatalog,
				pkSchema,
				pkTable,
				fkCatalog,
				fkSchema,
				fkTable
			});
			// All names are read before the connection check, so a bad pointer is reported ahead
			// of a missing connection.
			if (!this.ClearDiagnostics().IsConnected())
			{
				return this.RecordReturnCode(OdbcErrors.ConnectionDoesNotExist);
			}
			// Bit 1 of the return modes keeps the catalog and schema arguments; when it is clear
			// they are dropped from the filters of both tables.
			bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 1) > 0;
			bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 1) > 0;
			pkCatalog = (flag ? pkCatalog : null);
			fkCatalog = (flag ? fkCatalog : null);
			pkSchema = (flag2 ? pkSchema : null);
			fkSchema = (flag2 ? fkSchema : null);
			ForeignKeysBuilder builder = new ForeignKeysBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			if (this.ClearDiagnostics().GetSession().GetBoolSetting("enableforeignkeydetection", false))
			{
				// Both tables named: every key column of the primary key table is compared with
				// each foreign key entry of the other table, and a row is emitted when the
				// referenced catalog, schema, table and column all match ignoring case. KEY_SEQ
				// counts across all emitted rows, so two matching keys give 1 and 2.
				if (!string.IsNullOrEmpty(fkTable) && !string.IsNullOrEmpty(pkTable))
				{
					IRowSet pkColumns = this.QueryTableColumns(pkCatalog, pkSchema, pkTable, null);
					ColumnSet columnSet = new ColumnSet(pkColumns.GetColumns());
					IRowSet fkKeys = this.QueryKeyColumns(fkCatalog, fkSchema, fkTable);
					List<IValueTree> list = new List<IValueTree>();
					while (fkKeys.MoveNext())
					{
						IValueTree entry = RowFactory.Create();
						entry.Set("TABLE_CAT", fkKeys.GetValueAs(0, 16) as string);
						entry.Set("TABLE_SCHEM", fkKeys.GetValueAs(1, 16) as string);
						entry.Set("TABLE_NAME", fkKeys.GetValueAs(2, 16) as string);
						entry.Set("COLUMN_NAME", fkKeys.GetValueAs(3, 16) as string);
						entry.Set("IS_FOREIGNKEY", fkKeys.GetValueAs(5, 16) as string);
						entry.Set("REF_TABLE_CAT", fkKeys.GetValueAs(6, 16) as string);
						entry.Set("REF_TABLE_SCHEM", fkKeys.GetValueAs(7, 16) as string);
						entry.Set("REF_TABLE_NAME", fkKeys.GetValueAs(8, 16) as string);
						entry.Set("REF_COLUMN_NAME", fkKeys.GetValueAs(9, 16) as string);
						list.Add(entry);
					}
					int num = 1;
					while (pkColumns.MoveNext())
					{
						// IsKey is read as a string and parsed; a value that does not parse counts
						// as false.
						if (KeywordHelper.ParseBool(pkColumns.GetValueAs(columnSet.IndexOf("IsKey", null), 16) as string, false))
						{
							foreach (IValueTree entry2 in list)
							{
								if (KeywordHelper.ParseBool(entry2.Get("IS_FOREIGNKEY"), false))
								{
									string pkCat = (string)pkColumns.GetValue(columnSet.IndexOf("CatalogName", null));
									string pkSch = (string)pkColumns.GetValue(columnSet.IndexOf("SchemaName", null));
									string pkTab = (string)pkColumns.GetValue(columnSet.IndexOf("TableName", null));
									string pkCol = (string)pkColumns.GetValue(columnSet.IndexOf("ColumnName", null));
									if (KeywordHelper.EqualsIgnoreCase(pkCol, entry2.Get("REF_COLUMN_NAME")) && KeywordHelper.EqualsIgnoreCase(pkTab, entry2.Get("REF_TABLE_NAME")) && KeywordHelper.EqualsIgnoreCase(pkSch, entry2.Get("REF_TABLE_SCHEM")) && KeywordHelper.EqualsIgnoreCase(pkCat, entry2.Get("REF_TABLE_CAT")))
									{
										string fkCat = entry2.Get("TABLE_CAT");
										string fkSch = entry2.Get("TABLE_SCHEM");
										string fkTab = entry2.Get("TABLE_NAME");
										string fkCol = entry2.Get("COLUMN_NAME");
										RowValues row = new RowValues();
										row.Add(pkCat);
										row.Add(pkSch);
										row.Add(pkTab);
										row.Add(pkCol);
										row.Add(fkCat);
										row.Add(fkSch);
										row.Add(fkTab);
										row.Add(fkCol);
										row.Add(num);
										row.Add(0);
										row.Add(0);
										row.Add("FK_" + pkTab + "_" + fkTab);
										row.Add(pkTab + "_PRIMARYKEY_" + pkCol);
										row.Add(0);
										builder.AddRow(row);
										num++;
									}
								}
							}
						}
					}
				}
				else if (!string.IsNullOrEmpty(pkTable))
				{
					// Only the primary key table named: its columns are cached first. Then every
					// foreign key in the catalog and schema that references this table is paired
					// with the key column it names. KEY_SEQ restarts at 1 for each referencing
					// row.
					IRowSet pkColumns2 = this.QueryTableColumns(pkCatalog, pkSchema, pkTable, null);
					ColumnSet columnSet2 = new ColumnSet(pkColumns2.GetColumns());
					List<IValueTree> list2 = new List<IValueTree>();
					while (pkColumns2.MoveNext())
					{
						IValueTree entry3 = RowFactory.Create();
						entry3.Set("TABLE_CAT", pkColumns2.GetValueAs(columnSet2.IndexOf("CatalogName", null), 16) as string);
						entry3.Set("TABLE_SCHEM", pkColumns2.GetValueAs(columnSet2.IndexOf("SchemaName", null), 16) as string);
						entry3.Set("TABLE_NAME", pkColumns2.GetValueAs(columnSet2.IndexOf("TableName", null), 16) as string);
						entry3.Set("COLUMN_NAME", pkColumns2.GetValueAs(columnSet2.IndexOf("ColumnName", null), 16) as string);
						entry3.Set("IS_KEY", pkColumns2.GetValueAs(columnSet2.IndexOf("IsKey", null), 16) as string);
						list2.Add(entry3);
					}
					IRowSet keys = this.QueryKeyColumns(pkCatalog, pkSchema, null);
					while (keys.MoveNext())
					{
						string refCatalog = (string)keys.GetValue(6);
						string refSchema = (string)keys.GetValue(7);
						string refTable = (string)keys.GetValue(8);
						string refColumn = (string)keys.GetValue(9);
						bool isForeignKey = KeywordHelper.ParseBool(keys.GetValueAs(5, 16) as string, false);
						// An empty catalog or schema argument accepts any referenced catalog or
						// schema; the referenced table name must match ignoring case.
						if (isForeignKey && KeywordHelper.EqualsIgnoreCase(pkTable, refTable) && (KeywordHelper.IsNullOrEmpty(pkCatalog) || KeywordHelper.EqualsIgnoreCase(pkCatalog, refCatalog)) && (KeywordHelper.IsNullOrEmpty(pkSchema) || KeywordHelper.EqualsIgnoreCase(pkSchema, refSchema)))
						{
							int num2 = 1;
							string fkCat2 = (string)keys.GetValue(0);
							string fkSch2 = (string)keys.GetValue(1);
							string fkTab2 = (string)keys.GetValue(2);
							string fkCol2 = (string)keys.GetValue(3);
							foreach (IValueTree entry4 in list2)
							{
								string pkCat2 = entry4.Get("TABLE_CAT");
								string pkSch2 = entry4.Get("TABLE_SCHEM");
								string pkTab2 = entry4.Get("TABLE_NAME");
								string pkCol2 = entry4.Get("COLUMN_NAME");
								bool isKey = KeywordHelper.ParseBool(entry4.Get("IS_KEY"), false);
								if (isKey && KeywordHelper.EqualsIgnoreCase(refColumn, pkCol2))
								{
									RowValues row2 = new RowValues();
									row2.Add(pkCat2);
									row2.Add(pkSch2);
									row2.Add(pkTab2);
									row2.Add(pkCol2);
									row2.Add(fkCat2);
									row2.Add(fkSch2);
									row2.Add(fkTab2);
									row2.Add(fkCol2);
									row2.Add(num2);
									row2.Add(0);
									row2.Add(0);
									row2.Add("FK_" + pkTab2 + "_" + fkTab2);
									row2.Add(pkTab2 + "_PRIMARYKEY_" + pkCol2);
									row2.Add(0);
									builder.AddRow(row2);
									num2++;
								}
							}
						}
					}
				}
				else if (!string.IsNullOrEmpty(fkTable))
				{
					// Only the foreign key table named: one row per foreign key column. KEY_SEQ is
					// counted per referenced table, keyed by the upper-cased name: a new
					// referenced column is added to that table's list, and the sequence is the
					// list size. References to T.a, T.b and T.a again give 1, 2 and 2.
					Hashtable hashtable = new Hashtable();
					IRowSet fkKeys2 = this.QueryKeyColumns(fkCatalog, fkSchema, fkTable);
					while (fkKeys2.MoveNext())
					{
						bool isForeignKey2 = false;
						// Here IS_FOREIGNKEY is cast straight to bool, and a null value counts as
						// false.
						object obj = fkKeys2.GetValue(5);
						if (obj != null)
						{
							isForeignKey2 = (bool)obj;
						}
						if (isForeignKey2)
						{
							string pkCat3 = (string)fkKeys2.GetValue(6);
							string pkSch3 = (string)fkKeys2.GetValue(7);
							string pkTab3 = (string)fkKeys2.GetValue(8);
							string pkCol3 = (string)fkKeys2.GetValue(9);
							string fkCat3 = (string)fkKeys2.GetValue(0);
							string fkSch3 = (string)fkKeys2.GetValue(1);
							string fkTab3 = (string)fkKeys2.GetValue(2);
							string fkCol3 = (string)fkKeys2.GetValue(3);
							int num3 = 1;
							RowValues row3 = new RowValues();
							row3.Add(pkCat3);
							row3.Add(pkSch3);
							row3.Add(pkTab3);
							row3.Add(pkCol3);
							row3.Add(fkCat3);
							row3.Add(fkSch3);
							row3.Add(fkTab3);
							row3.Add(fkCol3);
							if (!KeywordHelper.IsNullOrEmpty(pkTab3))
							{
								if (hashtable.ContainsKey(pkTab3.ToUpper()))
								{
									ArrayList arrayList = (ArrayList)hashtable[pkTab3.ToUpper()];
									bool found = false;
									for (int j = 0; j < arrayList.Count; j++)
									{
										if (KeywordHelper.NameEquals(pkCol3, (string)arrayList[j]))
										{
											found = true;
											break;
										}
									}
									if (!found)
									{
										arrayList.Add(pkCol3);
									}
									num3 = arrayList.Count;
								}
								else
								{
									ArrayList arrayList = new ArrayList();
									arrayList.Add(pkCol3);
									hashtable.Add(pkTab3.ToUpper(), arrayList);
								}
							}
							row3.Add(num3);
							row3.Add(0);
							row3.Add(0);
							row3.Add("FK_" + pkTab3 + "_" + fkTab3);
							row3.Add(pkTab3 + "_PRIMARYKEY_" + pkCol3);
							row3.Add(0);
							builder.AddRow(row3);
						}
					}
				}
			}
			this.resultSet = builder.Build(this.ClearDiagnostics().GetSession());
			this.DescribeColumns(this.resultSet.GetColumns());
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLFreeHandle for a statement: hands over to ReleaseHandle, which closes results and
		/// resets statements before the base release.
		/// </summary>
		public int FreeHandle()
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLFreeHandle", "handleType: SQL_HANDLE_STMT(3)", new object[0]);
			return this.ReleaseHandle();
		}

		/// <summary>
		/// SQLFreeStmt: 0 (SQL_CLOSE) resets the statement and closes results, 1 (SQL_DROP)
		/// releases the handle, 2 (SQL_UNBIND) drops all column bindings, and 3 (SQL_RESET_PARAMS)
		/// is accepted with no change. Any other option is an invalid attribute error.
		/// </summary>
		public int FreeStmt(ushort option)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLFreeStmt", "option: {0}", new object[]
			{
				option
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			switch (option)
			{
			case 0:
				this.ResetStatement();
				break;
			case 1:
				return this.ReleaseHandle();
			case 2:
				this.appRowDesc.ReleaseRecords();
				break;
			case 3:
				break;
			default:
				record = OdbcErrors.InvalidAttributeIdentifier;
				break;
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// Logged as SQLFetch: fetches the next rowset with no caller-supplied row count or status
		/// array; the status and rows-processed pointers set through statement attributes are still
		/// written.
		/// </summary>
		public unsafe int GcHandle()
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLFetch", "", new object[0]);
			base.ClearDiagnostics();
			return this.FetchRows(null, null);
		}

		/// <summary>
		/// SQLFetchScroll: as in ExtendedFetch, a forward-only cursor accepts only orientation 1,
		/// SQL_FETCH_NEXT, and the next rowset is read.
		/// </summary>
		public unsafe int FetchScroll(short fetchOrientation, long fetchOffset)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLFetchScroll", "fetchOrientation: {0}, fetchOffset: {1}", new object[]
			{
				fetchOrientation,
				fetchOffset
			});
			base.ClearDiagnostics();
			if (this.cursorType == 0 && fetchOrientation != 1)
			{
				return this.RecordReturnCode(OdbcErrors.FetchTypeOutOfRange);
			}
			return this.FetchRows(null, null);
		}

		/// <summary>
		/// SQLGetCursorName: when no name has been set, one is taken from the connection's
		/// ClearDiagnostics() and kept, so later calls return the same name. nameLength receives
		/// the full length even when the name was cut to fit.
		/// </summary>
		public int GetCursorName(IntPtr cursorName, short bufferLength, IntPtr nameLength, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLGetCursorName", "cursorName: {0}, bufferLength: {1}, nameLength: {2}, codepage: {3}", new object[]
			{
				cursorName,
				bufferLength,
				nameLength,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			if (string.IsNullOrEmpty(this.cursorName))
			{
				this.cursorName = this.ClearDiagnostics().ClearDiagnostics();
			}
			string text = this.cursorName;
			int length = this.cursorName.Length;
			int num2;
			DiagnosticRecord truncation = this.TruncateForBuffer(ref text, bufferLength, codepage, out num2);
			this.WriteLog(OdbcHandle.LogApiCall, null, "cursorName: {0}", new object[]
			{
				this.cursorName
			});
			record = HandleInvoker.WriteString(text, cursorName, num2, nameLength, typeof(short), false, codepage);
			if (nameLength != IntPtr.Zero)
			{
				HandleInvoker.WriteShortAt((short)length, nameLength, 0);
			}
			if (record == OdbcErrors.StringDataRightTruncated || truncation != null)
			{
				return this.RecordReturnCode(OdbcErrors.WithSuccessCode(OdbcErrors.StringDataRightTruncated));
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLGetData: converts one column of the current row into the caller's buffer. Long values
		/// can be read in pieces: the column cache keeps unread bytes in Pending with
		/// PendingOffset, each call copies the next part, and a call after everything has been read
		/// reports SQL_NO_DATA. The next fetch clears the caches through ResetColumnCaches.
		/// </summary>
		public unsafe int GetData(ushort columnNumber, short targetType, IntPtr targetValue, long bufferLength, IntPtr strLen_or_Ind, int codepage)
		{
			StringBuilder stringBuilder = null;
			if (!this.diagnosticsSuppressed)
			{
				stringBuilder = new StringBuilder();
				this.WriteLog(OdbcHandle.LogApiCall, "SQLGetData", "columnNumber: {0}, targetType: {1}, targetValue: {2}, bufferLength: {3}, strLen_or_Ind: {4}, codepage: {5}", new object[]
				{
					columnNumber,
					targetType,
					targetValue,
					bufferLength,
					strLen_or_Ind,
					codepage
				});
			}
			base.ClearDiagnostics();
			// Column 0, the bookmark, is rejected, and so is a call with no open result set.
			if (columnNumber <= 0)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidDescriptorRecordIndex);
			}
			if (this.resultSet == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidCursorState);
			}
			ColumnCache cache = ((IColumnHost)this).GetColumnCache((int)columnNumber);
			if (cache == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidDescriptorRecordIndex);
			}
			// 99 (SQL_C_DEFAULT) takes the column's default C type, which was worked out from the
			// implementation record when the cache was created.
			if (targetType == 99)
			{
				targetType = cache.DefaultCType;
			}
			DataConverter converter = this.GetConverter(this.odbcVersion, this.maxLength, this.formatProvider);
			converter.SetLog(stringBuilder);
			// GetData writes a single value at targetValue, so bind offset and row size are zero,
			// unlike the rowset conversion in FetchRows.
			converter.SetBindOffset(0UL);
			converter.SetRowSize(0UL);
			DiagnosticRecord record = null;
			byte* target = (byte*)((void*)targetValue);
			int written = 0;
			int available = 0;
			// First call for this column since the fetch: the converter writes into the buffer and
			// may leave the rest in cache.Pending. If nothing is left the cache is marked
			// Consumed, so the next call reports no data. Otherwise available is the whole length:
			// 100 bytes written and 400 pending give 500.
			if (cache.Pending == null)
			{
				written = converter.ConvertColumn(this.resultSet, cache, targetType, 0, target, bufferLength, this.appRowDesc.GetRecord((int)columnNumber, false), this.impRowDesc.GetRecord((int)columnNumber, false));
				if (cache.Pending == null)
				{
					cache.Pending = ColumnCache.Consumed;
					available = written;
				}
				else
				{
					cache.PendingOffset = 0;
					available = written + cache.Pending.Length;
				}
			}
			else if (cache.HasPending())
			{
				// Later calls: available is what has not been read yet, copying starts at
				// PendingOffset, and the offset moves on by the bytes written. With 400 pending,
				// if 300 are copied the next call reports 100.
				available = cache.Pending.Length - cache.PendingOffset;
				fixed (byte* pending = cache.Pending)
				{
					written = converter.CopyPending(pending + cache.PendingOffset, available, targetType, target, bufferLength);
					cache.PendingOffset += written;
				}
			}
			else
			{
				// Everything has already been read: SQL_NO_DATA, as ODBC requires for a further
				// SQLGetData on a column that has been fully returned.
				cache.Pending = ColumnCache.Consumed;
				record = OdbcErrors.NoDataFound;
			}
			// DataConverter.Failure marks a conversion error; the converter's last error becomes
			// the result and goes into the log text.
			if (record == null && written == DataConverter.Failure)
			{
				record = converter.GetLastError();
				if (stringBuilder != null)
				{
					stringBuilder.Append("Internal Error:").Append(record.Message());
				}
			}
			if (record == null)
			{
				if (strLen_or_Ind == IntPtr.Zero)
				{
					// -1 is SQL_NULL_DATA. A null value with no indicator pointer is an error,
					// because there is nowhere to report the null.
					if (written == -1)
					{
						record = OdbcErrors.IndicatorVariableRequired;
					}
				}
				else
				{
					try
					{
						// The indicator receives the remaining total length, not just the bytes
						// written now, so the caller can see how much is still to come.
						HandleInvoker.WriteLengthRaw(available, (byte*)((void*)strLen_or_Ind), 0);
					}
					catch
					{
						record = OdbcErrors.MemoryWriteError.WithMessage("The memory of strLen_or_Ind can't be written");
					}
				}
			}
			// Data still pending after this call means the buffer was too small: success with
			// information and SQLSTATE 01004.
			if (record == null && cache.HasPending())
			{
				record = OdbcErrors.WithSuccessCode(OdbcErrors.StringDataRightTruncated);
				if (stringBuilder != null)
				{
					stringBuilder.Append(string.Format("Continue: 01004, columnNumber: {0}, ", columnNumber));
				}
			}
			if (stringBuilder != null)
			{
				stringBuilder.Append(string.Format("Memory(targetValue): {0}, ", OdbcHandle.ReadMemoryHex(targetValue, (int)bufferLength)));
				stringBuilder.Append(string.Format("Memory(strLen_or_Ind): {0}, ", OdbcHandle.ReadMemoryHex(strLen_or_Ind, IntPtr.Size)));
				this.WriteLog(OdbcHandle.LogDataDump, null, stringBuilder.ToString(), new object[0]);
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLGetStmtAttr: each attribute is wrapped with its kind, integer or pointer, and
		/// HandleInvoker.WriteAttribute writes it to value. Pointer attributes return what
		/// SetStmtAttr stored in the descriptors; 10010 to 10013 return the handles of the current
		/// descriptors, explicit or implicit. Unknown attributes give an invalid attribute
		/// identifier error.
		/// </summary>
		public int GetStmtAttr(int attribute, IntPtr value, int bufferLength, IntPtr stringLength, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLGetStmtAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}, codepage: {4}", new object[]
			{
				attribute,
				value,
				bufferLength,
				stringLength,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			ParameterBinding binding = null;
			switch (attribute)
			{
			case -2:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.cursorSensitivity);
				break;
			case -1:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.cursorScrollable);
				break;
			case 0:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.queryTimeout);
				break;
			case 1:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.maxRows);
				break;
			case 2:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.noScan);
				break;
			case 3:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.maxLength);
				break;
			case 4:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.asyncEnable);
				break;
			case 5:
				// Attribute 5 (SQL_BIND_TYPE) is kept as the row descriptor's rows-processed
				// value, which FetchRows uses as the row size of row-wise binding.
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.appRowDesc.GetRowsProcessed());
				break;
			case 6:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.cursorType);
				break;
			case 7:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.concurrency);
				break;
			case 8:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.keysetSize);
				break;
			case 9:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.rowsetSize);
				break;
			case 10:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.simulateCursor);
				break;
			case 11:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.retrieveData);
				break;
			case 12:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.useBookmarks);
				break;
			case 14:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.rowNumber);
				break;
			case 15:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.enableAutoIpd);
				break;
			case 16:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.fetchBookmarkPtr);
				break;
			case 17:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.appParamDesc.GetIndicatorPointer());
				break;
			case 18:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.appParamDesc.GetRowsProcessed());
				break;
			case 19:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.appParamDesc.GetDataPointer());
				break;
			case 20:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.impParamDesc.GetDataPointer());
				break;
			case 21:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.impParamDesc.GetRowBindPointer());
				break;
			case 22:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.appParamDesc.GetArraySize());
				break;
			case 23:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.appRowDesc.GetIndicatorPointer());
				break;
			case 24:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.appRowDesc.GetDataPointer());
				break;
			case 25:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.impRowDesc.GetDataPointer());
				break;
			case 26:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.impRowDesc.GetRowBindPointer());
				break;
			case 27:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.appRowDesc.GetArraySize());
				break;
			case 10010:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.appRowDesc.GcHandle());
				break;
			case 10011:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.appParamDesc.GcHandle());
				break;
			case 10012:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.impRowDesc.GcHandle());
				break;
			case 10013:
				binding = new ParameterBinding(attribute, AttributeKind.Pointer, this.impParamDesc.GcHandle());
				break;
			case 10014:
				binding = new ParameterBinding(attribute, AttributeKind.Integer, this.metadataId);
				break;
			default:
				record = OdbcErrors.InvalidAttributeIdentifier;
				break;
			}
			if (record != null)
			{
				return this.RecordReturnCode(record);
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "Value:{0}", new object[]
			{
				(binding != null && binding.Value() != null) ? binding.Value().ToString() : "<NULL>"
			});
			if (binding != null)
			{
				record = HandleInvoker.WriteAttribute(binding, value, (int)((short)bufferLength), stringLength, typeof(int), codepage);
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLGetTypeInfo: TypeInfoBuilder builds the rows for dataType from the connection
		/// attributes. The codepage is kept on the statement, and the result is described like any
		/// other.
		/// </summary>
		public int GetTypeInfo(short dataType, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLGetTypeInfo", "dataType: {0}, codepage:{1}", new object[]
			{
				dataType,
				codepage
			});
			base.ClearDiagnostics();
			this.ResetStatement();
			TypeInfoBuilder builder = new TypeInfoBuilder(this.connection.GetAttributes());
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			builder.SetDataType(dataType);
			this.resultSet = builder.Build(this.ClearDiagnostics().GetSession());
			this.codepage = codepage;
			this.DescribeColumns(this.resultSet.GetColumns());
			return this.RecordReturnCode(null);
		}

		/// <summary>
		/// SQLMoreResults: there is never a second result set, so the answer is always 100
		/// (SQL_NO_DATA) and the current result stays open.
		/// </summary>
		public int MoreResults()
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLMoreResults", "", new object[0]);
			base.ClearDiagnostics();
			this.WriteLog(OdbcHandle.LogDataDump, null, "SQL_NO_DATA", new object[0]);
			return 100;
		}

		/// <summary>
		/// SQLNumResultCols: counts columns from the open result set, then from the prepared
		/// description, then from the parsed select list; a statement with none of these reports 0.
		/// </summary>
		public int NumResultCols(IntPtr columnCount)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLNumResultCols", "columnCount: {0}", new object[]
			{
				columnCount
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			int num = 0;
			if (this.resultSet != null)
			{
				ColumnInfo[] columns = this.resultSet.GetColumns();
				num = ((columns == null) ? 0 : columns.Length);
			}
			else if (this.preparedInfo != null && this.preparedInfo.Columns != null)
			{
				num = this.preparedInfo.Columns.Length;
			}
			else if (this.parsedQuery != null && this.parsedQuery.AsSelectModel() != null)
			{
				num = this.parsedQuery.AsSelectModel().GetColumns().Count;
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "columnCount: {0}", new object[]
			{
				num
			});
			record = HandleInvoker.WriteShort((short)num, columnCount);
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLNumParams: counts the parameters of the parsed statement. Without a parsed statement
		/// the call is out of sequence.
		/// </summary>
		public int NumParams(IntPtr pcpar)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLNumParams", "pcpar: {0}", new object[]
			{
				pcpar
			});
			base.ClearDiagnostics();
			int num = 0;
			if (this.parsedQuery != null && this.parsedQuery.GetStatement() != null)
			{
				num = this.parsedQuery.GetStatement().GetParameters().Count;
				this.WriteLog(OdbcHandle.LogDataDump, null, "pcpar: {0}", new object[]
				{
					num
				});
			}
			else
			{
				return this.RecordReturnCode(OdbcErrors.FunctionSequenceError);
			}
			return this.RecordReturnCode(HandleInvoker.WriteSmallInt(num, pcpar));
		}

		/// <summary>
		/// SQLParamData: drives data-at-execution together with PutData. dataAtExecParam names the
		/// parameter waiting for data, and -1 means none. If the run stops for data again, the
		/// application gets back the data pointer it bound to the waiting parameter, so it can tell
		/// which value to send.
		/// </summary>
		public int ParamData(IntPtr value)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLParamData", "value: {0}", new object[]
			{
				value
			});
			base.ClearDiagnostics();
			// A negative value means no parameter is being filled, so the statement is run. A null
			// record means it finished; a record whose native code is not 99 is returned; only
			// native code 99 goes on to the waiting parameter below.
			if (this.dataAtExecParam < 0)
			{
				this.dataAtExecParam = -1;
				DiagnosticRecord record = this.RunStatement();
				if (record == null)
				{
					return this.RecordReturnCode(record);
				}
				if (record.NativeErrorCode() != 99)
				{
					return this.RecordReturnCode(record);
				}
			}
			int num = this.dataAtExecParam;
			DiagnosticRecord record2 = null;
			// dataAtExecParam and dataAtExecRow were set by CheckDataAtExec during the run, naming
			// the first parameter without data.
			ParamInfo appRecord = this.appParamDesc.GetRecord(num, true);
			ParamInfo impRecord = this.impParamDesc.GetRecord(num, true);
			// When this parameter no longer needs data, or PutData has already collected some,
			// execution is tried again, which either moves on to the next such parameter or
			// completes.
			if (!appRecord.IsDataAtExec(this.dataAtExecRow) || impRecord.PutData != null)
			{
				return this.RecordReturnCode(this.RunStatement());
			}
			// value receives the parameter's bound data pointer, the token the application uses to
			// recognize the parameter.
			if (appRecord.DataPtr != IntPtr.Zero)
			{
				record2 = HandleInvoker.WritePointer(appRecord.DataPtr, value, 0);
			}
			if (record2 == null)
			{
				// Returning the deferred result tells the application to send this parameter with
				// SQLPutData.
				record2 = OdbcErrors.DeferredResult;
			}
			return this.RecordReturnCode(record2);
		}

		/// <summary>
		/// SQLPrepare: parses the text, then tries to describe its result columns so describe and
		/// column-count calls work before execution. A description failure clears preparedInfo and
		/// is reported as a syntax or access error carrying the exception message.
		/// </summary>
		public int Prepare(IntPtr statementText, int textLength, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLPrepare", "statementText: {0}, textLength: {1}, codepage: {2}", new object[]
			{
				statementText,
				textLength,
				codepage
			});
			base.ClearDiagnostics();
			this.ResetStatement();
			string text = null;
			DiagnosticRecord record = null;
			if ((record = HandleInvoker.ReadString(statementText, textLength, out text, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			this.WriteLog(OdbcHandle.LogDataDump, "SQLPrepare", "statementText: {0}", new object[]
			{
				text
			});
			record = this.PrepareQuery(text, codepage);
			if (record == null)
			{
				try
				{
					this.preparedInfo = this.DescribePrepared(this.parsedQuery);
				}
				catch (Exception ex)
				{
					this.preparedInfo = null;
					record = OdbcErrors.SyntaxOrAccessViolation.WithMessage(ex.Message);
					// Exceptions other than ProviderException get a fresh record with the same
					// native code and SQLSTATE, and the standard message when the exception has
					// none.
					if (!(ex is ProviderException))
					{
						record = new DiagnosticRecord(OdbcErrors.SyntaxOrAccessViolation.NativeErrorCode(), OdbcErrors.SyntaxOrAccessViolation.SqlState(), (ex.Message == null) ? OdbcErrors.SyntaxOrAccessViolation.Message() : ex.Message);
					}
				}
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLPrimaryKeys: one row for each sys_keycolumns entry flagged IS_KEY. KEY_SEQ counts up
		/// across all rows returned, and PK_NAME is built as table_PRIMARYKEY_column. Catalog and
		/// schema filters and values are kept only when bit 1 of the matching return mode is set.
		/// </summary>
		public int PrimaryKeys(IntPtr szCatalogName, short cbCatalogName, IntPtr szSchemaName, short cbSchemaName, IntPtr szTableName, short cbTableName, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLPrimaryKeys", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", new object[]
			{
				szCatalogName,
				cbCatalogName,
				szSchemaName,
				cbSchemaName,
				szTableName,
				cbTableName,
				codepage
			});
			base.ClearDiagnostics();
			this.ResetStatement();
			string catalog = null;
			string schema = null;
			string tableName = null;
			DiagnosticRecord record = null;
			if (szCatalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szSchemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(szSchemaName, (int)cbSchemaName, out schema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szTableName != IntPtr.Zero && (record = HandleInvoker.ReadString(szTableName, (int)cbTableName, out tableName, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (!this.ClearDiagnostics().IsConnected())
			{
				return this.RecordReturnCode(OdbcErrors.ConnectionDoesNotExist);
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "szCatalogName: {0}", new object[]
			{
				szCatalogName,
				cbCatalogName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "szSchemaName: {0}", new object[]
			{
				szSchemaName,
				cbSchemaName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "szTableName: {0}", new object[]
			{
				szTableName,
				cbTableName,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}", new object[]
			{
				catalog,
				schema,
				tableName
			});
			PrimaryKeysBuilder builder = new PrimaryKeysBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			IRowSet keys = null;
			bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 1) > 0;
			bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 1) > 0;
			try
			{
				keys = this.QueryKeyColumns((flag ? catalog : null), (flag2 ? schema : null), tableName);
			}
			catch (Exception ex)
			{
				// A failed key query is reported as NoSchemaTables with the exception message, and
				// no result set is left.
				return this.RecordReturnCode(OdbcErrors.NoSchemaTables.WithMessage(ex.Message));
			}
			int num = 1;
			while (keys.MoveNext())
			{
				bool isKey = false;
				try
				{
					// A value that is not a bool, including null, makes the cast throw, and the
					// row is treated as not a key.
					isKey = (bool)keys.GetValue(4);
				}
				catch
				{
				}
				if (isKey)
				{
					string table = (string)keys.GetValue(2);
					string column = (string)keys.GetValue(3);
					RowValues row = new RowValues();
					row.Add(flag ? keys.GetValue(0) : null);
					row.Add(flag2 ? keys.GetValue(1) : null);
					row.Add(table);
					row.Add(column);
					row.Add(num);
					row.Add(string.Format("{0}_PRIMARYKEY_{1}", table, column));
					builder.AddRow(row);
					num++;
				}
			}
			this.resultSet = builder.Build(this.connection.GetSession());
			this.DescribeColumns(this.resultSet.GetColumns());
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLProcedures: lists procedures matching the catalog, schema and procedure name. The
		/// counts and remarks are returned empty, and PROCEDURE_TYPE is 1 (SQL_PT_PROCEDURE).
		/// </summary>
		public int Procedures(IntPtr szCatalogName, short cbCatalogName, IntPtr szSchemaName, short cbSchemaName, IntPtr szProcName, short cbProcName, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLProcedures", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, codepage: {6}", new object[]
			{
				szCatalogName,
				cbCatalogName,
				szSchemaName,
				cbSchemaName,
				szProcName,
				cbProcName,
				codepage
			});
			base.ClearDiagnostics();
			this.ResetStatement();
			string catalog = null;
			string schemaName = null;
			string procName = null;
			DiagnosticRecord record = null;
			if (szCatalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szSchemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(szSchemaName, (int)cbSchemaName, out schemaName, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szProcName != IntPtr.Zero
				&& (record = HandleInvoker.ReadString(szProcName, (int)cbProcName, out procName, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (!this.ClearDiagnostics().IsConnected())
			{
				return this.RecordReturnCode(OdbcErrors.ConnectionDoesNotExist);
			}
			ProceduresBuilder builder = new ProceduresBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			// Procedure calls test bit 2 of the return modes, while table calls test bit 1, so
			// catalogs and schemas can be shown for one kind and hidden for the other.
			bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 2) > 0;
			bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 2) > 0;
			IRowSet procedures = this.QueryProcedures(flag ? catalog : null, flag2 ? schemaName : null, procName);
			while (procedures.MoveNext())
			{
				RowValues row = new RowValues();
				row.Add(flag ? procedures.GetValue(0) : null);
				row.Add(flag2 ? procedures.GetValue(1) : null);
				row.Add(procedures.GetValue(2));
				row.Add(string.Empty);
				row.Add(string.Empty);
				row.Add(string.Empty);
				row.Add(string.Empty);
				row.Add(1);
				builder.AddRow(row);
			}
			this.resultSet = builder.Build(this.ClearDiagnostics().GetSession());
			this.DescribeColumns(this.resultSet.GetColumns());
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLProcedureColumns: queries sys_procedureparameters filtered by catalog, schema and
		/// procedure name, and turns each parameter into a row of the procedure-column layout.
		/// Parameter names lose one leading @ before they are matched against the column name
		/// argument.
		/// </summary>
		public int ProcedureColumns(IntPtr szCatalogName, short cbCatalogName, IntPtr szSchemaName, short cbSchemaName, IntPtr szProcName, short cbProcName, IntPtr szColumnName, short cbColumnName, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLProcedureColumns", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szProcName: {4}, cbProcName: {5}, szColumnName: {6}, cbColumnName: {7}, codepage: {8}", new object[]
			{
				szCatalogName,
				cbCatalogName,
				szSchemaName,
				cbSchemaName,
				szProcName,
				cbProcName,
				szColumnName,
				cbColumnName,
				codepage
			});
			base.ClearDiagnostics();
			this.ResetStatement();
			string catalog = null;
			string schema = null;
			string procName = null;
			string columnName = null;
			DiagnosticRecord record = null;
			if (szCatalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(szCatalogName, (int)cbCatalogName, out catalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szSchemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(szSchemaName, (int)cbSchemaName, out schema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szProcName != IntPtr.Zero && (record = HandleInvoker.ReadString(szProcName, (int)cbProcName, out procName, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (szColumnName != IntPtr.Zero && (record = HandleInvoker.ReadString(szColumnName, (int)cbColumnName, out columnName, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (!this.ClearDiagnostics().IsConnected())
			{
				return this.RecordReturnCode(OdbcErrors.ConnectionDoesNotExist);
			}
			SageConnection session = this.connection.GetSession();
			ProcedureColumnsBuilder builder = new ProcedureColumnsBuilder();
			builder.SetSession(session);
			builder.Initialize();
			string sqlStr = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME, ColumnName AS COLUMN_NAME, Direction AS COLUMN_TYPE, DataType AS DATA_TYPE, DataTypeName AS TYPE_NAME, NumericPrecision AS PRECISION, Length AS LENGTH, NumbericScale AS SCALE, 10 AS RADIX, IsNullable AS NULLABLE, Description AS REMARKS, NULL AS COLUMN_DEF, NULL AS SQL_DATA_TYPE, NULL AS SQL_DATETIME_SUB, NULL AS CHAR_OCTET_LENGTH, Ordinal AS ORDINAL_POSITION, CASE WHEN IsNullable = TRUE THEN 'YES' ELSE 'NO' END AS IS_NULLABLE FROM sys_procedureparameters";
			// Empty catalog or schema arguments are replaced by the session's current catalog and
			// schema, so the search stays in the current database instead of matching everything.
			if (KeywordHelper.IsNullOrEmpty(catalog))
			{
				catalog = session.GetCatalog();
			}
			if (KeywordHelper.IsNullOrEmpty(schema))
			{
				schema = session.GetSchema();
			}
			// With metadataId 1 a wider set of characters, including %, _ and backslash, is passed
			// to KeywordHelper.Unescape; with 0 only ^, [ and ] are passed.
			char[] exceptChars = (this.metadataId == 1) ? new char[]
			{
				'%',
				'_',
				'^',
				'[',
				']',
				'\\'
			} : new char[]
			{
				'^',
				'[',
				']'
			};
			string catalogFilter = KeywordHelper.Unescape(catalog, exceptChars);
			string schemaFilter = KeywordHelper.Unescape(schema, exceptChars);
			string procFilter = KeywordHelper.Unescape(procName, exceptChars);
			string[] names = new string[]
			{
				"CatalogName",
				"SchemaName",
				"ProcedureName"
			};
			string[] values = new string[]
			{
				catalogFilter,
				schemaFilter,
				procFilter
			};
			StatementBase query = QueryExecutor.CreateFilteredStatement(session, sqlStr, names, values);
			IRowSet rows = query.Execute(query.GetParameters());
			bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 2) > 0;
			bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 2) > 0;
			while (rows.MoveNext())
			{
				string parameterName = this.StripParameterPrefix((string)rows.GetValue(3));
				// A null columnName accepts every parameter; otherwise the rules of MatchesName
				// apply.
				if (this.MatchesName(columnName, parameterName, false))
				{
					RowValues row = new RowValues();
					row.Add(flag ? rows.GetValue(0) : null);
					row.Add(flag2 ? rows.GetValue(1) : null);
					row.Add(rows.GetValue(2));
					row.Add(parameterName);
					int direction = (int)rows.GetValue(4);
					int columnType;
					// Direction values 0, 1, 2 and 4 are copied as COLUMN_TYPE; any other value
					// becomes 0.
					switch (direction)
					{
					case 0:
						columnType = 0;
						break;
					case 1:
						columnType = 1;
						break;
					case 2:
						columnType = 2;
						break;
					case 4:
						columnType = 4;
						break;
					default:
						columnType = 0;
						break;
					}
					row.Add(columnType);
					int dataType = (int)rows.GetValue(5);
					string typeName = Convert.ToString(rows.GetValue(6));
					// AdjustSqlType rewrites the type code and name for the ODBC version, the
					// wide-character setting and legacy mapping. The adjusted code is also written
					// again later as SQL_DATA_TYPE.
					TypeMapper.AdjustSqlType(ref dataType, ref typeName, this.odbcVersion, this.connection.GetAttributes().UseWideChars(), this.connection.GetAttributes().UseLegacyTypeMapping());
					row.Add(dataType);
					row.Add(typeName);
					int length = (int)rows.GetValue(8);
					row.Add(length);
					// The buffer length doubles the length when wide characters are used: a length
					// of 50 gives 100.
					if (this.connection.GetAttributes().UseWideChars())
					{
						row.Add(length * 2);
					}
					else
					{
						row.Add(length);
					}
					row.Add(rows.GetValue(9));
					row.Add(rows.GetValue(10));
					row.Add(rows.GetValue(11));
					row.Add(rows.GetValue(12));
					row.Add(rows.GetValue(13));
					row.Add(dataType);
					row.Add(rows.GetValue(15));
					row.Add(rows.GetValue(16));
					row.Add(rows.GetValue(17));
					row.Add(rows.GetValue(18));
					builder.AddRow(row);
				}
			}
			this.resultSet = builder.Build(session);
			this.DescribeColumns(this.resultSet.GetColumns());
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLPutData: appends one piece of data to the waiting parameter's collected bytes and
		/// decides whether input for that parameter is complete.
		/// </summary>
		public int PutData(IntPtr data, long strLen_or_Ind)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLPutData", "data: {0}, strLen_or_Ind: {1}", new object[]
			{
				data,
				strLen_or_Ind
			});
			base.ClearDiagnostics();
			if (this.dataAtExecParam == -1)
			{
				return this.RecordReturnCode(OdbcErrors.FunctionSequenceError);
			}
			if (this.canceled)
			{
				this.CloseResults();
				return this.RecordReturnCode((this.odbcVersion == 3) ? OdbcErrors.StatementOperationCanceled : OdbcErrors.OperationCanceled);
			}
			// Decoding: a positive value is the parameter number itself, while -102, for example,
			// gives -(-102) - 100 = 2.
			int num = (this.dataAtExecParam > 0) ? this.dataAtExecParam : (-this.dataAtExecParam + -100);
			ParamInfo impRecord = this.impParamDesc.GetRecord(num, true);
			ParamInfo appRecord = this.appParamDesc.GetRecord(num, true);
			impRecord.AppendData(data, (int)strLen_or_Ind);
			if (impRecord.PutData != null)
			{
				// Without an indicator pointer the declared length ends the input: once the
				// collected bytes reach impRecord.Length, dataAtExecParam becomes -1 so the next
				// ParamData runs the statement.
				if (appRecord.GetIndicatorPtr() == IntPtr.Zero)
				{
					if (impRecord.PutData.Count >= impRecord.Length)
					{
						this.dataAtExecParam = -1;
					}
				}
				else
				{
					// The indicator holds SQL_LEN_DATA_AT_EXEC(length), that is -100 - length, so
					// -(indicator + 100) gives the length back: -110 gives 10. An indicator of
					// -100 gives length 0, and the state becomes -num - 100 (-102 for parameter
					// 2), so later pieces keep going to that parameter until ParamData.
					int num2 = -(appRecord.GetIndicatorValue(this.dataAtExecRow) - -100);
					if (num2 == 0)
					{
						this.dataAtExecParam = -num + -100;
					}
					else if (impRecord.PutData.Count >= num2)
					{
						this.dataAtExecParam = -1;
					}
				}
			}
			return this.RecordReturnCode(null);
		}

		/// <summary>
		/// SQLRowCount: for statements the parser exposes through AsProcedureModel,
		/// AsQueryStatement or AsLoadStatement, the count is the result set's source row count,
		/// with a negative count or no result set giving 0. Any other statement reports -1.
		/// </summary>
		public int RowCount(IntPtr rowCount)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLRowCount", "rowCount: {0}", new object[]
			{
				rowCount
			});
			base.ClearDiagnostics();
			int value;
			if (this.parsedQuery != null && (this.parsedQuery.AsProcedureModel() != null || this.parsedQuery.AsQueryStatement() != null || this.parsedQuery.AsLoadStatement() != null))
			{
				value = ((this.resultSet == null) ? 0 : this.resultSet.GetSourceRowCount());
				value = ((value > -1) ? value : 0);
			}
			else
			{
				value = -1;
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "rowCount: {0}", new object[]
			{
				value
			});
			return this.RecordReturnCode(HandleInvoker.WriteLength(value, rowCount, 0));
		}

		/// <summary>
		/// SQLSetCursorName: stores the name as read; if reading fails the previous name stays.
		/// </summary>
		public int SetCursorName(IntPtr cursorName, short nameLength, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLSetCursorName", "cursorName: {0}, nameLength: {1}, codepage: {2}", new object[]
			{
				cursorName,
				nameLength,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			string value = null;
			if ((record = HandleInvoker.ReadString(cursorName, (int)nameLength, out value, codepage)) == null)
			{
				this.cursorName = value;
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLSetPos: only refresh (option 1, SQL_REFRESH) is carried out, and only on a
		/// forward-only cursor. Positioning, update and delete options report "not implemented".
		/// </summary>
		public int SetPos(ulong irow, ushort fOption, ushort fLock)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLSetPos", "irow: {0}, fOption: {1}, fLock: {2}", new object[]
			{
				irow,
				fOption,
				fLock
			});
			base.ClearDiagnostics();
			if (this.resultSet == null || this.rowFetcher == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidCursorState);
			}
			if (this.cursorType != 0)
			{
				return this.RecordReturnCode(OdbcErrors.DriverFunctionUnsupported);
			}
			switch ((short)fOption)
			{
			case 1:
				return this.RecordReturnCode(this.PositionRow(irow, fOption));
			case 0:
			case 2:
			case 3:
				return this.RecordReturnCode(OdbcErrors.FeatureNotImplemented);
			}
			return this.RecordReturnCode(OdbcErrors.DriverFunctionUnsupported);
		}

		/// <summary>
		/// Moves the fetcher to row irow of the rowset and writes the bound values back into it.
		/// Only single-row rowsets are handled, and irow 0 is not implemented. irow is 1-based and
		/// the position 0-based: at position 4, irow 2 steps num down to 1, one step per check, as
		/// long as the result set supports rewinding.
		/// </summary>
		private DiagnosticRecord PositionRow(ulong irow, ushort fOption)
		{
			DiagnosticRecord record = null;
			if (1 != this.appRowDesc.GetArraySize() || irow == 0UL)
			{
				return OdbcErrors.FeatureNotImplemented;
			}
			int num = this.rowFetcher.GetPosition();
			if (num < 0)
			{
				return OdbcErrors.InvalidCursorPosition;
			}
			// A row after the current position cannot be reached, because this walk only moves
			// backwards.
			if ((int)irow - 1 > num)
			{
				return OdbcErrors.RowValueOutOfRange;
			}
			irow -= 1UL;
			while (num != (int)irow)
			{
				if (this.resultSet.SupportsRewind())
				{
					num--;
				}
				else
				{
					record = OdbcErrors.InvalidCursorPosition;
					break;
				}
			}
			// The position is set even after a failed walk, leaving the fetcher where the walk
			// stopped.
			this.rowFetcher.SetPosition(num);
			if (record == null)
			{
				record = this.UpdateCurrentRow();
			}
			return record;
		}

		/// <summary>
		/// Copies each bound column value from the application buffers into the fetcher's current
		/// row, then asks the fetcher to write the row back. WCHAR (-8) and CHAR (1) buffers are
		/// decoded with the environment's initial and ANSI encodings, and other types pass encoding
		/// 0. The first failed read or set ends the method with its record.
		/// </summary>
		private DiagnosticRecord UpdateCurrentRow()
		{
			DiagnosticRecord record = null;
			foreach (object obj in this.appRowDesc.FindDiagnosticRoot())
			{
				ParamInfo info = (ParamInfo)obj;
				if (info != null)
				{
					int encoding = 0;
					if (info.ConciseType == -8)
					{
						encoding = OdbcEnvironment.initialEncoding;
					}
					if (info.ConciseType == 1)
					{
						encoding = OdbcEnvironment.ansiCodepage;
					}
					ulong offset = 0UL;
					// When the row bind offset pointer is set, its value shifts every read. If it
					// cannot be read, a diagnostic is added and offset 0 is used.
					if (this.appRowDesc.GetIndicatorPointer() != IntPtr.Zero)
					{
						DiagnosticRecord readError = HandleInvoker.ReadOffset(this.appRowDesc.GetIndicatorPointer(), out offset);
						if (readError != null)
						{
							this.AddDiagnosticRecord(readError);
						}
					}
					int column = info.GetRecordNumber() - 1;
					object value = null;
					record = info.ReadRowValue(column, (int)offset, this.odbcVersion, out value, encoding);
					if (record != null)
					{
						return record;
					}
					try
					{
						this.rowFetcher.SetValue(column, value);
					}
					catch (Exception ex)
					{
						return OdbcErrors.GeneralError.WithMessage(ex.Message);
					}
				}
			}
			try
			{
				// The write-back uses the executing statement's catalog name and is skipped when
				// no statement has run.
				if (this.statement != null)
				{
					this.rowFetcher.Update(this.statement.GetCatalogName());
				}
			}
			catch (Exception ex2)
			{
				record = OdbcErrors.GeneralError.WithMessage(ex2.Message);
			}
			return record;
		}

		/// <summary>
		/// SQLSetStmtAttr: only some attributes use the caller's value. The fields
		/// cursorSensitivity, cursorScrollable, queryTimeout, noScan, asyncEnable, cursorType,
		/// concurrency, keysetSize, simulateCursor, useBookmarks and fetchBookmarkPtr are reset to
		/// fixed values whatever is passed. Pointer attributes are stored in the matching
		/// descriptor, and 10010 to 10013 swap in an explicitly allocated descriptor.
		/// </summary>
		public int SetStmtAttr(int attribute, IntPtr value, int stringLength, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLSetStmtAttr", "attribute: {0}, value: {1}, stringLength: {2}, codepage: {3}", new object[]
			{
				attribute,
				value,
				stringLength,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			switch (attribute)
			{
			case -2:
				this.cursorSensitivity = -2;
				break;
			case -1:
				this.cursorScrollable = 0;
				break;
			case 0:
				this.queryTimeout = 0;
				break;
			case 1:
				this.maxRows = HandleInvoker.ToInt(value);
				break;
			case 2:
				this.noScan = 2;
				break;
			case 3:
				this.maxLength = HandleInvoker.ToInt(value);
				break;
			case 4:
				this.asyncEnable = 0;
				break;
			case 5:
				this.appRowDesc.SetRowsProcessed(HandleInvoker.ToInt(value));
				break;
			case 6:
				this.cursorType = 0;
				break;
			case 7:
				this.concurrency = 1;
				break;
			case 8:
				this.keysetSize = 0;
				break;
			case 9:
				// Rowset size also sets the row descriptor's array size, so the fetch calls then
				// fill that many rows.
				this.rowsetSize = HandleInvoker.ToInt(value);
				this.appRowDesc.SetArraySize(HandleInvoker.ToInt(value));
				break;
			case 10:
				this.simulateCursor = 0;
				break;
			case 11:
				this.retrieveData = HandleInvoker.ToInt(value);
				break;
			case 12:
				this.useBookmarks = 0;
				break;
			case 14:
				this.rowNumber = HandleInvoker.ToInt(value);
				break;
			case 15:
				this.enableAutoIpd = value.ToInt32();
				break;
			case 16:
				this.fetchBookmarkPtr = IntPtr.Zero;
				break;
			case 17:
				this.appParamDesc.SetIndicatorPointer(value);
				break;
			case 18:
				this.appParamDesc.SetRowsProcessed(HandleInvoker.ToInt(value));
				break;
			case 19:
				this.appParamDesc.SetDataPointer(value);
				break;
			case 20:
				this.impParamDesc.SetDataPointer(value);
				break;
			case 21:
				this.impParamDesc.SetRowBindPointer(value);
				break;
			case 22:
				this.appParamDesc.SetArraySize(HandleInvoker.ToInt(value));
				break;
			case 23:
				this.appRowDesc.SetIndicatorPointer(value);
				break;
			case 24:
				this.appRowDesc.SetDataPointer(value);
				break;
			case 25:
				this.impRowDesc.SetDataPointer(value);
				break;
			case 26:
				this.impRowDesc.SetRowBindPointer(value);
				break;
			case 27:
				this.appRowDesc.SetArraySize(HandleInvoker.ToInt(value));
				break;
			// Attributes 1226 to 1228 are accepted and ignored.
			case 1226:
			case 1227:
			case 1228:
				break;
			// The row implementation descriptor stops observing this handle during the swap and
			// observes it again afterwards. On success the new application descriptor gets
			// direction 1, as Initialize gives application descriptors.
			case 10010:
				this.impRowDesc.SetObserver(null);
				record = this.AssignDescriptor(ref this.appRowDesc, this.implicitAppRowDesc, value, true);
				this.impRowDesc.SetObserver(this);
				if (record == null && this.appRowDesc != null)
				{
					this.appRowDesc.SetFetchDirection(1);
				}
				break;
			case 10011:
				record = this.AssignDescriptor(ref this.appParamDesc, this.implicitAppParamDesc, value, true);
				if (record == null && this.appParamDesc != null)
				{
					this.appParamDesc.SetFetchDirection(1);
				}
				break;
			// Implementation descriptors get direction 2, as in Initialize.
			case 10012:
				this.impRowDesc.SetObserver(null);
				record = this.AssignDescriptor(ref this.impRowDesc, this.implicitImpRowDesc, value, false);
				this.impRowDesc.SetObserver(this);
				if (record == null && this.impRowDesc != null)
				{
					this.impRowDesc.SetFetchDirection(2);
				}
				break;
			case 10013:
				record = this.AssignDescriptor(ref this.impParamDesc, this.implicitImpParamDesc, value, false);
				if (record == null && this.impParamDesc != null)
				{
					this.impParamDesc.SetFetchDirection(2);
				}
				break;
			case 10014:
				this.metadataId = HandleInvoker.ToInt(value);
				break;
			default:
				record = OdbcErrors.InvalidAttributeIdentifier;
				break;
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLSetScrollOptions: maps crowKeyset to a cursor kind, reads that kind's capability mask
		/// through the connection's GetInfo, and checks fConcurrency against it. It then sets
		/// cursor type, concurrency, keyset size and rowset size through SetStmtAttr. The first
		/// negative result from any step is returned as it is.
		/// </summary>
		public int SetScrollOptions(ushort fConcurrency, long crowKeyset, ushort crowRowset, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLSetScrollOptions", "fConcurrency: {0}, crowKeyset: {1}, crowRowset: {2}, codepage: {3}", new object[]
			{
				fConcurrency,
				crowKeyset,
				crowRowset,
				codepage
			});
			base.ClearDiagnostics();
			IntPtr intPtr = IntPtr.Zero;
			ushort item;
			// 0, -3, -1 and -2 are the forward-only, static, keyset-driven and dynamic scroll
			// options, and each picks the GetInfo item of that cursor kind's second attribute
			// mask. A positive keyset size must be larger than the rowset size and counts as
			// keyset-driven: 100 with rowset 10 passes, while 10 with rowset 10 fails.
			if (crowKeyset == 0L)
			{
				item = 147;
			}
			else if (crowKeyset == -3L)
			{
				item = 168;
			}
			else if (crowKeyset == -1L)
			{
				item = 151;
			}
			else if (crowKeyset == -2L)
			{
				item = 145;
			}
			else
			{
				if (crowKeyset <= (long)((ulong)crowRowset))
				{
					return this.RecordReturnCode(OdbcErrors.RowValueOutOfRange);
				}
				item = 151;
			}
			int num;
			ushort intValue;
			// The capability mask is read from a 4-byte buffer that GetInfo fills.
			intPtr = Marshal.AllocHGlobal(4);
			try
			{
				Marshal.WriteInt32(intPtr, 0);
				if ((num = this.connection.GetInfo(item, intPtr, 0, IntPtr.Zero, 0)) < 0)
				{
					return num;
				}
				intValue = (ushort)Marshal.ReadInt32(intPtr);
			}
			finally
			{
				Marshal.FreeHGlobal(intPtr);
			}
			// Concurrency values 1 to 4 (read only, lock, row versions, values) need bits 1, 2, 4
			// and 8 of the mask; any other value is out of range.
			if (fConcurrency == 1)
			{
				if (((int)intValue & 1) == 0)
				{
					return this.RecordReturnCode(OdbcErrors.DriverNotCapable);
				}
			}
			else if (fConcurrency == 2)
			{
				if (((int)intValue & 2) == 0)
				{
					return this.RecordReturnCode(OdbcErrors.DriverNotCapable);
				}
			}
			else if (fConcurrency == 3)
			{
				if (((int)intValue & 4) == 0)
				{
					return this.RecordReturnCode(OdbcErrors.DriverNotCapable);
				}
			}
			else if (fConcurrency == 4)
			{
				if (((int)intValue & 8) == 0)
				{
					return this.RecordReturnCode(OdbcErrors.DriverNotCapable);
				}
			}
			else
			{
				return this.RecordReturnCode(OdbcErrors.ConcurrencyOutOfRange);
			}
			// The cursor type is chosen from the stored keysetSize, not from crowKeyset. An error
			// (negative) return from SetStmtAttr aborts with that code.
			if (this.keysetSize == 0)
			{
				if ((num = this.SetStmtAttr(6, new IntPtr(0), 0, codepage)) < 0)
				{
					return num;
				}
			}
			else if (this.keysetSize == -3)
			{
				if ((num = this.SetStmtAttr(6, new IntPtr(-3), 0, codepage)) < 0)
				{
					return num;
				}
			}
			else if (this.keysetSize == -1)
			{
				if ((num = this.SetStmtAttr(6, new IntPtr(1), 0, codepage)) < 0)
				{
					return num;
				}
			}
			else if (this.keysetSize == -2)
			{
				if ((num = this.SetStmtAttr(6, new IntPtr(2), 0, codepage)) < 0)
				{
					return num;
				}
			}
			else if (crowKeyset > (long)((ulong)crowRowset) && (num = this.SetStmtAttr(6, new IntPtr(1), 0, codepage)) < 0)
			{
				return num;
			}
			if ((num = this.SetStmtAttr(7, new IntPtr((int)fConcurrency), 0, codepage)) < 0)
			{
				return num;
			}
			if ((num = this.SetStmtAttr(8, new IntPtr(this.keysetSize), 0, codepage)) < 0)
			{
				return num;
			}
			if ((num = this.SetStmtAttr(9, new IntPtr((int)crowRowset), 0, codepage)) < 0)
			{
				return num;
			}
			return 0;
		}

		/// <summary>
		/// SQLSpecialColumns: scans the table's columns from sys_tablecolumns and returns a row for
		/// each column that passes the identifier type, nullable and name filters. Size, buffer
		/// length and decimal digits are worked out from the type and the connection limits. An
		/// exception ends the scan with a general error, but rows already added are still returned.
		/// </summary>
		public int SpecialColumns(ushort identifierType, IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, ushort scope, ushort nullable, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLSpecialColumns", "identifierType: {0}, catalogName: {1}, nameLength1: {2}, schemaName: {3}, nameLength2: {4}, tableName: {5}, nameLength3: {6}, scope: {7}, nullable: {8}, codepage: {9}", new object[]
			{
				identifierType,
				catalogName,
				nameLength1,
				schemaName,
				nameLength2,
				tableName,
				nameLength3,
				scope,
				nullable,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			this.ResetStatement();
			string catalog = null;
			string schema = null;
			string table = null;
			if (catalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(catalogName, (int)nameLength1, out catalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (schemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(schemaName, (int)nameLength2, out schema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (tableName != IntPtr.Zero && (record = HandleInvoker.ReadString(tableName, (int)nameLength3, out table, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(catalogName): {0}", new object[]
			{
				catalogName,
				nameLength1,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(schemaName): {0}", new object[]
			{
				schemaName,
				nameLength2,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(tableName): {0}", new object[]
			{
				tableName,
				nameLength3,
				codepage
			});
			this.ResolveCurrentNames(ref catalog, ref schema);
			if (this.connection == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidNullPointer);
			}
			SpecialColumnsBuilder builder = new SpecialColumnsBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			try
			{
				bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 1) > 0;
				bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 1) > 0;
				IRowSet columns = this.QueryTableColumns((flag ? catalog : null), (flag2 ? schema : null), table, null);
				ColumnSet columnSet = new ColumnSet(columns.GetColumns());
				while (columns.MoveNext())
				{
					bool include = false;
					bool inScope = true;
					bool nullableMatch = false;
					// Identifier type 2 (SQL_ROWVER) leaves include false, so it yields no rows.
					// Type 1 (SQL_BEST_ROWID) keeps key columns, and any other value keeps every
					// column.
					if (identifierType == 2)
					{
					}
					else if (identifierType == 1)
					{
						include |= (bool)columns.GetValue(columnSet.IndexOf("IsKey", null));
					}
					else
					{
						include = true;
					}
					// A nullable argument of 0 (SQL_NO_NULLS) keeps only columns that are not
					// nullable, and a missing flag counts as nullable. Any other value
					// accepts every column.
					if (nullable == 0)
					{
						bool val = true;
						try
						{
							val = Convert.ToBoolean(columns.GetValue(columnSet.IndexOf("IsNullable", null)));
						}
						catch
						{
						}
						nullableMatch |= !val;
					}
					else
					{
						nullableMatch = true;
					}
					string rowCatalog = flag ? ((string)columns.GetValue(columnSet.IndexOf("CatalogName", null))) : null;
					string rowSchema = flag2 ? ((string)columns.GetValue(columnSet.IndexOf("SchemaName", null))) : null;
					string rowTable = (string)columns.GetValue(columnSet.IndexOf("TableName", null));
					// When the IgnoreSchema attribute is set, the schema name is not compared.
					if (include && inScope && nullableMatch && this.MatchesName(catalog, rowCatalog, true) && (this.ClearDiagnostics().GetAttributes().IgnoreSchema() || this.MatchesName(schema, rowSchema, false)) && this.MatchesName(table, rowTable, false))
					{
						short pseudoColumn = 0;
						if (identifierType == 1)
						{
							pseudoColumn = 2;
						}
						RowValues row = new RowValues();
						row.Add(pseudoColumn);
						row.Add(columns.GetValue(columnSet.IndexOf("ColumnName", null)));
						int dataType = (int)columns.GetValue(columnSet.IndexOf("DataType", null));
						string value = Convert.ToString(columns.GetValue(columnSet.IndexOf("DataTypeName", null)));
						TypeMapper.AdjustSqlType(ref dataType, ref value, this.odbcVersion, this.ClearDiagnostics().GetAttributes().UseWideChars(), this.ClearDiagnostics().GetAttributes().UseLegacyTypeMapping());
						uint columnSize = 0U;
						int fixedSize = 0;
						// Fixed-size types take their size from TypeMapper. Other types use the
						// Length column, or 2000 when it cannot be converted.
						TypeInfoHolder<SqlType> typeInfo = TypeMapper.GetSqlTypeInfo((SqlType)dataType);
						if (typeInfo != null)
						{
							fixedSize = TypeMapper.GetFixedSize(typeInfo.GetConciseType());
						}
						columnSize = (uint)fixedSize;
						if (fixedSize <= 0)
						{
							try
							{
								columnSize = Convert.ToUInt32(columns.GetValue(columnSet.IndexOf("Length", null)));
							}
							catch
							{
								columnSize = 2000U;
							}
						}
						// The size is capped by MaxColumnLength and, for key columns, by
						// MaxKeyLength, each only when the limit is positive.
						if (this.ClearDiagnostics().GetAttributes().MaxColumnLength() > 0L && (ulong)columnSize > (ulong)this.ClearDiagnostics().GetAttributes().MaxColumnLength())
						{
							columnSize = (uint)this.ClearDiagnostics().GetAttributes().MaxColumnLength();
						}
						bool isKey = (bool)columns.GetValue(columnSet.IndexOf("IsKey", null));
						if (isKey && this.ClearDiagnostics().GetAttributes().MaxKeyLength() > 0L && (ulong)columnSize > (ulong)this.ClearDiagnostics().GetAttributes().MaxKeyLength())
						{
							columnSize = (uint)this.ClearDiagnostics().GetAttributes().MaxKeyLength();
						}
						// A VARCHAR (12) longer than a non-negative LongVarcharThreshold is
						// reported as -1 (SQL_LONGVARCHAR) named text. With threshold 255, a
						// 300-character column changes and a 255-character one does not.
						if (this.ClearDiagnostics().GetAttributes().LongVarcharThreshold() >= 0L && (ulong)columnSize > (ulong)this.ClearDiagnostics().GetAttributes().LongVarcharThreshold() && dataType == 12)
						{
							dataType = -1;
							value = "text";
						}
						int decimalDigits = 0;
						uint bufferLength = TypeMapper.GetOctetLength(dataType, columnSize);
						// For wide types (-8, -9, -10) the octet length is multiplied by 2, 4 or 3
						// when the environment's initial encoding is -1, -2 or -4, and kept as it
						// is otherwise. A length of 20 under -1 becomes 40.
						if (dataType == -8 || dataType == -9 || dataType == -10)
						{
							if (OdbcEnvironment.initialEncoding == -1)
							{
								bufferLength *= 2U;
							}
							else if (OdbcEnvironment.initialEncoding == -2)
							{
								bufferLength *= 4U;
							}
							else if (OdbcEnvironment.initialEncoding == -4)
							{
								bufferLength *= 3U;
							}
						}
						// For DECIMAL the size grows to the numeric precision when that is larger,
						// and decimal digits take the numeric scale; other types report 0 digits.
						if (dataType == 3)
						{
							uint precision = (uint)columns.GetValue(columnSet.IndexOf("NumericPrecision", null));
							if (precision > columnSize)
							{
								columnSize = precision;
							}
							decimalDigits = (int)columns.GetValue(columnSet.IndexOf("NumericScale", null));
						}
						row.Add(dataType);
						row.Add(value);
						// Masking with int.MaxValue clears the sign bit, so a size above
						// int.MaxValue cannot come out negative: 4294967295 becomes 2147483647.
						row.Add(int.MaxValue & (int)columnSize);
						row.Add(int.MaxValue & (int)bufferLength);
						row.Add(decimalDigits);
						row.Add(0);
						builder.AddRow(row);
					}
				}
			}
			catch (Exception ex)
			{
				record = OdbcErrors.GeneralError.WithMessage(ex.Message);
			}
			this.resultSet = builder.Build(this.connection.GetSession());
			this.DescribeColumns(this.resultSet.GetColumns());
			this.codepage = codepage;
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLStatistics: reports each key column of the matching table as a one-column index named
		/// column_UNIQUE, with NON_UNIQUE 0 and TYPE 3. Rows are added only when unique is not 0.
		/// Every exception is swallowed, and the builder is returned in whatever state it had
		/// reached.
		/// </summary>
		public int Statistics(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, ushort unique, ushort reserved, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLStatistics", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, unique: {6}, reserved: {7}, codepage: {8}", new object[]
			{
				catalogName,
				nameLength1,
				schemaName,
				nameLength2,
				tableName,
				nameLength3,
				unique,
				reserved,
				codepage
			});
			base.ClearDiagnostics();
			DiagnosticRecord record = null;
			this.ResetStatement();
			string catalog = null;
			string schema = null;
			string table = null;
			if (catalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(catalogName, (int)nameLength1, out catalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (schemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(schemaName, (int)nameLength2, out schema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (tableName != IntPtr.Zero && (record = HandleInvoker.ReadString(tableName, (int)nameLength3, out table, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(catalogName): {0}", new object[]
			{
				catalog,
				nameLength1,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(schemaName): {0}", new object[]
			{
				schema,
				nameLength2,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(tableName): {0}", new object[]
			{
				table,
				nameLength3,
				codepage
			});
			this.ResolveCurrentNames(ref catalog, ref schema);
			if (this.connection == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidNullPointer);
			}
			StatisticsBuilder builder = new StatisticsBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			SageConnection session = this.connection.GetSession();
			bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 1) > 0;
			bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 1) > 0;
			try
			{
				IRowSet columns = this.QueryTableColumns((flag ? catalog : null), (flag2 ? schema : null), table, null);
				ColumnSet columnSet = new ColumnSet(columns.GetColumns());
				while (columns.MoveNext())
				{
					string rowCatalog = flag ? ((string)columns.GetValue(columnSet.IndexOf("CatalogName", null))) : null;
					string rowSchema = flag2 ? ((string)columns.GetValue(columnSet.IndexOf("SchemaName", null))) : null;
					string rowTable = (string)columns.GetValue(columnSet.IndexOf("TableName", null));
					bool isKey = true;
					try
					{
						// IsKey defaults to true when it cannot be converted, so such columns are
						// reported.
						isKey = Convert.ToBoolean(columns.GetValue(columnSet.IndexOf("IsKey", null)));
					}
					catch
					{
					}
					bool include = false;
					if (unique != 0)
					{
						include = true;
					}
					if (isKey && include && this.MatchesName(catalog, rowCatalog, true) && this.MatchesName(schema, rowSchema, false) && this.MatchesName(table, rowTable, false))
					{
						string column = (string)columns.GetValue(columnSet.IndexOf("ColumnName", null));
						string indexName = column + "_UNIQUE";
						int ordinal = 1;
						try
						{
							// ORDINAL_POSITION is the column's Ordinal plus 1, or 1 when Ordinal
							// cannot be read.
							ordinal = Convert.ToInt32(columns.GetValue(columnSet.IndexOf("Ordinal", null))) + 1;
						}
						catch
						{
						}
						RowValues row = new RowValues();
						row.Add(rowCatalog);
						row.Add(rowSchema);
						row.Add(rowTable);
						row.Add(0);
						row.Add(string.Empty);
						row.Add(indexName);
						row.Add(3);
						row.Add(ordinal);
						row.Add(column);
						row.Add(string.Empty);
						row.Add(0);
						row.Add(0);
						row.Add(string.Empty);
						builder.AddIndexRow(row);
					}
				}
				// Sort and Complete finish the index rows; both are skipped when the scan throws.
				builder.Sort();
				builder.Complete();
			}
			catch
			{
			}
			this.resultSet = builder.Build(session);
			this.DescribeColumns(this.resultSet.GetColumns());
			this.codepage = codepage;
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// SQLTablePrivileges is unsupported, but the handle is still reset first, so an open
		/// result set is closed.
		/// </summary>
		public int TablePrivileges(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLTablePrivileges", "szCatalogName: {0}, cbCatalogName: {1}, szSchemaName: {2}, cbSchemaName: {3}, szTableName: {4}, cbTableName: {5}, codepage: {6}", new object[]
			{
				catalogName,
				nameLength1,
				schemaName,
				nameLength2,
				tableName,
				nameLength3,
				codepage
			});
			base.ClearDiagnostics();
			this.ResetStatement();
			return this.RecordReturnCode(OdbcErrors.DriverFunctionUnsupported);
		}

		/// <summary>
		/// SQLTables: reads the four arguments, leaving null for each null pointer, and passes them
		/// to QueryTables. Unlike GetColumns, the names are not normalized and no current-schema
		/// marker is resolved.
		/// </summary>
		public int Tables(IntPtr catalogName, short nameLength1, IntPtr schemaName, short nameLength2, IntPtr tableName, short nameLength3, IntPtr tableType, short nameLength4, int codepage)
		{
			this.WriteLog(OdbcHandle.LogApiCall, "SQLTables", "catalogName: {0}, nameLength1: {1}, schemaName: {2}, nameLength2: {3}, tableName: {4}, nameLength3: {5}, tableType: {6}, nameLength4: {7}, codepage: {8}", new object[]
			{
				catalogName,
				nameLength1,
				schemaName,
				nameLength2,
				tableName,
				nameLength3,
				tableType,
				nameLength4,
				codepage
			});
			DiagnosticRecord record = null;
			base.ClearDiagnostics();
			this.ResetStatement();
			string catalog = null;
			string schema = null;
			string table = null;
			string type = null;
			if (catalogName != IntPtr.Zero && (record = HandleInvoker.ReadString(catalogName, (int)nameLength1, out catalog, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (schemaName != IntPtr.Zero && (record = HandleInvoker.ReadString(schemaName, (int)nameLength2, out schema, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (tableName != IntPtr.Zero && (record = HandleInvoker.ReadString(tableName, (int)nameLength3, out table, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			if (tableType != IntPtr.Zero && (record = HandleInvoker.ReadString(tableType, (int)nameLength4, out type, codepage)) != null)
			{
				return this.RecordReturnCode(record);
			}
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(catalogName): {0}", new object[]
			{
				catalogName,
				nameLength1,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(schemaName): {0}", new object[]
			{
				schemaName,
				nameLength2,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(tableName): {0}", new object[]
			{
				tableName,
				nameLength3,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "Memory(tableType): {0}", new object[]
			{
				tableType,
				nameLength4,
				codepage
			});
			this.WriteLog(OdbcHandle.LogDataDump, null, "CatalogName: {0}, SchemaName: {1}, TableName: {2}, TableType: {3}", new object[]
			{
				catalog,
				schema,
				table,
				type
			});
			return this.QueryTables(catalog, schema, table, type);
		}

		/// <summary>
		/// Chooses between the special SQLTables listings and a table search. The all-catalogs
		/// marker with empty schema and table lists catalogs; the all-schemas marker with empty
		/// catalog and table lists schemas; the all-types marker with all three names empty lists
		/// table types. The first two listings also accept null in place of empty, and any
		/// exception becomes a general error with its message.
		/// </summary>
		private int QueryTables(string catalogName, string schemaName, string tableName, string tableType)
		{
			DiagnosticRecord record = null;
			try
			{
				if (CatalogWildcards.AllCatalogs.Equals(catalogName) && string.Empty.Equals(schemaName) && string.Empty.Equals(tableName))
				{
					this.resultSet = this.ListCatalogs();
				}
				else if (CatalogWildcards.AllCatalogs.Equals(catalogName) && string.IsNullOrEmpty(schemaName) && string.IsNullOrEmpty(tableName) && string.IsNullOrEmpty(tableType))
				{
					this.resultSet = this.ListCatalogs();
				}
				else if (CatalogWildcards.AllSchemas.Equals(schemaName) && string.Empty.Equals(catalogName) && string.Empty.Equals(tableName))
				{
					this.resultSet = this.ListSchemas(null);
				}
				else if (CatalogWildcards.AllSchemas.Equals(schemaName) && string.IsNullOrEmpty(catalogName) && string.IsNullOrEmpty(tableName))
				{
					this.resultSet = this.ListSchemas(null);
				}
				else if (CatalogWildcards.AllTableTypes.Equals(tableType) && string.Empty.Equals(catalogName) && string.Empty.Equals(schemaName) && string.Empty.Equals(tableName))
				{
					this.resultSet = this.ListTableTypes();
				}
				else
				{
					List<IRowSet> list = new List<IRowSet>();
					// A type list other than the all-types marker is split at commas, and each
					// entry later loses surrounding single quotes, so 'TABLE','VIEW' gives the two
					// types TABLE and VIEW.
					string[] allowTableType = (string.IsNullOrEmpty(tableType) || CatalogWildcards.AllTableTypes.Equals(tableType)) ? null : KeywordHelper.Split(tableType, true, ',', false, true);
					list.Add(this.QueryTableList(catalogName, schemaName, tableName, allowTableType));
					bool flag = (this.ClearDiagnostics().GetReturnCatalogMode() & 1) > 0;
					bool flag2 = (this.ClearDiagnostics().GetReturnSchemaMode() & 1) > 0;
					int maxLength = this.ClearDiagnostics().GetMaxNameLength();
					// The rows pass through unchanged when catalogs and schemas are both shown and
					// there is no name length limit. Otherwise they are copied, with hidden parts
					// set to null and over-long table names left out.
					if (list.Count == 1 && flag && flag2 && maxLength == 0)
					{
						this.resultSet = list[0];
					}
					else
					{
						TablesBuilder builder = new TablesBuilder();
						builder.SetSession(this.ClearDiagnostics().GetSession());
						builder.Initialize();
						foreach (IRowSet rows in list)
						{
							while (rows.MoveNext())
							{
								string catalog = (string)rows.GetValue(0);
								string schema = (string)rows.GetValue(1);
								string table = (string)rows.GetValue(2);
								string type = (string)rows.GetValue(3);
								string remarks = (string)rows.GetValue(4);
								if (!flag)
								{
									catalog = null;
								}
								if (!flag2)
								{
									schema = null;
								}
								// With a limit of 10, a 12-character table name is skipped with a
								// warning in the log instead of failing the call.
								if (maxLength > 0 && table != null && table.Length > maxLength)
								{
									string message = string.Format("SQLTables The length of table name '{0}' is greater than {1}. Skipping table. Set SqlMaxTableNameLen to a higher value to include the table.", table, maxLength);
									this.WriteLog(OdbcHandle.LogError, "Warning", message, new object[0]);
								}
								else
								{
									RowValues row = new RowValues();
									row.Add(catalog);
									row.Add(schema);
									row.Add(table);
									row.Add(type);
									row.Add(remarks);
									builder.AddRow(row);
								}
							}
						}
						this.resultSet = builder.Build(this.connection.GetSession());
					}
				}
				this.DescribeColumns(this.resultSet.GetColumns());
			}
			catch (Exception ex)
			{
				this.WriteLog(OdbcHandle.LogError, "Error", ex.Message, new object[0]);
				record = OdbcErrors.GeneralError.WithMessage(ex.Message);
			}
			return this.RecordReturnCode(record);
		}

		/// <summary>
		/// Returns the source row count of the open result set, or -1 when no result set is open.
		/// </summary>
		internal int FindDiagnosticRoot()
		{
			int result;
			if (this.resultSet != null)
			{
				result = this.resultSet.GetSourceRowCount();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Trace output goes through the connection; a statement without a connection writes
		/// nothing.
		/// </summary>
		internal void WriteLog(int type, string msg, string msgformat, params object[] args)
		{
			if (this.connection != null)
			{
				this.connection.WriteTrace(this, type, msg, msgformat, args);
			}
		}

		/// <summary>
		/// Called when an explicitly allocated descriptor is freed. The slot holding it goes back
		/// to its implicit descriptor, so the statement never keeps a freed descriptor; only the
		/// first matching slot is changed.
		/// </summary>
		internal void ReleaseDescriptor(DescriptorHandle wdesc)
		{
			if (wdesc == this.appParamDesc)
			{
				this.appParamDesc = this.implicitAppParamDesc;
				return;
			}
			if (wdesc == this.appRowDesc)
			{
				this.appRowDesc = this.implicitAppRowDesc;
				return;
			}
			if (wdesc == this.impParamDesc)
			{
				this.impParamDesc = this.implicitImpParamDesc;
				return;
			}
			if (wdesc == this.impRowDesc)
			{
				this.impRowDesc = this.implicitImpRowDesc;
			}
		}

		/// <summary>
		/// Releases the statement. It closes the result source, ignoring errors, stops both row
		/// descriptors observing this handle, resets the executing and prepared statements and
		/// clears their references even when a reset throws, then does the base release.
		/// </summary>
		internal override int ReleaseHandle()
		{
			base.ClearDiagnostics();
			try
			{
				if (this.resultSet != null)
				{
					this.resultSet.CloseSource();
				}
			}
			catch
			{
			}
			finally
			{
				this.resultSet = null;
			}
			if (this.impRowDesc != null)
			{
				this.impRowDesc.SetObserver(null);
			}
			if (this.appRowDesc != null)
			{
				this.appRowDesc.SetObserver(null);
			}
			if (this.statement != null)
			{
				try
				{
					this.statement.Reset();
				}
				catch
				{
				}
				finally
				{
					this.statement = null;
				}
			}
			if (this.preparedStatement != null)
			{
				try
				{
					this.preparedStatement.Reset();
				}
				catch
				{
				}
				finally
				{
					this.preparedStatement = null;
				}
			}
			return base.ReleaseHandle();
		}

		/// <summary>
		/// Returns the per-column cache used by GetData and FetchRows, creating it on first use.
		/// The array is sized to the result's column count when first needed and dropped by
		/// DescribeColumns, and icol is 1-based. A cache is made only when the row implementation
		/// record exists; its default C type comes from that record, precision and scale from the
		/// bound application record, or the type-2 default precision and scale 0 when the column is
		/// unbound.
		/// </summary>
		ColumnCache IColumnHost.GetColumnCache(int icol)
		{
			if (this.columnCaches == null)
			{
				ColumnInfo[] columns = this.resultSet.GetColumns();
				if (columns == null)
				{
					return null;
				}
				this.columnCaches = new ColumnCache[columns.Length];
			}
			if (icol > this.columnCaches.Length)
			{
				return null;
			}
			ColumnCache cache = this.columnCaches[icol - 1];
			if (cache == null)
			{
				ColumnInfo[] columns = this.resultSet.GetColumns();
				if (columns == null)
				{
					return null;
				}
				if (icol > columns.Length)
				{
					return null;
				}
				ColumnInfo column = columns[icol - 1];
				cache = new ColumnCache();
				cache.ColumnNumber = icol;
				cache.DataType = column.GetDataType();
				cache.Column = column;
				ParamInfo impRecord = this.impRowDesc.GetRecord(icol, false);
				if (impRecord == null)
				{
					return null;
				}
				cache.DefaultCType = (short)TypeMapper.GetDefaultCType(impRecord.ConciseType, this.odbcVersion);
				ParamInfo appRecord = this.appRowDesc.GetRecord(icol, false);
				if (appRecord == null)
				{
					cache.Precision = ParamInfo.DefaultPrecision(2);
					cache.Scale = 0;
				}
				else
				{
					cache.Precision = appRecord.GetPrecision();
					cache.Scale = appRecord.Scale;
				}
				this.columnCaches[icol - 1] = cache;
			}
			return cache;
		}

		/// <summary>
		/// Drops one column's cache so that the next GetColumnCache call rebuilds it; a missing
		/// array or an out-of-range number is ignored.
		/// </summary>
		void IColumnHost.ResetColumnCache(int icol)
		{
			if (this.columnCaches == null)
			{
				return;
			}
			if (icol <= 0)
			{
				return;
			}
			if (icol <= this.columnCaches.Length)
			{
				this.columnCaches[icol - 1] = null;
			}
		}

		/// <summary>
		/// Builds a parameterized INSERT for the base table of the first result column and runs it
		/// once with the copied bindings. Columns whose row-0 indicator is -6 (SQL_COLUMN_IGNORE)
		/// are left out: for columns a, b and c of table T with b ignored, the text is INSERT INTO
		/// T (a, c) VALUES (?, ?). A result with no columns returns null and runs nothing.
		/// </summary>
		private DiagnosticRecord BulkInsert(IRowSet rows, int codepage)
		{
			DiagnosticRecord record = null;
			ColumnInfo[] columns = rows.GetColumns();
			if (columns.Length > 0)
			{
				string table = columns[0].GetBaseTableName();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("INSERT INTO ").Append(table).Append(" (");
				StringBuilder stringBuilder2 = new StringBuilder();
				for (int i = 0; i < columns.Length; i++)
				{
					ParamInfo info = this.appParamDesc.GetRecord(i + 1, true);
					string column = columns[i].GetColumnName();
					int indicator = info.GetIndicatorValue(0);
					if (indicator == -6)
					{
						continue;
					}
					if (stringBuilder2.Length > 0)
					{
						stringBuilder.Append(", ");
						stringBuilder2.Append(", ");
					}
					stringBuilder.Append(column);
					stringBuilder2.Append("?");
				}
				stringBuilder.Append(") VALUES (").Append(stringBuilder2).Append(")");
				record = this.PrepareQuery(stringBuilder.ToString(), codepage);
				// A prepare result with native code 1 still runs. RunStatement(false) names
				// parameters by position instead of by descriptor names.
				if (record == null || record.NativeErrorCode() == 1)
				{
					return this.RunStatement(false);
				}
				return record;
			}
			return record;
		}

		/// <summary>
		/// Compares a search argument x with a value y from a metadata row. A null x matches
		/// anything; single quotes around both are removed, and a null y becomes empty. With
		/// metadataId 0, x is a pattern for QueryExecutor.MatchesPattern, except that for catalog
		/// arguments (catalognull true) the pattern is used only when ResultCount() returns 3. In
		/// every other case the match is exact, ignoring case.
		/// </summary>
		private bool MatchesName(string x, string y, bool catalognull)
		{
			if (x == null)
			{
				return true;
			}
			x = x.Trim(new char[]
			{
				'\''
			});
			string text;
			if (y == null)
			{
				text = string.Empty;
			}
			else
			{
				text = y.Trim(new char[]
				{
					'\''
				});
			}
			y = text;
			bool usePattern = false;
			if (this.metadataId == 0)
			{
				if (catalognull)
				{
					usePattern = (this.ResultCount() == 3);
				}
				else
				{
					usePattern = true;
				}
			}
			if (!usePattern)
			{
				return KeywordHelper.EqualsIgnoreCase(x, y);
			}
			return QueryExecutor.MatchesPattern(x, y);
		}

		/// <summary>
		/// Resolves value as a descriptor handle and installs it in dest. The result starts as an
		/// invalid attribute value error, so a null handle, an exception or a handle that is not a
		/// descriptor all report it, and the last case also puts the implicit descriptor src back.
		/// When checkRowWDesc is set, a descriptor other than src whose GetMaxRows() is 1 is
		/// refused as InvalidAutoDescriptor.
		/// </summary>
		private DiagnosticRecord AssignDescriptor(ref DescriptorHandle dest, DescriptorHandle src, IntPtr value, bool checkRowWDesc)
		{
			DiagnosticRecord record = OdbcErrors.InvalidAttributeValue;
			if (value != IntPtr.Zero)
			{
				try
				{
					DescriptorHandle descriptor = HandleInvoker.FromHandle(value) as DescriptorHandle;
					if (descriptor != null)
					{
						if (checkRowWDesc && descriptor.GetMaxRows() == 1 && src != descriptor)
						{
							record = OdbcErrors.InvalidAutoDescriptor;
						}
						else
						{
							dest = descriptor;
							record = null;
						}
					}
					else
					{
						dest = src;
					}
				}
				catch
				{
				}
			}
			return record;
		}

		private string GetParameterName(IFunctionNameSet param)
		{
			if (param == null || (param.Kind != TokenType.Name && param.Kind != TokenType.Parameter) || string.IsNullOrEmpty(param.Text))
			{
				return null;
			}
			string text = param.Text;
			if (param.IsQuoted)
			{
				text = text.Trim(new char[]
				{
					'"'
				});
			}
			if (text.StartsWith("@"))
			{
				return text.TrimStart(new char[]
				{
					'@'
				});
			}
			return text;
		}

		/// <summary>
		/// After a run has used the collected SQLPutData pieces, they are dropped for every
		/// data-at-exec parameter, so the next execution asks for fresh data.
		/// </summary>
		private void ClearPutDataBuffers()
		{
			foreach (object obj in this.appParamDesc.FindDiagnosticRoot())
			{
				ParamInfo appRecord = (ParamInfo)obj;
				if (appRecord != null)
				{
					ParamInfo impRecord = this.impParamDesc.GetRecord(appRecord.GetRecordNumber(), false);
					if (impRecord != null)
					{
						if (appRecord.IsDataAtExec(appRecord.GetRecordNumber()) && impRecord.PutData != null)
						{
							impRecord.PutData = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns the bound parameters of paramset row paramsetRow into named ColumnValue objects
		/// for the statement. If a data-at-exec parameter still lacks data, the deferred result is
		/// returned before anything is built. Records numbered below paramOffset are skipped, and
		/// the rest match statement parameters by position recordNumber - paramOffset; with offset
		/// 1 from RunStatement, record 1 is the first parameter.
		/// </summary>
		private unsafe DiagnosticRecord BuildParameters(ParsedStatement query, int paramsetRow, int paramOffset, bool setsqlnl, out ColumnBinder queryParams)
		{
			queryParams = null;
			DiagnosticRecord record = null;
			RowList<IFunctionNameSet> requestParams = null;
			if ((record = this.CheckDataAtExec(paramsetRow)) != null)
			{
				return record;
			}
			queryParams = new ColumnBinder();
			foreach (object obj in this.impParamDesc.FindDiagnosticRoot())
			{
				ParamInfo impRecord = (ParamInfo)obj;
				// The statement's parameter names are collected once, on the first record
				// enumerated.
				if (requestParams == null)
				{
					CommandBase command = query.GetStatement();
					requestParams = new RowList<IFunctionNameSet>();
					if (command != null)
					{
						using (RowValueEnumerator<ValueExpression> enumerator = command.GetParameters().Enumerate())
						{
							while (enumerator.MoveNext())
							{
								ValueExpression requestParam = enumerator.Current;
								IFunctionNameSet token = new IFunctionNameSet(requestParam.GetName(), false, null, null, TokenType.Name);
								requestParams.Add(token);
							}
						}
					}
				}
				if (impRecord != null)
				{
					if (impRecord.GetRecordNumber() < paramOffset)
					{
						continue;
					}
					int index = impRecord.GetRecordNumber() - paramOffset;
					string parameterName;
					// When setsqlnl is true and the implementation record has a name, that name
					// without leading @ is used. Otherwise the statement parameter at this
					// position provides the name, and a parameter with no usable name is skipped.
					// Records beyond the statement's parameters are passed only with the
					// QueryPassthrough setting, named by their record number.
					if (setsqlnl && impRecord.Unnamed == 0)
					{
						parameterName = impRecord.Name.TrimStart(new char[]
						{
							'@'
						});
					}
					else if (index > -1 && index < requestParams.Count)
					{
						string name = this.GetParameterName(requestParams[index]);
						if (string.IsNullOrEmpty(name))
						{
							continue;
						}
						parameterName = name;
					}
					else
					{
						if (!this.ClearDiagnostics().GetSession().GetBoolSetting("QueryPassthrough", false))
						{
							continue;
						}
						parameterName = string.Format("{0}", impRecord.GetRecordNumber());
					}
					ParamInfo appRecord = this.appParamDesc.GetRecord(impRecord.GetRecordNumber(), false);
					int maxdatalen = 0;
					// The int at the pointer stored through attribute 17 is read and passed to
					// ReadParameterValue.
					if (this.appParamDesc.GetIndicatorPointer() != IntPtr.Zero)
					{
						HandleInvoker.ReadValue<int>(this.appParamDesc.GetIndicatorPointer(), 0, out maxdatalen, 0);
					}
					object value = null;
					// Output parameters (type 4) send no value. Inputs come either from collected
					// SQLPutData bytes or from the bound buffer for this paramset row.
					if (impRecord.ParameterType != 4)
					{
						if (value == null && appRecord.IsDataAtExec(paramsetRow))
						{
							// A data-at-exec parameter with nothing collected yet defers the run.
							if (impRecord.PutData == null)
							{
								return OdbcErrors.DeferredResult;
							}
							// Collected bytes are decoded by C type: -8 (SQL_C_WCHAR) with the
							// environment's initial encoding, 1 (SQL_C_CHAR) with the ANSI
							// codepage (a negative value is treated as 0), and anything else
							// through ParamWriter.ReadValue over a pinned copy.
							switch (appRecord.Type)
							{
							case -8:
								value = HandleInvoker.GetEncoding(OdbcEnvironment.initialEncoding).GetString(impRecord.PutData.ToArray());
								break;
							case 1:
								value = HandleInvoker.GetEncoding(Math.Max(0, OdbcEnvironment.ansiCodepage)).GetString(impRecord.PutData.ToArray());
								break;
							default:
							{
								byte[] array = impRecord.PutData.ToArray();
								fixed (byte* data = array)
								{
									record = new ParamWriter().ReadValue((SqlCType)appRecord.Type, new IntPtr((void*)data), 0, array.Length, this.odbcVersion, out value, this.codepage);
								}
								break;
							}
							}
						}
						else
						{
							int encoding = 0;
							if (appRecord.Type == -8)
							{
								encoding = OdbcEnvironment.initialEncoding;
							}
							else if (appRecord.Type == 1)
							{
								encoding = OdbcEnvironment.ansiCodepage;
							}
							// A read problem is added as a diagnostic and building goes on; the
							// record stays in record and can be replaced by a later read.
							if (appRecord != null && (record = appRecord.ReadParameterValue(this.appParamDesc.GetRowsProcessed(), paramsetRow, maxdatalen, this.odbcVersion, out value, encoding)) != null)
							{
								this.AddDiagnosticRecord(record);
							}
						}
					}
					// ODBC date structures become DateConverter values. A LegacyDate keeps date
					// and time, and its fraction is divided by 100 before SetFraction, so
					// 500000000 becomes 5000000. A LegacyTime keeps only year, month and day.
					if (value is LegacyDate)
					{
						LegacyDate timestamp = (LegacyDate)value;
						value = new DateConverter((int)timestamp.Year, (int)timestamp.Month, (int)timestamp.Day, (int)timestamp.Hour, (int)timestamp.Minute, (int)timestamp.Second);
						((DateConverter)value).SetFraction(timestamp.Fraction / 100U);
					}
					else if (value is LegacyTime)
					{
						LegacyTime date = (LegacyTime)value;
						value = new DateConverter((int)date.Year, (int)date.Month, (int)date.Day);
					}
					else if (value is LegacyInterval)
					{
						LegacyInterval time = (LegacyInterval)value;
						// An interval becomes 100-nanosecond ticks added to EpochTicks: 1 h 2 min
						// 3 s is 3723 s, which is 37,230,000,000 ticks.
						long ticks = (long)time.Hours * 10000000L * 3600L + (long)time.Minutes * 10000000L * 60L + (long)time.Seconds * 10000000L + DataTypeNames.EpochTicks;
						value = new DateConverter(ticks, false);
					}
					else if (value is SqlNumericValue)
					{
						value = OdbcParamBinder.FromNumeric((SqlNumericValue)value, appRecord.Scale);
					}
					else if (value is SqlGuidValue)
					{
						value = OdbcParamBinder.FromGuid((SqlGuidValue)value);
					}
					ColumnValue parameter;
					// Type 1 (input) gets direction code 0, and types 2 and 4 (input/output,
					// output) get code 1; other types use the plain constructor. The DbType then
					// comes from the application record's types, or String when the record is
					// missing.
					switch (impRecord.ParameterType)
					{
					case 1:
						parameter = new ColumnValue(parameterName, DbType.String, 0, value);
						break;
					case 2:
						parameter = new ColumnValue(parameterName, DbType.String, 1, value);
						break;
					case 4:
						parameter = new ColumnValue(parameterName, DbType.String, 1, value);
						break;
					default:
						parameter = new ColumnValue(parameterName, value);
						break;
					}
					parameter.SetDbType((appRecord == null) ? DbType.String : TypeMapper.ToDbType((int)appRecord.Type, (int)appRecord.ConciseType, (int)appRecord.IntervalCode));
					queryParams.Add(parameter);
				}
			}
			return record;
		}

		/// <summary>
		/// Copies output parameter values back to the application, for statements whose query
		/// IsRetryable() and that returned columns. Each output implementation record is matched to
		/// a result column by its own name or, when unnamed, by the statement parameter at its
		/// position, with leading @ removed. The rows are wrapped in ParamRefBuilder, the first row
		/// is read, and each matched value goes into the bound buffer and indicator through
		/// OdbcParamBinder; write errors become diagnostics.
		/// </summary>
		private DiagnosticRecord BindOutputParameters(ParsedStatement query, ref IRowSet rows)
		{
			DiagnosticRecord record = null;
			if (query.IsRetryable() && query.GetStatement() != null && rows != null && rows.GetColumns() != null)
			{
				ColumnList<ValueExpression> parameters = query.GetStatement().GetParameters();
				List<int> list = new List<int>();
				ColumnSet columnSet = new ColumnSet(rows.GetColumns());
				foreach (object obj in this.impParamDesc.FindDiagnosticRoot())
				{
					ParamInfo impRecord = (ParamInfo)obj;
					int index = -1;
					if (impRecord != null && impRecord.ParameterType == 4)
					{
						string name;
						if (impRecord.Unnamed == 0)
						{
							name = impRecord.Name;
						}
						else
						{
							int position = impRecord.GetRecordNumber() - 1;
							if (position >= 0 && position < parameters.Count)
							{
								ValueExpression parameter = parameters.Get(position);
								name = parameter.GetName();
							}
							else
							{
								name = null;
							}
						}
						if (name != null)
						{
							name = name.TrimStart(new char[]
							{
								'@'
							});
							if (((ColumnCollection<ColumnInfo>)columnSet).Contains(name))
							{
								index = columnSet.IndexOf(name, null);
							}
						}
					}
					// One entry per enumerated record, -1 when no column matched.
					list.Add(index);
				}
				rows = new ParamRefBuilder(rows);
				if (rows.MoveNext())
				{
					foreach (object obj2 in this.impParamDesc.FindDiagnosticRoot())
					{
						ParamInfo impRecord = (ParamInfo)obj2;
						int column = list[(impRecord == null) ? 0 : impRecord.GetRecordNumber()];
						if (column != -1)
						{
							object value = rows.GetValue(column);
							ParamInfo appRecord = this.appParamDesc.GetRecord(impRecord.GetRecordNumber(), false);
							int maxLength = 0;
							if (this.appParamDesc.GetIndicatorPointer() != IntPtr.Zero)
							{
								HandleInvoker.ReadValue<int>(this.appParamDesc.GetIndicatorPointer(), 0, out maxLength, 0);
							}
							OdbcParamBinder binder = new OdbcParamBinder(this.maxLength, (ulong)maxLength, this.formatProvider, this.odbcVersion, OdbcEnvironment.initialEncoding);
							IntPtr written;
							IntPtr indicator;
							if ((record = binder.BindValue(value, (SqlType)impRecord.ConciseType, (SqlCType)appRecord.ConciseType, appRecord.GetPrecision(), appRecord.Scale, appRecord.DataPtr, 0, (int)appRecord.OctetLength, out written, appRecord.GetIndicatorPtr(), 0, out indicator, 0)) != null)
							{
								this.AddDiagnosticRecord(record);
							}
						}
					}
					rows.IsColumnNull(-1);
				}
			}
			return record;
		}

		/// <summary>
		/// Runs the parsed statement once for one paramset row. The statement object is the one
		/// prepared by DescribePrepared when there is one, used once and then cleared; otherwise it
		/// is created from the source text. With the cache enabled and not offline, queries try the
		/// catalog helper first and fall back to the server, while inserts, updates and deletes run
		/// on the server and are then applied to the cache, invalidating the table if that fails.
		/// Execution errors become HY000 records with native code -1.
		/// </summary>
		private DiagnosticRecord ExecuteSingle(ParsedStatement query, int paramsetRow, int paramOffset, bool setsqlnl, out IRowSet rows, ref int odbcNumResultCols)
		{
			rows = null;
			DiagnosticRecord record = null;
			int offset = odbcNumResultCols;
			ColumnBinder queryParams;
			if ((record = this.BuildParameters(query, paramsetRow, offset, setsqlnl, out queryParams)) != null)
			{
				return record;
			}
			// Collected PutData bytes are dropped once the values have been built, so running
			// again asks for them again.
			this.ClearPutDataBuffers();
			if (this.statement != null)
			{
				try
				{
					this.statement.Reset();
				}
				catch
				{
				}
			}
			if (this.preparedStatement == null)
			{
				IParser parser = this.ClearDiagnostics().GetSession().CreateDatabaseAccess();
				try
				{
					this.statement = parser.CreateStatement(this.ClearDiagnostics().GetSession(), 1, query.GetSourceText());
				}
				catch (Exception e)
				{
					return OdbcErrors.SyntaxOrAccessViolation.WithMessage(e.Message);
				}
			}
			else
			{
				this.statement = this.preparedStatement;
				this.preparedStatement = null;
			}
			CommandBase command = query.GetStatement();
			// A negative paramOffset is clamped to 0 before it reaches the statement.
			this.statement.SetOffset((paramOffset >= 0) ? paramOffset : 0);
			this.statement.SetParameters(queryParams);
			bool offline = this.ClearDiagnostics().GetSession().GetBoolSetting("offline", false);
			bool cacheEnabled = this.ClearDiagnostics().GetAttributes().CacheEnabled() != null && this.ClearDiagnostics().GetAttributes().CacheEnabled().Value;
			try
			{
				if (!cacheEnabled || offline)
				{
					rows = this.statement.Execute(this.statement.GetParameters());
				}
				else if (command is QueryCommand)
				{
					try
					{
						this.WriteLog(OdbcHandle.LogVerbose, null, "Executing MSCache query: {0}", new object[]
						{
							query.GetSourceText()
						});
						rows = this.ClearDiagnostics().GetCatalogHelper().ExecuteQuery(command as QueryCommand, queryParams);
						if (rows != null)
						{
							this.WriteLog(OdbcHandle.LogVerbose, null, "Executed MSCache query success.", new object[0]);
						}
					}
					catch (Exception ex)
					{
						this.WriteLog(OdbcHandle.LogVerbose, null, "Executed MSCache query failed: {0}", new object[]
						{
							ex.Message
						});
					}
					if (rows == null)
					{
						rows = this.statement.Execute(this.statement.GetParameters());
					}
				}
				else if (command is InsertCommand || command is UpdateCommand || command is DeleteCommand)
				{
					rows = this.statement.Execute(this.statement.GetParameters());
					try
					{
						IRowSet cacheResult = null;
						this.WriteLog(OdbcHandle.LogVerbose, null, "Executing MSCache update: {0}", new object[]
						{
							query.GetSourceText()
						});
						if (command is InsertCommand)
						{
							cacheResult = this.ClearDiagnostics().GetCatalogHelper().ApplyInsert(command as InsertCommand, queryParams);
						}
						else if (command is UpdateCommand)
						{
							cacheResult = this.ClearDiagnostics().GetCatalogHelper().ApplyUpdate(command as UpdateCommand, queryParams);
						}
						else if (command is DeleteCommand)
						{
							cacheResult = this.ClearDiagnostics().GetCatalogHelper().ApplyDelete(command as DeleteCommand, queryParams);
						}
						if (cacheResult != null && cacheResult.GetSourceRowCount() > 0)
						{
							this.WriteLog(OdbcHandle.LogVerbose, null, "Executed MSCache update success.", new object[0]);
						}
					}
					catch (Exception ex2)
					{
						this.WriteLog(OdbcHandle.LogVerbose, null, "Executed MSCache update failed: {0}", new object[]
						{
							ex2.Message
						});
						this.ClearDiagnostics().GetCatalogHelper().Invalidate(command.GetTable());
					}
				}
				else
				{
					rows = this.statement.Execute(this.statement.GetParameters());
				}
			}
			catch (Exception ex3)
			{
				record = new DiagnosticRecord(-1, "HY000", ex3.Message);
			}
			// When the statement reports IsExecuted() here, its results are closed and the
			// canceled error for the ODBC version is returned.
			if (this.statement != null && this.statement.IsExecuted())
			{
				this.CloseResults();
				return (this.odbcVersion == 3) ? OdbcErrors.StatementOperationCanceled : OdbcErrors.OperationCanceled;
			}
			return record;
		}

		/// <summary>
		/// Runs one batch covering every paramset row from paramsetRow up to the parameter array
		/// size. A TransactionalBatch is begun first and ended in the finally block, even after a
		/// failure. The update counts are summed, so [1, 0, 2] gives 3, and returned as an
		/// update-count result. After execution each earlier row error is recorded through
		/// RecordReturnCode and the last one is returned; an error from End is returned, with
		/// native code 1, only when no row failed.
		/// </summary>
		private DiagnosticRecord ExecuteBatch(ParsedStatement query, int paramsetRow, int paramOffset, bool setsqlnl, out IRowSet rows, ref int odbcNumResultCols)
		{
			rows = null;
			DiagnosticRecord record = null;
			DiagnosticRecord result = null;
			int updateCount = 0;
			IBatchCommand batch = this.connection.GetSession().CreateQueryExecutor(query.GetStatement());
			if (batch is TransactionalBatch)
			{
				try
				{
					((TransactionalBatch)batch).Begin(query);
				}
				catch (Exception ex)
				{
					return new DiagnosticRecord(-1, "HY000", ex.Message);
				}
			}
			try
			{
				int count = this.appParamDesc.GetArraySize();
				for (; paramsetRow < count; paramsetRow++)
				{
					ColumnBinder queryParams;
					if ((record = this.BuildParameters(query, paramsetRow, odbcNumResultCols, setsqlnl, out queryParams)) != null)
					{
						// A deferred or failed parameter build stops the batch before anything is
						// executed; the transaction is still ended.
						return record;
					}
					try
					{
						batch.AddBatch(this.parsedQuery, queryParams);
					}
					catch (Exception ex2)
					{
						return new DiagnosticRecord(-1, "HY000", ex2.Message);
					}
				}
				this.ClearPutDataBuffers();
				try
				{
					int[] counts = batch.ExecuteBatch();
					for (int j = 0; j < counts.Length; j++)
					{
						updateCount += counts[j];
					}
				}
				catch (Exception ex3)
				{
					return new DiagnosticRecord(-1, "HY000", ex3.Message);
				}
				count = this.appParamDesc.GetArraySize();
				for (int k = 0; k < count; k++)
				{
					Exception error = batch.GetError(k);
					record = ((error == null) ? null : OdbcErrors.GeneralError.WithMessage(error.Message));
					if (record != null)
					{
						if (result != null)
						{
							this.RecordReturnCode(result);
						}
						result = record;
					}
				}
			}
			finally
			{
				if (batch is TransactionalBatch)
				{
					try
					{
						((TransactionalBatch)batch).End();
					}
					catch (Exception ex4)
					{
						if (result == null)
						{
							result = new DiagnosticRecord(1, "HY000", ex4.Message);
						}
					}
				}
			}
			rows = new ResultBuilder((this.connection == null) ? null : this.connection.GetSession(), null).WithUpdateCount(updateCount).Build();
			return result;
		}

		/// <summary>
		/// True for a select on table msysconf, in any case, whose select list is exactly two
		/// columns, each named config or nvalue ignoring case.
		/// </summary>
		private bool IsMSysConfQuery(RestrictionBag select)
		{
			bool isTable = false;
			bool isColumns = false;
			string text = select.GetTableName();
			if (text != null && text.ToLowerInvariant().Equals("msysconf"))
			{
				isTable = true;
			}
			ColumnList<CommandNode> columns = select.GetColumns();
			if (columns.Size() == 2)
			{
				isColumns = true;
			}
			if (isTable && isColumns)
			{
				using (RowValueEnumerator<CommandNode> enumerator = columns.Enumerate())
				{
					while (enumerator.MoveNext())
					{
						CommandNode column = enumerator.Current;
						string name = column.GetName().ToLowerInvariant();
						if (!name.Equals("config") && !name.Equals("nvalue"))
						{
							isColumns = false;
						}
					}
				}
			}
			return isTable && isColumns;
		}

		/// <summary>
		/// Runs with descriptor names for named parameters.
		/// </summary>
		private DiagnosticRecord RunStatement()
		{
			return this.RunStatement(true);
		}

		/// <summary>
		/// Runs the parsed statement for the whole parameter array: one row goes through
		/// ExecuteSingle and more through ExecuteBatch, with parameter offset 1 so record 1 is the
		/// first parameter. Only results[0] is filled. When the run produced rows, output
		/// parameters are bound, a RowFetcher is made and the columns are described.
		/// </summary>
		private DiagnosticRecord RunStatement(bool setsqlnl)
		{
			// ResetResults(false) clears descriptions and caches without closing the old result
			// set, which the run then replaces.
			this.ResetResults(false);
			DiagnosticRecord[] results = new DiagnosticRecord[this.appParamDesc.GetArraySize()];
			if (this.appParamDesc.GetArraySize() > 0 && this.parsedQuery != null)
			{
				int odbcNumResultCols = 1;
				if (this.appParamDesc.GetArraySize() == 1)
				{
					results[0] = this.ExecuteSingle(this.parsedQuery, 0, 0, setsqlnl, out this.resultSet, ref odbcNumResultCols);
				}
				else
				{
					results[0] = this.ExecuteBatch(this.parsedQuery, 0, 0, setsqlnl, out this.resultSet, ref odbcNumResultCols);
				}
				if (this.resultSet != null)
				{
					this.BindOutputParameters(this.parsedQuery, ref this.resultSet);
					this.rowFetcher = new RowFetcher(this.ClearDiagnostics().GetSession(), this.resultSet);
					this.DescribeColumns(this.resultSet.GetColumns());
				}
				// The parameter status array gets 0 (SQL_PARAM_SUCCESS) or 5 (SQL_PARAM_ERROR) for
				// each row, two bytes apart.
				if (this.impParamDesc.GetDataPointer() != IntPtr.Zero)
				{
					for (int i = 0; i < results.Length; i++)
					{
						short status = (results[i] == null) ? (short)0 : (short)5;
						HandleInvoker.WriteShortAt(status, this.impParamDesc.GetDataPointer(), i * 2);
					}
				}
				// The processed count is the full array size, whether or not rows failed.
				if (this.impParamDesc.GetRowBindPointer() != IntPtr.Zero)
				{
					HandleInvoker.WriteLength(this.appParamDesc.GetArraySize(), this.impParamDesc.GetRowBindPointer(), 0);
				}
			}
			return results[0];
		}

		/// <summary>
		/// Sets every statement field to its starting value. Each descriptor slot starts with its
		/// own implicit descriptor, allocated from the connection and also kept in the implicit
		/// field that ReleaseDescriptor and AssignDescriptor fall back to. Application descriptors
		/// get direction 1, implementation descriptors 2, and both row descriptors report to this
		/// handle as observer.
		/// </summary>
		private void Initialize(DriverConnection conn)
		{
			this.connection = conn;
			this.statement = null;
			this.resultSet = null;
			this.parsedQuery = null;
			this.codepage = 0;
			this.canceled = false;
			this.dataAtExecParam = -1;
			this.dataAtExecRow = -1;
			this.cursorName = null;
			this.appParamDesc = (this.implicitAppParamDesc = conn.AllocateDescriptor());
			this.appParamDesc.SetFetchDirection(1);
			this.appRowDesc = (this.implicitAppRowDesc = conn.AllocateDescriptor());
			this.appRowDesc.SetObserver(this);
			this.appRowDesc.SetFetchDirection(1);
			this.asyncEnable = 0;
			this.cursorScrollable = 0;
			this.cursorSensitivity = -2;
			this.cursorType = 0;
			this.enableAutoIpd = 0;
			this.fetchBookmarkPtr = IntPtr.Zero;
			this.impParamDesc = (this.implicitImpParamDesc = conn.AllocateDescriptor());
			this.impParamDesc.SetFetchDirection(2);
			this.impRowDesc = (this.implicitImpRowDesc = conn.AllocateDescriptor());
			this.impRowDesc.SetObserver(this);
			this.impRowDesc.SetFetchDirection(2);
			this.keysetSize = 0;
			this.maxLength = 0;
			this.maxRows = 0;
			this.metadataId = 0;
			this.noScan = 0;
			this.queryTimeout = 0;
			// retrieveData starts at 1, cursorSensitivity at -2, and the other numeric attributes
			// at 0.
			this.retrieveData = 1;
			this.simulateCursor = 0;
			this.useBookmarks = 0;
			this.rowsetSize = 0;
			// odbcVersion picks which version-specific errors the methods report.
			this.odbcVersion = this.connection.GetContext().OdbcVersion();
			// When the connection's verbosity is below the error level, building data-dump text is
			// skipped throughout.
			this.diagnosticsSuppressed = (this.connection.Verbosity < OdbcHandle.LogError);
			try
			{
				// A Locale attribute sets the culture used for data conversion; an unknown name
				// leaves formatProvider null.
				if (!string.IsNullOrEmpty(this.connection.GetAttributes().Locale()))
				{
					this.formatProvider = CultureInfo.GetCultureInfo(this.connection.GetAttributes().Locale());
				}
			}
			catch (Exception)
			{
				this.formatProvider = null;
			}
		}

		/// <summary>
		/// Fetches the next rowset into the bound column buffers. The row count is the row array
		/// size, limited by maxRows when that is not 0: an array of 20 with maxRows 5 fetches 5.
		/// For each row it moves the result set, advances the fetcher, converts every bound column,
		/// writes lengths to indicators and writes a row status. It returns 0 when no row failed,
		/// -1 when a single-row fetch failed or every processed row failed, and 1 otherwise.
		/// </summary>
		private unsafe int FetchRows(byte* pcrow, byte* rgfRowStatus)
		{
			// Unread pieces left by GetData on the previous row are discarded.
			this.ResetColumnCaches();
			if (this.resultSet == null)
			{
				return this.RecordReturnCode(OdbcErrors.InvalidCursorState);
			}
			if (this.canceled)
			{
				return this.RecordReturnCode((this.odbcVersion == 3) ? OdbcErrors.StatementOperationCanceled : OdbcErrors.OperationCanceled);
			}
			DataConverter converter = null;
			StringBuilder stringBuilder = null;
			ulong bindOffset = 0UL;
			int rowSize = this.appRowDesc.GetRowsProcessed();
			int rowCount = (this.maxRows == 0) ? this.appRowDesc.GetArraySize() : Math.Min(this.appRowDesc.GetArraySize(), this.maxRows);
			int errorRows = 0;
			int processedRows = 0;
			for (int row = 0; row < rowCount; row++)
			{
				DiagnosticRecord rowResult = null;
				DiagnosticRecord fatal = null;
				if (!this.diagnosticsSuppressed)
				{
					stringBuilder = new StringBuilder();
					if (converter != null)
					{
						converter.SetLog(stringBuilder);
					}
				}
				try
				{
					// Running out on the first row ends the fetch with SQL_NO_DATA at once. Later
					// rows get the no-row status and the loop goes on.
					if (!this.resultSet.MoveNext())
					{
						rowResult = OdbcErrors.NoDataFound;
						if (row == 0)
						{
							return this.RecordReturnCode(rowResult);
						}
					}
				}
				catch (Exception ex)
				{
					rowResult = OdbcErrors.GeneralError.WithMessage(ex.Message);
					if (stringBuilder != null)
					{
						stringBuilder.Append("Fetching Next Row Error:").Append(ex.Message);
					}
				}
				if (rowResult == null)
				{
					if (this.rowFetcher != null)
					{
						this.rowFetcher.Advance();
					}
					int columnCount = this.resultSet.GetColumnCount();
					IEnumerator enumerator = this.appRowDesc.FindDiagnosticRoot().GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ParamInfo appRecord = (ParamInfo)enumerator.Current;
							DiagnosticRecord columnResult = null;
							if (appRecord == null)
							{
								continue;
							}
							// Record 0 is the bookmark column and is never filled here; a record
							// past the result's column count ends the row.
							if (appRecord.GetRecordNumber() == 0)
							{
								continue;
							}
							if (appRecord.GetRecordNumber() > columnCount)
							{
								break;
							}
							ParamInfo impRecord = this.impRowDesc.GetRecord(appRecord.GetRecordNumber(), false);
							// The converter is set up once per fetch, on the first bound column.
							// The row bind offset is read once from its pointer and given to the
							// converter together with the row size of row-wise binding and the log
							// builder.
							if (converter == null)
							{
								if (this.appRowDesc.GetIndicatorPointer() != IntPtr.Zero)
								{
									try
									{
										bindOffset = HandleInvoker.ReadOffsetRaw((byte*)((void*)this.appRowDesc.GetIndicatorPointer()));
									}
									catch
									{
										columnResult = OdbcErrors.GeneralError.WithMessage("The memory of SQL_ATTR_ROW_BIND_OFFSET_PTR could not be 'read'");
									}
								}
								converter = this.GetConverter(this.odbcVersion, this.maxLength, this.formatProvider);
								converter.SetRowSize((ulong)((uint)rowSize));
								converter.SetBindOffset(bindOffset);
								converter.SetLog(stringBuilder);
							}
							if (columnResult == null)
							{
								ColumnCache cache = ((IColumnHost)this).GetColumnCache(appRecord.GetRecordNumber());
								if (cache == null)
								{
									columnResult = OdbcErrors.InvalidDescriptorRecordIndex;
								}
								if (columnResult == null)
								{
									// A bound type of 99 (SQL_C_DEFAULT) takes the column's
									// default C type.
									int targetType = (appRecord.ConciseType == 99) ? cache.DefaultCType : appRecord.ConciseType;
									int written = converter.ConvertColumn(this.resultSet, cache, targetType, row, (byte*)((void*)appRecord.DataPtr), appRecord.OctetLength, appRecord, impRecord);
									if (written == DataConverter.Failure)
									{
										columnResult = converter.GetLastError();
									}
									else if (cache.Pending != null)
									{
										// Data left pending means the value was truncated; a
										// truncation diagnostic is added and the row is not marked
										// failed because of it.
										columnResult = OdbcErrors.StringDataRightTruncated;
									}
									// Native code -1 marks a fatal column error. Any other outcome
									// still has its length written.
									if (columnResult == null || columnResult.NativeErrorCode() != -1)
									{
										if (appRecord.GetIndicatorPtr() == IntPtr.Zero)
										{
											if (written == -1)
											{
												columnResult = OdbcErrors.IndicatorVariableRequired;
												this.AddDiagnosticRecord(columnResult);
												fatal = columnResult;
												break;
											}
										}
										else
										{
											try
											{
												// The indicator for row n is at the bound pointer
												// plus the bind offset plus n times the row size, or
												// n times the pointer size when binding is
												// column-wise. Row 3 of a column-wise binding in a
												// 64-bit process is 24 bytes in.
												HandleInvoker.WriteLengthRaw(written, (byte*)((void*)appRecord.GetIndicatorPtr()) + bindOffset, row * ((rowSize > 0) ? rowSize : IntPtr.Size));
											}
											catch
											{
												columnResult = OdbcErrors.MemoryWriteError.WithMessage("The memory of strLen_or_Ind can't be written");
												this.AddDiagnosticRecord(columnResult);
												fatal = columnResult;
												break;
											}
										}
									}
								}
							}
							if (columnResult != null)
							{
								this.AddDiagnosticRecord(columnResult);
								if (columnResult.NativeErrorCode() == -1)
								{
									fatal = columnResult;
								}
							}
						}
					}
					finally
					{
						IDisposable disposable = enumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
				short status;
				// Row status 0 (SQL_ROW_SUCCESS) counts as processed, 3 (SQL_ROW_NOROW) after the
				// end of data does not, and 5 (SQL_ROW_ERROR) counts as processed and failed.
				if (rowResult == null && fatal == null)
				{
					status = 0;
					processedRows++;
				}
				else if (OdbcErrors.NoDataFound.Equals(rowResult))
				{
					status = 3;
				}
				else
				{
					if (rowResult != null)
					{
						this.AddDiagnosticRecord(rowResult);
					}
					status = 5;
					processedRows++;
					errorRows++;
				}
				// The status goes to the caller's array (SQLExtendedFetch) and to the row status
				// pointer set through attribute 25; failures to write are only logged.
				if (rgfRowStatus != null)
				{
					try
					{
						HandleInvoker.WriteShortRaw(status, rgfRowStatus, row * 2);
					}
					catch
					{
						if (stringBuilder != null)
						{
							stringBuilder.AppendLine("Internal Warning: Unable to write the ptrArrayStatus");
						}
					}
				}
				if (this.impRowDesc.GetDataPointer() != IntPtr.Zero)
				{
					try
					{
						HandleInvoker.WriteShortAt(status, this.impRowDesc.GetDataPointer(), row * 2);
					}
					catch
					{
						if (stringBuilder != null)
						{
							stringBuilder.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_STATUS_PTR");
						}
					}
				}
				if (stringBuilder != null)
				{
					if (rowResult != null)
					{
						stringBuilder.AppendLine(rowResult.Message());
					}
					this.WriteLog(OdbcHandle.LogDataDump, null, stringBuilder.ToString(), new object[0]);
				}
			}
			if (pcrow != null)
			{
				try
				{
					HandleInvoker.WriteLengthRaw(processedRows, pcrow, 0);
				}
				catch
				{
					if (stringBuilder != null)
					{
						stringBuilder.AppendLine("Internal Warning: Unable to write the ptrRowsProcessed");
					}
				}
			}
			if (this.impRowDesc.GetRowBindPointer() != IntPtr.Zero)
			{
				try
				{
					HandleInvoker.WriteLength(processedRows, this.impRowDesc.GetRowBindPointer(), 0);
				}
				catch
				{
					if (stringBuilder != null)
					{
						stringBuilder.AppendLine("Internal Warning: Unable to write the SQL_ATTR_ROW_PROCESSED_PTR");
					}
				}
			}
			// Example: 10 rows requested, 4 fetched with 1 error before the end of data: 4
			// processed and 1 error, so the result is 1, success with information.
			if (rowCount == 1)
			{
				return (errorRows == 0) ? 0 : -1;
			}
			if (errorRows == 0)
			{
				return 0;
			}
			if (errorRows == processedRows)
			{
				return -1;
			}
			return 1;
		}

		/// <summary>
		/// Describes each result column into the row implementation record with its 1-based number.
		/// Ordinals are treated as 0-based unless the first column's ordinal is positive, so 0, 1,
		/// 2 fill records 1, 2, 3 while 1, 2, 3 are used as they are. The column caches are dropped
		/// afterwards because they are built from these records.
		/// </summary>
		private void DescribeColumns(ColumnInfo[] columnMetadata)
		{
			if (columnMetadata != null)
			{
				bool zeroBased = true;
				if (columnMetadata != null && columnMetadata.Length > 0)
				{
					int first = columnMetadata[0].GetOrdinal();
					if (first > 0)
					{
						zeroBased = false;
					}
				}
				foreach (ColumnInfo column in columnMetadata)
				{
					int num = column.GetOrdinal();
					if (zeroBased)
					{
						num++;
					}
					ParamInfo record = this.impRowDesc.GetRecord(num, true);
					this.DescribeColumn(record, column);
				}
			}
			this.columnCaches = null;
		}

		/// <summary>
		/// Fills one descriptor record from a column's metadata. The native type maps to an SQL
		/// type code adjusted for the ODBC version, column size and connection attributes, and a
		/// result of 0 throws. Length, precision, scale, display size and octet length are derived
		/// in turn through SqlTypeMap, each from the earlier results. Per-type properties such as
		/// literal prefix and searchability come from the type's info row.
		/// </summary>
		private void DescribeColumn(ParamInfo wDesc, ColumnInfo aDesc)
		{
			if (aDesc != null)
			{
				int num = SqlTypeMap.LookupTypeCode(MapDirection.Native, MapDirection.Sql, aDesc.GetDataType(), 12);
				int num2 = SqlTypeMap.AdjustTypeCode(num, this.odbcVersion, aDesc.GetColumnSize(), this.ClearDiagnostics().GetAttributes());
				if (0 == num2)
				{
					throw new SystemException(ErrorFactory.Format("Invalid data type", new object[0]));
				}
				TypeInfoRow typeRow = new TypeInfoRow();
				SqlTypeMap.TryLoadRow(num2, ref typeRow);
				long num3 = SqlTypeMap.PickByTypeFamily(num, aDesc.GetColumnSize(), aDesc.GetNumericPrecision());
				if (num2 != num)
				{
					num3 = SqlTypeMap.ResolveSize(NumericOp.Length, num, num3, -1, -1);
				}
				num3 = SqlTypeMap.ResolveSize(NumericOp.Length, num2, num3, -1, -1);
				num3 = SqlTypeMap.ClampLength(num2, num3, aDesc.IsLongData(), this.ClearDiagnostics().GetAttributes());
				short value = (short)SqlTypeMap.ResolveSize(NumericOp.Precision, num2, num3, aDesc.GetNumericPrecision(), -1);
				short num4 = (short)SqlTypeMap.ResolveSize(NumericOp.Scale, num2, num3, (int)value, aDesc.GetNumericScale());
				long num5 = SqlTypeMap.ResolveSize(NumericOp.DisplaySize, num2, num3, (int)value, (int)num4);
				long num6 = SqlTypeMap.ResolveSize(NumericOp.OctetLength, num2, num3, (int)value, (int)num4);
				num6 = SqlTypeMap.ScaleLength(num2, num6);
				string text = aDesc.GetColumnName();
				string text2 = aDesc.GetColumnLabel();
				// The label falls back to the column name and is also used as the descriptor name;
				// the table name falls back to the base table name.
				if (string.IsNullOrEmpty(text2))
				{
					text2 = text;
				}
				string name = aDesc.GetBaseTableName();
				string text3 = aDesc.GetTableName();
				if (string.IsNullOrEmpty(text3))
				{
					text3 = name;
				}
				wDesc.ConciseType = (short)num2;
				wDesc.SetUnsigned((short)typeRow.GetFixedPrecisionScale());
				wDesc.DisplaySize = num5;
				wDesc.FixedPrecScale = typeRow.GetMinimumScale();
				wDesc.Label = text2;
				wDesc.Length = num3;
				wDesc.LiteralPrefix = typeRow.GetLiteralPrefix();
				wDesc.LiteralSuffix = typeRow.GetLiteralSuffix();
				wDesc.LocalTypeName = typeRow.GetLocalTypeName();
				wDesc.Name = text2;
				wDesc.BaseColumnName = text;
				wDesc.Nullable = (short)(aDesc.IsNullable() ? 1 : 0);
				wDesc.SetNumPrecRadix(typeRow.GetNumericPrecisionRadix());
				wDesc.OctetLength = num6;
				wDesc.OctetLengthPtr = IntPtr.Zero;
				wDesc.SetPrecision(value);
				wDesc.Scale = num4;
				wDesc.RowVer = 0;
				wDesc.SchemaName = aDesc.GetSchemaName();
				wDesc.Searchable = typeRow.GetSearchability();
				wDesc.TableName = text3;
				wDesc.BaseTableName = name;
				wDesc.Type = (short)num2;
				wDesc.TypeName = typeRow.GetTypeName();
				wDesc.Updatable = (short)(aDesc.IsReadOnly() ? 0 : 1);
				// A record without a name is marked unnamed, which ColAttribute reports as field
				// 1012.
				wDesc.Unnamed = (short)(string.IsNullOrEmpty(wDesc.Name) ? 1 : 0);
			}
		}

		/// <summary>
		/// Clears pending GetData data in every cache but keeps the caches, so column set-up
		/// survives from row to row.
		/// </summary>
		private void ResetColumnCaches()
		{
			if (this.columnCaches != null)
			{
				for (int i = 0; i < this.columnCaches.Length; i++)
				{
					ColumnCache cache = this.columnCaches[i];
					if (cache != null && cache.Pending != null)
					{
						cache.PendingOffset = 0;
						cache.Pending = null;
					}
				}
			}
		}

		/// <summary>
		/// Closes the result set as well as clearing descriptions; used by cursor close,
		/// cancellation paths and ResetStatement.
		/// </summary>
		private void CloseResults()
		{
			this.ResetResults(true);
		}

		/// <summary>
		/// closeconn true also closes and drops the result set. Both paths clear the prepared
		/// description, the codepage, the row implementation records and the pending cache data.
		/// </summary>
		private void ResetResults(bool closeconn)
		{
			if (closeconn)
			{
				if (this.resultSet != null)
				{
					try
					{
						this.resultSet.CloseSource();
					}
					catch (Exception)
					{
					}
				}
				this.resultSet = null;
			}
			this.preparedInfo = null;
			this.codepage = 0;
			this.impRowDesc.ReleaseRecords();
			this.ResetColumnCaches();
		}

		/// <summary>
		/// Runs at the start of each new statement text or catalog call. It closes results, clears
		/// the cancel flag and resets the executing and prepared statements, ignoring their errors;
		/// the parsed query and all bindings stay.
		/// </summary>
		private void ResetStatement()
		{
			this.CloseResults();
			this.canceled = false;
			if (this.statement != null)
			{
				try
				{
					this.statement.Reset();
				}
				catch
				{
				}
			}
			if (this.preparedStatement != null)
			{
				try
				{
					this.preparedStatement.Reset();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Finds the first parameter that needs data at execution for the given paramset row and
		/// has nothing collected. That parameter and row go into dataAtExecParam and dataAtExecRow
		/// for ParamData and PutData, and the deferred result is returned. A parameter with an
		/// implementation record but no application record also defers, without recording a
		/// parameter. Records are copied into a list before any lookup.
		/// </summary>
		private DiagnosticRecord CheckDataAtExec(int paramsetsize)
		{
			List<ParamInfo> list = new List<ParamInfo>();
			foreach (object obj in this.impParamDesc.FindDiagnosticRoot())
			{
				list.Add((ParamInfo)obj);
			}
			foreach (ParamInfo parameter in list)
			{
				if (parameter != null)
				{
					ParamInfo appRecord = this.appParamDesc.GetRecord(parameter.GetRecordNumber(), false);
					ParamInfo impRecord = this.impParamDesc.GetRecord(parameter.GetRecordNumber(), false);
					if (impRecord != null && appRecord == null)
					{
						return OdbcErrors.DeferredResult;
					}
					if (appRecord != null && appRecord.IsDataAtExec(paramsetsize) && impRecord != null && impRecord.PutData == null)
					{
						this.dataAtExecParam = parameter.GetRecordNumber();
						this.dataAtExecRow = paramsetsize;
						return OdbcErrors.DeferredResult;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the result columns of a statement before execution. When the session setting
		/// AllowPreparedStatement and the prepared-statement option allow it, the statement is
		/// prepared on the session and its data source is used, and the prepared statement is kept
		/// for the first execution. Otherwise an EXEC with DescribeByExecution is run once, and
		/// other statements are turned into a select whose columns are read. null means nothing
		/// could be described.
		/// </summary>
		private PreparedStatement DescribePrepared(ParsedStatement query)
		{
			if (query == null)
			{
				return null;
			}
			SageConnection session = this.ClearDiagnostics().GetSession();
			IParser parser = session.CreateDatabaseAccess();
			if (session.GetBoolSetting("AllowPreparedStatement", false) && session.GetBoolOption(CacheFeature.PreparedStatements, true))
			{
				this.preparedStatement = parser.CreateStatement(session, 1, query.GetSourceText());
				this.preparedStatement.Prepare();
				if (this.preparedStatement.GetDataSource() != null)
				{
					return this.preparedStatement.GetDataSource();
				}
				this.preparedStatement = null;
			}
			if (this.parsedQuery.GetKind() == ParameterKind.Execute && this.ClearDiagnostics().GetAttributes().DescribeByExecution())
			{
				int num = 1;
				IRowSet rows;
				// Runs with parameter offset 2, so parameter record 1 is skipped and record 2 maps
				// to the statement's first parameter.
				this.ExecuteSingle(this.parsedQuery, 0, 2, true, out rows, ref num);
				return new PreparedStatement(RowFactory2.FromColumns(rows.GetColumns()), null);
			}
			string text = null;
			if (query.AsSelectModel() != null)
			{
				text = query.GetSourceText();
			}
			else if (query.AsQueryStatement() != null)
			{
				// Statements exposed through AsQueryStatement are described by selecting their
				// columns: columns a and b give SELECT [a], [b] FROM, followed by the table quoted
				// with brackets.
				StringBuilder stringBuilder = new StringBuilder();
				using (RowValueEnumerator<CommandNode> enumerator = this.parsedQuery.GetStatement().GetColumns().Enumerate())
				{
					while (enumerator.MoveNext())
					{
						CommandNode column = enumerator.Current;
						if (stringBuilder.Length == 0)
						{
							stringBuilder.Append("SELECT [").Append(column.GetName()).Append("]");
						}
						else
						{
							stringBuilder.Append(", [").Append(column.GetName()).Append("]");
						}
					}
				}
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(" FROM ").Append(this.parsedQuery.GetStatement().GetTable().ToQuotedString('[', ']'));
					text = stringBuilder.ToString();
				}
			}
			else if (query.AsProcedureModel() != null)
			{
				// For AsProcedureModel statements, the select lists the statement's columns plus
				// every column named in its condition.
				RowList<CommandNode> conditionColumns = new RowList<CommandNode>();
				this.CollectColumns(this.parsedQuery.GetStatement().GetCondition(), conditionColumns);
				QueryCommand select = new QueryCommand(null);
				select.SetTable(this.parsedQuery.GetStatement().GetTable());
				select.GetColumns().AddRange(this.parsedQuery.GetStatement().GetColumns());
				select.GetColumns().AddRange(conditionColumns);
				if (select.GetColumns().Count > 0)
				{
					text = RequestSender.Default().Render(select);
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			// The select runs through a CachingQueryBuilder with parameter mode 1 and offset 2,
			// and only its column list is kept.
			StatementBase describe = new CachingQueryBuilder();
			describe.Attach(session);
			describe.SetParameterMode(1);
			describe.SetQuery(ParsedStatement.Parse(text));
			describe.SetOffset(2);
			describe.ResolveSchemaInfo();
			IRowSet rows2 = describe.Execute(describe.GetParameters());
			return new PreparedStatement(RowFactory2.FromColumns(rows2.GetColumns()), null);
		}

		/// <summary>
		/// Parses the text with the SQL dialect context from ProviderSetup.LicenseCatalog, or the
		/// default context, and keeps the result and the codepage. Unless the session passes
		/// queries through, calls are rewritten, and with auto IPD on, implementation parameter
		/// records are created. The query is then checked by ValidateQuery and against the msysconf
		/// probe. A null result means success.
		/// </summary>
		private DiagnosticRecord PrepareQuery(string queryString, int codepage)
		{
			DiagnosticRecord record = null;
			object obj = ProviderSetup.LicenseCatalog.GetValue(CacheFeature.SqlDialect);
			ServiceContext context = (obj is ServiceContext) ? ((ServiceContext)obj) : ParsedStatement.GetDefaultContext();
			this.parsedQuery = ParsedStatement.ParseWithContext(queryString, context);
			bool passthrough = this.connection.GetSession().IsQueryPassthrough();
			this.codepage = codepage;
			if (!passthrough)
			{
				try
				{
					this.RewriteCall(queryString, codepage);
					// With enableAutoIpd 1, implementation parameter records 1 to n are created
					// for the n statement parameters, so they exist before any bind.
					if (this.enableAutoIpd == 1 && this.parsedQuery != null)
					{
						int odbcNumResultCols = 0;
						ColumnList<ValueExpression> parameters = this.parsedQuery.GetStatement().GetParameters();
						int num = 0;
						while (num < parameters.Count)
						{
							this.impParamDesc.GetRecord(odbcNumResultCols + 1, true);
							num++;
							odbcNumResultCols++;
						}
					}
				}
				catch (Exception ex)
				{
					record = OdbcErrors.SyntaxOrAccessViolation.WithMessage(ex.Message);
				}
			}
			DiagnosticRecord queryError;
			// A ValidateQuery error is returned at once and takes precedence over a rewrite error.
			if ((queryError = OdbcStatement.ValidateQuery(this.ClearDiagnostics(), this.parsedQuery)) != null)
			{
				return queryError;
			}
			try
			{
				// A query on msysconf gets a table-not-found error. Before that, the MSysConf
				// support flag is turned off and, when caching has not been decided yet, it is set
				// off, or on when two session settings and a license feature allow it.
				if (this.parsedQuery != null && this.parsedQuery.AsSelectModel() != null && this.IsMSysConfQuery(this.parsedQuery.AsSelectModel()))
				{
					this.ClearDiagnostics().GetAttributes().SetMSysConfSupported(false);
					if (this.ClearDiagnostics().GetAttributes().CacheEnabled() == null)
					{
						this.ClearDiagnostics().GetAttributes().SetCacheEnabled(new bool?(false));
						if (KeywordHelper.ParseBool(this.connection.GetSession().GetStringSetting("SupportAccessLinkedMode"), true) && ProviderSetup.LicenseCatalog.IsEnabled(CacheFeature.AccessLinkedMode) && !KeywordHelper.ParseBool(this.connection.GetSession().GetStringSetting("UseCacheInAccessLinkedMode"), false))
						{
							this.ClearDiagnostics().GetAttributes().SetCacheEnabled(new bool?(true));
						}
					}
					string msg = "The MSysConf table is not supported by this ODBC driver.";
					// ODBC 3 and later get the table or view not found error; earlier versions get
					// the base table not found error.
					return (this.odbcVersion >= 3) ? OdbcErrors.TableOrViewNotFound.WithMessage(msg) : OdbcErrors.BaseTableNotFound.WithMessage(msg);
				}
			}
			catch (Exception ex2)
			{
				this.preparedInfo = null;
				record = OdbcErrors.SyntaxOrAccessViolation.WithMessage(ex2.Message);
				if (!(ex2 is ProviderException))
				{
					record = new DiagnosticRecord(OdbcErrors.SyntaxOrAccessViolation.NativeErrorCode(), OdbcErrors.SyntaxOrAccessViolation.SqlState(), (ex2.Message == null) ? OdbcErrors.SyntaxOrAccessViolation.Message() : ex2.Message);
				}
			}
			return record;
		}

		private void RewriteCall(string msg, int codepage)
		{
			ParameterKind kind = this.parsedQuery.GetKind();
			if (kind != ParameterKind.Call && kind != ParameterKind.Execute && kind != ParameterKind.ExecuteWithNames)
			{
				return;
			}
			object obj = ProviderSetup.LicenseCatalog.GetValue(CacheFeature.SqlDialect);
			ServiceContext context = (obj is ServiceContext) ? ((ServiceContext)obj) : ParsedStatement.GetDefaultContext();
			if (!this.connection.GetSession().IsQueryPassthrough())
			{
				if (this.parsedQuery.GetKind() == ParameterKind.Call)
				{
					CommandParser parser = new CommandParser(msg);
					// After an opening brace an optional ? = is skipped, so only the part after =
					// is kept.
					IFunctionNameSet token = parser.NextToken();
					string text = msg;
					if (token.Text.Equals("{"))
					{
						text = text.Trim().Trim(new char[]
						{
							'{',
							'}'
						});
						token = parser.NextToken();
						if (token.Is("?"))
						{
							token = parser.NextToken();
							if (token.Is("="))
							{
								text = text.Trim().Trim('?').Trim().Trim('=');
								token = parser.NextToken();
							}
						}
					}
					if (!token.Is("call") && !token.Is("exec") && !token.Is("execute"))
					{
						bool isProcedure = this.ClearDiagnostics().GetSession().GetKeys(null, null, null).Contains(text);
						if (isProcedure)
						{
							text = "EXEC " + text;
						}
					}
					this.parsedQuery = ParsedStatement.ParseWithContext(text, context);
				}
				Exception error = this.parsedQuery.GetError();
				if (error != null)
				{
					throw error;
				}
				ParameterKind kind2 = this.parsedQuery.GetKind();
				if (kind2 == ParameterKind.Execute || kind2 == ParameterKind.ExecuteWithNames)
				{
					CommandBase command = this.parsedQuery.GetStatement();
					ProcedureParameterSet procedureParameters = new ProcedureParameterSet(this.LoadProcedureParameters(command.GetTable()));
					ColumnList<CommandNode> assignments = new ColumnList<CommandNode>();
					// The loop runs over the procedure's parameters, so arguments beyond that
					// count are dropped and missing arguments are simply left out.
					for (int i = 0; i < procedureParameters.Count(); i++)
					{
						string name = null;
						ValueExpression valueExpression = null;
						if (command is PositionalCallCommand)
						{
							ColumnList<ValueExpression> parameters = command.GetParameters();
							if (i < parameters.Count)
							{
								name = procedureParameters.Get(i).GetName();
								if (parameters.Get(i).IsParameter())
								{
									valueExpression = new ValueExpression("@" + name, null);
								}
								else
								{
									valueExpression = new ValueExpression(parameters.Get(i).GetValue());
								}
							}
						}
						else if (command is NamedCallCommand)
						{
							ColumnList<CommandNode> columns = command.GetColumns();
							if (i < columns.Count)
							{
								name = columns.Get(i).GetName().TrimStart(new char[]
								{
									'@'
								});
								if ((columns.Get(i).GetExpression() as ValueExpression).IsParameter())
								{
									valueExpression = new ValueExpression("@" + name, null);
								}
								else
								{
									valueExpression = new ValueExpression(columns.Get(i).GetExpression().GetValue());
								}
							}
						}
						if (name != null && valueExpression != null)
						{
							assignments.Add(new ColumnNode(name, (EntityLink)valueExpression));
						}
					}
					NamedCallCommand expr = new NamedCallCommand(command.GetTable(), assignments, null);
					RequestSender sender = RequestSender.Default();
					string rewritten = sender.Render(expr);
					this.parsedQuery = ParsedStatement.ParseWithContext(rewritten, context);
				}
			}
		}

		/// <summary>
		/// Reads the procedure's parameters through the session's GetSpecialColumns. A failure is
		/// logged and gives an empty list, so the rewritten call gets no arguments.
		/// </summary>
		private ProcedureParameterInfo[] LoadProcedureParameters(ClientInfo name)
		{
			ProcedureParameterInfo[] result;
			try
			{
				result = this.ClearDiagnostics().GetSession().GetSpecialColumns(name.GetCatalog(), name.GetSchema(), name.GetName());
			}
			catch (Exception e)
			{
				this.WriteLog(OdbcHandle.LogError, null, "Error: GetProcedureParameters, '{0}' ", new object[]
				{
					e.Message
				});
				return new ProcedureParameterInfo[0];
			}
			return result;
		}

		/// <summary>
		/// With no catalog and the schema equal to AppConstants.CurrentSchemaToken, both are
		/// replaced by the connection's GetServerVersion() and GetCatalogName() values; otherwise
		/// they are unchanged.
		/// </summary>
		private void ResolveCurrentNames(ref string catalogName, ref string schemaName)
		{
			if (catalogName == null && AppConstants.CurrentSchemaToken.Equals(schemaName))
			{
				catalogName = this.ClearDiagnostics().GetServerVersion();
				schemaName = this.ClearDiagnostics().GetCatalogName();
			}
		}

		private string StripParameterPrefix(string paraname)
		{
			if (paraname != null && paraname.StartsWith("@"))
			{
				return paraname.Substring(1);
			}
			return paraname;
		}

		/// <summary>
		/// Builds a result in the SQLTables layout with one row per session catalog, the name in
		/// the first column; it is empty when catalogs are hidden (bit 1 clear).
		/// </summary>
		private IRowSet ListCatalogs()
		{
			TablesBuilder builder = new TablesBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			if ((this.ClearDiagnostics().GetReturnCatalogMode() & 1) > 0)
			{
				foreach (CatalogInfo catalog in this.ClearDiagnostics().GetSession().GetCatalogs())
				{
					RowValues row = new RowValues();
					row.Add(catalog.GetName());
					row.Add(null);
					row.Add(null);
					row.Add(null);
					row.Add(null);
					builder.AddRow(row);
				}
			}
			return builder.Build(this.connection.GetSession());
		}

		/// <summary>
		/// Same layout with the schema name in the second column; empty when bit 1 of the schema
		/// mode is clear.
		/// </summary>
		private IRowSet ListSchemas(string dbname)
		{
			TablesBuilder builder = new TablesBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			if ((this.ClearDiagnostics().GetReturnSchemaMode() & 1) > 0)
			{
				foreach (SchemaInfo2 schema in this.ClearDiagnostics().GetSession().GetSchemas(null))
				{
					RowValues row = new RowValues();
					row.Add(null);
					row.Add(schema.GetName());
					row.Add(null);
					row.Add(null);
					row.Add(null);
					builder.AddRow(row);
				}
			}
			return builder.Build(this.connection.GetSession());
		}

		/// <summary>
		/// One row per table type and then one per view type of the session dialect, with the type
		/// in the fourth column.
		/// </summary>
		private IRowSet ListTableTypes()
		{
			TablesBuilder builder = new TablesBuilder();
			builder.SetSession(this.ClearDiagnostics().GetSession());
			builder.Initialize();
			TableTypeSource source = this.ClearDiagnostics().GetSession().GetDialect();
			string[] array = source.GetTableTypes();
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				RowValues row = new RowValues();
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(text);
				row.Add(null);
				builder.AddRow(row);
			}
			array = source.GetViewTypes();
			for (int i = 0; i < array.Length; i++)
			{
				string text2 = array[i];
				RowValues row2 = new RowValues();
				row2.Add(null);
				row2.Add(null);
				row2.Add(null);
				row2.Add(text2);
				row2.Add(null);
				builder.AddRow(row2);
			}
			return builder.Build(this.connection.GetSession());
		}

		/// <summary>
		/// Queries sys_tables for TABLE_CAT, TABLE_SCHEM, TABLE_NAME, TABLE_TYPE and REMARKS, the
		/// column order QueryTables and GetColumns read by index. Non-empty catalog, schema and
		/// table names become LIKE filters, allowed types are compared for equality and joined with
		/// OR, and all filters are joined with AND.
		/// </summary>
		private IRowSet QueryTableList(string catalogName, string schemaName, string tableName, string[] allowTableType)
		{
			char[] exceptChars = (this.metadataId == 1) ? new char[]
			{
				'%',
				'_',
				'^',
				'[',
				']',
				'\\'
			} : new char[]
			{
				'^',
				'[',
				']'
			};
			string catalog = KeywordHelper.Unescape(catalogName, exceptChars);
			string schema = KeywordHelper.Unescape(schemaName, exceptChars);
			string table = KeywordHelper.Unescape(tableName, exceptChars);
			ColumnList<CommandNode> columns = new ColumnList<CommandNode>();
			columns.Add(new ColumnNode("CatalogName", "TABLE_CAT"));
			columns.Add(new ColumnNode("SchemaName", "TABLE_SCHEM"));
			columns.Add(new ColumnNode("TableName", "TABLE_NAME"));
			columns.Add(new ColumnNode("TableType", "TABLE_TYPE"));
			columns.Add(new ColumnNode("Description", "REMARKS"));
			List<Expression> list = new RowList<Expression>();
			if (!KeywordHelper.IsNullOrEmpty(catalog))
			{
				list.Add(ExpressionHelper.Compare("CatalogName", ComparisonOperator.Like, catalog));
			}
			if (!KeywordHelper.IsNullOrEmpty(schema))
			{
				list.Add(ExpressionHelper.Compare("SchemaName", ComparisonOperator.Like, schema));
			}
			if (!KeywordHelper.IsNullOrEmpty(table))
			{
				list.Add(ExpressionHelper.Compare("TableName", ComparisonOperator.Like, table));
			}
			if (allowTableType != null && allowTableType.Length > 0)
			{
				RowList<Expression> typeFilters = new RowList<Expression>();
				foreach (string str in allowTableType)
				{
					typeFilters.Add(ExpressionHelper.Compare("TableType", ComparisonOperator.Equal, str.Trim(new char[]
					{
						'\''
					})));
				}
				list.Add(ExpressionHelper.Combine(typeFilters, LogicalOperator.Or));
			}
			Expression condition = ExpressionHelper.Combine(list, LogicalOperator.And);
			StatementBase query = QueryExecutor.CreateSelectStatement(this.ClearDiagnostics().GetSession(), new ClientInfo("sys_tables"), columns, condition);
			IRowSet rows = query.Execute(ColumnBinder.Empty);
			return rows;
		}

		/// <summary>
		/// Selects all columns of sys_tablecolumns filtered on catalog, schema, table and column.
		/// The catalog is passed as given, while the other three go through Unescape. Callers find
		/// fields such as IsKey, DataType and Length by name through ColumnSet.
		/// </summary>
		private IRowSet QueryTableColumns(string catalogName, string schemaName, string tableName, string columnName)
		{
			char[] exceptChars = (this.metadataId == 1) ? new char[]
			{
				'%',
				'_',
				'^',
				'[',
				']',
				'\\'
			} : new char[]
			{
				'^',
				'[',
				']'
			};
			string schema = KeywordHelper.Unescape(schemaName, exceptChars);
			string table = KeywordHelper.Unescape(tableName, exceptChars);
			string column = KeywordHelper.Unescape(columnName, exceptChars);
			RowList<string> names = new RowList<string>();
			names.Add("CatalogName");
			names.Add("SchemaName");
			names.Add("TableName");
			names.Add("ColumnName");
			RowList<string> values = new RowList<string>();
			values.Add(catalogName);
			values.Add(schema);
			values.Add(table);
			values.Add(column);
			StatementBase query = QueryExecutor.CreateFilteredStatement(this.connection.GetSession(), "SELECT * FROM sys_tablecolumns", names.AsArray(), values.AsArray());
			IRowSet rows = query.Execute(query.GetParameters());
			return rows;
		}

		/// <summary>
		/// Selects catalog, schema and name from sys_procedures under the same filters; Procedures
		/// reads them by index 0 to 2.
		/// </summary>
		private IRowSet QueryProcedures(string catalogname, string schemaname, string procname)
		{
			char[] exceptChars = (this.metadataId == 1) ? new char[]
			{
				'%',
				'_',
				'^',
				'[',
				']',
				'\\'
			} : new char[]
			{
				'^',
				'[',
				']'
			};
			string catalog = KeywordHelper.Unescape(catalogname, exceptChars);
			string schema = KeywordHelper.Unescape(schemaname, exceptChars);
			string procedure = KeywordHelper.Unescape(procname, exceptChars);
			RowList<string> names = new RowList<string>();
			names.Add("CatalogName");
			names.Add("SchemaName");
			names.Add("ProcedureName");
			RowList<string> values = new RowList<string>();
			values.Add(catalog);
			values.Add(schema);
			values.Add(procedure);
			string sqlStr = "SELECT CatalogName AS PROCEDURE_CAT, SchemaName AS PROCEDURE_SCHEM, ProcedureName AS PROCEDURE_NAME FROM sys_procedures";
			StatementBase query = QueryExecutor.CreateFilteredStatement(this.connection.GetSession(), sqlStr, names.AsArray(), values.AsArray());
			IRowSet rows = query.Execute(query.GetParameters());
			return rows;
		}

		/// <summary>
		/// Selects from sys_keycolumns in a fixed order that ForeignKeys and PrimaryKeys read by
		/// index: 0 to 3 are catalog, schema, table and column, 4 is IS_KEY, 5 is IS_FOREIGNKEY,
		/// and 6 to 9 are the referenced catalog, schema, table and column.
		/// </summary>
		private IRowSet QueryKeyColumns(string catalogname, string schemaname, string tablename)
		{
			char[] exceptChars = (this.metadataId == 1) ? new char[]
			{
				'%',
				'_',
				'^',
				'[',
				']',
				'\\'
			} : new char[]
			{
				'^',
				'[',
				']'
			};
			string catalog = KeywordHelper.Unescape(catalogname, exceptChars);
			string schema = KeywordHelper.Unescape(schemaname, exceptChars);
			string table = KeywordHelper.Unescape(tablename, exceptChars);
			RowList<string> names = new RowList<string>();
			names.Add("CatalogName");
			names.Add("SchemaName");
			names.Add("TableName");
			RowList<string> values = new RowList<string>();
			values.Add(catalog);
			values.Add(schema);
			values.Add(table);
			string sqlStr = "SELECT CatalogName AS TABLE_CAT, SchemaName AS TABLE_SCHEM, TableName AS TABLE_NAME, ColumnName AS COLUMN_NAME, IsKey AS IS_KEY, IsForeignKey AS IS_FOREIGNKEY, ReferencedCatalogName AS REFERENCED_CATALOG_NAME, ReferencedSchemaName AS REFERENCED_SCHEMA_NAME, ReferencedTableName AS REFERENCED_TABLE_NAME, ReferencedColumnName AS REFERENCED_COLUMN_NAME FROM sys_keycolumns";
			StatementBase query = QueryExecutor.CreateFilteredStatement(this.ClearDiagnostics().GetSession(), sqlStr, names.AsArray(), values.AsArray());
			IRowSet rows = query.Execute(query.GetParameters());
			return rows;
		}

		/// <summary>
		/// Collects column nodes that appear directly on either side of a binary expression,
		/// recursing through logical expressions and alias wrappers; other nodes add nothing.
		/// </summary>
		private void CollectColumns(EntityLink node, RowList<CommandNode> columns)
		{
			if (node == null)
			{
				return;
			}
			if (node is BinaryExpression)
			{
				BinaryExpression binary = node as BinaryExpression;
				EntityLink left = binary.GetLeft();
				EntityLink right = binary.GetRight();
				if (left is CommandNode)
				{
					columns.Add(left as CommandNode);
				}
				if (right is CommandNode)
				{
					columns.Add(right as CommandNode);
				}
			}
			else if (node is LogicalExpression)
			{
				EntityLink left2 = ((LogicalExpression)node).GetLeft();
				EntityLink right2 = ((LogicalExpression)node).GetRight();
				this.CollectColumns(left2, columns);
				this.CollectColumns(right2, columns);
			}
			else if (node is IAliasNode)
			{
				this.CollectColumns(((IAliasNode)node).GetInner(), columns);
			}
		}

		/// <summary>
		/// Renders a query in the configured SQL dialect. Empty text, text that starts with a brace
		/// after leading spaces, and text that does not parse to a statement come back unchanged. A
		/// ServiceContext or a dialect name from the SqlDialect entry picks the renderer; otherwise
		/// the default renderer quotes identifiers with the configured open and close strings,
		/// double quotes by default, so [ and ] give the template [{0}].
		/// </summary>
		public static string FormatQuery(DriverConnection conn, string queryString)
		{
			if (!string.IsNullOrEmpty(queryString))
			{
				if (!queryString.TrimStart(new char[]
				{
					' '
				}).StartsWith("{"))
				{
					object obj = ProviderSetup.LicenseCatalog.GetValue(CacheFeature.SqlDialect);
					ServiceContext context = (obj is ServiceContext) ? ((ServiceContext)obj) : ParsedStatement.GetDefaultContext();
					ParsedStatement parsed = ParsedStatement.ParseWithContext(queryString, context);
					CommandBase command = parsed.GetStatement();
					if (command != null)
					{
						RequestSender sender = null;
						if (obj is ServiceContext)
						{
							sender = RequestSender.ForContext((ServiceContext)obj);
						}
						else if (obj is string)
						{
							sender = RequestSender.ForDialect((string)obj);
						}
						else
						{
							sender = RequestSender.Default();
							MessageFormat format = sender.GetFormat();
							string open = ProviderSetup.LicenseCatalog.GetString(CacheFeature.IdentifierQuoteOpen, "\"");
							string close = ProviderSetup.LicenseCatalog.GetString(CacheFeature.IdentifierQuoteClose, "\"");
							format.SetQuoteTemplate(open + "{0}" + close);
							sender.SetFormat(format);
						}
						return sender.Render(command);
					}
				}
				return queryString;
			}
			return queryString;
		}

		/// <summary>
		/// Returns null when the connection has no last error. Otherwise a reader statement is
		/// created for the query, and a missing statement or one whose fetch size has bit 4 set
		/// turns the connection's last error message into a general error.
		/// </summary>
		internal static DiagnosticRecord ValidateQuery(DriverConnection conn, ParsedStatement query)
		{
			if (conn.GetLastError() == null)
			{
				return null;
			}
			StatementBase statement = null;
			if (query != null)
			{
				statement = new ReaderFactory().CreateStatement(conn.GetSession(), query);
			}
			if (statement == null || (statement.GetFetchSize() & 4) > 0)
			{
				return OdbcErrors.GeneralError.WithMessage(conn.GetLastError().Message());
			}
			return null;
		}

		/// <summary>
		/// Creates the converter on the first call with the environment's ANSI codepage and initial
		/// encoding; later calls return the same instance whatever arguments they pass.
		/// </summary>
		private DataConverter GetConverter(int flags1, int flags2, IFormatProvider errorlng)
		{
			if (this.converter == null)
			{
				Encoding encoding = Encoding.GetEncoding(OdbcEnvironment.ansiCodepage);
				Encoding encoding2 = HandleInvoker.GetEncoding(OdbcEnvironment.initialEncoding);
				this.converter = new DataConverter(encoding, encoding2, flags1, flags2, errorlng);
			}
			return this.converter;
		}

		public static string TrialBanner = "N/A-Trial Version";

		/// <summary>
		/// Owning connection, set once in Initialize and also reached through ClearDiagnostics().
		/// </summary>
		private DriverConnection connection;

		/// <summary>
		/// Statement that ran last; ExecuteSingle resets and replaces it, and Cancel cancels it.
		/// </summary>
		private StatementBase statement;

		/// <summary>
		/// Statement prepared by DescribePrepared; ExecuteSingle takes it for the next run and
		/// clears this field, so it serves one execution.
		/// </summary>
		private StatementBase preparedStatement;

		/// <summary>
		/// Current result; null means there is no cursor, which fetch, GetData and BulkOperations
		/// report as an invalid cursor state.
		/// </summary>
		private IRowSet resultSet;

		/// <summary>
		/// Column description made by Prepare and used before execution; cleared by ResetResults.
		/// </summary>
		private PreparedStatement preparedInfo;

		/// <summary>
		/// Result of the last PrepareQuery, possibly replaced by RewriteCall; it survives cursor
		/// close.
		/// </summary>
		private ParsedStatement parsedQuery;

		/// <summary>
		/// Codepage of the last prepared text or of some catalog calls; ResetResults sets it back
		/// to 0.
		/// </summary>
		private int codepage;

		/// <summary>
		/// Set by Cancel and read by FetchRows and PutData; volatile, so every read sees the latest
		/// write.
		/// </summary>
		private volatile bool canceled;

		/// <summary>
		/// Parameter waiting for SQLPutData: -1 for none, a positive parameter number, or -100 - n
		/// for parameter n whose length is not known.
		/// </summary>
		private int dataAtExecParam;

		/// <summary>
		/// Paramset row of the waiting data-at-exec parameter.
		/// </summary>
		private int dataAtExecRow;

		private string cursorName;

		/// <summary>
		/// Application parameter descriptor in use: an explicit one set through attribute 10011, or
		/// the implicit one.
		/// </summary>
		private DescriptorHandle appParamDesc;

		/// <summary>
		/// Implicit descriptor from Initialize, restored when an explicit one is released or
		/// refused.
		/// </summary>
		private DescriptorHandle implicitAppParamDesc;

		/// <summary>
		/// Application row descriptor in use, explicit or implicit.
		/// </summary>
		private DescriptorHandle appRowDesc;

		private DescriptorHandle implicitAppRowDesc;

		private int asyncEnable;

		private int concurrency;

		private int cursorScrollable;

		private int cursorSensitivity;

		/// <summary>
		/// Only ever set to 0, forward-only, for which the fetch calls accept only next-row
		/// fetching.
		/// </summary>
		private int cursorType;

		private int enableAutoIpd;

		private IntPtr fetchBookmarkPtr;

		/// <summary>
		/// Implementation parameter descriptor in use, explicit or implicit.
		/// </summary>
		private DescriptorHandle impParamDesc;

		private DescriptorHandle implicitImpParamDesc;

		/// <summary>
		/// Implementation row descriptor in use; DescribeColumns fills it, and it observes this
		/// handle.
		/// </summary>
		private DescriptorHandle impRowDesc;

		private DescriptorHandle implicitImpRowDesc;

		/// <summary>
		/// Per-column caches for the current result, made lazily by GetColumnCache and dropped when
		/// columns are described.
		/// </summary>
		private ColumnCache[] columnCaches;

		private int keysetSize;

		/// <summary>
		/// Value of attribute 3, passed to the converter and to OdbcParamBinder.
		/// </summary>
		private int maxLength;

		/// <summary>
		/// Value of attribute 1; 0 means no limit on rows per fetch.
		/// </summary>
		private int maxRows;

		/// <summary>
		/// With 1, MatchesName compares names exactly and a wider set goes to Unescape; with 0,
		/// arguments are patterns.
		/// </summary>
		private int metadataId;

		private int noScan;

		private int queryTimeout;

		private int retrieveData;

		private int rowNumber;

		private int simulateCursor;

		private int useBookmarks;

		private int rowsetSize;

		private int odbcVersion;

		/// <summary>
		/// Culture from the Locale attribute, or null.
		/// </summary>
		private IFormatProvider formatProvider;

		/// <summary>
		/// Cursor over the current result, advanced by fetches and positioned by SetPos.
		/// </summary>
		private RowFetcher rowFetcher;

		/// <summary>
		/// Converter shared by GetData and FetchRows, made once by GetConverter.
		/// </summary>
		private DataConverter converter;
	}
}
