/*
 * Turns a parsed filter and sort request into a SharePoint CAML Query string. BuildQuery first
 * tries BuildCamlQuery and falls back to the base query when that yields nothing. BuildCamlQuery
 * walks the filter tree with the recursive AppendCondition, which maps each comparison to a CAML
 * operator, resolves column names through the mappings and the column metadata rows, and converts
 * values by data type. All of this is written into one shared CamlBuilder, and sort fields become
 * an OrderBy block. Metadata rows are read by their ColumnName, internalcolumnname and
 * datasourcedatatype entries, the keys that ListColumnsAction2 writes for each column.
 */
namespace SharePointProvider
{
    internal class CamlQueryBuilder : ListQueryBase
    {
        public override ItemList2<string> GetRequiredColumns()
        {
            // Adds the CAMLQuery name to the base list of required columns.
            ItemList2<string> columns = base.GetRequiredColumns();
            columns.Add(CAMLQuery);
            return columns;
        }

        public override string BuildQuery(string name, IValueContext context)
        {
            string query = this.BuildCamlQuery(name, context);
            // A null or empty CAML result occurs when the name is not CAMLQuery or when neither a
            // Where nor an OrderBy part was produced; the base query is used in that case.
            bool hasQuery = query != null && query.Length > 0;
            if (!hasQuery)
            {
                query = base.BuildQuery(name, context);
            }
            return query;
        }

        private string BuildCamlQuery(string name, IValueContext context)
        {
            ItemList2<IRequestParams> columns = context.u;
            // Only a name that StringHelper.w pairs with CAMLQuery gets a CAML query. Every other
            // name returns an empty string, which sends BuildQuery to the base implementation.
            if (!StringHelper.w(name, CAMLQuery))
            {
                return "";
            }

            string query = "";
            string where = "";
            string orderBy = "";
            // One builder collects the whole filter tree, because AppendCondition recurses and
            // appends to this same instance.
            CamlBuilder conditions = new CamlBuilder();
            if (context.M != null && context.M.n() != null && context.M.n().k != null)
            {
                AppendCondition(context.M.n().k, conditions, context.a, columns, context.M.n().M);
            }

            // Where is added only when conditions.n() is positive, so a filter whose comparisons
            // all write nothing, such as one on viewid alone, adds no Where.
            if (conditions.n() > 0)
            {
                where = PlatformHelper.Mb("<Where>{0}</Where>", new string[] { conditions.ToString() });
            }

            // context.M is null-checked here as for the filter above, since a request may carry
            // no criteria.
            if (context.M != null && context.M.V != null && context.M.V.bli != null)
            {
                // Each sort field takes the internalcolumnname of the first metadata row whose
                // ColumnName passes CertificateConverter.BY against it. With no match, the name is
                // used unchanged.
                ItemList2<SortField> sortFields = context.M.V.bli;
                if (sortFields.v() > 0)
                {
                    orderBy += "<OrderBy>";
                }

                using (ItemEnumerator<SortField> sortEnumerator = sortFields.r())
                {
                    while (sortEnumerator.MoveNext())
                    {
                        SortField sortField = sortEnumerator.Current;
                        string fieldName = sortField.f;
                        using (ItemEnumerator<IRequestParams> columnEnumerator = columns.r())
                        {
                            while (columnEnumerator.MoveNext())
                            {
                                IRequestParams column = columnEnumerator.Current;
                                if (column.Vi("ColumnName") != null && CertificateConverter.BY(column.Vi("ColumnName"), fieldName))
                                {
                                    fieldName = column.Vi("internalcolumnname");
                                    break;
                                }
                            }
                        }

                        // A sort field whose x is 0 gives Ascending='True'; any other value gives
                        // 'False'.
                        orderBy += PlatformHelper.Mb("<FieldRef Name='{0}' Ascending='{1}'/>", new string[] { fieldName, sortField.x == 0 ? "True" : "False" });
                    }
                }

                // The OrderBy tags surround the FieldRefs only when sort fields exist, so an empty
                // sort list adds nothing.
                if (sortFields.v() > 0)
                {
                    orderBy += "</OrderBy>";
                }
            }

            // Where comes before OrderBy. With a filter and one ascending sort the result is
            // <Query><Where>…</Where><OrderBy><FieldRef Name='…'
            // Ascending='True'/></OrderBy></Query>.
            if (where.Length > 0 || orderBy.Length > 0)
            {
                query = "<Query>" + where + orderBy + "</Query>";
            }

            return query;
        }

