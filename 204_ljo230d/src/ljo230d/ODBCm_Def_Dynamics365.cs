/*
 * Builds seven metadata result sets, each a sealed CFB subclass registered under a sys_ name
 * passed to the base constructor: tables, procedures, table columns, key columns, primary keys,
 * foreign keys and procedure parameters. Each class works in two steps. kh sets cct, picks ccu,
 * fills the array O with one entry per fixed column index and then calls base.kh. CX reads filter
 * values from the criteria and settings, asks the oC connection taken from the context for
 * metadata items, and copies each item's fields into a new IIv row at the same fixed indexes. Rows
 * are wrapped as ICl records and returned in a Car<ICF>. A failing connection call is rethrown
 * unless this.N(context, ex) returns true, in which case that call adds no rows.
 */
using System;

namespace ljo230d {
    /// <summary>
    /// kh lays out six fixed slots plus the ccu entries from uNv.TABLE_INFORMATION, and CX builds
    /// one row per item gathered from connection.P.
    /// </summary>
    internal sealed class SysTablesTable : CFB {
        public SysTablesTable() : base("sys_tables") {
        }

        /// <summary>
        /// O is sized cct + ccu.Length, so with cct at 6 the fixed indexes 0 to 5 take the first
        /// six slots and the remaining ccu.Length slots are not assigned here. cct must match the
        /// count of index constants below, or slots go unset or past the fixed range. The
        /// IsUpdateable slot is built with V, while the text slots use o with a number argument.
        /// </summary>
        public override void kh() {
            cct = 6;
            ccu = this.K(uNv.TABLE_INFORMATION);
            base.O = new uNu[cct + ccu.Length];
            base.O[CatalogNameIndex] = this.o(CatalogNameIndex, "CatalogName", 255);
            base.O[SchemaNameIndex] = this.o(SchemaNameIndex, "SchemaName", 255);
            base.O[TableNameIndex] = this.o(TableNameIndex, "TableName", 512);
            base.O[TableTypeIndex] = this.o(TableTypeIndex, "TableType", 512);
            base.O[DescriptionIndex] = this.o(DescriptionIndex, "Description", 512);
            base.O[IsUpdateableIndex] = V(IsUpdateableIndex, "IsUpdateable");
            base.kh();
        }

        /// <summary>
        /// When Hl.KW(connection, "Tables") is true, catalog, schema and table each come from
        /// this.c as one-element arrays; otherwise this.F supplies arrays. this.V turns the three
        /// arrays into a list of string arrays. connection.P runs once per entry, with elements 0,
        /// 1 and 2 as catalog, schema and table. The table types from this.r are shared by every
        /// call. Results from all calls gather in foundTables before any row is built.
        /// </summary>
        public override Car<ICF> CX(PG context, CoN criteria, uCN settings) {
            oC connection = (oC)(((CFx)context).qp());
            bool singleValue = Hl.KW(connection, "Tables");
            string[] catalogs = (!singleValue ? this.F(criteria, "CatalogName", settings) : new string[] {this.c(criteria, "CatalogName", settings)});
            string[] schemas = (!singleValue ? this.F(criteria, "SchemaName", settings) : new string[] {this.c(criteria, "SchemaName", settings)});
            string[] tables = (!singleValue ? this.F(criteria, "TableName", settings) : new string[] {this.c(criteria, "TableName", settings)});
            string[] tableTypes = this.r(criteria, "TableType", settings);
            Ko options = new Ko();
            options.O = connection.Cf(uNv.TableColumns, true);
            options.k = false;
            options.w = true;
            options.s = true;
            options.X = IBI.O.c(uNv.SchemaArrayEncoding, true);
            Cat foundTables = new Cat();
            Car<string[]> combinations = this.V(catalogs, schemas, tables);
            
            for (int index = 0; index < combinations.WM(); index++) {
                string[] names = combinations.lO(index);
                
                // Each combination has its own try, so when N accepts the exception only that
                // combination is lost; tables gathered from earlier combinations stay in
                // foundTables and later combinations still run.
                try {
                    foundTables.i(connection.P(names[0], names[1], names[2], tableTypes, options));
                } catch (System.Exception ex) {
                    if (!this.N(context, ex)) {
                        throw;
                    }
                }
            }
            
            // When nothing was gathered, including the case where every call failed and N accepted
            // each failure, the caller gets an empty Car rather than null.
            if (foundTables.P() == 0) {
                return new Car<ICF>();
            } else {
                Car<ICF> rows = new Car<ICF>();
                
                for (int index = 0; index < foundTables.P(); index++) {
                    uCl table = foundTables.ln(index);
                    IIv row = new IIv(base.O.Length);
                    row.P(base.O.Length);
                    row.e(CatalogNameIndex, table.L());
                    row.e(SchemaNameIndex, table.m());
                    row.e(TableNameIndex, table.N());
                    row.e(TableTypeIndex, table.c());
                    row.e(DescriptionIndex, table.B());
                    // The type is passed both inside the table and as text; GetIsUpdateable reads
                    // it again from the table only when the passed text is one that vE.qq accepts.
                    row.e(IsUpdateableIndex, GetIsUpdateable(table, table.c()));
                    T(row, table);
                    // Every record is built the same way in this file: an empty string as the
                    // first uzx argument, false as the first ICS argument, the shared field p, and
                    // true as the last ICl argument (written here as !false).
                    ICF record = new ICl(new uzx("", new ICS(false, p, row)), !false);
                    rows.Add(record);
                }
                
                return rows;
            }
        }

        /// <summary>
        /// Returns the text "true" or "false" for the IsUpdateable slot. The default handed to
        /// vE.pl is true for any type that vE.pb does not match against "VIEW", and false for one
        /// it does. The table's own "IsUpdateable" value, read through kb, goes to vE.pl with that
        /// default. For example, a type "TABLE" passes true as the default, while a type "VIEW"
        /// passes false.
        /// </summary>
        private static string GetIsUpdateable(uCl table, string tableType) {
            if (vE.qq(tableType)) {
                tableType = table.c();
            }
            
            bool isNotView;
            
            if (!vE.pb("VIEW", tableType)) {
                isNotView = true;
            } else {
                isNotView = false;
            }
            
            bool defaultValue = isNotView;
            string result;
            
            if (vE.pl(table.kb("IsUpdateable"), defaultValue)) {
                result = "true";
            } else {
                result = "false";
            }
            
            return result;
        }

