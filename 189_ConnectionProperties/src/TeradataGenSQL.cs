using System;
namespace ConnectionProperties {
	// The SYS_PROCEDURES meta-data collection.
	internal sealed class ProceduresSchemaTable : SchemaTableBase {
		public ProceduresSchemaTable() : base("sys_procedures") {} 
				public static readonly int  CatalogNameColumn = 0,  /// The index of the CatalogName column.
					SchemaNameColumn = 1,  /// The index of the SchemaName column.
					ProcedureNameColumn = 2,  /// The index of the ProcedureName column.
					DescriptionColumn = 3,  /// The index of the Description column.
        			ProcedureTypeColumn = 4,  /// The index of the ProcedureType column.
					SpecificNameColumn = 5,  /// The index of the SpecificName column.
					IsEvdeFenProvidedColumn = 6,  /// The index of the IsEvdeFenProvided column.
					StoredProcedureTypeColumn = 7,  /// The index of the StoredProcedureType column.
					IncludeFunctionsColumn = 8;
		/// <summary>
		/// The array size must be one more than the highest column index, or the assignments below
		/// go out of range.
		/// </summary>
		public override void DefineColumns()   { bsi = new ColumnInfo[9];
			bsi[CatalogNameColumn] = k(CatalogNameColumn, "CatalogName", 255);
			bsi[SchemaNameColumn] = k(SchemaNameColumn, "SchemaName", 255);
			bsi[ProcedureNameColumn] = k(ProcedureNameColumn, "ProcedureName", 255);
			bsi[DescriptionColumn] = k(DescriptionColumn, "Description", 512);
			bsi[ProcedureTypeColumn] = k(ProcedureTypeColumn, "ProcedureType", 512);
			bsi[SpecificNameColumn] = k(SpecificNameColumn, "SpecificName", 255);
			bsi[IsEvdeFenProvidedColumn] = y(IsEvdeFenProvidedColumn, "IsEvdeFenProvided"); 
			bsi[StoredProcedureTypeColumn] = k(StoredProcedureTypeColumn, "StoredProcedureType", 255);
			bsi[IncludeFunctionsColumn] = m(IncludeFunctionsColumn, "IncludeFunctions", true);

			//  Initialize the base class.
			base.DefineColumns();
		}

		protected internal override ConfigOption? GetRestrictionDbType()   { return ConfigOption.ch; }

		/// <summary>
		/// The reader must be a ConnectionImpl, otherwise the cast throws before any filter is
		/// read.
		/// </summary>
		public override ElementList<IStringList> ReadRows(ITokenReader reader, NativeCommand command, ParameterCollection restrictions)   { DataConnection connection = (DataConnection) ((ConnectionImpl) reader).IA(); 
			//  Split out the filters we were passed.
			string catalog = p(command, "CatalogName", restrictions), schema = p(command, "SchemaName", restrictions);
			string procedureName = p(command, "ProcedureName", restrictions), procedureType = p(command, "ProcedureType", restrictions), storedProcedureType = p(command, "StoredProcedureType", restrictions);
			bool includeFunctions = StringUtil2.ga(p(command, "IncludeFunctions", restrictions), false);

			//  Get the list of procedures.
			ReaderOptions procedureOptions = new ReaderOptions();
			procedureOptions.y = connection.GetBoolOptionOrDefault(ConfigOption.R, true);
			procedureOptions.n = false;
			procedureOptions.h = true;
			procedureOptions.e = ProviderSettings.Properties.w(ConfigOption.aQ, true);

			ProcedureInfo[] procedures = null;
			// An exception that o() absorbs leaves procedures null, which ends in an empty result.
			try { procedures = connection.GetProcedures(catalog, schema, procedureName, procedureOptions); }
			catch (System.Exception ex) { if (!o(reader, ex)) throw; }
			if (includeFunctions) {
				FunctionQueryOptions functionOptions = new FunctionQueryOptions();
				functionOptions.p = connection.GetBoolOptionOrDefault(ConfigOption.R, true);
				functionOptions.O = false;		// Don't return procedure parameter funcs.
				functionOptions.Y = true;
				functionOptions.t = ProviderSettings.Properties.w(ConfigOption.aQ, true);

				// Get the list of functions, if we were asked for them.
				ProcedureInfo[] functions = null;
				try { functions = connection.GetFunctions(catalog, schema, procedureName, functionOptions); }
				catch (System.Exception ex) { if (!o(reader, ex)) throw; }
				RowReader merged = new RowReader();
				// Only non-empty arrays go into the merge. If both are empty or null, procedures
				// keeps whatever GetProcedures returned, which may be null.
				if (procedures != null && procedures.Length > 0)
					merged.S(procedures);
				if (functions != null && functions.Length > 0)
					merged.S(functions);
				// When functions were found, procedures is replaced by the merged result even if
				// GetProcedures failed and left it null.
				if (!merged.Q()) {
					((ComparerBase<ProcedureInfo>) merged).G();
					procedures = merged.G();
				}
			}
		// A null result, whether from an absorbed exception or from the driver, gives an empty
		// list.
		if (procedures == null) return new ElementList<IStringList>();
			ElementList<IStringList> results = new ElementList<IStringList>();
			ColumnBinding[] bindings = r(reader);
			ColumnInfo[] columns = G(bsi, bindings);		
			ParameterSet layout = p(columns);

			// For each procedure...
			for (int index = 0; index < procedures.Length; index++) {
				ProcedureInfo procedure = procedures[index]; 
				ColumnTypeMappings row = new ColumnTypeMappings(columns.Length);
				row.p(columns.Length);
				// Process the wildcard check.
				if (procedureType != null && ! StringUtil2.gM(procedureType, procedure.F())) continue;
				if (!(storedProcedureType == null || StringUtil2.gM(storedProcedureType, procedure.bM("StoredProcedureType")))) continue;

				//  Fill the rows with procedure data
				row.j(CatalogNameColumn, procedure.N());
				row.j(SchemaNameColumn, procedure.Q());
				row.j(ProcedureNameColumn, procedure.m());
				row.j(DescriptionColumn, procedure.e());
				row.j(ProcedureTypeColumn, procedure.F());
				// SpecificName falls back to the procedure name, so this cell is only null when
				// both are null.
				string specificName = procedure.D(); if (specificName == null) specificName = procedure.m();
				row.j(SpecificNameColumn, specificName);

				// Must be true or false, not null
				bool provided = StringUtil2.ga(procedure.bM("IsEvdeFenProvided"), false);
				// The cell is always "true" or "false". A missing or unreadable value counts as
				// false.
				row.j(IsEvdeFenProvidedColumn, provided ? "true" : "false");
				row.j(StoredProcedureTypeColumn, procedure.bM("StoredProcedureType"));
				//  Store any stuff we don't understand as keyed columns.
				this.e(bindings, row, procedure);
				//  And send back the results.
				IStringList entry = new RowEntry(new RowCursor("", new RowData(false, layout, row, null)), true);
				results.Add(entry);
			}
			return results;
		}
	}   //  End of class SysProcedures


