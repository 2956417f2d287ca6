/*
 * Rewrites a fixed set of schema requests into SQL over the sys_tables, sys_tablecolumns,
 * sys_procedures, sys_procedureparameters, sys_primarykeys and sys_foreignkeys tables; each
 * request is recognised when StringUtil.Ay is true for a "SELECT * FROM ASYS_..." constant and the
 * restrictions text. Identifiers are built in SQL rather than read from storage: M builds
 * bracketed keys from name parts, and Y builds underscore-joined primary-key names. The same M
 * expressions are reused across branches so the results link up. A table's Id equals its columns'
 * ParentId and the TableName of its constraints, and a column's Id equals ColumnId in constraint
 * and foreign-key rows.
 */
using System;
using System.Text;
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class BuiltSchemaQuery : SchemaQueryBase2
	{
		public BuiltSchemaQuery(DataConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// Each branch is tried in turn and appends to buf, and the first branch whose Ay test is
		/// true decides the whole query.
		/// </summary>
		protected internal override string GetQuery(string restrictions)
		{
			 StringBuilder buf = new StringBuilder();
			if (StringUtil.Ay("SELECT * FROM ASYS_TABLES", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName" }, "Id"));
				buf.Append(", TableName, CatalogName, SchemaName");
				buf.Append("  FROM sys_tables");
				// The WHERE clause is added only when StringUtil.wF returns false for the value C
				// returns for the provider's fo() result; otherwise every sys_tables row comes
				// back.
				String tableTypes = C(F.GetMetadataProvider().fo());
				if (!StringUtil.wF(tableTypes))
				{
					buf.Append(" WHERE TableType IN (").Append(tableTypes).Append(")");
				}
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWS", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName"}, "Id"));
				buf.Append(", TableName, CatalogName, SchemaName");
				buf.Append("  FROM sys_tables");
				String tableTypes = C(F.GetMetadataProvider().fb());
				if (!StringUtil.wF(tableTypes))
				{
					buf.Append(" WHERE TableType IN (").Append(tableTypes).Append(")");
				}
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_TABLECOLUMNS", restrictions) ||
				StringUtil.Ay("SELECT * FROM ASYS_VIEWCOLUMNS", restrictions))
			{
				buf.Append("SELECT ");
				// Id adds ColumnName as a fourth part, while ParentId uses the same three parts as
				// a table Id, so each column row points back at its table row.
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "Id")).Append(",");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName" }, "ParentId")).Append(",");
				// A column that is both key and read-only is reported as not nullable and as an
				// identity: IsKey 'True' with IsReadOnly 'True' gives IsNullable 0 and IsIdentity
				// 1, whatever IsNullable holds. Length and precision are NULL, and collation and
				// character-set fields are empty strings.
				buf.Append(@"ColumnName, Ordinal,
  CASE 
    WHEN (IsKey = 'True' AND IsReadOnly = 'True') THEN 0
    ELSE (CASE WHEN IsNullable THEN 1 ELSE 0 END)
  END AS IsNullable,
  _EF_DATA_TYPE_(DataType) as DataType,(CASE WHEN IsGeneratedColumn THEN 1 ELSE 0 END) AS IsDbGenerated, (CASE WHEN (IsKey = 'True' AND IsReadOnly = 'True') THEN 1 ELSE 0 END) as IsIdentity,
  NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,
  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, '' as CollationCatalog, 
  '' as CollationSchema, '' as CollationName, 
  '' as CharacterSetCatalog, '' as CharacterSetSchema, 
  '' as CharacterSetName, 0 as IsMultiSet
FROM sys_tablecolumns ");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_PROCEDURES", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "ProcedureName"}, "Id")).Append(",");
				buf.Append("ProcedureName, CatalogName, SchemaName");
				buf.Append(" FROM sys_procedures");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_FUNCTIONS", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "Id")).Append(",");
				// Return-type fields are constants, so every function reports 'string' with zero
				// sizes, and catalog and schema come back empty even though Id is built from the
				// stored names.
				buf.Append(@"ProcedureName, '' as CatalogName, '' as SchemaName,
");buf.Append(@"  'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,
");buf.Append(@"  0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,
");buf.Append(@"  '' as ReturnCollationSchema, '' as ReturnCollationName,
");buf.Append(@"  '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,
");buf.Append(@"  '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, 
");buf.Append(@"  0 as IsBuiltIn, 0 as IsNiladic
");buf.Append("FROM sys_procedures WHERE ProcedureType = 'FUNCTION'");

			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_PROCEDUREPARAMETERS", restrictions) ||
				StringUtil.Ay("SELECT * FROM ASYS_FUNCTIONPARAMETERS", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "ProcedureName", "ColumnName" }, "Id")).Append(",");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "ParentId")).Append(",");
				// Direction 1 maps to 'IN', and any other value, including NULL, maps to 'INOUT';
				// Mode repeats the same mapping.
				buf.Append(@" ColumnName as ParameterName, Ordinal, 
");buf.Append(@"  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Direction, _EF_DATA_TYPE_(DataType) as DataType,
");buf.Append(@"  NULL as MaxLength, NULL as DateTimePrecision,
");buf.Append(@"  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, ''as CollationCatalog, 
");buf.Append(@"  '' as CollationSchema, '' as CollationName, 
");buf.Append(@"  '' as CharacterSetCatalog, '' as CharacterSetSchema, 
");buf.Append(@"  '' as CharacterSetName, 0 as IsMultiSet,
");buf.Append(@"  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Mode, NULL as [Default]
");buf.Append("FROM sys_procedureparameters ");
				buf.Append(" ORDER BY Id");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_CONSTRAINTS", restrictions))
			{
				buf.Append("SELECT ");
				// Primary-key rows get a Y-built Id such as 'pk_orders_id' for table orders and
				// column id, and that value is reused as ConstraintName. The TableName column
				// holds the table's M-built Id, not its bare name.
				buf.Append(Y(new string[] { "'pk'", "TableName", "ColumnName" }, "Id")).Append(",");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName"}, "TableName")).Append(",");
				buf.Append(Y(new string[] { "'pk'", "TableName", "ColumnName" }, "ConstraintName")).Append(",");
				buf.Append(@"0 as IsDeferrable,");
				buf.Append(@"0 as IsInitiallyDeferred,"); 
				buf.Append(@"'PRIMARY KEY' AS ConstraintType");
				buf.Append(" FROM sys_primarykeys");
				// Foreign-key rows use ForeignKeyName for both Id and ConstraintName, and only
				// rows of type FOREIGNKEY_TYPE_IMPORT are kept; UNION also drops duplicate rows
				// across the two halves.
				buf.Append(" UNION SELECT ");
				buf.Append("ForeignKeyName AS Id,");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName"}, "TableName")).Append(",");
				buf.Append("ForeignKeyName AS ConstraintName,");
				buf.Append(@"0 as IsDeferrable,");
				buf.Append(@"0 as IsInitiallyDeferred,");
				buf.Append(@"'FOREIGN KEY' AS ConstraintType");
				buf.Append(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_CHECKCONSTRAINTS", restrictions))
			{
				// WHERE 0 = 1 yields no rows while still giving the result its id and Expression
				// columns.
				buf.Append("SELECT '' as id, '' as Expression FROM sys_primarykeys WHERE 0 = 1");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", restrictions) ||
			      	StringUtil.Ay("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", restrictions))
			{
				buf.Append("SELECT ");
				// ConstraintId uses the same Y expression as the constraints branch, and ColumnId
				// uses the same four-part M expression as column Ids, so these rows join
				// constraints to columns.
				buf.Append(Y(new string[] { "'pk'", "TableName", "ColumnName" }, "ConstraintId")).Append(",");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName"}, "ColumnId"));
				buf.Append(" FROM sys_primarykeys");
				buf.Append(" UNION SELECT ");
				buf.Append("ForeignKeyName AS ConstraintId,");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "ColumnId"));
				buf.Append(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append("ForeignKeyName AS Id,");
				buf.Append("'' as UpdateRule, '' as DeleteRule");
				buf.Append(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_FOREIGNKEYS", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append("ForeignKeyName AS Id,");
				buf.Append("_ROW_NUMBER_() as Ordinal,");
				buf.Append("ForeignKeyName AS ConstraintId,");
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "FromColumnId")).Append(",");
				// ToColumnId is built from the Referenced* name parts, so it equals the column Id
				// of the referenced column.
				buf.Append(M(new string[] { "ReferencedCatalogName", "ReferencedSchemaName", "ReferencedTableName", "ReferencedColumnName" }, "ToColumnId"));
				buf.Append(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWCONSTRAINTS", restrictions))
			{
				// Each half of the UNION is wrapped in parentheses so that the AND filter appended
				// after its join stays inside that half.
				buf.Append("(SELECT ");
				buf.Append(Y(new string[] { "'pk'", "c.TableName", "c.ColumnName" }, "Id")).Append(",");
				buf.Append(M(new string[] { "c.CatalogName", "c.SchemaName", "c.TableName"}, "TableName")).Append(",");
				buf.Append(Y(new string[] { "'pk'", "c.TableName", "c.ColumnName" }, "ConstraintName")).Append(",");
				buf.Append(@"0 as IsDeferrable,");
				buf.Append(@"0 as IsInitiallyDeferred,"); 
				buf.Append(@"'PRIMARY KEY' AS ConstraintType");
				buf.Append(@" FROM sys_primarykeys c INNER JOIN sys_tables  t
   ON c.CatalogName = t.CatalogName AND c.SchemaName = t.SchemaName AND c.TableName = t.TableName");
				// The type list from fb() is computed once and reused for the foreign-key half, so
				// both halves keep only constraints whose table row has one of those types.
				String tableTypes = C(F.GetMetadataProvider().fb());
				if (!StringUtil.wF(tableTypes))
				{
					buf.Append(" AND t.TableType IN (").Append(tableTypes).Append(")");
				}
				buf.Append(")");
				buf.Append(" UNION (SELECT ");
				buf.Append(" ForeignKeyName AS Id,");
				buf.Append(M(new string[] { "c.CatalogName", "c.SchemaName", "c.TableName" }, "TableName")).Append(",");
				buf.Append("ForeignKeyName AS ConstraintName,");
				buf.Append(@"0 as IsDeferrable,");
				buf.Append(@"0 as IsInitiallyDeferred,");
				buf.Append(@"'FOREIGN KEY' AS ConstraintType");
				buf.Append(@" FROM sys_foreignkeys c INNER JOIN sys_tables  t
   ON c.CatalogName = t.CatalogName AND c.SchemaName = t.SchemaName AND c.TableName = t.TableName WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
				if (!StringUtil.wF(tableTypes))
				{
					buf.Append(" AND t.TableType IN (").Append(tableTypes).Append(")");
				}
				buf.Append(")");
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWFOREIGNKEYS", restrictions))
			{
				buf.Append("SELECT ");
				buf.Append("ForeignKeyName AS Id,");
				buf.Append("_ROW_NUMBER_() AS Ordinal,");
				buf.Append("ForeignKeyName AS ConstraintId,");
				// From and To follow the foreign keys branch: the referenced column fills ToColumnId.
				buf.Append(M(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "FromColumnId")).Append(",");
				buf.Append(M(new string[] { "ReferencedCatalogName", "ReferencedSchemaName", "ReferencedTableName", "ReferencedColumnName" }, "ToColumnId"));
				// This branch uses the same import-type filter as the foreign keys branch and has
				// no join to sys_tables, so its rows are not limited by TableType.
				buf.Append(" FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'");
			}

			// An empty buf means no branch matched, and the restrictions string is then returned
			// unchanged.
			if (buf.Length == 0)
			{
				return restrictions;
			}
			else
			{
				return buf.ToString();
			}
		}

		/// <summary>
		/// Y joins the SQL expressions with '_' inside CONCAT and then removes every '__'. For
		/// 'pk', TableName 'orders' and ColumnName 'id' it yields 'pk_orders_id'; with an empty
		/// TableName, CONCAT gives 'pk__id' and REPLACE turns it into 'pkid'. The AS clause is
		/// added only when StringUtil.wF returns false for alias.
		/// </summary>
		private static string Y(string[] components, string alias)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("REPLACE(CONCAT(");
			for (int n = 0; n < components.Length; n++)
			{
				if (n != 0)
				{
					sb.Append(", '_' ,");
				}
			  	sb.Append(components[n]);
			}
			sb.Append("), '__', '')");
			if (!StringUtil.wF(alias))
			{
				sb.Append(" AS ");
				sb.Append(alias);
			}
			return sb.ToString();
		}

		/// <summary>
		/// M wraps each part in square brackets via CONCAT and then deletes every '[]', so empty
		/// parts drop out of the key. For catalog 'db', an empty schema and table 't', CONCAT gives
		/// '[db][][t]' and REPLACE gives '[db][t]'. Parts are column expressions spliced directly
		/// into the SQL text.
		/// </summary>
		private static string M(string[] components, string alias)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("REPLACE(CONCAT('[',");
			for (int n = 0; n < components.Length; n++)
			{
				if (n != 0)
				{
					sb.Append(", '][' ,");
				}
			  	sb.Append(components[n]);
			}
			sb.Append(",']'), '[]', '')");
			if (!StringUtil.wF(alias))
			{
				sb.Append(" AS ");
				sb.Append(alias);
			}
			return sb.ToString();
		}
	}
}
