/*
 * Maps each recognised schema request to fixed SQL over the asys_* tables, and returns null when
 * none matches; a request is recognised when StringUtil.Ay is true for a "SELECT * FROM ASYS_..."
 * constant. It reads the stored Id, ParentId and ConstraintId columns instead of building them,
 * and it separates tables from views by joining to asys_tables on TableType. Only the tables and
 * views requests depend on runtime values, taking their type lists from the metadata provider.
 */
using System;
using System.Text;
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class StaticSchemaQuery : SchemaQueryBase2
	{
		public StaticSchemaQuery(DataConnection connection) : base(connection)
		{
		}

		protected internal override string GetQuery(string restrictions)
		{
			if (StringUtil.Ay("SELECT * FROM ASYS_TABLECOLUMNS", restrictions))
			{
				// The WHERE on t.TableType after the LEFT JOIN drops columns without a matching
				// asys_tables row and keeps only those of 'TABLE' rows. Columns with IsOwnedByDB
				// are reported as not nullable and as identity.
				return @"     SELECT tc.Id, tc.ParentId, tc.ColumnName, tc.Ordinal,
          CASE 
            WHEN tc.IsOwnedByDB THEN 0
            ELSE tc.IsNullable
          END AS IsNullable,
          tc.DataType, tc.IsDbGenerated, tc.IsOwnedByDB as IsIdentity,
          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,
          NULL as Precision, Scale, '' as CollationCatalog, 
          '' as CollationSchema, '' as CollationName, 
          '' as CharacterSetCatalog, '' as CharacterSetSchema, 
          '' as CharacterSetName, 0 as IsMultiSet, 
          t.TableType AS TableType        FROM asys_tablecolumns AS tc LEFT JOIN asys_tables AS t ON tc.ParentId = t.Id WHERE t.TableType IN ('TABLE')";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWCOLUMNS", restrictions))
			{
				// Same as the table-columns query, except that only columns whose table row has
				// type 'VIEW' are kept.
				return @"        SELECT tc.Id, tc.ParentId, tc.ColumnName, tc.Ordinal,
          CASE 
            WHEN tc.IsOwnedByDB THEN 0
            ELSE tc.IsNullable
          END AS IsNullable,
          tc.DataType, tc.IsDbGenerated, tc.IsOwnedByDB as IsIdentity,
          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,
          NULL as Precision, Scale, '' as CollationCatalog, 
          '' as CollationSchema, '' as CollationName, 
          '' as CharacterSetCatalog, '' as CharacterSetSchema, 
          '' as CharacterSetName, 0 as IsMultiSet, 
          t.TableType AS TableType        FROM asys_tablecolumns tc LEFT JOIN asys_tables t ON tc.ParentId = t.Id WHERE t.TableType IN ('VIEW')";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_PROCEDURES", restrictions))
			{
				// Only rows of type 'PROCEDURE' are returned, so functions stored in the same
				// table are left out.
				return @"        SELECT Id, ProcedureName, CatalogName, SchemaName
        FROM asys_procedures WHERE ProcedureType = 'PROCEDURE'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_FUNCTIONS", restrictions))
			{
				// Return-type columns are constants, so every function reports 'string' with zero
				// sizes.
				return @"     SELECT Id, ProcedureName, '' as CatalogName, '' as SchemaName,
          'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,
          0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,
          '' as ReturnCollationSchema, '' as ReturnCollationName,
          '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,
          '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, 
          0 as IsBuiltIn, 0 as IsNiladic
        FROM asys_procedures WHERE ProcedureType = 'FUNCTION'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_PROCEDUREPARAMETERS", restrictions))
			{
				// There is no filter on the parent, so parameters of every procedure and function
				// come back; the function-parameters branch returns the same text.
				return @"     SELECT Id, ParentId, ParameterName, Ordinal, 
          Direction, DataType,
          NULL as MaxLength, NULL as DateTimePrecision,
          NULL as Precision, Scale, ''as CollationCatalog, 
          '' as CollationSchema, '' as CollationName, 
          '' as CharacterSetCatalog, '' as CharacterSetSchema, 
          '' as CharacterSetName, 0 as IsMultiSet,
          Direction as Mode, NULL as [Default]
        FROM asys_procedureparameters";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_FUNCTIONPARAMETERS", restrictions))
			{
				return @"      SELECT Id, ParentId, ParameterName, Ordinal, 
          Direction, DataType,
          NULL as MaxLength, NULL as DateTimePrecision,
          NULL as Precision, Scale, ''as CollationCatalog, 
          '' as CollationSchema, '' as CollationName, 
          '' as CharacterSetCatalog, '' as CharacterSetSchema, 
          '' as CharacterSetName, 0 as IsMultiSet,
          Direction as Mode, NULL as [Default]
        FROM asys_procedureparameters";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_CONSTRAINTS", restrictions))
			{
				// The join on c.TableName = t.Id means TableName holds the table's Id, and only
				// constraints on 'TABLE' rows are kept; the view-constraints branch repeats this
				// with 'VIEW'.
				return @"      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,
          0 as IsInitiallyDeferred, ConstraintType
        FROM asys_constraints c INNER JOIN asys_tables t
          ON c.TableName = t.Id AND t.TableType = 'TABLE'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_CHECKCONSTRAINTS", restrictions))
			{
				// Check constraints are listed by Id with an empty Expression.
				return @"      SELECT Id, '' as Expression
        FROM asys_constraints where ConstraintType='CHECK'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", restrictions))
			{
				// Links constraints to columns, keeping only rows whose constraint's table has
				// type 'TABLE'; the WHERE on t makes the LEFT JOINs act as a filter.
				return @"      SELECT ConstraintId, ColumnId
        FROM asys_constraintcolumns as cc LEFT JOIN asys_constraints as c
        ON cc.ConstraintId = c.Id LEFT JOIN asys_tables as t ON c.TableName = t.Id WHERE t.TableType = 'TABLE'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", restrictions))
			{
				return @"      SELECT Id, '' as UpdateRule, '' as DeleteRule
        FROM asys_constraints where ConstraintType='FOREIGN KEY'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_FOREIGNKEYS", restrictions))
			{
				return @"      SELECT Id, Ordinal, ConstraintId,
          FromColumnId, ToColumnId
        FROM asys_foreignkeys";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWCONSTRAINTS", restrictions))
			{
				return @"      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,
          0 as IsInitiallyDeferred, ConstraintType
        FROM asys_constraints c INNER JOIN asys_tables t
          ON c.TableName = t.Id AND t.TableType = 'VIEW'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", restrictions))
			{
				return @"      SELECT cc.ConstraintId, cc.ColumnId
        FROM asys_constraintcolumns as cc LEFT JOIN asys_constraints as C
        ON cc.ConstraintId = c.Id LEFT JOIN asys_tables as t ON c.TableName = t.Id WHERE t.TableType = 'VIEW'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWFOREIGNKEYS", restrictions))
			{
				// Matches ConstraintType 'FOREIGN KEY_2' and fills every column except Id with a
				// constant.
				return @"     SELECT Id, 0 as Ordinal, '' as ConstraintId,
          '' as FromColumnId, '' as ToColumnId
        FROM asys_constraints where ConstraintType='FOREIGN KEY_2'";
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_VIEWS", restrictions))
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("SELECT ");
				sb.Append("Id, TableName, CatalogName, SchemaName ");
				sb.Append("FROM asys_tables ");
				// The WHERE clause is added only when StringUtil.wF returns false for the value C
				// returns for the provider's fb() result; otherwise all asys_tables rows come
				// back. The tables branch below does the same with fo().
				String tableTypes = C(F.GetMetadataProvider().fb());
				if (!StringUtil.wF(tableTypes))
				{
					sb.Append("WHERE TableType IN (").Append(tableTypes).Append(")");
				}
				return sb.ToString();
			}
			else if (StringUtil.Ay("SELECT * FROM ASYS_TABLES", restrictions))
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("SELECT ");
				sb.Append("Id, TableName, CatalogName, SchemaName ");
				sb.Append("FROM asys_tables ");
				String tableTypes = C(F.GetMetadataProvider().fo());
				if (!StringUtil.wF(tableTypes))
				{
					sb.Append("WHERE TableType IN (").Append(tableTypes).Append(")");
				}
				return sb.ToString();
			}

			// Unmatched requests yield null here, whereas BuiltSchemaQuery returns the request
			// text unchanged.
			return null;
		}
	}
}