	//  ************************************************************************
	//  The SYS_FUNCTIONS meta-data collection.
	internal sealed class FunctionsSchemaTable : SchemaTableBase {
		public FunctionsSchemaTable() : base("sys_functions") {} 

		public static readonly int  CatalogNameColumn = 0,  /// The index of the CatalogName column.
			SchemaNameColumn = 1,  /// The index of the SchemaName column.
			FunctionNameColumn = 2,  /// The index of the FunctionName column.
			DescriptionColumn = 3,  /// The index of the Description column.
			FunctionTypeColumn = 4,  /// The index of the FunctionType column.
			SpecificNameColumn = 5;	/// The index of the SpecificName column.


		public override void DefineColumns()   { bsi = new ColumnInfo[6];
			bsi[CatalogNameColumn] = k(CatalogNameColumn, "CatalogName", 255);
			bsi[SchemaNameColumn] = k(SchemaNameColumn, "SchemaName", 255);
			bsi[FunctionNameColumn] = k(FunctionNameColumn, "FunctionName", 255);
			bsi[DescriptionColumn] = k(DescriptionColumn, "Description", 512);
			bsi[FunctionTypeColumn] = this.H(FunctionTypeColumn, "FunctionType");
			bsi[SpecificNameColumn] = k(SpecificNameColumn, "SpecificName", 255);
	
			//  Initialize the base class.
			base.DefineColumns();
		}

		protected internal override ConfigOption? GetRestrictionDbType()   { return ConfigOption.ch; }


		public override ElementList<IStringList> ReadRows(ITokenReader reader, NativeCommand command, ParameterCollection restrictions)   { DataConnection connection = (DataConnection) ((ConnectionImpl) reader).IA(); 
			//  Split out the filters we were passed.
			string catalog = p(command, "CatalogName", restrictions), schema = p(command, "SchemaName", restrictions), functionName = p(command, "FunctionName", restrictions);

			//  Get the list of functions.
			FunctionQueryOptions options = new FunctionQueryOptions();
			options.p = connection.GetBoolOptionOrDefault(ConfigOption.R, true);
			options.O = false;		// Don't return procedure parameter funcs.
			options.Y = true;
			options.t = ProviderSettings.Properties.w(ConfigOption.aQ, true);

			//  Call the driver to obtain the information for us.
			ProcedureInfo[] functions = null;
			try { functions = connection.GetFunctions(catalog, schema, functionName, options); }
			catch (System.Exception ex) { if (!o(reader, ex)) throw; }
		if (functions == null) return new ElementList<IStringList>();		// Not supported.
			ElementList<IStringList> results = new ElementList<IStringList>();
			ColumnBinding[] bindings = r(reader);
			ColumnInfo[] columns = G(bsi, bindings);		
			ParameterSet layout = p(columns);

			//  For each procedure...
			for (int index = 0; index < functions.Length; index++) {
				ProcedureInfo function = functions[index]; 
				ColumnTypeMappings row = new ColumnTypeMappings(columns.Length);
				row.p(columns.Length);
				row.j(CatalogNameColumn, function.N());
				row.j(SchemaNameColumn, function.Q());
				row.j(FunctionNameColumn, function.m());
				row.j(DescriptionColumn, function.e());
				row.j(FunctionTypeColumn, "1");		// Always F_RETURN_SCALAR, we don't support all those fancy new ODBC 3.8 TVF things yet.
				row.j(SpecificNameColumn, function.D());
				this.e(bindings, row, function);
				IStringList entry = new RowEntry(new RowCursor("", new RowData(false, layout, row, null)), true);
				results.Add(entry);
			} 
			return results;
		}
	}   //  End of class SysFunctions


