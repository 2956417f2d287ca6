/*
 * Rewrites a schema collection request of the form "SELECT * FROM ASYS_..." into SQL over the sys_
 * catalog tables, and returns that text from fK. fK compares the request against each known
 * collection name with jF.on and appends the replacement query to an hdR builder through GM. Input
 * that matches no collection comes back unchanged. Composite ids are built inside the SQL by two
 * helpers. Name wraps parts as [a][b][c], and Identity joins them with underscores; both use
 * REPLACE to squeeze out empty parts. Table and view lists are narrowed by a type list that OsK.n
 * builds from bzq.Rb().
 */
#pragma warning disable 1591
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;

namespace fi240Q
{
	internal sealed class Osd : OsK
	{
		public Osd(sV connection)
			:
			base(connection)
		{
		}

		/// <summary>
		/// Each matched branch fills one builder, and its text is returned at the end. Some
		/// branches serve two collection names with one query: table and view columns, procedure
		/// and function parameters, and constraint and view-constraint columns. The view variants
		/// served this way are not narrowed by table type.
		/// </summary>
		protected internal override string fK(string collection)
		{
			hdR sb = new hdR();
			if(jF.on("SELECT * FROM ASYS_TABLES", collection))
			{
				sb.GM("SELECT ");
				// Builds the table Id in bracketed form. For example, CatalogName '', SchemaName
				// 'S' and TableName 'T' give "[][S][T]", which becomes "[S][T]" once the empty
				// pair is removed.
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName" }, "Id"));
				sb.GM(", TableName, CatalogName, SchemaName");
				sb.GM("  FROM sys_tables");
				// Tables use the ff list and views use the fX list. The text from OsK.n is placed
				// inside IN ( ), so it has to be a SQL value list.
				string tableTypes = OsK.n(bzq.Rb().ff());
				// The filter is added only when jF.oI(tableTypes) is false; otherwise every row of
				// sys_tables is listed. The leading space keeps WHERE apart from the table name.
				if(!jF.oI(tableTypes))
				{
					sb.GM(" WHERE TableType IN (").GM(tableTypes).GM(")");

				}
			}
			else if(jF.on("SELECT * FROM ASYS_VIEWS", collection))
			{
				sb.GM("SELECT ");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName" }, "Id"));
				sb.GM(", TableName, CatalogName, SchemaName");
				sb.GM("  FROM sys_tables");
				// Same query as the table branch, but filtered by the fX type list instead of ff.
				string tableTypes = OsK.n(bzq.Rb().fX());
				if(!jF.oI(tableTypes))
				{
					sb.GM(" WHERE TableType IN (").GM(tableTypes).GM(")");

				}
			}
			else if(jF.on("SELECT * FROM ASYS_TABLECOLUMNS", collection) ||
				jF.on("SELECT * FROM ASYS_VIEWCOLUMNS", collection))
			{
				sb.GM("SELECT ");
				// A column Id has four parts and its ParentId has three. The ParentId therefore
				// matches the table Id built the same way in the table and view branches.
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "Id")).GM(",");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName" }, "ParentId")).GM(",");
				// A column that is both key and read-only reports IsNullable 0 and IsIdentity 1.
				// For other columns the IsNullable boolean maps to 1 or 0. The remaining shape
				// columns are constant NULL or '' values.
				sb.GM("ColumnName, Ordinal,\n" +
					"  CASE \n" +
					"    WHEN (IsKey = 'True' AND IsReadOnly = 'True') THEN 0\n" +
					"    ELSE (CASE WHEN IsNullable THEN 1 ELSE 0 END)\n" +
					"  END AS IsNullable,\n" +
					"  _EF_DATA_TYPE_(DataType) as DataType,(CASE WHEN IsGeneratedColumn THEN 1 ELSE 0 END) AS IsDbGenerated, (CASE WHEN (IsKey = 'True' AND IsReadOnly = 'True') THEN 1 ELSE 0 END) as IsIdentity,\n" +
					"  NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n" +
					"  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, '' as CollationCatalog, \n" +
					"  '' as CollationSchema, '' as CollationName, \n" +
					"  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" +
					"  '' as CharacterSetName, 0 as IsMultiSet\n" +
					"FROM sys_tablecolumns ");
			}
			else if(jF.on("SELECT * FROM ASYS_PROCEDURES", collection))
			{
				sb.GM("SELECT ");
				// Unlike the function branch, there is no ProcedureType filter here, so every row
				// of sys_procedures is listed.
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "Id")).GM(",");
				sb.GM("ProcedureName, CatalogName, SchemaName");
				sb.GM(" FROM sys_procedures");
			}
			else if(jF.on("SELECT * FROM ASYS_FUNCTIONS", collection))
			{
				sb.GM("SELECT ");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "Id")).GM(",");
				// Function rows carry fixed return metadata and blank catalog and schema names;
				// only Id and ProcedureName come from the table.
				sb.GM("ProcedureName, '' as CatalogName, '' as SchemaName,\n");
				sb.GM("  'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,\n");
				sb.GM("  0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,\n");
				sb.GM("  '' as ReturnCollationSchema, '' as ReturnCollationName,\n");
				sb.GM("  '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,\n");
				sb.GM("  '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, \n");
				sb.GM("  0 as IsBuiltIn, 0 as IsNiladic\n");
				sb.GM("FROM sys_procedures WHERE ProcedureType = 'FUNCTION'");
			}
			else if(jF.on("SELECT * FROM ASYS_PROCEDUREPARAMETERS", collection) ||
				jF.on("SELECT * FROM ASYS_FUNCTIONPARAMETERS", collection))
			{
				sb.GM("SELECT ");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "ProcedureName", "ColumnName" }, "Id")).GM(",");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "ParentId")).GM(",");
				sb.GM(" ColumnName as ParameterName, Ordinal, \n");
				// A Direction of 1 maps to 'IN' and any other value maps to 'INOUT'. The same CASE
				// is repeated for Mode.
				sb.GM("  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Direction, _EF_DATA_TYPE_(DataType) as DataType,\n");
				sb.GM("  NULL as MaxLength, NULL as DateTimePrecision,\n");
				sb.GM("  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, ''as CollationCatalog, \n");
				sb.GM("  '' as CollationSchema, '' as CollationName, \n");
				sb.GM("  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n");
				sb.GM("  '' as CharacterSetName, 0 as IsMultiSet,\n");
				sb.GM("  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Mode, NULL as [Default]\n");
				sb.GM("FROM sys_procedureparameters ");
				// Id here is the alias built from the bracketed parameter name, so rows are sorted
				// by that text.
				sb.GM(" ORDER BY Id");
			}
			else if(jF.on("SELECT * FROM ASYS_CONSTRAINTS", collection))
			{
				sb.GM("SELECT ");
				// Primary-key ids come from Identity. For example, 'pk', 'Orders' and 'Id' give
				// "pk_Orders_Id". Because ColumnName is part of the id, there is one row per key
				// column.
				sb.GM(Identity(new string[] { "'pk'", "TableName", "ColumnName" }, "Id")).GM(",");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName" }, "TableName")).GM(",");
				sb.GM(Identity(new string[] { "'pk'", "TableName", "ColumnName" }, "ConstraintName")).GM(",");
				sb.GM("0 as IsDeferrable,");
				sb.GM("0 as IsInitiallyDeferred,");
				sb.GM("'PRIMARY KEY' AS ConstraintType");
				sb.GM(" FROM sys_primarykeys");
				// UNION appends the foreign keys and drops duplicate rows. Only foreign keys of
				// type 'FOREIGNKEY_TYPE_IMPORT' are included.
				sb.GM(" UNION SELECT ");
				sb.GM("ForeignKeyName AS Id,");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName" }, "TableName")).GM(",");
				sb.GM("ForeignKeyName AS ConstraintName,");
				sb.GM("0 as IsDeferrable,");
				sb.GM("0 as IsInitiallyDeferred,");
				sb.GM("'FOREIGN KEY' AS ConstraintType");
				sb.GM(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if(jF.on("SELECT * FROM ASYS_CHECKCONSTRAINTS", collection))
			{
				// WHERE 0 = 1 returns the id and Expression columns with no rows.
				sb.GM("SELECT '' as id, '' as Expression FROM sys_primarykeys WHERE 0 = 1");
			}
			else if(jF.on("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", collection) ||
				jF.on("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", collection))
			{
				sb.GM("SELECT ");
				// These expressions match the constraint Id from the constraints branch and the
				// column Id from the columns branch, so the rows link the two.
				sb.GM(Identity(new string[] { "'pk'", "TableName", "ColumnName" }, "ConstraintId")).GM(",");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "ColumnId"));
				sb.GM(" FROM sys_primarykeys");
				sb.GM(" UNION SELECT ");
				sb.GM("ForeignKeyName AS ConstraintId,");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "ColumnId"));
				sb.GM(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if(jF.on("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", collection))
			{
				sb.GM("SELECT ");
				sb.GM("ForeignKeyName AS Id,");
				sb.GM("'' as UpdateRule, '' as DeleteRule");
				sb.GM(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if(jF.on("SELECT * FROM ASYS_FOREIGNKEYS", collection))
			{
				sb.GM("SELECT ");
				sb.GM("ForeignKeyName AS Id,");
				// Ordinal is taken from _ROW_NUMBER_() instead of a stored column.
				sb.GM("_ROW_NUMBER_() as Ordinal,");
				sb.GM("ForeignKeyName AS ConstraintId,");
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "FromColumnId")).GM(",");
				// ToColumnId uses the Referenced* columns in the same bracketed form as
				// FromColumnId, so it matches a column Id.
				sb.GM(Name(new string[] { "ReferencedCatalogName", "ReferencedSchemaName", "ReferencedTableName", "ReferencedColumnName" }, "ToColumnId"));
				sb.GM(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if(jF.on("SELECT * FROM ASYS_VIEWCONSTRAINTS", collection))
			{
				sb.GM("(SELECT ");
				// The c. prefixes are required because both joined tables have CatalogName,
				// SchemaName and TableName columns.
				sb.GM(Identity(new string[] { "'pk'", "c.TableName", "c.ColumnName" }, "Id")).GM(",");
				sb.GM(Name(new string[] { "c.CatalogName", "c.SchemaName", "c.TableName" }, "TableName")).GM(",");
				sb.GM(Identity(new string[] { "'pk'", "c.TableName", "c.ColumnName" }, "ConstraintName")).GM(",");
				sb.GM("0 as IsDeferrable,");
				sb.GM("0 as IsInitiallyDeferred,");
				sb.GM("'PRIMARY KEY' AS ConstraintType");
				sb.GM(" FROM sys_primarykeys c INNER JOIN sys_tables  t\n");
				sb.GM("   ON c.CatalogName = t.CatalogName AND c.SchemaName = t.SchemaName AND c.TableName = t.TableName");
				// The view type list is computed once here and reused in both halves of the UNION.
				string tableTypes = OsK.n(bzq.Rb().fX());
				if(!jF.oI(tableTypes))
				{
					// In this half the filter extends the ON clause. With an INNER JOIN, this
					// drops non-matching rows just as a WHERE would.
					sb.GM(" AND t.TableType IN (").GM(tableTypes).GM(")");

				}
				sb.GM(")");
				sb.GM(" UNION (SELECT ");
				sb.GM(" ForeignKeyName AS Id,");
				sb.GM(Name(new string[] { "c.CatalogName", "c.SchemaName", "c.TableName" }, "TableName")).GM(",");
				sb.GM("ForeignKeyName AS ConstraintName,");
				sb.GM("0 as IsDeferrable,");
				sb.GM("0 as IsInitiallyDeferred,");
				sb.GM("'FOREIGN KEY' AS ConstraintType");
				sb.GM(" FROM sys_foreignkeys c INNER JOIN sys_tables  t\n");
				sb.GM("   ON c.CatalogName = t.CatalogName AND c.SchemaName = t.SchemaName AND c.TableName = t.TableName WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
				// This half already has a WHERE, so the filter is added with AND.
				if(!jF.oI(tableTypes))
				{
					sb.GM(" AND t.TableType IN (").GM(tableTypes).GM(")");

				}
				sb.GM(")");
			}
			else if(jF.on("SELECT * FROM ASYS_VIEWFOREIGNKEYS", collection))
			{
				sb.GM("SELECT ");
				sb.GM("ForeignKeyName AS Id,");
				sb.GM("_ROW_NUMBER_() AS Ordinal,");
				sb.GM("ForeignKeyName AS ConstraintId,");
				// The From and To column ids follow the same order as the table version.
				sb.GM(Name(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "FromColumnId")).GM(",");
				sb.GM(Name(new string[] { "ReferencedCatalogName", "ReferencedSchemaName", "ReferencedTableName", "ReferencedColumnName" }, "ToColumnId"));
				sb.GM(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else
			{
				// An unmatched request is returned as it was given, so the caller runs the
				// original text.
				return collection;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds REPLACE(CONCAT(p1, '_', p2, ...), '__', '') and aliases the result as newName.
		/// </summary>
		private static string Identity(string[] identifiers, string newName)
		{
			hdR concatCast = new hdR();
			concatCast.GM("REPLACE(CONCAT(");
			for(int i = 0; i < identifiers.Length; i++)
			{
				if(i != 0)
				{
					// A separator goes before every part except the first, so n parts get n - 1
					// separators.
					concatCast.GM(", '_' ," );
				}
				concatCast.GM(identifiers[i]);
			}
			// An empty middle part leaves a double underscore that is then removed. For example,
			// 'pk', '' and 'Id' give "pk__Id", which becomes "pkId".
			concatCast.GM("), '__', '')");
			// The alias is added only when jF.oI(newName) is false.
			if (!jF.oI(newName)) {
				concatCast.GM(" AS ");
				concatCast.GM(newName);
			}
			return concatCast.ToString();
		}

		/// <summary>
		/// Builds REPLACE(CONCAT('[', p1, '][', p2, ..., ']'), '[]', '') and aliases the result as
		/// newName, so parts read as [p1][p2].
		/// </summary>
		private static string Name(string[] identifiers, string newName)
		{
			hdR concatCast = new hdR();
			concatCast.GM("REPLACE(CONCAT('[',");
			for(int i = 0; i < identifiers.Length; i++)
			{
				if(i != 0)
				{
					concatCast.GM(", '][' ," );
				}
				concatCast.GM(identifiers[i]);
			}
			// Removing "[]" drops each empty part together with its brackets.
			concatCast.GM(",']'), '[]', '')");
			if (!jF.oI(newName)) {
				concatCast.GM(" AS ");
				concatCast.GM(newName);
			}
			return concatCast.ToString();
		}
	}
}
