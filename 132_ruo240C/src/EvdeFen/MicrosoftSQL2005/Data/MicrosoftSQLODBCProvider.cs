/*
 * Reads SQL Server catalog metadata over ODBC and turns the result rows into the provider's
 * metadata objects, such as tables, columns, keys, indexes, procedures, parameters, databases and
 * schemas. Each lookup builds an OdbcCommand, wraps it with SConnection in an ODBCCommand, walks
 * the ODBCResult with Next, closes it and returns an array. When a catalog is given, system
 * procedures are called through that database, with its name first passed through
 * EncodeIdentifier. Table and column descriptions are loaded from extended properties on first use
 * and then kept in fields for later calls. Two static methods separately map wire-level result-set
 * column metadata to result column descriptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Collections;

using System.Data.Odbc;
using System.Data.OleDb;


namespace EvdeFen.MicrosoftSQL2005.Data
{
	/// <summary>
	/// Answers the catalog lookups declared by ODBCProviderBase for SQL Server. Some lookups call
	/// sys.sp_* procedures and read their result fields by name or position. Others query
	/// INFORMATION_SCHEMA views or sys catalog views directly.
	/// </summary>
	public sealed class MicrosoftSQLODBCProvider : ODBCProviderBase
	{
        /// <summary>
        /// Table descriptions, filled by GetTables on its first call when TableDescriptions is set.
        /// They are reused for every later GetTables call on this instance and matched to rows by
        /// schema and table name.
        /// </summary>
        private List<TableDescriptionRow> _tableDescriptionList = null;
        /// <summary>
        /// Column descriptions grouped under a key built from quoted schema and table names.
        /// GetColumns fills it once and reads it with a key made by the same expression, so the two
        /// key expressions must stay identical.
        /// </summary>
        private Dictionary<string, List<ColumnNameTable>> _columnDescriptionMap = null;
        /// <summary>
        /// Created lazily by EncodeIdentifier and then reused for each catalog name this provider
        /// checks.
        /// </summary>
        private RequestChecker _req = null;

        /// <summary>
        /// Holds no state of its own at construction; the caches and the request checker are
        /// created on demand by the methods that use them.
        /// </summary>
        public MicrosoftSQLODBCProvider(DSConnection scc, ODBCConfigSettings odcs, GlobalizedMessages messages)
			: base(scc, odcs, messages)
		{
		}


		/// <summary>
		/// Returns a table that describes column metadata of the specified tables. 
		/// </summary>
		/// <param name="catalog">A tableCatalog property.</param>
		/// <param name="owner">A tableSchema property.</param>
		/// <param name="tableName">A tableName property.</param>
		internal override ODBCColumn[] GetColumns(string catalog, string owner, string tableName)
		{
            // The description map is built once, only when the connection properties name a
            // column-description property and the map does not exist yet. GetDescriptionOfColumns
            // always returns a list. As a result, the map is created even when no rows come back,
            // and an empty result is not queried again.
            if (SConnection.MSSQLConnectionProperties.ColumnDescriptions != null && SConnection.MSSQLConnectionProperties.ColumnDescriptions.Length > 0 && _columnDescriptionMap == null)
            {
                List<ColumnNameTable> columnDescriptions = GetDescriptionOfColumns(SConnection.MSSQLConnectionProperties.ColumnDescriptions);
                if (columnDescriptions != null)
                {
                    _columnDescriptionMap = new Dictionary<string, List<ColumnNameTable>>();
                    foreach (ColumnNameTable cnt in columnDescriptions)
                    {
                        // The key is the quoted schema and the quoted table name joined by a dot.
                        // Several columns of one table share a key and are appended to the same
                        // list in result order.
                        string descriptionKey = String.Concat(cnt.Schema_Name.Quote('\"'), ".", cnt.Table_Name.Quote('\"'));
                        List<ColumnNameTable> descriptionEntries;
                        if (_columnDescriptionMap.ContainsKey(descriptionKey))
                        {
                            descriptionEntries = _columnDescriptionMap[descriptionKey];
                        }
                        else
                        {
                            descriptionEntries = new List<ColumnNameTable>();
                            _columnDescriptionMap.Add(descriptionKey, descriptionEntries);
                        }
                        descriptionEntries.Add(cnt);
                    }
                }
            }

            string colCommandText = "";
            // With a catalog, the procedure name is prefixed with the checked catalog name, so
            // sp_pkeys runs against that database. Without one, it runs in the connection's
            // current database.
            if ( ! ODBCProviderUtils.IsEmptyOrNull(catalog))
            {
                colCommandText = @"EXEC {0}.sys.sp_pkeys @table_name=?, @table_owner=?, @table_qualifier=?";
                colCommandText = string.Format(colCommandText, EncodeIdentifier(catalog));
            }
            else
            {
                colCommandText = @"EXEC sys.sp_pkeys @table_name=?, @table_owner=?, @table_qualifier=?";
            }

			// OdbcCommand binds parameters to the ? markers by position, not by name, so the order
			// of the Add calls decides which value fills which marker.
			OdbcCommand scmd = new OdbcCommand(colCommandText);
            scmd.Parameters.Add("@table_name", OdbcType.VarChar).Value = tableName;
            scmd.Parameters.Add("@table_owner", OdbcType.VarChar).Value = owner;
            scmd.Parameters.Add("@table_qualifier", OdbcType.VarChar).Value = catalog;
            scmd.Parameters.Add("@column_name", OdbcType.VarChar).Value = null;

            ODBCCommand colCommand = new ODBCCommand(scmd, SConnection);
            ODBCResult pkdbr = colCommand.ExecuteReader();

            // Getting primary key table. 
            List<PrimaryKeyRow> pkeys = new List<PrimaryKeyRow>();
            // Every primary key row for the requested table is read into memory first, because the
            // column loop below matches each column against the whole list.
            while (pkdbr.Next())
            {
                pkeys.Add(PrimaryKeyRow.GetPrimaryKeyRow(pkdbr));
            }

            // The reader is closed before the next query is issued on the same SConnection.
            pkdbr.Close();


            #region Getting the identity columns


            string identityCmd = @"SELECT 
    TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME
FROM
    INFORMATION_SCHEMA.COLUMNS
WHERE
    (TABLE_CATALOG = @table_qualifier
        OR (@table_qualifier IS NULL))
        AND (TABLE_SCHEMA = @table_owner
        OR (@table_owner IS NULL))
        AND (TABLE_NAME = @table_name OR (@table_name IS NULL))
        AND COLUMNPROPERTY(OBJECT_ID(TABLE_NAME),
            COLUMN_NAME,
            'IsIdentity') = 1
ORDER BY TABLE_NAME";
            // The same four values are bound again for the identity query, in the order table
            // name, owner, qualifier and column name.
            scmd = new OdbcCommand(identityCmd);
            scmd.Parameters.Add("@table_name", OdbcType.VarChar).Value = tableName;
            scmd.Parameters.Add("@table_owner", OdbcType.VarChar).Value = owner;
            scmd.Parameters.Add("@table_qualifier", OdbcType.VarChar).Value = catalog;
            scmd.Parameters.Add("@column_name", OdbcType.VarChar).Value = null;
            colCommand = new ODBCCommand(scmd, SConnection);

            ODBCResult idColumnInfor = colCommand.ExecuteReader();
            List<IdentityColumnRow> identityRows = new List<IdentityColumnRow>();
            List<string> identityTables = new List<string>();
            while (idColumnInfor.Next())
            {
                identityRows.Add(IdentityColumnRow.GetIdentityColumnRow(idColumnInfor));
                identityTables.Add((string)idColumnInfor.Get("TABLE_SCHEMA") + "." + (string)idColumnInfor.Get("TABLE_NAME"));
            }
            idColumnInfor.Close();

            #endregion

            #region SPColumn method

            string columnCmd;
            // Same catalog prefixing as for sp_pkeys, with the four markers of sp_columns filled
            // in the order table name, owner, qualifier and column name. A null column name leaves
            // the column filter open.
            if (!string.IsNullOrEmpty(catalog))
            {
                columnCmd = @"EXEC {0}.sys.sp_columns @table_name=?, @table_owner=?, @table_qualifier=?, @column_name=?";
                columnCmd = string.Format(columnCmd, EncodeIdentifier(catalog));
            }
            else
            {
                columnCmd = @"EXEC sys.sp_columns @table_name=?, @table_owner=?, @table_qualifier=?, @column_name=?";
            }

            scmd = new OdbcCommand(columnCmd);
            scmd.Parameters.Add("@table_name", OdbcType.VarChar).Value = tableName;
            scmd.Parameters.Add("@table_owner", OdbcType.VarChar).Value = owner;
            scmd.Parameters.Add("@table_qualifier", OdbcType.VarChar).Value = catalog;
            scmd.Parameters.Add("@column_name", OdbcType.VarChar).Value = null;
            colCommand = new ODBCCommand(scmd, SConnection);
            // Stays null until the first column of type -99 is met in the second pass, so the
            // extra INFORMATION_SCHEMA query runs at most once per call, and only when needed.
            List<DataTypeRow> dataTypeRows = null;
            List<ODBCColumn> columnRows = new List<ODBCColumn>();
            ODBCResult colInfor = colCommand.ExecuteReader();
            while (colInfor.Next())
            {
                string tableQualifier = (string)colInfor.Get("TABLE_QUALIFIER");
                string tableOwner = (string)colInfor.Get("TABLE_OWNER");
                string tableNameWithOwner = (string)colInfor.Get("TABLE_NAME");
                string columnName = (string)colInfor.Get("COLUMN_NAME");

                // sp_columns numbers columns from 1. The value is turned into a zero-based ordinal
                // when the ODBCColumn is built, so ORDINAL_POSITION 1 becomes ordinal 0.
                int colOrdinal = (int)colInfor.Get("ORDINAL_POSITION");
                bool isNullable = ODBCProviderUtils.SimpleCompare("YES", (string)colInfor.Get("IS_NULLABLE"));

                string sqlServerTypeName = (string)colInfor.Get("TYPE_NAME");
                // The server's own type name is kept twice in the extended properties, under
                // ProviderType and SystemDataType. A PrimaryKeyName entry is added later when the
                // column matches a key row.
                Hashtable extendedProperties = new Hashtable();
                extendedProperties["ProviderType"] = sqlServerTypeName;
                extendedProperties["SystemDataType"] = sqlServerTypeName;

                bool isIdentity = false;
                // Identity matching compares schema, table and column names. Key matching compares
                // column names only, so with several tables in the result, a column that shares a
                // name with a key column of another table is flagged as well.
                for (int i = 0; i < identityRows.Count; i++)
                {
                    if (ODBCProviderUtils.SimpleCompare(identityRows[i].Column_name, columnName) && ODBCProviderUtils.SimpleCompare(identityTables[i], tableOwner + "." + tableNameWithOwner))
                    {
                        isIdentity = true;
                        break;
                    }
                }
                bool isUnsigned = ODBCProviderUtils.SimpleCompare("UniqueIdentifier", sqlServerTypeName);
                int typeEnum = MicrosoftSQLTypeMetadata.ConvertToTypeEnum(sqlServerTypeName);
                // LENGTH, PRECISION and SCALE may be null. Each value is turned into text and
                // parsed, with 0 passed to Utils.ParseInt as the fallback, so a null field and an
                // unreadable value both give 0.
                int octetLength = colInfor.Get("LENGTH") != null ? Utils.ParseInt(colInfor.Get("LENGTH").ToString(), 0) : 0;
                int numericPrecision = colInfor.Get("PRECISION") != null ? Utils.ParseInt(colInfor.Get("PRECISION").ToString(), 0) : 0;
                int numericScale = colInfor.Get("SCALE") != null ? Utils.ParseInt(colInfor.Get("SCALE").ToString(), 0) : 0;
                // ConvertToColumnInfo adjusts the sizes by type before the shared type metadata
                // builds the final type name, .NET type and length. For type 16 the length is
                // replaced by the precision, so LENGTH 40 with PRECISION 20 gives length 20.
                ColumnInfo columnInfo = ConvertToColumnInfo(typeEnum, octetLength, numericPrecision, numericScale);
                bool isPKColumn = false;
                // The first key row with a matching column name wins, and its PK_NAME is recorded.
                // Columns that match no key row get no PrimaryKeyName entry.
                foreach (PrimaryKeyRow pkrow in pkeys)
                {
                    if (ODBCProviderUtils.SimpleCompare(pkrow.COLUMN_NAME, columnName))
                    {
                        isPKColumn = true;
                        extendedProperties["PrimaryKeyName"] = pkrow.PK_NAME;
                        break;
                    }
                }

               
                string description = null;
                if (_columnDescriptionMap != null)
                {
                    // The lookup key is built from the row's own owner and table name with the
                    // same quoting as when the map was filled. The column match itself uses
                    // case-sensitive string equality, and the first matching entry supplies the
                    // description.
                    string mapKey = String.Concat(tableOwner.Quote('\"'), ".", tableNameWithOwner.Quote('\"'));                    
                    List<ColumnNameTable> descriptionList = _columnDescriptionMap.ContainsKey(mapKey) ? _columnDescriptionMap[mapKey] : null;
                    if (descriptionList != null)
                    {
                        foreach (ColumnNameTable cnt in descriptionList)
                        {
                            if (columnName.Equals(cnt.Column_Name))
                            {
                                description = cnt.Column_Description;
                                break;
                            }
                        }
                    }
                }

                // The three false arguments are fixed flags for every column from sp_columns. The
                // key, identity, nullable and description values computed above fill the remaining
                // slots.
                ODBCColumn column = new ODBCColumn(colOrdinal - 1, tableQualifier, tableOwner, tableNameWithOwner, columnName, columnInfo.TypeEnum, columnInfo.TypeName, columnInfo.DotNetType, columnInfo.Length, false, false, false, isNullable, isUnsigned, isPKColumn, isIdentity, description, null, extendedProperties);
                columnRows.Add(column);
            }
            colInfor.Close();
            // In the second pass, only columns still carrying type -99 are rebuilt. Their type
            // enum is re-derived from INFORMATION_SCHEMA's DATA_TYPE, and their size data is
            // reapplied.
            int numOfColumns = columnRows.Count;
            for (int idx = 0; idx < numOfColumns; idx++)
            {
                ODBCColumn column = columnRows[idx];
                int columnType = column.Typeenum;
                if (columnType == -99)
                {
                    // Columns of unknown type get their type from INFORMATION_SCHEMA.COLUMNS.
                    if (dataTypeRows == null)
                    {
                        string dataTypeCmd = @"SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, DATA_TYPE
FROM INFORMATION_SCHEMA.COLUMNS
WHERE ((TABLE_NAME = @table_name) OR (@table_name IS NULL))
AND ((TABLE_SCHEMA = @table_owner) OR (@table_owner IS NULL))
AND ((TABLE_CATALOG = @table_qualifier) OR (@table_qualifier IS NULL))
AND ((COLUMN_NAME = @column_name) OR (@column_name IS NULL))";
                        scmd = new OdbcCommand(dataTypeCmd);
                        scmd.Parameters.Add("@table_name", OdbcType.VarChar).Value = tableName;
                        scmd.Parameters.Add("@table_owner", OdbcType.VarChar).Value = owner;
                        scmd.Parameters.Add("@table_qualifier", OdbcType.VarChar).Value = catalog;
                        scmd.Parameters.Add("@column_name", OdbcType.VarChar).Value = null;
                        colCommand = new ODBCCommand(scmd, SConnection);
                        // These rows cover all columns that pass the same table, owner and catalog
                        // filters. Every unknown-type column in this call reuses the same list.
                        dataTypeRows = new List<DataTypeRow>();
                        ODBCResult dataTypeInfor = colCommand.ExecuteReader();
                        while (dataTypeInfor.Next())
                        {
                            dataTypeRows.Add(DataTypeRow.GetDataTypeRow(dataTypeInfor));
                        }
                        dataTypeInfor.Close();
                    }

                    // The first row whose GetDataType returns a non-empty name for this column's
                    // catalog, schema, table and column decides the new type enum. If none
                    // matches, columnType stays -99, but the column is rebuilt anyway.
                    foreach (DataTypeRow dtrow in dataTypeRows)
                    {
                        string dataType = dtrow.GetDataType(column.Catalog, column.Schema, column.TableName, column.ColumnName);
                        if (!ODBCProviderUtils.IsEmptyOrNull(dataType))
                        {
                            columnType = MicrosoftSQLTypeMetadata.ConvertToTypeEnum(dataType);
                            break;
                        }
                    }

                    ColumnInfo updatedInfo = ConvertToColumnInfo(columnType, column.Length, column.NumericPrecision, column.NumericScale);
                    // CreateColumn copies every other property from the existing column, so only
                    // the type enum, type name, .NET type and length change in the replaced entry.
                    columnRows[idx] = ODBCColumn.CreateColumn(column, column.Ordinal, column.Catalog, column.Schema, column.TableName, column.BaseTableName, column.ColumnName, column.BaseColumnName, updatedInfo.TypeEnum, column.ProviderType, updatedInfo.TypeName, updatedInfo.DotNetType, updatedInfo.Length, column.IsReadOnly, column.IsRowVersion, column.IsLong, column.IsNullable, column.IsUnsigned, column.IsKeyColumn, column.IsIdentity, column.Description, column.Expression);
                }
            }
            ODBCColumn[] result1 = columnRows.ToArray();
            #endregion
            return result1;
        }
		/// <summary>
		/// Lists stored procedures from INFORMATION_SCHEMA.ROUTINES. The results are filtered by
		/// catalog and schema, and the routine name is left open, so every procedure in scope is
		/// returned in catalog, schema and name order.
		/// </summary>
		internal override ODBCProcedure[] GetProcedures(string catalog, string owner)
		{
            var cmdText = @"SELECT 
    SPECIFIC_CATALOG,
    SPECIFIC_SCHEMA,
    SPECIFIC_NAME,
    ROUTINE_CATALOG,
    ROUTINE_SCHEMA,
    ROUTINE_NAME,
    ROUTINE_TYPE,
    CREATED,
    LAST_ALTERED
FROM
    INFORMATION_SCHEMA.ROUTINES
WHERE
    (SPECIFIC_CATALOG = @Catalog
        OR (@Catalog IS NULL))
        AND (SPECIFIC_SCHEMA = @Owner
        OR (@Owner IS NULL))
        AND (SPECIFIC_NAME = @Name OR (@Name IS NULL))
        AND (ROUTINE_TYPE = @Type OR (@Type IS NULL))
ORDER BY SPECIFIC_CATALOG , SPECIFIC_SCHEMA , SPECIFIC_NAME";

            var odbcCommand = new OdbcCommand(cmdText);
            odbcCommand.Parameters.Add("@Catalog", OdbcType.VarChar).Value = catalog;
            odbcCommand.Parameters.Add("@Owner", OdbcType.VarChar).Value = owner;
            odbcCommand.Parameters.Add("@Name", OdbcType.VarChar).Value = null;
            // The routine type filter is fixed to PROCEDURE, so routines with any other
            // ROUTINE_TYPE are left out.
            odbcCommand.Parameters.Add("@Type", OdbcType.VarChar).Value = "PROCEDURE";
                var cmd = new ODBCCommand(odbcCommand, SConnection);

			ODBCResult odbcp = cmd.ExecuteReader();

			var procedureList = new List<ODBCProcedure>();

			while (odbcp.Next())
			{
			    // The object is built from the ROUTINE_* columns, with specific_name and remarks
			    // left null. The SPECIFIC_* and date columns that the query also selects are not
			    // read.
			    var procedureRow = new ODBCProcedure(
                    cat: (string)odbcp.Get("ROUTINE_CATALOG"),
                    schem: (string)odbcp.Get("ROUTINE_SCHEMA"),
                    name: (string)odbcp.Get("ROUTINE_NAME"),
                    type: (string)odbcp.Get("ROUTINE_TYPE"),
                    specific_name: null,
                    remarks: null
                    );

			    procedureList.Add(procedureRow);
			}

            var procedures = procedureList.ToArray();

			odbcp.Close();

			return procedures;
		}

		/// <summary>
		/// Lists the parameters of the named procedure from INFORMATION_SCHEMA.PARAMETERS. When
		/// DATA_TYPE is null, the query substitutes USER_DEFINED_TYPE_NAME so that a type name is
		/// still available. Rows are ordered by catalog, schema, procedure and parameter name.
		/// </summary>
		internal override ODBCProcedureColumn[] GetProcedureColumns(string catalog, string owner, string name)
		{
            var cmdText = @"SELECT 
    SPECIFIC_CATALOG,
    SPECIFIC_SCHEMA,
    SPECIFIC_NAME,
    ORDINAL_POSITION,
    PARAMETER_MODE,
    IS_RESULT,
    AS_LOCATOR,
    PARAMETER_NAME,
    CASE
        WHEN DATA_TYPE IS NULL THEN USER_DEFINED_TYPE_NAME
        ELSE DATA_TYPE
    END AS DATA_TYPE,
    USER_DEFINED_TYPE_NAME,
    CHARACTER_MAXIMUM_LENGTH,
    CHARACTER_OCTET_LENGTH,
    COLLATION_CATALOG,
    COLLATION_SCHEMA,
    COLLATION_NAME,
    CHARACTER_SET_CATALOG,
    CHARACTER_SET_SCHEMA,
    CHARACTER_SET_NAME,
    NUMERIC_PRECISION,
    NUMERIC_PRECISION_RADIX,
    NUMERIC_SCALE,
    DATETIME_PRECISION,
    INTERVAL_TYPE,
    INTERVAL_PRECISION
FROM
    INFORMATION_SCHEMA.PARAMETERS
WHERE
    (SPECIFIC_CATALOG = @Catalog
        OR (@Catalog IS NULL))
        AND (SPECIFIC_SCHEMA = @Owner
        OR (@Owner IS NULL))
        AND (SPECIFIC_NAME = @Name OR (@Name IS NULL))
        AND (PARAMETER_NAME = @Parameter
        OR (@Parameter IS NULL))
ORDER BY SPECIFIC_CATALOG , SPECIFIC_SCHEMA , SPECIFIC_NAME , PARAMETER_NAME";

            var odbcCommand = new OdbcCommand(cmdText);
            odbcCommand.Parameters.Add("@Catalog", OdbcType.VarChar).Value = catalog;
            odbcCommand.Parameters.Add("@Owner", OdbcType.VarChar).Value = owner;
            odbcCommand.Parameters.Add("@Name", OdbcType.VarChar).Value = name;
            odbcCommand.Parameters.Add("@Parameter", OdbcType.VarChar).Value = null;

			var cmd = new ODBCCommand(odbcCommand, SConnection);
			var odbcp = cmd.ExecuteReader();

			var columnsList = new List<ODBCProcedureColumn>();

			while (odbcp.Next())
			{
                // ORDINAL_POSITION is shifted down by one when the column object is built. A
                // parameter at position 1 therefore gets ordinal 0.
                int colPos = (int)odbcp.Get("ORDINAL_POSITION");
			    string colCat = (string)odbcp.Get("SPECIFIC_CATALOG");
			    string colSch = (string)odbcp.Get("SPECIFIC_SCHEMA");
			    string colName = (string)odbcp.Get("SPECIFIC_NAME");
			    string mode = (string)odbcp.Get("PARAMETER_MODE");
					
				// The mode is mapped to a parameter kind: IN is 1, INOUT is 2 and OUT is 4. Any
				// other mode stays 0. A row whose IS_RESULT is YES is always marked 5, whatever
				// its mode.
				int colType = 0;
				if (ODBCProviderUtils.SimpleCompare("IN", mode))
				{
					colType = 1;
				}
				else if (ODBCProviderUtils.SimpleCompare("OUT", mode))
				{
					colType = 4;
				}
				else if (ODBCProviderUtils.SimpleCompare("INOUT", mode))
				{
					colType = 2;
				}

				string isReturn = (string)odbcp.Get("IS_RESULT");
				if (ODBCProviderUtils.SimpleCompare("YES", isReturn))
				{
					colType = 5;
				}

				string colDataTypeName = (string)odbcp.Get("PARAMETER_NAME");
				string colSqlTypeName = (string)odbcp.Get("DATA_TYPE");

                List<string> extendedProperties = null;
                // For a table-valued parameter, the user-defined type name is carried as a key and
                // value pair in the extended properties list. Every other type leaves that list
                // null.
                if (ODBCProviderUtils.SimpleCompare("table type", colSqlTypeName))
                {
                    var tableTypeName = (string)odbcp.Get("USER_DEFINED_TYPE_NAME");
                    extendedProperties = new List<string>();
                    extendedProperties.Add("USER_DEFINED_TYPE_NAME");
                    extendedProperties.Add(tableTypeName);

                }
				

				int colSqlKind = MicrosoftSQLTypeMetadata.ConvertToTypeEnum(colSqlTypeName);
                // When CHARACTER_OCTET_LENGTH is null, the length falls back to TypeSizeDefaults'
                // maximum for the type enum. That length and the type's default precision are then
                // passed as text to GetSizes.
                int colLength = odbcp.Get("CHARACTER_OCTET_LENGTH") != null ? (int)odbcp.Get("CHARACTER_OCTET_LENGTH") : TypeSizeDefaults.GetMaximumLength(colSqlKind);
                int[] typeSizes = TypeSizeDefaults.GetSizes(colSqlKind, colLength.ToString(), TypeSizeDefaults.GetDefaultPrecision(colSqlKind).ToString());

                // NUMERIC_PRECISION and NUMERIC_SCALE overwrite entries 1 and 2 of the default
                // size array only when the server supplied them. Otherwise the defaults from
                // GetSizes stay, and those entries are passed as precision and scale.
                int numericPrecision = odbcp.Get("NUMERIC_PRECISION") != null ? (int)Convert.ToInt64(odbcp.Get("NUMERIC_PRECISION")) : GlobalConstants.NOT_DEFINED;
                if (numericPrecision != GlobalConstants.NOT_DEFINED)
                {
                    typeSizes[1] = numericPrecision;
                }

                int numericScale = odbcp.Get("NUMERIC_SCALE") != null ? (int)Convert.ToInt64(odbcp.Get("NUMERIC_SCALE")) : GlobalConstants.NOT_DEFINED;
                if (numericScale != GlobalConstants.NOT_DEFINED)
                {
                    typeSizes[2] = numericScale;
                }

                var procCol = new ODBCProcedureColumn(
                    colPos - 1,
                    MicrosoftSQLTypeMetadata.GetFullName(colCat, colSch, colName, colDataTypeName),
                    colCat,
                    colSch,
                    colName,
                    colDataTypeName,
                    colType,
                    colSqlKind,
                    colLength,
                    typeSizes[1],
                    typeSizes[2],
                    true,
                    false,
                    colSqlTypeName,
                    null,
                    extendedProperties
                    );

			    columnsList.Add(procCol);
			}

			odbcp.Close();

		    var columns = columnsList.ToArray();

			return columns;
		}

		/// <summary>
		/// Lists the indexes of a table via sp_statistics, with the same catalog prefixing and
		/// positional binding as the other system procedure calls. The try/finally closes the
		/// reader even if reading a row throws.
		/// </summary>
		internal override ODBCStatistic[] GetStatistics(string catalog, string owner, string tableName)
		{
            string statCmdText = "";
            if (!Utils.IsEmptyOrNull(catalog))
            {
                statCmdText = @"EXEC {0}.sys.sp_statistics @table_name=?, @table_owner=?, @table_qualifier=?";
                statCmdText = String.Format(statCmdText, EncodeIdentifier(catalog));
            }
            else
            {
                statCmdText = @"EXEC sys.sp_statistics @table_name=?, @table_owner=?, @table_qualifier=?";
            }

            OdbcCommand scmd = new OdbcCommand(statCmdText);
            scmd.Parameters.Add("@table_name", OdbcType.VarChar).Value = tableName;
            scmd.Parameters.Add("@table_owner", OdbcType.VarChar).Value = owner;
            scmd.Parameters.Add("@table_qualifier", OdbcType.VarChar).Value = catalog;
            scmd.Parameters.Add("@column_name", OdbcType.VarChar).Value = null;
            var cmd = new ODBCCommand(scmd, SConnection);
            ODBCResult odbcr = null;
            var statisticsList = new List<ODBCStatistic>();

            try
            {
                odbcr = cmd.ExecuteReader();
                string indexName = null;
                string seqInIndex = null;
                while (odbcr.Next())
                {
                    indexName = Utils.GetStringFromDataRecord(odbcr, 5);	// INDEX_NAME
                    seqInIndex = Utils.GetStringFromDataRecord(odbcr, 7);	// SEQ_IN_INDEX

                    // Rows with an empty or null index name are skipped, so only rows that
                    // describe an index produce an ODBCStatistic.
                    if (!Utils.IsEmptyOrNull(indexName)) // index on the table 
                    {
                        // Field 3 is parsed with -1 as the fallback and counts as unique only when
                        // it equals 0. For example, "0" gives true, while "1" or an unreadable
                        // value gives false. SEQ_IN_INDEX 1 becomes ordinal position 0, and a
                        // missing value falls back to 1 and so also gives 0.
                        var statistics = new ODBCStatistic(
                            cat: Utils.GetStringFromDataRecord(odbcr, 0),
                            schem: Utils.GetStringFromDataRecord(odbcr, 1),
                            table: Utils.GetStringFromDataRecord(odbcr, 2),
                            column: indexName,
                            type: Utils.GetStringFromDataRecord(odbcr, 8),
                            unique: Utils.ParseInt(Utils.GetStringFromDataRecord(odbcr, 3), -1) == 0,
                            approximate: false,
                            cardinality: Utils.ParseInt(Utils.GetStringFromDataRecord(odbcr, 6), 0),
                            filterCondition: Utils.GetStringFromDataRecord(odbcr, 9),
                            ordinalPos: Utils.ParseInt(seqInIndex, 1) - 1,
                            extendedProperties: null
                            );
                        statisticsList.Add(statistics);
                    }
                }
            }
            finally
            {
                if (odbcr != null)
                {
                    odbcr.Close();
                }
            }

            var result = statisticsList.ToArray();
            return result;
        }


		/// <summary>
		/// Reads foreign key pairs through sp_fkeys. Only the three parameters of one side are
		/// filled, and the other three are null, so the procedure filters on a single table.
		/// </summary>
		internal override ODBCForeignKey[] GetForeignKeys(string catalog, string owner, string table, int keyType)
		{
            string sfkText = "";
            if (!Utils.IsEmptyOrNull(catalog))
            {
                sfkText = String.Format(@"EXEC {0}.sys.sp_fkeys @pktable_qualifier=?, @pktable_owner=?, @pktable_name=?, @fktable_qualifier = ?, @fktable_owner = ?, @fktable_name = ?", EncodeIdentifier(catalog));
            }
            else
            {
                sfkText = @"EXEC sys.sp_fkeys @pktable_qualifier=?, @pktable_owner=?, @pktable_name=?, @fktable_qualifier = ?, @fktable_owner = ?, @fktable_name = ?";
            }
            OdbcCommand scmd = new OdbcCommand(sfkText);
            // This next block is for parameterization of the statement. 
            if (keyType == 2)
            {
                scmd.Parameters.Add("@pktable_qualifier", OdbcType.VarChar).Value = catalog;
                scmd.Parameters.Add("@pktable_owner", OdbcType.VarChar).Value = owner;
                scmd.Parameters.Add("@pktable_name", OdbcType.VarChar).Value = table;
                scmd.Parameters.Add("@fktable_qualifier", OdbcType.VarChar).Value = null;
                scmd.Parameters.Add("@fktable_owner", OdbcType.VarChar).Value = null;
                scmd.Parameters.Add("@fktable_name", OdbcType.VarChar).Value = null;
            }
            else
            {
                scmd.Parameters.Add("@pktable_qualifier", OdbcType.VarChar).Value = null;
                scmd.Parameters.Add("@pktable_owner", OdbcType.VarChar).Value = null;
                scmd.Parameters.Add("@pktable_name", OdbcType.VarChar).Value = null;
                scmd.Parameters.Add("@fktable_qualifier", OdbcType.VarChar).Value = catalog;
                scmd.Parameters.Add("@fktable_owner", OdbcType.VarChar).Value = owner;
                scmd.Parameters.Add("@fktable_name", OdbcType.VarChar).Value = table;
            }

            var cmd = new ODBCCommand(scmd, SConnection);
            ODBCResult odbcr = null;
            var fkeyList = new List<ODBCForeignKey>();

            // The reader is closed in finally, so an error while mapping a row still releases it
            // before the exception leaves the method.
            try
            {
                odbcr = cmd.ExecuteReader();
                while (odbcr.Next())
                {
                    // Fields are read by position in the sp_fkeys result. The foreign key name is
                    // read from field 11 and the primary key name from field 12, and field 13 is
                    // parsed into the key type, defaulting to 0.
                    var fkeyRow = new ODBCForeignKey(
                        pkTableCat: Utils.GetStringFromDataRecord(odbcr, 0),
                        pkTableSchem: Utils.GetStringFromDataRecord(odbcr, 1),
                        pkTableName: Utils.GetStringFromDataRecord(odbcr, 2),
                        pkColumnName: Utils.GetStringFromDataRecord(odbcr, 3),
                        fkTableCat: Utils.GetStringFromDataRecord(odbcr, 4),
                        fkTableSchem: Utils.GetStringFromDataRecord(odbcr, 5),
                        fkTableName: Utils.GetStringFromDataRecord(odbcr, 6),
                        fkColumnName: Utils.GetStringFromDataRecord(odbcr, 7),
                        fkName: Utils.GetStringFromDataRecord(odbcr, 11),
                        pkName: Utils.GetStringFromDataRecord(odbcr, 12),
                        keyType: Utils.ParseInt(Utils.GetStringFromDataRecord(odbcr, 13), 0),
                        extendedProperties: null
                        );

                    fkeyList.Add(fkeyRow);
                }
            }
            finally
            {
                if (odbcr != null)
                {
                    odbcr.Close();
                }
            }

            var foreignKeys = fkeyList.ToArray();

            return foreignKeys;
        }


		/// <summary>
		/// Lists tables through sp_tables. Table descriptions are loaded on the first call when
		/// TableDescriptions is set, and they fill in remarks the server leaves null.
		/// </summary>
		internal override ODBCTable[] GetTables(string catalog, string owner, string table, string[] types)
		{
            if (SConnection.MSSQLConnectionProperties.TableDescriptions != null && SConnection.MSSQLConnectionProperties.TableDescriptions.Length > 0 && _tableDescriptionList == null)
            {
                _tableDescriptionList = GetDescriptionOfTables(SConnection.MSSQLConnectionProperties.TableDescriptions);
            }
            // We need to parameterizedize the statement. 
            string tabCmdText = String.Empty;
            if (!Utils.IsEmptyOrNull(catalog))
            {
                tabCmdText = String.Format(@"EXEC {0}.sys.sp_tables @table_name = ?, @table_owner = ?, @table_qualifier = ?, @table_type = ?", EncodeIdentifier(catalog));
            }
            else
            {
                tabCmdText = @"EXEC sys.sp_tables @table_name = ?, @table_owner = ?, @table_qualifier = ?, @table_type = ?";
            }
            OdbcCommand scmd = new OdbcCommand(tabCmdText);
            scmd.Parameters.Add("@table_name", OdbcType.VarChar).Value = table;
            scmd.Parameters.Add("@table_owner", OdbcType.VarChar).Value = owner;
            scmd.Parameters.Add("@table_qualifier", OdbcType.VarChar).Value = catalog;
            // With no types given, null is passed so that sp_tables returns every type. Otherwise
            // the types are joined with commas, each one wrapped in single quotes.
            if (types == null || types.Length == 0)
            {
                scmd.Parameters.Add("@table_type", OdbcType.VarChar).Value = null;
            }
            else
            {
                // For example, the types TABLE and VIEW become the single value 'TABLE','VIEW'. A
                // single type becomes 'TABLE'.
                StringBuilder typeParamBuilder = new StringBuilder();
                for (int i = 0; i < types.Length; i++)
                {
                    if (i > 0)
                        typeParamBuilder.Append(",");
                    typeParamBuilder.Append("'").Append(types[i]).Append("'");
                }
                scmd.Parameters.Add("@table_type", OdbcType.VarChar).Value = typeParamBuilder.ToString();
            }
            
            ODBCCommand tabCommand = new ODBCCommand(scmd, SConnection);

			var tabs = new List<ODBCTable>();

			ODBCResult odbcr = null;
			try
			{
				odbcr = tabCommand.ExecuteReader();

				while (odbcr.Next())
				{
					// The first five sp_tables fields are read by position as catalog, schema,
					// name, type and remarks. A null field stays null instead of being turned into
					// text.
					object objFiled = odbcr.GetValue(0);
					string catStr = objFiled == null ? null : objFiled.ToString();
					objFiled = odbcr.GetValue(1);
					string schemStr = objFiled == null ? null : objFiled.ToString();
					objFiled = odbcr.GetValue(2);
					string tableName = objFiled == null ? null : objFiled.ToString();
					objFiled = odbcr.GetValue(3);
					string tableType = objFiled == null ? null : objFiled.ToString();
					objFiled = odbcr.GetValue(4);
					string remarkStr = objFiled == null ? null : objFiled.ToString();

					// Extended-property descriptions are used only when REMARKS is null and the
					// list was loaded. The match uses case-sensitive Equals on schema and table
					// name, and the first matching row wins.
					if (remarkStr == null && _tableDescriptionList != null)
					{
						foreach (TableDescriptionRow row in _tableDescriptionList)
						{
							if (row.TableSchema.Equals(schemStr) && row.TableName.Equals(tableName))
							{
								remarkStr = row.TableDescription;
								break;
							}
						}
					}

					var tab = new ODBCTable(catStr, schemStr, tableName, tableType, null, remarkStr, false, null);

					tabs.Add(tab);
				}
			}
			finally
			{
				if (odbcr != null)
				{
					odbcr.Close();
				}
			}

			return tabs.ToArray();
		}

		/// <summary>
		/// Return a list of databases that are present on the SQL 2005 server
		/// </summary>
		/// <returns>List of databases on the SQL server</returns>
		internal override ODBCCatalog[] GetCatalogs()
		{
            // The name filter is always bound to null, so every database listed in
            // master.sys.databases is returned. Only the name column is read into the catalog
            // list.
            string q = @"SELECT 
    name, database_id, create_date
FROM
    master.sys.databases
WHERE
    (name = @Name OR (@Name IS NULL))";

            var odbcommand = new OdbcCommand(q);
            odbcommand.Parameters.Add("@Name", OdbcType.VarChar).Value = null;

            var cmd = new ODBCCommand(odbcommand, SConnection);

			ODBCResult odbcp = cmd.ExecuteReader();
			var catalogs = new List<string>();
            while (odbcp.Next())
            {
                catalogs.Add((string)odbcp.Get("name"));
            }
			odbcp.Close();
            var result= ODBCCatalog.CreateCatalog(catalogs.ToArray());
			return result;
		}


        /////////////////
        // Helper methods
        /////////////////

        /// <summary>
        /// Returns a list of ODBC schema tuples.
        /// </summary>
        internal override ODBCSchema[] GetSchemas(string catalog)
        {
            string schemasQuery = @"SELECT 
    CATALOG_NAME, SCHEMA_NAME
FROM
    INFORMATION_SCHEMA.SCHEMATA
WHERE
    (CATALOG_NAME = @Catalog
        OR (@Catalog IS NULL))
        AND (SCHEMA_NAME = @Owner
        OR (@Owner IS NULL))";

            var odbcCommand = new OdbcCommand(schemasQuery);
            // A null catalog leaves the catalog filter open, and the schema filter is always null,
            // so all schemas of the chosen catalog are returned. Both fields are cast straight to
            // string, and remarks stay null.
            odbcCommand.Parameters.Add("@Catalog", OdbcType.VarChar).Value = catalog;
            odbcCommand.Parameters.Add("@Owner", OdbcType.VarChar).Value = null;
            var schemaCommand = new ODBCCommand(odbcCommand, SConnection);

            var reader = schemaCommand.ExecuteReader();

            List<ODBCSchema> schemas = new List<ODBCSchema>();

            while (reader.Next())
            {
                var schema = new ODBCSchema(
                    catName: (string)reader.GetValue(0),
                    schemName: (string)reader.GetValue(1),
                    remarks: null
                    );

                schemas.Add(schema);
            }

            reader.Close();

            ODBCSchema[] result = schemas.ToArray();
            return result;
        }

        /// <summary>
        /// Converts the wire-protocol metadata of result set columns into column descriptions.
        /// </summary>
        internal static ODBCResultColumn[] ConvertToResultColumns(TypeMetadata metadata, TdsColumnMetadata[] columns)
        {
            // Produces one result column per wire column, in the same order, with the array index
            // used as the ordinal.
            ODBCResultColumn[] result = new ODBCResultColumn[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                result[i] = ConvertToResultColumn(metadata, i, columns[i]);
            }
            return result;
        }

        private static ODBCResultColumn ConvertToResultColumn(TypeMetadata metadata, int ordinal, TdsColumnMetadata columnMetadata)
        {
            TdsTypeInfo typeInfo = columnMetadata.TypeInfo;
            string catalog = null;
            string schema = "";
            string table = "";
            string columnName = columnMetadata.ColumnName;

            // Table name parts are read from the front. Three or more parts give catalog, schema
            // and table; two give schema and table; one gives the table only. For example, the
            // parts db, dbo and T set all three. With no parts, catalog stays null and schema and
            // table stay empty strings.
            if (columnMetadata.TableNameParts != null)
            {
                if (columnMetadata.TableNameParts.Length >= 3)
                {
                    catalog = columnMetadata.TableNameParts[0];
                    schema = columnMetadata.TableNameParts[1];
                    table = columnMetadata.TableNameParts[2];
                }
                else if (columnMetadata.TableNameParts.Length >= 2)
                {
                    schema = columnMetadata.TableNameParts[0];
                    table = columnMetadata.TableNameParts[1];
                }
                else if (columnMetadata.TableNameParts.Length >= 1)
                {
                    table = columnMetadata.TableNameParts[0];
                }
            }

            // The type enum starts at -99 and keeps that value when a length-dependent case below
            // matches no length. For example, code 38 with length 3 passes -99 on to
            // GetColumnInfo.
            int typeEnum = -99;
            int length = (int)typeInfo.Length;
            int precision = typeInfo.Precision;
            int scale = typeInfo.Scale;
            int columnSize = length;
            // Flag bits: 1 means nullable, 4 means updatable (so read-only is its absence), and 16
            // means identity.
            bool isNullable = (1 & columnMetadata.Flags) > 0;
            // For example, Flags 5 has bits 1 and 4 set, which gives a nullable, updatable (so not
            // read-only), non-identity column. Flags 0 gives a read-only column that is neither
            // nullable nor identity.
            bool isReadOnly = (4 & columnMetadata.Flags) <= 0;
            bool isIdentity = (16 & columnMetadata.Flags) > 0;
            bool isSigned = false;

            // Wire type codes are mapped to type enums here. Codes 31, 55 and 63 raise an error
            // with a fixed message key, and any code not listed raises one keyed by the code
            // itself. Many fixed-size cases set columnSize and precision to -1, which
            // ConvertToColumnInfo-style callers read as no explicit size.
            switch (typeInfo.TypeCode)
            {
                case 31:
                    throw new Exception(ErrorMessages.GetMessage("NULLTYPE"));
                case 50:
                case 104:
                    typeEnum = 3;
                    columnSize = -1;
                    precision = -1;
                    break;
                case 48:
                    typeEnum = 2;
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                case 52:
                    typeEnum = 10;
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                case 56:
                    typeEnum = 11;
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                case 127:
                    typeEnum = 12;
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                case 55:
                case 63:
                    throw new Exception(ErrorMessages.GetMessage("DECIMALTYPE"));
                case 59:
                    typeEnum = 15;
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                case 62:
                    typeEnum = 8;
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                case 122:
                    typeEnum = 7;
                    columnSize = -1;
                    precision = 10;
                    scale = 4;
                    isSigned = true;
                    break;
                case 60:
                    typeEnum = 7;
                    columnSize = -1;
                    precision = 19;
                    scale = 4;
                    isSigned = true;
                    break;
                case 58:
                    typeEnum = 6;
                    scale = 0;
                    columnSize = -1;
                    break;
                case 61:
                    typeEnum = 6;
                    columnSize = -1;
                    scale = 3;
                    break;
                case 36:
                    typeEnum = 9;
                    columnSize = 16;
                    break;
                // The length picks the type enum: 4 gives 11, 2 gives 10, 1 gives 2 and 8 gives
                // 12. Other lengths leave -99, while the size and sign settings still apply.
                case 38:
                    if (length == 4)
                    {
                        typeEnum = 11;
                    }
                    else if (length == 2)
                    {
                        typeEnum = 10;
                    }
                    else if (length == 1)
                    {
                        typeEnum = 2;
                    }
                    else if (length == 8)
                    {
                        typeEnum = 12;
                    }
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                case 106:
                case 108:
                    typeEnum = 7;
                    isSigned = true;
                    break;
                case 109:
                    if (length == 4)
                    {
                        typeEnum = 15;
                    }
                    else if (length == 8)
                    {
                        typeEnum = 8;
                    }
                    columnSize = -1;
                    precision = -1;
                    isSigned = true;
                    break;
                // The type enum is 7 for every length, but precision and scale are set only for
                // length 4, giving 10 and 4, or length 8, giving 19 and 4. Any other length keeps
                // the wire values.
                case 110:
                    typeEnum = 7;
                    if (length == 4)
                    {
                        columnSize = -1;
                        precision = 10;
                        scale = 4;
                    }
                    else if (length == 8)
                    {
                        columnSize = -1;
                        precision = 19;
                        scale = 4;
                    }
                    isSigned = true;
                    break;
                case 111:
                    typeEnum = 6;
                    // A length of 4 gives scale 0, and every other length gives scale 3. Unlike
                    // most cases here, columnSize keeps the wire length.
                    scale = length == 4 ? 0 : 3;
                    break;
                case 40:
                    typeEnum = 5;
                    break;
                case 41:
                    typeEnum = 17;
                    break;
                case 42:
                case 43:
                    typeEnum = 6;
                    break;
                case 35:
                case 39:
                case 47:
                case 99:
                case 167:
                case 175:
                case 231:
                case 239:
                    typeEnum = 16;
                    break;
                case 34:
                case 37:
                case 45:
                case 98:
                case 165:
                case 173:
                    typeEnum = 1;
                    break;
                case 240:
                    typeEnum = 1;
                    // The column size comes from the UDT's maximum byte size instead of the wire
                    // length.
                    columnSize = typeInfo.UdtInfo.MaxByteSize;
                    break;
                case 241:
                    typeEnum = 16;
                    columnSize = int.MaxValue;
                    break;
                default:
                    throw new Exception(ErrorMessages.GetMessage(typeInfo.TypeCode.ToString()));
            }

            // Holds a single key and value pair. IsUnsigned is reported as the opposite of
            // isSigned, so every case that does not set isSigned is reported unsigned, with the
            // value "true".
            List<string> extendedProperties = new List<string>();
            extendedProperties.Add("IsUnsigned");
            extendedProperties.Add(isSigned ? "false" : "true");

            // Uses the TypeMetadata passed in by the caller, whereas ConvertToColumnInfo uses the
            // shared DSTypeMetadata instance.
            ColumnInfo columnInfo = metadata.GetColumnInfo(typeEnum, columnSize, precision, scale);
            return new ODBCResultColumn(ordinal, catalog, schema, table, table, columnName, columnName, columnInfo.TypeEnum, 0, columnInfo.TypeName, columnInfo.DotNetType, columnInfo.Length, false, false, false, isNullable, isReadOnly, isIdentity, false, "", null, extendedProperties);
        }

        private ColumnInfo ConvertToColumnInfo(int typeEnum, int length, int precision, int scale)
        {
            // Size data is adjusted per type enum before the lookup. Type 16 takes its length from
            // the precision. Types 7 and 21 drop the length. Type 5 drops length, precision and
            // scale. Types 6 and 17 drop length and precision. Any other type passes through
            // unchanged.
            switch (typeEnum)
            {
                case 16:
                    length = precision;
                    break;
                case 7:
                case 21:
                    length = -1;
                    break;
                case 5:
                    length = -1;
                    precision = -1;
                    scale = -1;
                    break;
                case 6:
                case 17:
                    length = -1;
                    precision = -1;
                    break;
            }
            return DSTypeMetadata.Instance.GetColumnInfo(typeEnum, length, precision, scale);
        }

        /// <summary>
        /// The returned string is inserted into EXEC statements with string.Format, so the
        /// validator's output becomes part of the command text, not a bound parameter.
        /// </summary>
        private string EncodeIdentifier(String catalog)
        {
            if (_req == null)
            {
                _req = RequestChecker.Create();
            }
            var result = _req.Validator.CheckDatabaseInput(catalog);

            return result;
        }

		/// <summary>
		/// Reads the column descriptions stored under the given extended property name.
		/// </summary>
		/// <param name="columnDescription">Name of the extended property that holds the column descriptions</param>
		/// <returns>List of column descriptions</returns>
		private List<ColumnNameTable> GetDescriptionOfColumns(string columnDescription)
		{
            var descriptions = new List<ColumnNameTable>();
            // Single quotes in the property name are doubled before it is placed inside the '{0}'
            // literal. For example, a name containing O'x is written as O''x. The four fields are
            // read by position as schema, table, column and description.
            var odbcCommand = new OdbcCommand(String.Format(columnDescriptionsQueryFormat, columnDescription.Replace("'", "''")));
            var descriptionCommand = new ODBCCommand(odbcCommand, SConnection);
            ODBCResult descriptionsCommandResult = descriptionCommand.ExecuteReader();
            while (descriptionsCommandResult.Next())
            {
                descriptions.Add(new ColumnNameTable(
                    (string)descriptionsCommandResult.GetValue(0),
                    (string)descriptionsCommandResult.GetValue(1),
                    (string)descriptionsCommandResult.GetValue(2),
                    (string)descriptionsCommandResult.GetValue(3)));
            }
            descriptionsCommandResult.Close();

			return descriptions;
		}


		/// <summary>
		/// Reads the table descriptions stored under the given extended property name.
		/// </summary>
		/// <param name="tableDescription">Name of the extended property that holds the table descriptions</param>
		/// <returns>List of table descriptions</returns>
		private List<TableDescriptionRow> GetDescriptionOfTables(string tableDescription)
		{
            var descriptions = new List<TableDescriptionRow>();
            // Uses the same quote doubling as the column query. The three fields are read by
            // position as schema, table and description.
            var odbcCommand = new OdbcCommand(String.Format(descriptionsQueryFormat, tableDescription.Replace("'", "''")));
            var descriptionCommand = new ODBCCommand(odbcCommand, SConnection);
            ODBCResult descriptionsCommandResult = descriptionCommand.ExecuteReader();
            while (descriptionsCommandResult.Next())
            {
                descriptions.Add(new TableDescriptionRow(
                    (string)descriptionsCommandResult.GetValue(0),
                    (string)descriptionsCommandResult.GetValue(1),
                    (string)descriptionsCommandResult.GetValue(2)));
            }
            descriptionsCommandResult.Close();

			return descriptions;
		}

		/// <summary>
		/// Joins extended properties to columns through major_id and minor_id, matching the object
		/// id and column id. Only properties with the given name are returned, ordered by schema
		/// and then table.
		/// </summary>
		private const string columnDescriptionsQueryFormat
            = @"SELECT
        SCHEMA_NAME(o.schema_id) AS SchemaName       ,
        o.name                   AS TableName,
        c.name                   AS ColumnName,
        e.value                  AS ColumnDescription
FROM
        sys.extended_properties e
INNER JOIN
        sys.all_columns c
ON
        e.major_id = c.object_id
AND     e.minor_id = c.column_id
INNER JOIN
        sys.objects o
ON
        c.object_id = o.object_id
WHERE e.name = '{0}'
ORDER BY SchemaName, TableName";
        /// <summary>
        /// A minor_id of 0 keeps only object-level properties, so column-level descriptions with
        /// the same name are not returned as table descriptions.
        /// </summary>
        private const string descriptionsQueryFormat
           = @"SELECT
        SCHEMA_NAME(o.schema_id) AS SchemaName,
		o.name                   AS TableName,
        e.value                  AS TableDescription

FROM
        sys.extended_properties e
INNER JOIN
        sys.objects o
ON
        e.major_id = o.object_id WHERE e.minor_id = 0 AND e.name = '{0}'";
	}
}