	//  ************************************************************************
	//  The SYS_TABLECOLUMNS meta-data collection.
	internal sealed class ColumnsSchemaTable : SchemaTableBase {
		public ColumnsSchemaTable() : base("sys_tablecolumns") {} 
		public static readonly int  CatalogNameColumn = 0,  /// The index of the CatalogName column.
			SchemaNameColumn = 1,  /// The index of the SchemaName column.
			TableNameColumn = 2,  /// The index of the TableName column.
			ColumnNameColumn = 3,  /// The index of the ColumnName column.
			DataTypeColumn = 4,  /// The index of the DataType column.
			DataTypeNameColumn = 5,  /// The index of the DataTypeName column.
			LengthColumn = 6,  /// The index of the Length column.
			DisplaySizeColumn = 7,  /// The index of the DisplaySize column.
			NumericScaleColumn = 8,  /// The index of the NumericScale column.
			IsNullableColumn = 9,  /// The index of the IsNullable column.
			DescriptionColumn = 10,  /// The index of the Description column.
			OrdinalColumn = 11,  /// The index of the Ordinal column.
			IsAutoIncrementColumn = 12,  /// The index of the IsAutoIncrement column.
			IsGeneratedColumnColumn = 13,  /// The index of the IsGeneratedColumn column.
			IsReadOnlyColumn = 14,  /// The index of the IsReadOnly column.
			IsKeyColumn = 15,  /// The index of the IsKey column.
			NumericPrecisionColumn = 16,  /// The index of the NumericPrecision column.
			IsHiddenColumn = 17,  /// The index of the IsHidden column.
			IsArrayColumn = 18,  /// The index of the IsArray column.
			IsPseudoColumnColumn = 19,  /// The index of the IsPseudoColumn column.
			ColumnDefaultColumn = 20,  /// The index of the ColumnDefault column.
			IsOdbcTypeCodeColumn = 21;	// The index of the IsOdbcTypeCode column.

		public override void DefineColumns()   { bsi = new ColumnInfo[22];
			bsi[CatalogNameColumn] = k(CatalogNameColumn, "CatalogName", 255);
			bsi[SchemaNameColumn] = k(SchemaNameColumn, "SchemaName", 255);
			bsi[TableNameColumn] = k(TableNameColumn, "TableName", 512);
			bsi[ColumnNameColumn] = k(ColumnNameColumn, "ColumnName", 512);
			bsi[DataTypeColumn] = this.H(DataTypeColumn, "DataType");
			bsi[DataTypeNameColumn] = k(DataTypeNameColumn, "DataTypeName", 32);
			bsi[LengthColumn] = this.H(LengthColumn, "Length");
			bsi[DisplaySizeColumn] = this.H(DisplaySizeColumn, "DisplaySize");
			bsi[NumericScaleColumn] = this.H(NumericScaleColumn, "NumericScale");
			bsi[IsNullableColumn] = y(IsNullableColumn, "IsNullable");
			bsi[DescriptionColumn] = k(DescriptionColumn, "Description", 1024);
			bsi[OrdinalColumn] = this.H(OrdinalColumn, "Ordinal");
			bsi[IsAutoIncrementColumn] = y(IsAutoIncrementColumn, "IsAutoIncrement");
			bsi[IsGeneratedColumnColumn] = y(IsGeneratedColumnColumn, "IsGeneratedColumn");
			bsi[IsReadOnlyColumn] = y(IsReadOnlyColumn, "IsReadOnly");
			bsi[IsKeyColumn] = y(IsKeyColumn, "IsKey");
			bsi[NumericPrecisionColumn] = this.H(NumericPrecisionColumn, "NumericPrecision");
			bsi[IsHiddenColumn] = y(IsHiddenColumn, "IsHidden");
			bsi[IsArrayColumn] = y(IsArrayColumn, "IsArray");
			bsi[IsPseudoColumnColumn] = m(IsPseudoColumnColumn, "IsPseudoColumn", true);
			bsi[ColumnDefaultColumn] = k(ColumnDefaultColumn, "ColumnDefault", 1024);
			bsi[IsOdbcTypeCodeColumn] = m(IsOdbcTypeCodeColumn, "IsOdbcTypeCode", true);
			base.DefineColumns();
		}

		protected internal override ConfigOption? GetRestrictionDbType()   { return ConfigOption.cB; }
		