        /// <summary>
        /// Keeps only the characters a to z, so '(datetime)' becomes 'datetime'; capitals, digits
        /// and punctuation are all dropped.
        /// </summary>
        private static string KeepLowercaseLetters(string text)
        {
            string result = "";
            for (int index = 0; index < text.Length; index++)
            {
                char character = text[index];
                if (character >= 'a' && character <= 'z')
                {
                    result += character;
                }
            }

            return result;
        }

        private static void AppendCondition(QueryNode node, CamlBuilder builder, ItemList2<LookupValue> lookups, ItemList2<IRequestParams> columns, ItemList2<ColumnMapping> mappings)
        {
            // A logical node writes an And or Or wrapper around its children. Any other operator
            // value leaves logicalOperator empty, and the children are then written without a
            // wrapper.
            if (node is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)node;
                string logicalOperator = "";
                switch (logical.Q)
                {
                    case eB.And:
                        logicalOperator = "And";
                        break;
                    case eB.Or:
                        logicalOperator = "Or";
                        break;
                }

                // No wrapper is written when either child is a comparison on queryoptions or
                // viewid. Queryoptions children are skipped below, and a viewid comparison writes
                // nothing while its resolved name stays viewid. Example: Title = 'a' AND ViewId =
                // '5' yields only the Eq element for Title.
                bool wrap = (!(logical.T is ComparisonExpression) || !((ComparisonExpression)logical.T).N.B.ToLower().Equals("queryoptions") && !((ComparisonExpression)logical.T).N.B.ToLower().Equals("viewid"))
                    && (!(logical.r is ComparisonExpression) || !((ComparisonExpression)logical.r).N.B.ToLower().Equals("queryoptions") && !((ComparisonExpression)logical.r).N.B.ToLower().Equals("viewid"))
                    && !logicalOperator.Equals("");

                if (wrap)
                {
                    builder.Vu("<" + logicalOperator + ">");
                }

                // Comparisons on queryoptions are skipped entirely; child r is written before
                // child T.
                if (!(logical.r is ComparisonExpression && ((ComparisonExpression)logical.r).N.B.ToLower().Equals("queryoptions")))
                {
                    AppendCondition(logical.r, builder, lookups, columns, mappings);
                }

                if (!(logical.T is ComparisonExpression && ((ComparisonExpression)logical.T).N.B.ToLower().Equals("queryoptions")))
                {
                    AppendCondition(logical.T, builder, lookups, columns, mappings);
                }

                if (wrap)
                {
                    builder.Vu("</" + logicalOperator + ">");
                }

                return;
            }

            // Any node that is not logical is treated as a comparison. Its operator text is
            // upper-cased first, so 'contains' and 'Contains' both map to Contains.
            ComparisonExpression comparison = (ComparisonExpression)node;
            string compareOperator = comparison.R.ToUpper();
            string camlOperator = "";
            // Each operator maps to a CAML element name: '=' to Eq, '<>' and '!=' to Neq, 'IS' to
            // IsNull. LIKE is not listed here and keeps an empty operator until the LIKE step
            // below picks one.
            if (compareOperator.Equals("="))
            {
                camlOperator = "Eq";
            }
            else if (compareOperator.Equals(">="))
            {
                camlOperator = "Geq";
            }
            else if (compareOperator.Equals("<>") || compareOperator.Equals("!="))
            {
                camlOperator = "Neq";
            }
            else if (compareOperator.Equals("<="))
            {
                camlOperator = "Leq";
            }
            else if (compareOperator.Equals("<"))
            {
                camlOperator = "Lt";
            }
            else if (compareOperator.Equals(">"))
            {
                camlOperator = "Gt";
            }
            else if (compareOperator.Equals("IS"))
            {
                camlOperator = "IsNull";
            }
            else if (compareOperator.Equals("IS NOT"))
            {
                camlOperator = "IsNotNull";
            }
            else if (compareOperator.Equals("BEGINSWITH"))
            {
                camlOperator = "BeginsWith";
            }
            else if (compareOperator.Equals("CONTAINS"))
            {
                camlOperator = "Contains";
            }
            else if (compareOperator.Equals("IN"))
            {
                camlOperator = "In";
            }