        /// <summary>
        /// Fixed slot positions shared by kh and CX; they run 0 to 5 with no gaps, matching cct =
        /// 6, so any new slot needs a new index here, a larger cct and a matching line in both
        /// methods.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;

        public static readonly int SchemaNameIndex = 1;

        public static readonly int TableNameIndex = 2;

        public static readonly int TableTypeIndex = 3;

        public static readonly int DescriptionIndex = 4;

        public static readonly int IsUpdateableIndex = 5;
    }

    /// <summary>
    /// Lists procedures from a single connection.V call; only the ProcedureType criterion is
    /// applied by this class after the call.
    /// </summary>
    internal sealed class SysProceduresTable : CFB {
        public SysProceduresTable() : base("sys_procedures") {
        }

        /// <summary>
        /// cct is 5 and the extra ccu entries come from uNv.PROCEDURE_INFORMATION. ProcedureType
        /// sits after Description, both in O and in the index constants.
        /// </summary>
        public override void kh() {
            cct = 5;
            ccu = this.K(uNv.PROCEDURE_INFORMATION);
            this.O = new uNu[cct + ccu.Length];
            this.O[CatalogNameIndex] = this.o(CatalogNameIndex, "CatalogName", 255);
            this.O[SchemaNameIndex] = this.o(SchemaNameIndex, "SchemaName", 255);
            this.O[ProcedureNameIndex] = this.o(ProcedureNameIndex, "ProcedureName", 255);
            this.O[DescriptionIndex] = this.o(DescriptionIndex, "Description", 512);
            this.O[ProcedureTypeIndex] = this.o(ProcedureTypeIndex, "ProcedureType", 512);
            base.kh();
        }

        /// <summary>
        /// Unlike the tables list, each filter is one value from this.c and the connection is
        /// queried once. procedureType is not passed to connection.V but is checked against each
        /// returned item.
        /// </summary>
        public override Car<ICF> CX(PG context, CoN criteria, uCN settings) {
            oC connection = (oC)(((CFx)context).qp());
            string catalog = this.c(criteria, "CatalogName", settings);
            string schema = this.c(criteria, "SchemaName", settings);
            string procedureName = this.c(criteria, "ProcedureName", settings);
            string procedureType = this.c(criteria, "ProcedureType", settings);
            KK options = new KK();
            options.r = connection.Cf(uNv.TableColumns, true);
            options.x = false;
            options.I = true;
            options.b = IBI.O.c(uNv.ParameterMap, true);
            uCm[] procedures = null;
            
            // A failure accepted by N leaves procedures at its null start value, so the method
            // returns an empty list exactly as when connection.V itself returns null.
            try {
                procedures = connection.V(catalog, schema, procedureName, options);
            } catch (System.Exception ex) {
                if (!this.N(context, ex)) {
                    throw;
                }
            }
            
            if (procedures == null) {
                return new Car<ICF>();
            } else {
                Car<ICF> rows = new Car<ICF>();
                
                for (int index = 0; index < procedures.Length; index++) {
                    uCm procedure = procedures[index];
                    IIv row = new IIv(this.O.Length);
                    row.P(this.O.Length);
                    // A null procedureType keeps every procedure. Otherwise only items where vE.pb
                    // matches it against procedure.e() are kept, and that same e() value fills the
                    // ProcedureType slot. Rows made for skipped items above are never added.
                    if ((procedureType == null) || vE.pb(procedureType, procedure.e())) {
                        row.e(CatalogNameIndex, procedure.T());
                        row.e(SchemaNameIndex, procedure.c());
                        row.e(ProcedureNameIndex, procedure.a());
                        row.e(DescriptionIndex, procedure.Y());
                        row.e(ProcedureTypeIndex, procedure.e());
                        
                        this.T(row, procedure);
                        
                        ICF record = new ICl(new uzx("", new ICS(false, p, row)), true);
                        rows.Add(record);
                        
                    }
                }
                
                return rows;
            }
        }

        /// <summary>
        /// Slot positions 0 to 4, matching cct = 5; Description is 3 and ProcedureType is 4 in both
        /// kh and CX.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;

        public static readonly int SchemaNameIndex = 1;

        public static readonly int ProcedureNameIndex = 2;

        public static readonly int DescriptionIndex = 3;

        public static readonly int ProcedureTypeIndex = 4;
    }

    /// <summary>
    /// Lists the columns of tables. The rows are filtered for pseudo columns and keys, and the
    /// ordinal is numbered either as reported or by a per-table count.
    /// </summary>
    internal sealed class SysTableColumnsTable : CFB {
        public SysTableColumnsTable() : base("sys_tablecolumns") {
        }