		public override ElementList<IStringList> ReadRows(ITokenReader reader, NativeCommand command, ParameterCollection restrictions)   { DataConnection connection = (DataConnection) ((ConnectionImpl) reader).IA(); 
			//  Split out the filters we were passed.
			bool reportUnknownSizes = connection.GetBoolOptionOrDefault(ConfigOption.E, false);
			// In single-table mode each name restriction becomes a one-element array. Otherwise
			// t() may yield several values, and w() combines them into the per-table triples
			// queried below.
			bool singleTable = ConfigReader.u(connection, "Columns");
			// catalogs, schemas and tables always hold at least one element in single-table mode,
			// even when the restriction was absent.
			string[] catalogs = singleTable ? new string[] { p(command, "CatalogName", restrictions) } : t(command, "CatalogName", restrictions);
			string[] schemas = singleTable ? new string[] { p(command, "SchemaName", restrictions) } : t(command, "SchemaName", restrictions);
			string[] tables = singleTable ? new string[] { p(command, "TableName", restrictions) } : t(command, "TableName", restrictions);

			string columnName = p(command, "ColumnName", restrictions);
			bool pseudoOnly = StringUtil2.ga(p(command, "IsPseudoColumn", restrictions), false);
			bool keysOnly = StringUtil2.ga(p(command, "IsKey", restrictions), false);
			bool odbcTypeCodes = StringUtil2.ga(p(command, "IsOdbcTypeCode", restrictions), false);

			//  Call the driver to obtain the information for us.
			QueryOptions options = new QueryOptions();
			options.w = true;
			options.T = false;	// We'll handle the PseudoColumns on our own, if need be.
			options.m = true;
			options.d = true;
			if (connection.JZ("ShowAPICallColumn", false))
				options.f = true;

			bool naturalOrdinal = connection.JZ("NaturalColumnOrdinal", true);

			ColumnMetadataSet driverColumns = new ColumnMetadataSet();
			//  Call the DBMS driver once per table.
			ElementList<string[]> tableNames = w(catalogs, schemas, tables);
			// A failure for one table is rethrown unless o() absorbs it. An absorbed failure skips
			// that table and the loop goes on with the rest.
			for (int index = 0; index < tableNames.fs(); index++) {
				string[] tableName = tableNames.Kf(index); 
				try { driverColumns.S(connection.QueryColumns(tableName[0], tableName[1], tableName[2], columnName, options)); }
				catch (Exception ex) { if (!this.o(reader, ex)) throw; }
			}
			// No columns from any table yields an empty list, not an error.
			if (driverColumns.w() == 0) return new ElementList<IStringList>();		// Not supported.
			PseudoColumnSet pseudoColumns = connection.GetPseudoColumns();

			ConnectionProperties2<string, int> ordinals = null;
			if (!naturalOrdinal) ordinals = new ConnectionProperties2<string, int>();

			ElementList<IStringList> results = new ElementList<IStringList>();
			ColumnBinding[] bindings = r(reader);
			ColumnInfo[] columns = G(bsi, bindings);		
			ParameterSet layout = p(columns);

			//  We don't have set columns here.
			//  Now, we have all the driver results and all the optional columns.  Combine them.
			MetadataReader schemaProvider = connection.GetSchemaProvider();
			for (int index = 0; index < driverColumns.w(); index++) {
				ColumnInfo column = driverColumns.i(index); 
				string table = column.m(), name = column.l();
				bool isPseudo = StringUtil2.ga(column.bM("IsPseudoColumn"), false);

				// Filter pseudocolumns (if we want)
				if (pseudoOnly) { if (! isPseudo) continue; }
				else { if (isPseudo && !pseudoColumns.G(table, name)) continue; }

				// Process any other filters that couldn't be handled earlier.
				bool isKey = column.Uv() || !StringUtil2.Ak(column.Um());
				if (keysOnly && !isKey) continue;

				int dataType = column.p();
				string dataTypeName = TypeHelper.u(column, connection.GetFactory());
				int length = column.t(), scale = column.Ue();
				bool isArray = StringUtil2.ga(column.bM("IsArray"), false);
				string defaultValue = column.bM("DefaultValue");
				//  Fill the rows with column data
				ColumnTypeMappings row = new ColumnTypeMappings(columns.Length);
				row.p(columns.Length);
				row.j(CatalogNameColumn, column.N());
				row.j(SchemaNameColumn, column.k());
				row.j(TableNameColumn, table);
				row.j(ColumnNameColumn, name);
				// With IsOdbcTypeCode requested, the type number goes through V() before it is
				// written. Otherwise the driver's own number is used.
				row.j(DataTypeColumn, ToText(odbcTypeCodes ? V(dataType) : dataType));
				row.j(DataTypeNameColumn, dataTypeName);
				// A negative length leaves Length and DisplaySize unset. Scale and precision below
				// do the same unless the option read into reportUnknownSizes is on, in which case
				// the negative value is written as text.
				if (length > -1) {
					row.j(LengthColumn, ToText(length));
					row.j(DisplaySizeColumn, ToText(schemaProvider.Jb(dataType, length, isKey)));
				}
				if (scale > -1 || reportUnknownSizes) row.j(NumericScaleColumn, ToText(scale));
				row.j(IsNullableColumn, column.UO() ? "true" : "false");
				row.j(DescriptionColumn, column.Ug());
				// Really do we trust the return values of outside providers to be in order?
				int ordinal = 0;
				// When natural ordinals are off, ordinals are counted here per
				// catalog/schema/table key, in the order the driver returned the columns. For
				// example, three columns of table T followed by two of table U get 0,1,2 and 0,1.
				// The count restarts for a table only the first time its key is seen.
				if (naturalOrdinal) ordinal = column.e();
				else {
					//  Do our own bookkeeping.
					string tableKey = KeyFormatter.a(column.N(), column.k(), column.m());
					// ordinals is non-null here because it was created above whenever
					// naturalOrdinal is false.
					if (ordinals.ContainsKey(tableKey))
						ordinal = ordinals.t(tableKey) + 1;
					else
						ordinal = 0;
					ordinals.w(tableKey, ordinal);
				}
				row.j(OrdinalColumn, ToText(ordinal));
				row.j(IsAutoIncrementColumn, column.Uk() ? "true" : "false");
				row.j(IsGeneratedColumnColumn, column.UN() ? "true" : "false");
				row.j(IsReadOnlyColumn, column.Uc() ? "true" : "false");
				row.j(IsKeyColumn, column.Uv() ? "true" : "false");
				// Precision follows the same rule as scale: it is written when non-negative, or
				// always when unknown sizes are reported.
				if (column.w() > -1 || reportUnknownSizes) row.j(NumericPrecisionColumn, ToText(column.w()));
				row.j(IsHiddenColumn, column.UJ() ? "true" : "false");
				row.j(IsArrayColumn, isArray ? "true" : "false");
				row.j(IsPseudoColumnColumn, isPseudo ? "true" : "false");
				// A null default leaves the cell unset instead of writing null.
				if (defaultValue != null) row.j(ColumnDefaultColumn, defaultValue);

				// Post processing...
				//  Merge in any undefined keyed columns we have.
				this.e(bindings, row, column);
				//  And send back the results.
				IStringList entry = new RowEntry(new RowCursor("", new RowData(false, layout, row, null)), true);
				results.Add(entry);
			} 
			return results;
	  }
		/// <summary>
		/// This is the invariant decimal-free text of the integer, for example -1 becomes "-1".
		/// </summary>
		private static string ToText(int value) { string text = "" + value; return text; }
	}   //  End of class SysTableColumns