            // Mappings that are not ExpressionColumn rename the column when their i value equals
            // it, ignoring case. The loop does not stop at a match, so the last matching mapping
            // wins.
            string columnName = comparison.N.B;
            using (ItemEnumerator<ColumnMapping> mappingEnumerator = mappings.r())
            {
                while (mappingEnumerator.MoveNext())
                {
                    ColumnMapping mapping = mappingEnumerator.Current;
                    if (!(mapping is ExpressionColumn) && mapping.i.ToLower().Equals(columnName.ToLower()))
                    {
                        columnName = mapping.K;
                    }
                }
            }

            string dataType = "text";
            bool isCalculated = false;
            bool hasTimeValue = false;
            // The first metadata row whose ColumnName passes CertificateConverter.BY supplies the
            // data type, lower-cased, and the name from PlatformHelper.Mc with internalcolumnname.
            // Without a match the type stays 'text'.
            using (ItemEnumerator<IRequestParams> columnEnumerator = columns.r())
            {
                while (columnEnumerator.MoveNext())
                {
                    IRequestParams column = columnEnumerator.Current;
                    if (column.Vi("ColumnName") != null && CertificateConverter.BY(column.Vi("ColumnName"), columnName))
                    {
                        string sourceType = column.Vi("datasourcedatatype");
                        columnName = PlatformHelper.Mc(column.Vi("internalcolumnname"), columnName);
                        if (sourceType != null && sourceType.Length > 0)
                        {
                            dataType = sourceType.ToLower();
                        }

                        break;
                    }
                }
            }

            string fieldName = columnName;
            ObjectList values = new ObjectList();
            // For IN, an element whose v() is true, when lookups exist, is replaced by the M of
            // the lookup that LookupFinder.r returns; if there is no lookup or no M, the element
            // is dropped. Other elements are added as they are, with null becoming an empty
            // string.
            if (camlOperator.Equals("In"))
            {
                MultiValue multiValue = (MultiValue)comparison.G;
                for (int index = 0; index < multiValue.c(); index++)
                {
                    if (multiValue.o(index).v() && lookups != null)
                    {
                        LookupValue lookup = LookupFinder.r(lookups, multiValue.o(index).B);
                        if (lookup != null && lookup.M != null)
                        {
                            values.Add("" + lookup.M);
                        }
                    }
                    else
                    {
                        values.Add(multiValue.o(index).B ?? "");
                    }
                }
            }
            else
            {
                // A single value is added first and replaced by the lookup's M only when one is
                // found, so an unmatched lookup keeps its original value.
                values.Add(comparison.G.B);
                if (comparison.G.v() && lookups != null)
                {
                    LookupValue lookup = LookupFinder.r(lookups, comparison.G.B);
                    if (lookup != null && lookup.M != null)
                    {
                        values.Q(0, "" + lookup.M);
                    }
                }
            }

            // A calculated type is reduced by StringHelper.G and KeepLowercaseLetters to a plain
            // type name, so the datetime and boolean rules below still apply to it, while the
            // Value Type written later becomes 'Calculated'.
            if (dataType.StartsWith("calculated"))
            {
                isCalculated = true;
                dataType = StringHelper.G(dataType, "calculated".Length);
                dataType = KeepLowercaseLetters(dataType);
            }

            for (int index = 0; index < values.w(); index++)
            {
                // Datetime values are rewritten as yyyy-MM-ddTHH:mm:ss with a trailing Z.
                // hasTimeValue then makes a single-value element carry IncludeTimeValue and
                // StorageTZ.
                if (dataType.Equals("datetime"))
                {
                    string dateFormat = "yyyy-MM-dd'T'HH:mm:ss";
                    DateTimeFormatter date = DateTimeFormatter.w((string)values.x(index)).t();
                    values.Q(index, date.Q(dateFormat) + "Z");
                    hasTimeValue = true;
                }

                if (dataType.Equals("boolean"))
                {
                    // Boolean values become '1' or '0' according to BoolConverter.c.
                    values.Q(index, BoolConverter.c((string)values.x(index)) ? "1" : "0");
                }
            }

