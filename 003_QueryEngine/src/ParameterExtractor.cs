/*
 * Rewrites a parsed query by renaming suffixed table references and, in the Extract phase, by
 * lifting literal values into named parameters. The constructor seeds usedNames with the names of
 * the parameters the caller already has, so generated names skip them. Each extracted literal is
 * swapped for an "@paramN" column expression, and a matching QueryParameter is appended to the
 * caller's list. Its type comes from the value's data type, or for strings from the column's entry
 * in the connection's pseudo-columns.
 */
namespace QueryEngine
{
    using System;

    internal sealed class ParameterExtractor : ConditionRewriter
    {
        /// <summary>
        /// Used only to look up pseudo-columns when a string literal needs a type code.
        /// </summary>
        private ConnectionBase connection;

        /// <summary>
        /// The caller's list, appended to in place; when null, literals are left inline.
        /// </summary>
        private ResultList<QueryParameter> parameters;

        /// <summary>
        /// Every name taken so far, both existing and generated.
        /// </summary>
        private ResultList<string> usedNames;

        public ParameterExtractor(ConnectionBase b, ResultList<QueryParameter> d)
        {
            this.connection = b;
            this.parameters = d;
            this.usedNames = new ResultList<string>();
            bool flag = this.parameters == null;
            if (!flag)
            {
                int i = 0;
                while (i < d.h())
                {
                    this.usedNames.Add(d.Ru(i).B());
                    i++;
                }
            }
        }

        /// <summary>
        /// When SchemaHelper.StripTableSuffix gives a name that HX does not match to the old one, a
        /// new reference with the stripped name is built and its other parts are copied. An alias
        /// that HX matches to the old name becomes the stripped name too, so it follows the rename.
        /// All other references go to the base rewrite.
        /// </summary>
        protected override TableReference2 Rewrite(TableReference2 b)
        {
            string text = b.GetTableName();
            bool flag = !MetadataHelper.Hs(text);
            TableReference2 result;
            if (flag)
            {
                string text2 = SchemaHelper.StripTableSuffix(text);
                bool flag2 = !MetadataHelper.HX(text, text2);
                if (flag2)
                {
                    string b2 = b.GetAlias();
                    bool flag3 = MetadataHelper.HX(text, b2);
                    if (flag3)
                    {
                        b2 = text2;
                    }
                    result = new TableReference2(b.GetCatalog(), b.GetSchema(), text2, b2, b.GetJoinClause(), b.GetParent(), b.GetSubquery(), b.GetDetails());
                    return result;
                }
            }
            result = base.Rewrite(b);
            return result;
        }

        /// <summary>
        /// Only unaliased CommandType expressions in the Extract phase, with a non-null parameter
        /// list, are replaced. Values whose data type is Null stay inline and are not turned into
        /// parameters.
        /// </summary>
        protected override NamedExpression Rewrite(NamedExpression b)
        {
            DescriptorCollection columns = null;
            bool flag = phase == ParameterMode.Extract;
            NamedExpression result;
            if (flag)
            {
                bool flag2 = this.parameters != null && b is CommandType && !b.IsAliased();
                if (flag2)
                {
                    DataValue eyi = b.EvaluateValue();
                    ParameterDirection2 dataType = eyi.GetDataType();
                    bool flag3 = dataType == ParameterDirection2.Null;
                    if (flag3)
                    {
                        result = b;
                        return result;
                    }
                    string text = ParameterExtractor.GetUniqueName("param", this.usedNames, 0);
                    bool flag4 = b.IsRenamed();
                    CommandType parameterExpression;
                    if (flag4)
                    {
                        // A renamed expression keeps its alias on the replacement, so the output
                        // column name does not change.
                        parameterExpression = new CommandType(b.TableName(), b.Name(), b.Alias(), new ColumnDefinition2("@" + text));
                    }
                    else
                    {
                        parameterExpression = new CommandType(b.TableName(), b.Name(), new ColumnDefinition2("@" + text));
                    }
                    this.usedNames.Add(text);
                    QueryParameter ediSample;
                    // Booleans get type code 3 and numbers get 8. Strings default to 16 unless the
                    // current table's pseudo-columns list the column by name, in which case that
                    // entry's size is used as the code.
                    bool flag5 = dataType == ParameterDirection2.Boolean;
                    if (flag5)
                    {
                        ediSample = new QueryParameter(text, 3, eyi.GetBool(false));
                    }
                    else
                    {
                        bool flag6 = dataType == ParameterDirection2.Number;
                        if (flag6)
                        {
                            ediSample = new QueryParameter(text, 8, eyi.GetDouble(0.0));
                        }
                        else
                        {
                            bool flag7 = dataType == ParameterDirection2.String;
                            if (flag7)
                            {
                                int evdeFenType = 16;
                                bool flag8 = columns == null;
                                if (flag8)
                                {
                                    // The table name comes from the base class's currentNode with
                                    // its suffix stripped, matching the renaming done in the table
                                    // rewrite.
                                    string c = SchemaHelper.StripTableSuffix(currentNode.I());
                                    columns = this.connection.GetPseudoColumns(null, null, c);
                                }
                                string c2 = b.Name();
                                bool flag9 = columns.C(c2);
                                if (flag9)
                                {
                                    evdeFenType = columns.GetSizeByName(c2);
                                }
                                // For codes 5 and 6 the value is read with GetCachedText and
                                // DateTimeValue.r(); any other code uses GetText with an empty
                                // default.
                                bool flag10 = evdeFenType == 5 || evdeFenType == 6;
                                if (flag10)
                                {
                                    ediSample = new QueryParameter(text, evdeFenType, eyi.GetCachedText(DateTimeValue.r()));
                                }
                                else
                                {
                                    ediSample = new QueryParameter(text, evdeFenType, eyi.GetText(""));
                                }
                            }
                            else
                            {
                                // Values of any other data type carry their raw value and no type
                                // code.
                                ediSample = new QueryParameter(text, eyi.GetRawValue());
                            }
                        }
                    }
                    this.parameters.Add(ediSample);
                    result = parameterExpression;
                    return result;
                }
            }
            result = base.Rewrite(b);
            return result;
        }

        /// <summary>
        /// Counts up from e until b plus the number is not in d. For example, "param" with d
        /// holding "param0" and "param1" and e = 0 returns "param2".
        /// </summary>
        private static string GetUniqueName(string b, ResultList<string> d, int e)
        {
            while (d.Contains(b + e))
            {
                e++;
            }
            return b + e;
        }
    }
}
