/*
 * Maps each known schema collection request ("SELECT * FROM ASYS_...") to SQL over the asys_
 * tables, through the same fK override used by the other OsK subclass. fK walks a nested if-else
 * chain. At each level e holds the negated jF.on result for one collection name, and the first
 * match sets d to fixed SQL text. For tables and views, d is instead text built in an hdR with an
 * optional type filter from OsK.n. A request that matches nothing leaves d null, and fK returns
 * that null. Column and constraint queries find the table type by joining asys_tables on the
 * parent or table id.
 */
using System.Diagnostics.CodeAnalysis;
namespace fi240Q
{
    internal sealed class Ost : OsK
    {
        public Ost(sV a) : base(a)
        {
        }
        /// <summary>
        /// Each test reassigns e, so e carries only the most recent comparison. Every path assigns
        /// d before the single return, so the compiler accepts it as definitely assigned.
        /// </summary>
        protected internal override string fK(string a)
        {
            // b and c are used only by the view and table branches, which need an optional WHERE
            // clause.
            hdR b;
            string c, d;
            // e is true when the request does not match, so each nested "if (!e)" is the matching
            // case.
            bool e = !jF.on("SELECT * FROM ASYS_TABLECOLUMNS", a);
            if (!e)
            {
                // A column owned by the database reports IsNullable 0 and IsIdentity true;
                // otherwise IsNullable is copied. Because the WHERE tests t.TableType, a column
                // with no matching parent in asys_tables has a NULL type and is dropped, despite
                // the LEFT JOIN.
                d = "     SELECT tc.Id, tc.ParentId, tc.ColumnName, tc.Ordinal,\n" + "          CASE \n" + @"            WHEN tc.IsOwnedByDB THEN 0
            ELSE tc.IsNullable
          END AS IsNullable,
          tc.DataType, tc.IsDbGenerated, tc.IsOwnedByDB as IsIdentity,
          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,
          NULL as Precision, Scale, '' as CollationCatalog, 
          '' as CollationSchema, '' as CollationName, 
          '' as CharacterSetCatalog, '' as CharacterSetSchema, 
          '' as CharacterSetName, 0 as IsMultiSet, 
          t.TableType AS TableType" + @"        FROM asys_tablecolumns AS tc LEFT JOIN asys_tables AS t ON tc.ParentId = t.Id WHERE t.TableType IN ('TABLE')";
            }
            else
            {
                e = !jF.on("SELECT * FROM ASYS_VIEWCOLUMNS", a);
                if (!e)
                {
                    // Same query as the table-column branch, except that it keeps parents of type
                    // 'VIEW'.
                    d = "        SELECT tc.Id, tc.ParentId, tc.ColumnName, tc.Ordinal,\n" + "          CASE \n" + @"            WHEN tc.IsOwnedByDB THEN 0
            ELSE tc.IsNullable
          END AS IsNullable,
          tc.DataType, tc.IsDbGenerated, tc.IsOwnedByDB as IsIdentity,
          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,
          NULL as Precision, Scale, '' as CollationCatalog, 
          '' as CollationSchema, '' as CollationName, 
          '' as CharacterSetCatalog, '' as CharacterSetSchema, 
          '' as CharacterSetName, 0 as IsMultiSet, 
          t.TableType AS TableType" + @"        FROM asys_tablecolumns tc LEFT JOIN asys_tables t ON tc.ParentId = t.Id WHERE t.TableType IN ('VIEW')";
                }
                else
                {
                    e = !jF.on("SELECT * FROM ASYS_PROCEDURES", a);
                    if (!e)
                    {
                        // Limited to ProcedureType 'PROCEDURE', so functions are listed only by
                        // the next branch.
                        d = "        SELECT Id, ProcedureName, CatalogName, SchemaName\n" + "        FROM asys_procedures WHERE ProcedureType = 'PROCEDURE'";
                    }
                    else
                    {
                        e = !jF.on("SELECT * FROM ASYS_FUNCTIONS", a);
                        if (!e)
                        {
                            // Function rows take Id and ProcedureName from asys_procedures. Every
                            // return and flag column is a constant, and catalog and schema names
                            // are blank.
                            d = "     SELECT Id, ProcedureName, '' as CatalogName, '' as SchemaName,\n" + "          'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,\n" + "          0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,\n" + "          '' as ReturnCollationSchema, '' as ReturnCollationName,\n" + "          '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,\n" + "          '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, \n" + "          0 as IsBuiltIn, 0 as IsNiladic\n" + "        FROM asys_procedures WHERE ProcedureType = 'FUNCTION'";
                        }
                        else
                        {
                            e = !jF.on("SELECT * FROM ASYS_PROCEDUREPARAMETERS", a);
                            if (!e)
                            {
                                // Parameters are read as stored, with Direction copied again as
                                // Mode. No ProcedureType filter is applied, so function parameters
                                // are included too.
                                d = "     SELECT Id, ParentId, ParameterName, Ordinal, \n" + "          Direction, DataType,\n" + "          NULL as MaxLength, NULL as DateTimePrecision,\n" + "          NULL as Precision, Scale, ''as CollationCatalog, \n" + "          '' as CollationSchema, '' as CollationName, \n" + "          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" + "          '' as CharacterSetName, 0 as IsMultiSet,\n" + "          Direction as Mode, NULL as [Default]\n" + "        FROM asys_procedureparameters";
                            }
                            else
                            {
                                e = !jF.on("SELECT * FROM ASYS_FUNCTIONPARAMETERS", a);
                                if (!e)
                                {
                                    // Apart from leading whitespace, this is the same text as the
                                    // procedure-parameter query, so both collections return the
                                    // same rows.
                                    d = "      SELECT Id, ParentId, ParameterName, Ordinal, \n" + "          Direction, DataType,\n" + "          NULL as MaxLength, NULL as DateTimePrecision,\n" + "          NULL as Precision, Scale, ''as CollationCatalog, \n" + "          '' as CollationSchema, '' as CollationName, \n" + "          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" + "          '' as CharacterSetName, 0 as IsMultiSet,\n" + "          Direction as Mode, NULL as [Default]\n" + "        FROM asys_procedureparameters";
                                }
                                else
                                {
                                    e = !jF.on("SELECT * FROM ASYS_CONSTRAINTS", a);
                                    if (!e)
                                    {
                                        // The join compares c.TableName with t.Id, so a
                                        // constraint's TableName holds its table's Id. The type
                                        // test sits in the ON clause of an INNER JOIN, which drops
                                        // constraints on anything that is not a 'TABLE'.
                                        d = "      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,\n" + @"          0 as IsInitiallyDeferred, ConstraintType
        FROM asys_constraints c INNER JOIN asys_tables t
          ON c.TableName = t.Id AND t.TableType = 'TABLE'";
                                    }
                                    else
                                    {
                                        e = !jF.on("SELECT * FROM ASYS_CHECKCONSTRAINTS", a);
                                        if (!e)
                                        {
                                            // Lists only 'CHECK' constraints, with Expression
                                            // always ''.
                                            d = "      SELECT Id, '' as Expression\n" + "        FROM asys_constraints where ConstraintType='CHECK'";
                                        }
                                        else
                                        {
                                            e = !jF.on("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", a);
                                            if (!e)
                                            {
                                                // The constraint join is on cc.ConstraintId.
                                                // The WHERE test on t.TableType
                                                // drops rows that have no table of type 'TABLE'.
                                                d = "      SELECT ConstraintId, ColumnId\n" + "        FROM asys_constraintcolumns as cc LEFT JOIN asys_constraints as c\n" + "        ON cc.ConstraintId = c.Id LEFT JOIN asys_tables as t ON c.TableName = t.Id WHERE t.TableType = 'TABLE'";
                                            }
                                            else
                                            {
                                                e = !jF.on("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", a);
                                                if (!e)
                                                {
                                                    // Lists only 'FOREIGN KEY' constraints. UpdateRule
                                                    // and DeleteRule are always ''.
                                                    d = "      SELECT Id, '' as UpdateRule, '' as DeleteRule\n" + "        FROM asys_constraints where ConstraintType='FOREIGN KEY'";
                                                }
                                                else
                                                {
                                                    e = !jF.on("SELECT * FROM ASYS_FOREIGNKEYS", a);
                                                    if (!e)
                                                    {
                                                        // Reads asys_foreignkeys directly, with no
                                                        // table-type filter.
                                                        d = "      SELECT Id, Ordinal, ConstraintId,\n" + @"          FromColumnId, ToColumnId
        FROM asys_foreignkeys";
                                                    }
                                                    else
                                                    {
                                                        e = !jF.on("SELECT * FROM ASYS_VIEWCONSTRAINTS", a);
                                                        if (!e)
                                                        {
                                                            // Same join as the table-constraint branch, but it
                                                            // keeps constraints whose table has type 'VIEW'.
                                                            d = "      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,\n" + @"          0 as IsInitiallyDeferred, ConstraintType
        FROM asys_constraints c INNER JOIN asys_tables t
          ON c.TableName = t.Id AND t.TableType = 'VIEW'";
                                                        }
                                                        else
                                                        {
                                                            e = !jF.on("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", a);
                                                            if (!e)
                                                            {
                                                                // Same shape as the constraint-column query, with
                                                                // the WHERE keeping only 'VIEW' parents. Rows whose
                                                                // constraint or table is missing have a NULL type
                                                                // and are dropped.
                                                                d = "      SELECT cc.ConstraintId, cc.ColumnId\n" + "        FROM asys_constraintcolumns as cc LEFT JOIN asys_constraints as C\n" + "        ON cc.ConstraintId = c.Id LEFT JOIN asys_tables as t ON c.TableName = t.Id WHERE t.TableType = 'VIEW'";
                                                            }
                                                            else
                                                            {
                                                                e = !jF.on("SELECT * FROM ASYS_VIEWFOREIGNKEYS", a);
                                                                if (!e)
                                                                {
                                                                    // Every column except Id is a constant, and rows are
                                                                    // limited to constraints whose ConstraintType is
                                                                    // 'FOREIGN KEY_2'.
                                                                    d = "     SELECT Id, 0 as Ordinal, '' as ConstraintId,\n" + "          '' as FromColumnId, '' as ToColumnId\n" + "        FROM asys_constraints where ConstraintType='FOREIGN KEY_2'";
                                                                }
                                                                else
                                                                {
                                                                    e = !jF.on("SELECT * FROM ASYS_VIEWS", a);
                                                                    if (!e)
                                                                    {
                                                                        // The view query is built in a builder because its
                                                                        // WHERE clause is added only when a view type list
                                                                        // exists.
                                                                        b = new hdR();
                                                                        b.GM("SELECT ");
                                                                        b.GM("Id, TableName, CatalogName, SchemaName ");
                                                                        // The trailing space keeps the table name apart from
                                                                        // the WHERE that may follow.
                                                                        b.GM("FROM asys_tables ");
                                                                        // Views use the fX type list; the table branch uses
                                                                        // ff.
                                                                        c = OsK.n(bzq.Rb().fX());
                                                                        // e now holds the jF.oI result, so a true value
                                                                        // skips the filter and lists every row of
                                                                        // asys_tables.
                                                                        e = jF.oI(c);
                                                                        if (!e)
                                                                        {
                                                                            b.GM("WHERE TableType IN (").GM(c).GM(")");
                                                                        }

                                                                        d = b.ToString();
                                                                    }
                                                                    else
                                                                    {
                                                                        e = !jF.on("SELECT * FROM ASYS_TABLES", a);
                                                                        if (!e)
                                                                        {
                                                                            b = new hdR();
                                                                            b.GM("SELECT ");
                                                                            b.GM("Id, TableName, CatalogName, SchemaName ");
                                                                            b.GM("FROM asys_tables ");
                                                                            // Same construction as the view branch, with the ff
                                                                            // type list.
                                                                            c = OsK.n(bzq.Rb().ff());
                                                                            e = jF.oI(c);
                                                                            if (!e)
                                                                            {
                                                                                b.GM("WHERE TableType IN (").GM(c).GM(")");
                                                                            }

                                                                            d = b.ToString();
                                                                        }
                                                                        else
                                                                        {
                                                                            // No collection matched, so fK returns null. This
                                                                            // differs from the sys_ variant, which returns its
                                                                            // input unchanged.
                                                                            d = null;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // d is either the chosen SQL text or null.
            return d;
        }
    }
}