            // LIKE chooses its operator from the % signs and then removes every %: '%abc%' and
            // '%abc' give Contains, 'abc%' gives BeginsWith and 'abc' gives Eq, each with the
            // value 'abc'.
            if (compareOperator.Equals("LIKE"))
            {
                string pattern = (string)values.x(0);
                if (pattern.StartsWith("%") && pattern.EndsWith("%"))
                {
                    camlOperator = "Contains";
                }
                else if (pattern.StartsWith("%"))
                {
                    camlOperator = "Contains";
                }
                else if (pattern.EndsWith("%"))
                {
                    camlOperator = "BeginsWith";
                }
                else
                {
                    camlOperator = "Eq";
                }

                values.Q(0, pattern.Replace("%", ""));
            }

            // Any operator still unmapped at this point, such as 'NOT LIKE', raises a SharePoint
            // exception that names it.
            if (camlOperator.Equals(""))
            {
                throw ExceptionFactory.x("SharePoint Exception", "Unsupported operator in filter criteria: [{0}]", new object[] { compareOperator });
            }

            if (isCalculated)
            {
                dataType = "Calculated";
            }

            // A condition whose resolved field name is viewid writes nothing at all.
            if (!fieldName.ToLower().Equals("viewid"))
            {
                // IsNull and IsNotNull take no Value element, so 'Col IS value' becomes
                // <IsNull><FieldRef Name='Col'/></IsNull> and the compared value is not written.
                if (camlOperator.Equals("IsNull") || camlOperator.Equals("IsNotNull"))
                {
                    builder.Vu(PlatformHelper.Mb("<{0}><FieldRef Name='{1}'/></{0}>", new string[] { camlOperator, fieldName }));
                }
                else if (camlOperator.Equals("In"))
                {
                    // In writes one Value element per collected element inside Values, always
                    // without the time attributes.
                    builder.Vu(PlatformHelper.Mb("<{0}><FieldRef Name='{1}'/><Values>", new string[] { camlOperator, fieldName }));
                    for (int index = 0; index < values.w(); index++)
                    {
                        builder.Vu(PlatformHelper.Mb("<Value Type='{0}'>{1}</Value>", new string[] { dataType, PlatformHelper.xZ((string)values.x(index)) }));
                    }

                    builder.Vu(PlatformHelper.Mb("</Values></{0}>", new string[] { camlOperator }));
                }
                else
                {
                    string valueXml = "";
                    if (hasTimeValue)
                    {
                        valueXml = PlatformHelper.Mb("<Value IncludeTimeValue='TRUE' StorageTZ='TRUE' Type='{0}'>{1}</Value>", new string[] { dataType, PlatformHelper.xZ((string)values.x(0)) });
                    }
                    else
                    {
                        valueXml = PlatformHelper.Mb("<Value Type='{0}'>{1}</Value>", new string[] { dataType, PlatformHelper.xZ((string)values.x(0)) });
                    }

                    // Types ending in _id come from the id columns that ListColumnsAction2 creates
                    // for user, lookup and taxonomy fields. For these, the FieldRef gets
                    // LookupId='TRUE', so the value is matched as an item id.
                    if (dataType.Equals("user_id") || dataType.Equals("lookup_id") || dataType.Equals("taxonomyfieldtype_id"))
                    {
                        builder.Vu(PlatformHelper.Mb("<{0}><FieldRef Name='{1}' LookupId='TRUE'/>{2}</{0}>", new string[] { camlOperator, fieldName, valueXml }));
                    }
                    else
                    {
                        builder.Vu(PlatformHelper.Mb("<{0}><FieldRef Name='{1}'/>{2}</{0}>", new string[] { camlOperator, fieldName, valueXml }));
                    }
                }
            }
        }

        /// <summary>
        /// Serves both as the column added by GetRequiredColumns and as the name that
        /// BuildCamlQuery accepts.
        /// </summary>
        private static string CAMLQuery = "CAMLQuery";
    }
}