	//  ************************************************************************
	//  The SYS_KEYCOLUMNS meta-data collection.
	internal sealed class KeyColumnsSchemaTable : SchemaTableBase {
		public KeyColumnsSchemaTable() : base("sys_keycolumns") {} 
		public static readonly int  CatalogNameColumn = 0,  /// The index of the CatalogName column.
			SchemaNameColumn = 1,  /// The index of the SchemaName column.
			TableNameColumn = 2,  /// The index of the TableName column.
			ColumnNameColumn = 3,  /// The index of the ColumnName column.
			IsKeyColumn = 4,  /// The index of the IsKey column.
			IsForeignKeyColumn = 5,  /// The index of the IsForeignKey column.
			PrimaryKeyNameColumn = 6,  /// The index of the PrimaryKeyName column.
			ForeignKeyNameColumn = 7,  /// The index of the ForeignKeyName column.
			ReferencedCatalogNameColumn = 8,  /// The index of the ReferencedCatalogName column.
			ReferencedSchemaNameColumn = 9,  /// The index of the ReferencedSchemaName column.
			ReferencedTableNameColumn = 10,  /// The index of the ReferencedTableName column.
			ReferencedColumnNameColumn = 11;	/// The index of the ReferencedColumnName column.

		public override void DefineColumns()   { bsi = new ColumnInfo[12];
			bsi[CatalogNameColumn] = k(CatalogNameColumn, "CatalogName", 255);
			bsi[SchemaNameColumn] = k(SchemaNameColumn, "SchemaName", 255);
			bsi[TableNameColumn] = k(TableNameColumn, "TableName", 512);
			bsi[ColumnNameColumn] = k(ColumnNameColumn, "ColumnName", 512);
			bsi[IsKeyColumn] = y(IsKeyColumn, "IsKey");
			bsi[IsForeignKeyColumn] = y(IsForeignKeyColumn, "IsForeignKey");
			bsi[PrimaryKeyNameColumn] = k(PrimaryKeyNameColumn, "PrimaryKeyName", 255);
			bsi[ForeignKeyNameColumn] = k(ForeignKeyNameColumn, "ForeignKeyName", 255);
			bsi[ReferencedCatalogNameColumn] = k(ReferencedCatalogNameColumn, "ReferencedCatalogName", 512);
			bsi[ReferencedSchemaNameColumn] = k(ReferencedSchemaNameColumn, "ReferencedSchemaName", 512);
			bsi[ReferencedTableNameColumn] = k(ReferencedTableNameColumn, "ReferencedTableName", 512);
			bsi[ReferencedColumnNameColumn] = k(ReferencedColumnNameColumn, "ReferencedColumnName", 512);
			//  Initialize the base class.
			base.DefineColumns();
		}
		public override ElementList<IStringList> ReadRows(ITokenReader reader, NativeCommand command, ParameterCollection restrictions)   { DataConnection connection = (DataConnection) ((ConnectionImpl) reader).IA(); 
			//  Split out the filters we were passed.
			string catalog = p(command, "CatalogName", restrictions); 
			string schema = p(command, "SchemaName", restrictions);
			string table = p(command, "TableName", restrictions);
			ElementList<IStringList> results = new ElementList<IStringList>();

			// When a non-empty table name is accepted by NameValidator.e, the method returns no
			// rows without calling the driver.
			if (!StringUtil2.Ak(table) && NameValidator.e(table))
				return results;

			SchemaTableBase.ColumnMatch columnMatch = l(command, "ColumnName", restrictions);
			string foreignKeyFilter = p(command, "IsForeignKey", restrictions);
			string keyFilter = p(command, "IsKey", restrictions);
			// Each of IsForeignKey and IsKey, when given on its own, switches the other kind off.
			// With neither given, both kinds are listed. With only IsKey given, a value that
			// cannot be read as a boolean defaults to true. In every other case an unreadable
			// value defaults to false.
			bool includeForeignKeys, includeKeys;  // Default for both missing is the original behavior, both true.
			if (foreignKeyFilter != null && keyFilter != null) {
				includeForeignKeys = StringUtil2.ga(foreignKeyFilter, false);
				includeKeys   = StringUtil2.ga(keyFilter, false);
			}
			else if (foreignKeyFilter != null && keyFilter == null) {
				includeForeignKeys = StringUtil2.ga(foreignKeyFilter, false);
				includeKeys = false;
			}
			else if (foreignKeyFilter == null && keyFilter != null) {
				includeForeignKeys = false;
				includeKeys = StringUtil2.ga(keyFilter, true);
			}
			else {
				includeForeignKeys = true;
				includeKeys = true;
			}
			ColumnBinding[] bindings = r(reader);
			ColumnInfo[] columns = G(bsi, bindings);		
			ParameterSet layout = p(columns);

			//  You're supposed to provide a PriKey.
			if (includeKeys) {
				//  Call the driver to obtain the information for us.
				KeyRequest request = new KeyRequest();
				request.I = true;
				request.c = false;
				request.O = true;
				request.t = true;	// Our drivers are case sensitive, so 'true' here is good.
				//  If it's not supported, it'll fail and we'll move on.
				try {
					// Key rows are added before foreign-key rows, so primary keys always come
					// first in the result.
					PrimaryKeyInfo[] keys = connection.GetPrimaryKeys(catalog, schema, table, request);
					if (keys != null) {
						for (int index = 0; index < keys.Length; index++) {
							PrimaryKeyInfo key = keys[index]; 
							// An exact column name takes precedence, and the pattern in G is used
							// only when J is null. With neither set, every key passes.
							if (columnMatch.J != null) {
								if (!StringUtil2.Qo(columnMatch.J, key.m())) continue;
							}
							else if (columnMatch.G != null && !StringUtil2.gM(columnMatch.G, key.m())) continue;

							ColumnTypeMappings row = new ColumnTypeMappings(columns.Length);
							row.p(columns.Length);
							row.j(CatalogNameColumn, key.V());
							row.j(SchemaNameColumn, key.e());
							row.j(TableNameColumn, key.B());
							row.j(ColumnNameColumn, key.m());
							row.j(IsKeyColumn, "true");
							row.j(IsForeignKeyColumn, "false");
							//  These don't apply for a primary key.
							row.j(PrimaryKeyNameColumn, key.t());
							row.j(ForeignKeyNameColumn, null);
							row.j(ReferencedCatalogNameColumn, null);
							row.j(ReferencedSchemaNameColumn, null);
							row.j(ReferencedTableNameColumn, null);
							row.j(ReferencedColumnNameColumn, null);
							//  Store any stuff we don't understand as keyed columns.
							this.e(bindings, row, key);
							//  And send back the results.
							IStringList entry = new RowEntry(new RowCursor("", new RowData(false, layout, row, null)), true);
							results.Add(entry);
						} 
					}
				}
				catch (System.Exception ex) { if (!o(reader, ex)) throw; }
			}
			//  They also want to know about import keys.
			if (includeForeignKeys) {
				try {
					ForeignKeyInfo[] foreignKeys = connection.GetForeignKeys(catalog, schema, table, 1);
					// The null check sits in the loop condition, so a null array adds nothing.
					for (int index = 0; foreignKeys != null && index < foreignKeys.Length; index++) {
						ForeignKeyInfo foreignKey = foreignKeys[index]; 
						if (columnMatch.J != null) {
							if (!StringUtil2.Qo(columnMatch.J, foreignKey.S())) continue;
						}
						else if (columnMatch.G != null && !StringUtil2.gM(columnMatch.G, foreignKey.S())) continue;
						ColumnTypeMappings row = new ColumnTypeMappings(columns.Length);
						row.p(columns.Length);
						row.j(CatalogNameColumn, foreignKey.C());
						row.j(SchemaNameColumn, foreignKey.Q());
						row.j(TableNameColumn, foreignKey.o());
						row.j(ColumnNameColumn, foreignKey.S());
						row.j(IsKeyColumn, "false");
						row.j(IsForeignKeyColumn, "true");
						row.j(PrimaryKeyNameColumn, foreignKey.F());
						row.j(ForeignKeyNameColumn, foreignKey.D());

						// A null referenced catalog or schema is replaced with the value from the
						// connection, so these cells are filled even when the driver leaves them
						// out.
						string referencedCatalog = foreignKey.r(); row.j(ReferencedCatalogNameColumn, referencedCatalog != null ? referencedCatalog : connection.qZ());
						string referencedSchema = foreignKey.p(); row.j(ReferencedSchemaNameColumn, referencedSchema != null ? referencedSchema : connection.MO());
						row.j(ReferencedTableNameColumn, foreignKey.V());
						row.j(ReferencedColumnNameColumn, foreignKey.B());

						this.e(bindings, row, foreignKey);
						IStringList entry = new RowEntry(new RowCursor("", new RowData(false, layout, row, null)), true);
						results.Add(entry);
					} 
				}
				catch (System.Exception ex) { if (!o(reader, ex)) throw; }
			}
			return results;
		}
	}   //  End of class SysKeyColumns


