/*
 * Turns constant values assigned to columns into named parameters and normalizes table names in
 * select sources. The constructor seeds the set of used names with those already in the parameter
 * list, so generated names never clash with them. Each replaced assignment gets a literal "@name"
 * operand and a QueryParameter appended to the shared list. The parameter's type code and value
 * come from the constant's kind and, for strings, from the schema of the current node's table.
 */
using System;

namespace QueryRewriting
{
    // Replaces literal values assigned to columns with named parameters and collects them.
    internal sealed class ParameterExtractor : QueryRewriter
    {
        private SchemaReader schemaReader;
        private ParameterList parameters;
        /// <summary>
        /// Names taken so far; grows as each parameter is generated.
        /// </summary>
        private CacheList<string> usedNames;

        public ParameterExtractor(SchemaReader reader, ParameterList parameterList)
        {
            schemaReader = reader;
            parameters = parameterList;
            usedNames = new CacheList<string>();

            if (parameters != null)
            {
                for (int index = 0; index < parameterList.GetCount(); index++)
                {
                    usedNames.Add(parameterList.Get(index).GetName());
                }
            }
        }

        protected override SqlTable RewriteSelectCoreSource(SqlTable table)
        {
            string name = table.GetName();

            if (!Compare.IsNullOrEmpty(name))
            {
                string normalized = IdentifierUtils.Normalize(name);

                // A table is rebuilt only when normalization changes more than letter case. An
                // alias equal to the old name is renamed with it, and hints, options, partition
                // and sample are copied over.
                if (!Compare.EqualsIgnoreCase(name, normalized))
                {
                    string alias = table.GetAlias();

                    if (Compare.EqualsIgnoreCase(name, alias))
                    {
                        alias = normalized;
                    }

                    return SqlTable.Builder(table.GetCatalog(), table.GetSchema(), normalized)
                        .WithAlias(alias)
                        .WithHints(table.GetHints())
                        .WithOptions(table.GetOptions())
                        .WithPartition(table.GetPartition())
                        .WithSample(table.GetSample())
                        .Build();
                }
            }

            return base.RewriteSelectCoreSource(table);
        }

        protected override ColumnReference2 RewriteTableSource(ColumnReference2 column)
        {
            // Only non-distinct assignment columns are converted, and only when a parameter list
            // was given. A Null-kind constant stays inline.
            if (CurrentPhase == NodeKind.Assignment && column is ColumnReference && !column.IsDistinct() && parameters != null)
            {
                ConstantInfo constant = column.GetResultType();
                LiteralKind kind = constant.GetKind();

                if (kind == LiteralKind.Null)
                {
                    return column;
                }

                string name = NextUniqueName("param", usedNames, 0);
                ColumnReference replacement;

                if (column.IsNullable())
                {
                    replacement = new ColumnReference(column.GetTable(), column.GetName(), column.GetAlias(), new Literal("@" + name));
                }
                else
                {
                    replacement = new ColumnReference(column.GetTable(), column.GetName(), new Literal("@" + name));
                }

                // Recording the name before the next call keeps successive names unique, e.g.
                // param0 then param1.
                usedNames.Add(name);

                QueryParameter parameter;

                if (kind == LiteralKind.Boolean)
                {
                    parameter = new QueryParameter(name, 3, (object)constant.ToBoolean(false));
                }
                else if (kind == LiteralKind.Number)
                {
                    parameter = new QueryParameter(name, 8, (object)constant.ToDouble(0d));
                }
                else if (kind == LiteralKind.String)
                {
                    // For strings the type code comes from the schema of the current table,
                    // defaulting to 16 when the column is not found. Codes 5 and 6 convert the
                    // text with ToDate, using the current Clock time as fallback; all other codes
                    // keep it as a string.
                    int dataType = 16;
                    string tableName = IdentifierUtils.Normalize(CurrentNode.GetTableName());
                    FieldSource fieldSource = schemaReader.GetFieldSource((string)null, (string)null, tableName);
                    string columnName = column.GetName();

                    if (fieldSource.HasColumn(columnName))
                    {
                        dataType = fieldSource.GetDataType(columnName);
                    }

                    if (dataType == 5 || dataType == 6)
                    {
                        parameter = new QueryParameter(name, dataType, (object)constant.ToDate(Clock.Now()));
                    }
                    else
                    {
                        parameter = new QueryParameter(name, dataType, (object)constant.AsString(""));
                    }
                }
                else
                {
                    // Other kinds use the constructor without a type code and pass the raw value.
                    parameter = new QueryParameter(name, constant.GetValue());
                }

                parameters.Add(parameter);
                return replacement;
            }

            return base.RewriteTableSource(column);
        }

        /// <summary>
        /// Counts up from index until prefix+index is free. With names {param0, param1} and index 0
        /// it returns param2.
        /// </summary>
        private static string NextUniqueName(string prefix, CacheList<string> names, int index)
        {
            while (names.Contains(prefix + index))
            {
                index++;
            }

            return prefix + index;
        }
    }
}