        /// <summary>
        /// cct is 21, one per index constant 0 to 20. The last two slots, IsPseudoColumn and
        /// IsOdbcTypeCode, are built with Y and true. Both names are also read as criteria in CX,
        /// where they steer filtering and type codes.
        /// </summary>
        public override void kh() {
            cct = 21;
            ccu = this.K(uNv.COLUMN_INFORMATION);
            O = new uNu[cct + ccu.Length];
            O[CatalogNameIndex] = this.o(CatalogNameIndex, "CatalogName", 255);
            O[SchemaNameIndex] = this.o(SchemaNameIndex, "SchemaName", 255);
            O[TableNameIndex] = this.o(TableNameIndex, "TableName", 512);
            O[ColumnNameIndex] = this.o(ColumnNameIndex, "ColumnName", 512);
            O[DataTypeIndex] = this.c(DataTypeIndex, "DataType");
            O[DataTypeNameIndex] = this.o(DataTypeNameIndex, "DataTypeName", 32);
            O[LengthIndex] = this.c(LengthIndex, "Length");
            O[DisplaySizeIndex] = this.c(DisplaySizeIndex, "DisplaySize");
            O[NumericScaleIndex] = this.c(NumericScaleIndex, "NumericScale");
            O[IsNullableIndex] = this.V(IsNullableIndex, "IsNullable");
            O[DescriptionIndex] = this.o(DescriptionIndex, "Description", 1024);
            O[OrdinalIndex] = this.c(OrdinalIndex, "Ordinal");
            O[IsAutoIncrementIndex] = this.V(IsAutoIncrementIndex, "IsAutoIncrement");
            O[IsGeneratedColumnIndex] = this.V(IsGeneratedColumnIndex, "IsGeneratedColumn");
            O[IsReadOnlyIndex] = this.V(IsReadOnlyIndex, "IsReadOnly");
            O[IsKeyIndex] = this.V(IsKeyIndex, "IsKey");
            O[NumericPrecisionIndex] = this.c(NumericPrecisionIndex, "NumericPrecision");
            O[IsHiddenIndex] = this.V(IsHiddenIndex, "IsHidden");
            O[IsArrayIndex] = this.V(IsArrayIndex, "IsArray");
            O[IsPseudoColumnIndex] = this.Y(IsPseudoColumnIndex, "IsPseudoColumn", true);
            O[IsOdbcTypeCodeIndex] = this.Y(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
            base.kh();
        }

        /// <summary>
        /// Gathers columns the same way SysTablesTable.CX gathers tables, with one connection.h
        /// call per combination from this.V, each given the single columnName. It then filters and
        /// numbers the columns while building rows. The IsPseudoColumn, IsKey and IsOdbcTypeCode
        /// criteria are each read through vE.pl with false as the default.
        /// </summary>
        public override Car<ICF> CX(PG context, CoN criteria, uCN settings) {
            oC connection = (oC)(((CFx)context).qp());
            // When true, NumericScale and NumericPrecision are written even when negative; see the
            // checks further down.
            bool jsonArrayEncoding = connection.Cf(uNv.SchemaJSONArrayEncoding, false);
            bool singleValue = Hl.KW(connection, "Columns");
            string[] catalogs = (!singleValue ? this.F(criteria, "CatalogName", settings) : new string[] {this.c(criteria, "CatalogName", settings)});
            string[] schemas = (!singleValue ? this.F(criteria, "SchemaName", settings) : new string[] {this.c(criteria, "SchemaName", settings)});
            string[] tables = (!singleValue ? this.F(criteria, "TableName", settings) : new string[] {this.c(criteria, "TableName", settings)});
            string columnName = this.c(criteria, "ColumnName", settings);
            bool onlyPseudoColumns = vE.pl(this.c(criteria, "IsPseudoColumn", settings), false);
            bool onlyKeys = vE.pl(this.c(criteria, "IsKey", settings), false);
            bool odbcTypeCodes = vE.pl(this.c(criteria, "IsOdbcTypeCode", settings), false);
            KH options = new KH();
            options.k = true;
            options.X = false;
            options.b = true;
            options.j = true;
            // options.D is set only when connection.pu returns true for "ShowAPICallColumn" with
            // default false; otherwise it keeps whatever a new KH holds.
            bool hideApiCallColumn = !connection.pu("ShowAPICallColumn", false);
            if (!hideApiCallColumn) {
                options.D = true;
            }
            
            // Chooses between the ordinal from column.s() and a count kept per table in the
            // ordinals map; the default passed is true.
            bool naturalOrdinal = connection.pu("NaturalColumnOrdinal", true);
            WW columns = new WW();
            Car<string[]> combinations = this.V(catalogs, schemas, tables);
            
            for (int index = 0; index < combinations.WM(); index++) {
                string[] names = combinations.lO(index);
                
                try {
                    columns.i(connection.h(names[0], names[1], names[2], columnName, options));
                } catch (System.Exception ex) {
                    if (!this.N(context, ex)) {
                        throw;
                    }
                }
            }
            
            if (columns.P() == 0) {
                return new Car<ICF>();
            } else {
                // visibleColumns and typeInfo are fetched once for the whole loop. The ordinals
                // map exists only when naturalOrdinal is false, and is null on the other path.
                CJr visibleColumns = connection.ee();
                uav<string, int> ordinals = null;
                
                if (!naturalOrdinal) {
                    ordinals = new uav<string, int>();
                }
                
                Car<ICF> rows = new Car<ICF>();
                tr typeInfo = connection.Rt();
                
                for (int index = 0; index < columns.P(); index++) {
                    uNu column = columns.g(index);
                    string tableName = column.L();
                    string name = column.c();
                    bool isPseudoColumn = vE.pl(column.kb("IsPseudoColumn"), false);
                    
                    // With the IsPseudoColumn criterion set, only pseudo columns survive. Without
                    // it, a pseudo column survives only when visibleColumns.T accepts its table
                    // and column names. Ordinary columns always pass this step.
                    if (onlyPseudoColumns) {
                        if (!isPseudoColumn) {
                            continue;
                        }
                    } else if (isPseudoColumn && !visibleColumns.T(tableName, name)) {
                        continue;
                    }
                    
                    // A column counts as a key here if hA() is true or hY() gives text that vE.qq
                    // rejects. This wider test drives the onlyKeys filter and the display size.
                    // The IsKey slot below uses hA() alone, so a column kept by onlyKeys can still
                    // show "false" there.
                    bool isKey = column.hA() || !vE.qq(column.hY());
                    
                    if (onlyKeys && !isKey) {
                        continue;
                    }
                    
                    int dataType = column.r();
                    string dataTypeName = to.o(column, connection.Km());
                    int length = column.V();
                    int scale = column.z();
                    bool isArray = vE.pl(column.kb("IsArray"), false);
                    IIv row = new IIv(this.O.Length);
                    row.P(this.O.Length);
                    row.e(CatalogNameIndex, column.o());
                    row.e(SchemaNameIndex, column.Y());
                    row.e(TableNameIndex, tableName);
                    row.e(ColumnNameIndex, name);
                    // With IsOdbcTypeCode set, the code goes through this.r before becoming text;
                    // otherwise dataType is written unchanged.
                    row.e(DataTypeIndex, Convert.ToString((!odbcTypeCodes ? dataType : this.r(dataType))));
                    row.e(DataTypeNameIndex, dataTypeName);
                    
                    // A negative length leaves both Length and DisplaySize unset. With length 10,
                    // Length is "10" and DisplaySize comes from typeInfo.pA given the type, 10 and
                    // the wider isKey.
                    if (length > -1) {
                        row.e(LengthIndex, Convert.ToString(length));
                        row.e(DisplaySizeIndex, Convert.ToString(typeInfo.pA(dataType, length, isKey)));
                    }
                    
                    // Scale is written when it is at least 0, or always under jsonArrayEncoding.
                    // For example, scale -1 is skipped normally but written as "-1" when
                    // jsonArrayEncoding is true.
                    if ((scale > -1) || jsonArrayEncoding) {
                        row.e(NumericScaleIndex, Convert.ToString(scale));
                    }
                    
                    row.e(IsNullableIndex, column.hj() ? "true" : "false");
                    row.e(DescriptionIndex, column.hG());
                    
                    // On the counting path the key joins catalog, schema and table through CFC.F.
                    // A key seen for the first time gets 0, and a known key gets ordinals.o plus
                    // one; the value is then stored back through K. If o returns what K stored,
                    // table A's columns x then y get 0 and 1, and table B's first column gets 0.
                    // The numbering follows the order in which the h calls returned the columns.
                    int ordinal = 0;
                    
                    if (naturalOrdinal) {
                        ordinal = column.s();
                    } else {
                        string tableKey = CFC.F(column.o(), column.Y(), column.L());
                        
                        if (ordinals.ContainsKey(tableKey)) {
                            ordinal = ordinals.o(tableKey) + 1;
                        } else {
                            ordinal = 0;
                        }
                        
                        ordinals.K(tableKey, ordinal);
                    }
                    
                    row.e(OrdinalIndex, Convert.ToString(ordinal));
                    row.e(IsAutoIncrementIndex, column.ho() ? "true" : "false");
                    row.e(IsGeneratedColumnIndex, column.hh() ? "true" : "false");
                    row.e(IsReadOnlyIndex, column.hq() ? "true" : "false");
                    row.e(IsKeyIndex, column.hA() ? "true" : "false");
                    
                    // Precision follows the same rule as scale: it is written when column.T() is
                    // at least 0, or always under jsonArrayEncoding.
                    if ((column.T() > -1) || jsonArrayEncoding) {
                        row.e(NumericPrecisionIndex, Convert.ToString(column.T()));
                    }
                    
                    row.e(IsHiddenIndex, column.hW() ? "true" : "false");
                    row.e(IsArrayIndex, isArray ? "true" : "false");
                    row.e(IsPseudoColumnIndex, isPseudoColumn ? "true" : "false");
                    T(row, column);
                    ICF record = new ICl(new uzx("", new ICS(false, p, row)), true);
                    rows.Add(record);
                }
                
                return rows;
            }
        }

        private static string ToText(int value) {
            string text = Convert.ToString(value);
            return text;
        }

        /// <summary>
        /// Slot positions 0 to 20 with no gaps, matching cct = 21 in kh.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;

        public static readonly int SchemaNameIndex = 1;

        public static readonly int TableNameIndex = 2;

        public static readonly int ColumnNameIndex = 3;

        public static readonly int DataTypeIndex = 4;

        public static readonly int DataTypeNameIndex = 5;

        public static readonly int LengthIndex = 6;

        public static readonly int DisplaySizeIndex = 7;

        public static readonly int NumericScaleIndex = 8;

        public static readonly int IsNullableIndex = 9;

        public static readonly int DescriptionIndex = 10;

        public static readonly int OrdinalIndex = 11;

        public static readonly int IsAutoIncrementIndex = 12;

        public static readonly int IsGeneratedColumnIndex = 13;

        public static readonly int IsReadOnlyIndex = 14;

        public static readonly int IsKeyIndex = 15;

        public static readonly int NumericPrecisionIndex = 16;

        public static readonly int IsHiddenIndex = 17;

        public static readonly int IsArrayIndex = 18;

        public static readonly int IsPseudoColumnIndex = 19;

        public static readonly int IsOdbcTypeCodeIndex = 20;
    }