	//  ************************************************************************
	//  The SYS_PRIMARYKEYS meta-data collection.
	internal sealed class PrimaryKeysSchemaTable : SchemaTableBase {
		public PrimaryKeysSchemaTable() : base("sys_primarykeys") {} 

		public static readonly int  CatalogNameColumn = 0,  /// The index of the CatalogName column.
			SchemaNameColumn = 1,  /// The index of the SchemaName column.
			TableNameColumn = 2,  /// The index of the TableName column.
			ColumnNameColumn = 3,  /// The index of the ColumnName column.
			KeySeqColumn = 4,  /// The index of the KeySeq column.
			KeyNameColumn = 5;	/// The index of the KeyName column.

		public override void DefineColumns()   { bsi = new ColumnInfo[6];
			bsi[CatalogNameColumn] = k(CatalogNameColumn, "CatalogName", 255);
			bsi[SchemaNameColumn] = k(SchemaNameColumn, "SchemaName", 255);
			bsi[TableNameColumn] = k(TableNameColumn, "TableName", 512);
			bsi[ColumnNameColumn] = k(ColumnNameColumn, "ColumnName", 512);
			bsi[KeySeqColumn] = this.r(KeySeqColumn, "KeySeq");
			bsi[KeyNameColumn] = k(KeyNameColumn, "KeyName", 255);

			//  Initialize the base class.
			base.DefineColumns();
		}