    /// <summary>
    /// Returns primary key rows and foreign key rows for one table in a single list, marked apart
    /// by the IsKey and IsForeignKey slots.
    /// </summary>
    internal sealed class SysKeyColumnsTable : CFB {
        public SysKeyColumnsTable() : base("sys_keycolumns") {
        }

        /// <summary>
        /// ccu is an empty Clt array, so O holds exactly the twelve fixed slots.
        /// </summary>
        public override void kh() {
            cct = 12;
            ccu = new Clt[0];
            O = new uNu[cct + ccu.Length];
            O[CatalogNameIndex] = this.o(CatalogNameIndex, "CatalogName", 255);
            O[SchemaNameIndex] = this.o(SchemaNameIndex, "SchemaName", 255);
            O[TableNameIndex] = this.o(TableNameIndex, "TableName", 512);
            O[ColumnNameIndex] = this.o(ColumnNameIndex, "ColumnName", 512);
            O[IsKeyIndex] = this.V(IsKeyIndex, "IsKey");
            O[IsForeignKeyIndex] = this.V(IsForeignKeyIndex, "IsForeignKey");
            O[PrimaryKeyNameIndex] = this.o(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
            O[ForeignKeyNameIndex] = this.o(ForeignKeyNameIndex, "ForeignKeyName", 255);
            O[ReferencedCatalogNameIndex] = this.o(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
            O[ReferencedSchemaNameIndex] = this.o(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
            O[ReferencedTableNameIndex] = this.o(ReferencedTableNameIndex, "ReferencedTableName", 512);
            O[ReferencedColumnNameIndex] = this.o(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
            base.kh();
        }

        /// <summary>
        /// Catalog, schema and table are single values from this.c and go straight to the
        /// connection. Primary key rows are added before foreign key rows.
        /// </summary>
        public override Car<ICF> CX(PG context, CoN criteria, uCN settings) {
            oC connection = (oC)(((CFx)context).qp());
            string catalog = this.c(criteria, "CatalogName", settings);
            string schema = this.c(criteria, "SchemaName", settings);
            string tableName = this.c(criteria, "TableName", settings);
            Car<ICF> rows = new Car<ICF>();
            
            // When tableName is text that vE.qq rejects and CoQ.d accepts, an empty list comes
            // back at once and the connection is never queried.
            if (!vE.qq(tableName) && CoQ.d(tableName)) {
                return rows;
            } else {
                // ColumnName is applied per key after the calls. When columnFilter.O is set it is
                // matched with vE.yq; else when columnFilter.s is set it is matched with vE.pb;
                // when both are null every key passes.
                CFB.nP columnFilter = this.L(criteria, "ColumnName", settings);
                string foreignKeyText = this.c(criteria, "IsForeignKey", settings);
                string keyText = this.c(criteria, "IsKey", settings);
                bool includeForeignKeys;
                bool includeKeys;
                
                // Which parts run depends on which flags were supplied. With both, each is read by
                // vE.pl with default false. With only IsForeignKey, primary keys are dropped. With
                // only IsKey, foreign keys are dropped and IsKey is read with default true. With
                // neither, both parts run. For example, supplying only IsForeignKey returns no
                // primary key rows whatever its value.
                if ((foreignKeyText != null) && (keyText != null)) {
                    includeForeignKeys = vE.pl(foreignKeyText, false);
                    includeKeys = vE.pl(keyText, false);
                } else {
                    if ((foreignKeyText != null) && (keyText == null)) {
                        includeForeignKeys = vE.pl(foreignKeyText, false);
                        includeKeys = false;
                    } else {
                        if ((foreignKeyText == null) && (keyText != null)) {
                            includeForeignKeys = false;
                            includeKeys = vE.pl(keyText, true);
                        } else {
                            includeForeignKeys = true;
                            includeKeys = true;
                        }
                    }
                }

                if (includeKeys) {
                    KB options = new KB();
                    options.d = true;
                    options.n = false;
                    options.W = true;
                    options.o = true;
                    
                    // The two parts have separate try blocks, so after a failure in the primary
                    // key part that N accepts, the foreign key part still runs. Rows added before
                    // a failure inside a loop stay in the list.
                    try {
                        uNW[] primaryKeys = connection.N(catalog, schema, tableName, options);
                        
                        if (primaryKeys != null) {
                            for (int index = 0; index < primaryKeys.Length; index++) {
                                uNW key = primaryKeys[index];
                                
                                if (columnFilter.O != null) {
                                    if (!vE.yq(columnFilter.O, key.a())) {
                                        continue;
                                    }
                                } else if (columnFilter.s != null) {
                                    if (!vE.pb(columnFilter.s, key.a())) {
                                        continue;
                                    }
                                }
                                
                                IIv row = new IIv(this.O.Length);
                                row.P(this.O.Length);
                                row.e(CatalogNameIndex, key.m());
                                row.e(SchemaNameIndex, key.e());
                                row.e(TableNameIndex, key.H());
                                row.e(ColumnNameIndex, key.a());
                                // Primary key rows fix IsKey to "true" and IsForeignKey to
                                // "false", and leave the foreign key name and every referenced
                                // slot null.
                                row.e(IsKeyIndex, "true");
                                row.e(IsForeignKeyIndex, "false");
                                row.e(PrimaryKeyNameIndex, key.w());
                                row.e(ForeignKeyNameIndex, null);
                                row.e(ReferencedCatalogNameIndex, null);
                                row.e(ReferencedSchemaNameIndex, null);
                                row.e(ReferencedTableNameIndex, null);
                                row.e(ReferencedColumnNameIndex, null);
                                T(row, key);
                                ICF record = new ICl(new uzx("", new ICS(false, p, row)), true);
                                rows.Add(record);
                            }
                        }
                    } catch (System.Exception ex) {
                        if (!this.N(context, ex)) {
                            throw;
                        }
                    }
                }
                
                if (includeForeignKeys) {
                    try {
                        // keyType 1 is passed, the same value SysForeignKeysTable.CX uses when
                        // ForeignKeyType is not the export type. The null check is in the loop
                        // condition, so a null array simply adds no rows.
                        uNP[] foreignKeys = connection.F(catalog, schema, tableName, 1);
                        
                        for (int index = 0; (foreignKeys != null) && (index < foreignKeys.Length); index++) {
                            uNP foreignKey = foreignKeys[index];
                            if (columnFilter.O != null) {
                                if (!vE.yq(columnFilter.O, foreignKey.Y())) {
                                    continue;
                                }
                            } else if (columnFilter.s != null) {
                                if (!vE.pb(columnFilter.s, foreignKey.Y())) {
                                    continue;
                                }
                            }
                            IIv row = new IIv(this.O.Length);
                            row.P(this.O.Length);
                            row.e(CatalogNameIndex, foreignKey.Q());
                            row.e(SchemaNameIndex, foreignKey.L());
                            row.e(TableNameIndex, foreignKey.c());
                            row.e(ColumnNameIndex, foreignKey.Y());
                            row.e(IsKeyIndex, "false");
                            row.e(IsForeignKeyIndex, "true");
                            row.e(PrimaryKeyNameIndex, foreignKey.J());
                            row.e(ForeignKeyNameIndex, foreignKey.nd());
                            string referencedCatalog = foreignKey.o();
                            // A null referenced catalog or schema falls back to connection.Eh() or
                            // connection.ES(), so these slots take the connection's value instead
                            // of staying null.
                            row.e(ReferencedCatalogNameIndex, ((referencedCatalog != null) ? referencedCatalog : connection.Eh()));
                            string referencedSchema = foreignKey.T();
                            row.e(ReferencedSchemaNameIndex, ((referencedSchema != null) ? referencedSchema : connection.ES()));
                            row.e(ReferencedTableNameIndex, foreignKey.U());
                            row.e(ReferencedColumnNameIndex, foreignKey.B());
                            T(row, foreignKey);
                            ICF record = new ICl(new uzx("", new ICS(false, p, row)), true);
                            rows.Add(record);
                        }
                    } catch (System.Exception ex) {
                        if (!this.N(context, ex)) {
                            throw;
                        }
                    }
                }

                return rows;
            }
        }

        /// <summary>
        /// Slot positions 0 to 11, matching cct = 12 and the empty ccu.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;

        public static readonly int SchemaNameIndex = 1;

        public static readonly int TableNameIndex = 2;

        public static readonly int ColumnNameIndex = 3;

        public static readonly int IsKeyIndex = 4;

        public static readonly int IsForeignKeyIndex = 5;

        public static readonly int PrimaryKeyNameIndex = 6;

        public static readonly int ForeignKeyNameIndex = 7;

        public static readonly int ReferencedCatalogNameIndex = 8;

        public static readonly int ReferencedSchemaNameIndex = 9;

        public static readonly int ReferencedTableNameIndex = 10;

        public static readonly int ReferencedColumnNameIndex = 11;
    }

    /// <summary>
    /// Lists primary key columns of one table with their KeySeq and key name.
    /// </summary>
    internal sealed class SysPrimaryKeysTable : CFB {
        public SysPrimaryKeysTable() : base("sys_primarykeys") {
        }

        public override void kh() {
            cct = 6;
            ccu = new Clt[0];
            O = new uNu[cct + ccu.Length];
            O[CatalogNameIndex] = this.o(CatalogNameIndex, "CatalogName", 255);
            O[SchemaNameIndex] = this.o(SchemaNameIndex, "SchemaName", 255);
            O[TableNameIndex] = this.o(TableNameIndex, "TableName", 512);
            O[ColumnNameIndex] = this.o(ColumnNameIndex, "ColumnName", 512);
            O[KeySeqIndex] = this.a(KeySeqIndex, "KeySeq");
            O[KeyNameIndex] = this.o(KeyNameIndex, "KeyName", 255);
            base.kh();
        }

        /// <summary>
        /// Calls connection.N once with a fresh KB where only o is set to true, unlike
        /// SysKeyColumnsTable, which also sets d, n and W. ColumnName is checked afterward by the
        /// same O-then-s rule used for key columns.
        /// </summary>
        public override Car<ICF> CX(PG context, CoN criteria, uCN settings) {
            oC connection = (oC)(((CFx)context).qp());
            string catalog = this.c(criteria, "CatalogName", settings);
            string schema = this.c(criteria, "SchemaName", settings);
            string tableName = this.c(criteria, "TableName", settings);
            CFB.nP columnFilter = this.L(criteria, "ColumnName", settings);
            uNW[] keys = null;
            
            try {
                KB options = new KB();
                options.o = true;
                keys = connection.N(catalog, schema, tableName, options);
            } catch (System.Exception ex) {
                if (!this.N(context, ex)) {
                    throw;
                }
            }
            
            // A null from connection.N, or a failure N accepted, gives an empty list.
            if (keys == null) {
                return new Car<ICF>();
            } else {
                Car<ICF> rows = new Car<ICF>();

                for (int index = 0; index < keys.Length; index++) {
                    uNW key = keys[index];
                    if (columnFilter.O != null) {
                        if (!vE.yq(columnFilter.O, key.a())) {
                            continue;
                        }
                    } else if (columnFilter.s != null) {
                        if (!vE.pb(columnFilter.s, key.a())) {
                            continue;
                        }
                    }
                    IIv row = new IIv(this.O.Length);
                    row.P(this.O.Length);
                    row.e(CatalogNameIndex, key.m());
                    row.e(SchemaNameIndex, key.e());
                    row.e(TableNameIndex, key.H());
                    row.e(ColumnNameIndex, key.a());
                    // KeySeq is key.s() as text. Its slot was built with a in kh, as are the
                    // KeySeq, UpdateRule and DeleteRule slots of the foreign keys table.
                    row.e(KeySeqIndex, Convert.ToString(key.s()));
                    row.e(KeyNameIndex, key.w());
                    T(row, key);
                    ICF record = new ICl(new uzx("", new ICS(false, p, row)), true);
                    rows.Add(record);
                }
                
                return rows;
            }
        }

        /// <summary>
        /// Slot positions 0 to 5, matching cct = 6.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;

        public static readonly int SchemaNameIndex = 1;

        public static readonly int TableNameIndex = 2;

        public static readonly int ColumnNameIndex = 3;

        public static readonly int KeySeqIndex = 4;

        public static readonly int KeyNameIndex = 5;
    }

    /// <summary>
    /// Lists foreign keys of one table, either by the table's own names or by the referenced side,
    /// chosen by the ForeignKeyType criterion.
    /// </summary>
    internal sealed class SysForeignKeysTable : CFB {
        public SysForeignKeysTable() : base("sys_foreignkeys") {
        }

        public override void kh() {
            cct = 14;
            ccu = new Clt[0];
            O = new uNu[cct + ccu.Length];
            O[CatalogNameIndex] = this.o(CatalogNameIndex, "CatalogName", 255);
            O[SchemaNameIndex] = this.o(SchemaNameIndex, "SchemaName", 255);
            O[TableNameIndex] = this.o(TableNameIndex, "TableName", 512);
            O[ColumnNameIndex] = this.o(ColumnNameIndex, "ColumnName", 512);
            O[PrimaryKeyNameIndex] = this.o(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
            O[ForeignKeyNameIndex] = this.o(ForeignKeyNameIndex, "ForeignKeyName", 255);
            O[ReferencedCatalogNameIndex] = this.o(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
            O[ReferencedSchemaNameIndex] = this.o(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
            O[ReferencedTableNameIndex] = this.o(ReferencedTableNameIndex, "ReferencedTableName", 512);
            O[ReferencedColumnNameIndex] = this.o(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
            O[ForeignKeyTypeIndex] = this.o(ForeignKeyTypeIndex, "ForeignKeyType", 20);
            O[KeySeqIndex] = this.a(KeySeqIndex, "KeySeq");
            O[UpdateRuleIndex] = this.a(UpdateRuleIndex, "UpdateRule");
            O[DeleteRuleIndex] = this.a(DeleteRuleIndex, "DeleteRule");
            base.kh();
        }

        /// <summary>
        /// ForeignKeyType is normalized through vE.yN into an Imm before the comparison. Only a
        /// match with "FOREIGNKEY_TYPE_EXPORT" under vE.pb selects keyType 2, with the Referenced
        /// criteria as filters. Any other value, including none, selects keyType 1 with the table's
        /// own catalog, schema and table criteria.
        /// </summary>
        public override Car<ICF> CX(PG context, CoN criteria, uCN settings) {
            oC connection = (oC)(((CFx)context).qp());
            int keyType;
            CFB.nP catalogFilter, schemaFilter, tableFilter;

            string foreignKeyType = this.c(criteria, "ForeignKeyType", settings);
            Imm normalized = new Imm();
            vE.yN(foreignKeyType, normalized);
            foreignKeyType = normalized.ToString();

            if (vE.pb("FOREIGNKEY_TYPE_EXPORT", foreignKeyType)) {
                keyType = 2;
                catalogFilter = this.L(criteria, "ReferencedCatalogName", settings);
                schemaFilter = this.L(criteria, "ReferencedSchemaName", settings);
                tableFilter = this.L(criteria, "ReferencedTableName", settings);
            } else {
                keyType = 1;
                catalogFilter = this.L(criteria, "CatalogName", settings);
                schemaFilter = this.L(criteria, "SchemaName", settings);
                tableFilter = this.L(criteria, "TableName", settings);
            }

            uNP[] foreignKeys = null;
            
            try {
                // Only the s part of each filter goes to connection.F; the O parts are checked
                // below against each returned key.
                foreignKeys = connection.F(catalogFilter.s, schemaFilter.s, tableFilter.s, keyType);
            } catch (System.Exception ex) {
                if (!this.N(context, ex)) {
                    throw;
                }
            }
            
            if (foreignKeys == null) {
                return new Car<ICF>();
            } else {
                Car<ICF> rows = new Car<ICF>();

                for (int index = 0; index < foreignKeys.Length; index++) {
                    uNP foreignKey = foreignKeys[index];

                    // Each O filter tests the name on the side chosen by keyType: the referenced
                    // names o, T and U for keyType 2, the own names Q, L and c for keyType 1. A
                    // key whose tested name is null passes instead of being dropped.
                    if (catalogFilter.O != null) {
                        string catalogName = ((keyType == 2) ? foreignKey.o() : foreignKey.Q());
                        if ((catalogName != null) && !vE.yq(catalogFilter.O, catalogName)) {
                            continue;
                        }
                    }

                    if (schemaFilter.O != null) {
                        string schemaName = ((keyType == 2) ? foreignKey.T() : foreignKey.L());
                        if ((schemaName != null) && !vE.yq(schemaFilter.O, schemaName)) {
                            continue;
                        }
                    }

                    if (tableFilter.O != null) {
                        string tableName = ((keyType == 2) ? foreignKey.U() : foreignKey.c());
                        if ((tableName != null) && !vE.yq(tableFilter.O, tableName)) {
                            continue;
                        }
                    }

                    IIv row = new IIv(this.O.Length);
                    row.P(this.O.Length);
                    row.e(CatalogNameIndex, foreignKey.Q());
                    row.e(SchemaNameIndex, foreignKey.L());
                    row.e(TableNameIndex, foreignKey.c());
                    row.e(ColumnNameIndex, foreignKey.Y());
                    row.e(PrimaryKeyNameIndex, foreignKey.J());
                    row.e(ForeignKeyNameIndex, foreignKey.nd());
                    string referencedCatalog = foreignKey.o();
                    row.e(ReferencedCatalogNameIndex, ((referencedCatalog != null) ? referencedCatalog : connection.Eh()));
                    string referencedSchema = foreignKey.T();
                    row.e(ReferencedSchemaNameIndex, ((referencedSchema != null) ? referencedSchema : connection.ES()));
                    row.e(ReferencedTableNameIndex, foreignKey.U());
                    row.e(ReferencedColumnNameIndex, foreignKey.B());
                    // The type text depends on keyType alone, so every criterion value other than
                    // the export one shows as "FOREIGNKEY_TYPE_IMPORT".
                    row.e(ForeignKeyTypeIndex, (keyType == 2) ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
                    row.e(KeySeqIndex, Convert.ToString(foreignKey.d()));

                    // When a key has no "UpdateRule" or "DeleteRule" value from kb, the slot gets
                    // the text "3", the short 3 converted by Convert.ToString.
                    string updateRule = foreignKey.kb("UpdateRule");
                    row.e(UpdateRuleIndex, ((updateRule != null) ? updateRule : Convert.ToString((short) 3)));

                    string deleteRule = foreignKey.kb("DeleteRule");
                    row.e(DeleteRuleIndex, ((deleteRule != null) ? deleteRule : Convert.ToString((short) 3)));
                    
                    T(row, foreignKey);
                    ICF record = new ICl(new uzx("", new ICS(false, p, row)), true);
                    rows.Add(record);
                }
                
                return rows;
            }
        }

        /// <summary>
        /// Slot positions 0 to 13, matching cct = 14.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;

        public static readonly int SchemaNameIndex = 1;

        public static readonly int TableNameIndex = 2;

        public static readonly int ColumnNameIndex = 3;

        public static readonly int PrimaryKeyNameIndex = 4;

        public static readonly int ForeignKeyNameIndex = 5;

        public static readonly int ReferencedCatalogNameIndex = 6;

        public static readonly int ReferencedSchemaNameIndex = 7;

        public static readonly int ReferencedTableNameIndex = 8;

        public static readonly int ReferencedColumnNameIndex = 9;

        public static readonly int ForeignKeyTypeIndex = 10;

        public static readonly int KeySeqIndex = 11;

        public static readonly int UpdateRuleIndex = 12;

        public static readonly int DeleteRuleIndex = 13;
    }

    /// <summary>
    /// Lists the parameters of procedures, one row per parameter, and can also take in result
    /// columns when that criterion is set.
    /// </summary>
    internal sealed class SysProcedureParametersTable : CFB {
        public SysProcedureParametersTable() : base("sys_procedureparameters") {
        }

        /// <summary>
        /// As in the columns table, cct is 21 with the extra ccu from uNv.PARAM_INFORMATION. The
        /// last two slots, IsOdbcTypeCode and IncludeResultColumns, are built with Y and true and
        /// are read back as criteria in CX.
        /// </summary>
        public override void kh() {
            cct = 21;
            ccu = this.K(uNv.PARAM_INFORMATION);
            O = new uNu[cct + ccu.Length];
            O[CatalogNameIndex] = this.o(CatalogNameIndex, "CatalogName", 255);
            O[SchemaNameIndex] = this.o(SchemaNameIndex, "SchemaName", 255);
            O[ProcedureNameIndex] = this.o(ProcedureNameIndex, "ProcedureName", 512);
            O[ColumnNameIndex] = this.o(ColumnNameIndex, "ColumnName", 512);
            O[DirectionIndex] = this.c(DirectionIndex, "Direction");
            O[DataTypeIndex] = this.c(DataTypeIndex, "DataType");
            O[DataTypeNameIndex] = this.o(DataTypeNameIndex, "DataTypeName", 32);
            O[NumericPrecisionIndex] = this.c(NumericPrecisionIndex, "NumericPrecision");
            O[LengthIndex] = this.c(LengthIndex, "Length");
            O[NumericScaleIndex] = this.c(NumericScaleIndex, "NumericScale");
            O[IsNullableIndex] = this.V(IsNullableIndex, "IsNullable");
            O[IsRequiredIndex] = this.V(IsRequiredIndex, "IsRequired");
            O[IsArrayIndex] = this.V(IsArrayIndex, "IsArray");
            O[DescriptionIndex] = this.o(DescriptionIndex, "Description", 512);
            O[OrdinalIndex] = this.c(OrdinalIndex, "Ordinal");
            O[ValuesIndex] = this.o(ValuesIndex, "Values", 2000);
            O[SupportsStreamsIndex] = this.V(SupportsStreamsIndex, "SupportsStreams");
            O[IsPathIndex] = this.V(IsPathIndex, "IsPath");
            O[DefaultIndex] = this.o(DefaultIndex, "Default", 2000);
            O[IsOdbcTypeCodeIndex] = this.Y(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
            O[IncludeResultColumnsIndex] = this.Y(IncludeResultColumnsIndex, "IncludeResultColumns", true);
            base.kh();
        }

        /// <summary>
        /// Reads one catalog, schema and procedure name and calls connection.J once. ColumnName is
        /// checked per parameter against parameter.L() by the O-then-s rule used elsewhere here.
        /// IsOdbcTypeCode and IncludeResultColumns are read through vE.pl with default false.
        /// </summary>
        public override Car<ICF> CX(PG context, CoN criteria, uCN settings) {
            oC connection = (oC)(((CFx)context).qp());
            string catalog = this.c(criteria, "CatalogName", settings);
            string schema = this.c(criteria, "SchemaName", settings);
            string procedureName = this.c(criteria, "ProcedureName", settings);
            CFB.nP columnFilter = this.L(criteria, "ColumnName", settings);
            bool odbcTypeCodes = vE.pl(this.c(criteria, "IsOdbcTypeCode", settings), false);
            bool includeResultColumns = vE.pl(this.c(criteria, "IncludeResultColumns", settings), false);
            KW options = new KW();
            options.x = true;
            options.o = false;
            options.l = false;
            options.S = true;
            options.n = true;
            
            // options.l starts false and becomes true only when the IncludeResultColumns criterion
            // reads as true, so that option follows the criterion.
            if (includeResultColumns) {
                options.l = true;
            }
            
            uCS[] procedureParameters = null;
            
            try {
                procedureParameters = connection.J(catalog, schema, procedureName, options);
            } catch (System.Exception ex) {
                if (!this.N(context, ex)) {
                    throw;
                }
            }
            
            // A null array, whether returned by J or left by a failure N accepted, gives an empty
            // list.
            if (procedureParameters == null) {
                return new Car<ICF>();
            } else {
                Car<ICF> rows = new Car<ICF>();
                
                for (int index = 0; index < procedureParameters.Length; index++) {
                    uCS parameter = procedureParameters[index];
                    IIv row = new IIv(this.O.Length);
                    row.P(this.O.Length);
                    
                    if (columnFilter.O != null) {
                        if (!vE.yq(columnFilter.O, parameter.L())) {
                            continue;
                        }
                    } else if (columnFilter.s != null) {
                        if (!vE.pb(columnFilter.s, parameter.L())) {
                            continue;
                        }
                    }
                    
                    row.e(CatalogNameIndex, parameter.F());
                    row.e(SchemaNameIndex, parameter.H());
                    row.e(ProcedureNameIndex, parameter.J());
                    row.e(ColumnNameIndex, parameter.L());
                    // Direction, precision, length and scale are written as text every time,
                    // unlike the columns table, which skips a negative length or scale. The
                    // nullable and required slots hold Convert.ToString of whatever xr() and xx()
                    // return.
                    row.e(DirectionIndex, Convert.ToString(parameter.V()));
                    row.e(DataTypeIndex, Convert.ToString((odbcTypeCodes ? this.r(parameter.N()) : parameter.N())));
                    row.e(DataTypeNameIndex, parameter.xb());
                    row.e(NumericPrecisionIndex, Convert.ToString(parameter.Q()));
                    row.e(LengthIndex, Convert.ToString(parameter.P()));
                    row.e(NumericScaleIndex, Convert.ToString(parameter.z()));
                    row.e(IsNullableIndex, Convert.ToString(parameter.xr()));
                    row.e(IsRequiredIndex, Convert.ToString(parameter.xx()));
                    
                    bool isArray = vE.pl(parameter.kb("IsArray"), false);
                    row.e(IsArrayIndex, (isArray ? "true" : "false"));
                    
                    row.e(DescriptionIndex, parameter.xI());
                    row.e(OrdinalIndex, Convert.ToString(parameter.r()));
                    // Values and Default are copied as the text kb gives for the lowercase keys
                    // "values" and "default", with no conversion.
                    row.e(ValuesIndex, parameter.kb("values"));
                    
                    // SupportsStreams is "true" when either "StreamInput" or "StreamOutput" reads
                    // as true through vE.pl with default false. For example, input false and
                    // output true still gives "true".
                    bool supportsStreams = vE.pl(parameter.kb("StreamInput"), false) || vE.pl(parameter.kb("StreamOutput"), false);
                    row.e(SupportsStreamsIndex, (supportsStreams ? "true" : "false"));
                    
                    bool isPath = vE.pl(parameter.kb("IsPath"), false);
                    row.e(IsPathIndex, (isPath ? "true" : "false"));
                    row.e(DefaultIndex, parameter.kb("default"));
                    T(row, parameter);
                    ICF record = new ICl(new uzx("", new ICS(false, p, row)), true);
                    rows.Add(record);
                }
                return rows;
            }
        }

        /// <summary>
        /// Slot positions 0 to 20, matching cct = 21. The last two are criteria columns that CX
        /// never writes into a row.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;

        public static readonly int SchemaNameIndex = 1;

        public static readonly int ProcedureNameIndex = 2;

        public static readonly int ColumnNameIndex = 3;

        public static readonly int DirectionIndex = 4;

        public static readonly int DataTypeIndex = 5;

        public static readonly int DataTypeNameIndex = 6;

        public static readonly int NumericPrecisionIndex = 7;

        public static readonly int LengthIndex = 8;

        public static readonly int NumericScaleIndex = 9;

        public static readonly int IsNullableIndex = 10;

        public static readonly int IsRequiredIndex = 11;

        public static readonly int IsArrayIndex = 12;

        public static readonly int DescriptionIndex = 13;

        public static readonly int OrdinalIndex = 14;

        public static readonly int ValuesIndex = 15;

        public static readonly int SupportsStreamsIndex = 16;

        public static readonly int IsPathIndex = 17;

        public static readonly int DefaultIndex = 18;

        public static readonly int IsOdbcTypeCodeIndex = 19;

        public static readonly int IncludeResultColumnsIndex = 20;
    }
}