		public override ElementList<IStringList> ReadRows(ITokenReader reader, NativeCommand command, ParameterCollection restrictions)   { DataConnection connection = (DataConnection) ((ConnectionImpl) reader).IA(); 
			//  Split out the filters we were passed.
			string catalog = p(command, "CatalogName", restrictions), schema = p(command, "SchemaName", restrictions), table = p(command, "TableName", restrictions);
			SchemaTableBase.ColumnMatch columnMatch = l(command, "ColumnName", restrictions);

			//  Call the driver to obtain the information for us.
			KeyRequest request = new KeyRequest();
			request.t = true;	// Our drivers are case sensitive, so 'true' here is good.
			PrimaryKeyInfo[] keys = null;
			try { keys = connection.GetPrimaryKeys(catalog, schema, table, request); }
			catch (System.Exception ex) { if (!o(reader, ex)) throw; }
		if (keys == null) return new ElementList<IStringList>();		// Not supported by the driver.
			ElementList<IStringList> results = new ElementList<IStringList>();
			ColumnBinding[] bindings = r(reader);
			ColumnInfo[] columns = G(bsi, bindings);		
			ParameterSet layout = p(columns);

			for (int index = 0; index < keys.Length; index++) {
				PrimaryKeyInfo key = keys[index]; 
				if (columnMatch.J != null) {
					if (!StringUtil2.Qo(columnMatch.J, key.m())) continue;
				}
				else if (columnMatch.G != null && !StringUtil2.gM(columnMatch.G, key.m())) continue;
				ColumnTypeMappings row = new ColumnTypeMappings(columns.Length);
				row.p(columns.Length);
				row.j(CatalogNameColumn, key.V());
				row.j(SchemaNameColumn, key.e());
				row.j(TableNameColumn, key.B());
				row.j(ColumnNameColumn, key.m());
				// KeySeq is written as the decimal text of the number the key supplies.
				row.j(KeySeqColumn, "" + key.p());
				row.j(KeyNameColumn, key.t());
				//  Store any stuff we don't understand as keyed columns.
				this.e(bindings, row, key);
				//  And send back the results.
				IStringList entry = new RowEntry(new RowCursor("", new RowData(false, layout, row, null)), true);
				results.Add(entry);
			} 
			return results;
		}
	}   //  End of class SysPrimaryKeys


	//  ************************************************************************
	//  The SYS_FOREIGNKEYS meta-data collection.
	internal sealed class ForeignKeysSchemaTable : SchemaTableBase {
		public ForeignKeysSchemaTable() : base("sys_foreignkeys") {} 
		public static readonly int  CatalogNameColumn = 0,  /// The index of the CatalogName column.
			SchemaNameColumn = 1,  /// The index of the SchemaName column.
			TableNameColumn = 2,  /// The index of the TableName column.
			ColumnNameColumn = 3,  /// The index of the ColumnName column.
			PrimaryKeyNameColumn = 4,  /// The index of the PrimaryKeyName column.
			ForeignKeyNameColumn = 5,  /// The index of the ForeignKeyName column.
			ReferencedCatalogNameColumn = 6,  /// The index of the ReferencedCatalogName column.
			ReferencedSchemaNameColumn = 7,  /// The index of the ReferencedSchemaName column.
			ReferencedTableNameColumn = 8,  /// The index of the ReferencedTableName column.
			ReferencedColumnNameColumn = 9,  /// The index of the ReferencedColumnName column.
			ForeignKeyTypeColumn = 10,  /// The index of the ForeignKeyType column.
			KeySeqColumn = 11,  /// The index of the KeySeq column.
			UpdateRuleColumn = 12,  /// The index of the UpdateRule column.
			DeleteRuleColumn = 13;	/// The index of the DeleteRule column.

		public override void DefineColumns()   { bsi = new ColumnInfo[14];
			bsi[CatalogNameColumn] = k(CatalogNameColumn, "CatalogName", 255);
			bsi[SchemaNameColumn] = k(SchemaNameColumn, "SchemaName", 255);
			bsi[TableNameColumn] = k(TableNameColumn, "TableName", 512);
			bsi[ColumnNameColumn] = k(ColumnNameColumn, "ColumnName", 512);
			bsi[PrimaryKeyNameColumn] = k(PrimaryKeyNameColumn, "PrimaryKeyName", 255);
			bsi[ForeignKeyNameColumn] = k(ForeignKeyNameColumn, "ForeignKeyName", 255);
			bsi[ReferencedCatalogNameColumn] = k(ReferencedCatalogNameColumn, "ReferencedCatalogName", 512);
			bsi[ReferencedSchemaNameColumn] = k(ReferencedSchemaNameColumn, "ReferencedSchemaName", 512);
			bsi[ReferencedTableNameColumn] = k(ReferencedTableNameColumn, "ReferencedTableName", 512);
			bsi[ReferencedColumnNameColumn] = k(ReferencedColumnNameColumn, "ReferencedColumnName", 512);
			bsi[ForeignKeyTypeColumn] = k(ForeignKeyTypeColumn, "ForeignKeyType", 20);
			bsi[KeySeqColumn] = this.r(KeySeqColumn, "KeySeq");
			bsi[UpdateRuleColumn] = this.r(UpdateRuleColumn, "UpdateRule");
			bsi[DeleteRuleColumn] = this.r(DeleteRuleColumn, "DeleteRule");

			//  Initialize the base class.
			base.DefineColumns();
		}

		public override ElementList<IStringList> ReadRows(ITokenReader reader, NativeCommand command, ParameterCollection restrictions)   { DataConnection connection = (DataConnection) ((ConnectionImpl) reader).IA(); 
			//  Split out the filters we were passed.
			SchemaTableBase.ColumnMatch catalogMatch, schemaMatch, tableMatch;
			int keyKind;
			string keyType = p(command, "ForeignKeyType", restrictions);

			//  Some of our providers don't do well with foreign key type formatting.
			SqlBuilder normalized = new SqlBuilder();
			// The key type is normalised before it is compared. Any value other than the export
			// name, including none, is treated as an import.
			StringUtil2.QQ(keyType, normalized);
			keyType = normalized.ToString();

			//  If they want imports to this table...
			keyKind = 1;
			catalogMatch = l(command, "CatalogName", restrictions);
			schemaMatch = l(command, "SchemaName", restrictions);
			tableMatch = l(command, "TableName", restrictions);
		//  If they want exports FROM another table, then turn it around...
			if (StringUtil2.gM("FOREIGNKEY_TYPE_EXPORT", keyType)) { keyKind = 2; catalogMatch = l(command, "ReferencedCatalogName", restrictions); schemaMatch = l(command, "ReferencedSchemaName", restrictions); tableMatch = l(command, "ReferencedTableName", restrictions); }

			ForeignKeyInfo[] foreignKeys = null;
			// Only the pattern parts (G) go to the driver. Exact names (J) are checked per row
			// below.
			try {foreignKeys = connection.GetForeignKeys(catalogMatch.G, schemaMatch.G, tableMatch.G, keyKind); }
			catch (System.Exception ex) { if (!o(reader, ex)) throw; }

		if (foreignKeys == null) return new ElementList<IStringList>(); 
			ElementList<IStringList> results = new ElementList<IStringList>();
			ColumnBinding[] bindings = r(reader);
			ColumnInfo[] columns = G(bsi, bindings);		
			ParameterSet layout = p(columns);

			for (int index = 0; index < foreignKeys.Length; index++) {
				ForeignKeyInfo foreignKey = foreignKeys[index]; 
				//  Post-process the key filtering.
				if (catalogMatch.J != null) {
					// With an exact catalog filter, a key whose catalog is null is kept rather
					// than dropped. The schema check below does the same for a null schema.
					string keyCatalog = (keyKind == 2) ? foreignKey.r() : foreignKey.C();
					// Some providers don't have a catalog.
					if (keyCatalog != null && !StringUtil2.Qo(catalogMatch.J, keyCatalog)) continue;
				}
				if (schemaMatch.J != null) {
					string keySchema = (keyKind == 2) ? foreignKey.p() : foreignKey.Q();
					if (keySchema != null && !StringUtil2.Qo(schemaMatch.J, keySchema)) continue;
				}
				if (tableMatch.J != null) {
					string keyTable = (keyKind == 2) ? foreignKey.V() : foreignKey.o();
					if (keyTable != null && !StringUtil2.Qo(tableMatch.J, keyTable)) continue;
				}
				ColumnTypeMappings row = new ColumnTypeMappings(columns.Length);
				row.p(columns.Length);
				row.j(CatalogNameColumn, foreignKey.C());
				row.j(SchemaNameColumn, foreignKey.Q());
				row.j(TableNameColumn, foreignKey.o());
				row.j(ColumnNameColumn, foreignKey.S());
				row.j(PrimaryKeyNameColumn, foreignKey.F());
				row.j(ForeignKeyNameColumn, foreignKey.D());
				string referencedCatalog = foreignKey.r(); row.j(ReferencedCatalogNameColumn, referencedCatalog != null ? referencedCatalog : connection.qZ());
				string referencedSchema = foreignKey.p(); row.j(ReferencedSchemaNameColumn, referencedSchema != null ? referencedSchema : connection.MO());
				row.j(ReferencedTableNameColumn, foreignKey.V());
				row.j(ReferencedColumnNameColumn, foreignKey.B());
				// The type cell reflects the kind that was queried, not a value from the driver.
				row.j(ForeignKeyTypeColumn, (keyKind == 2) ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
				row.j(KeySeqColumn, "" + foreignKey.a());
				// When the driver gives no UpdateRule or DeleteRule, the cell is the text "3"
				// rather than null, so these columns are never empty.
				string updateRule = foreignKey.bM("UpdateRule"); row.j(UpdateRuleColumn, updateRule != null ? updateRule : "" + (short)3);
				string deleteRule = foreignKey.bM("DeleteRule"); row.j(DeleteRuleColumn, deleteRule != null ? deleteRule : "" + (short)3);

				//  Store any stuff we don't understand as keyed columns.
				this.e(bindings, row, foreignKey);
				//  And send back the results.
				IStringList entry = new RowEntry(new RowCursor("", new RowData(false, layout, row, null)), true);
				results.Add(entry);
			} 
			return results;
		}
	}   //  End of class SysForeignKeys
}
