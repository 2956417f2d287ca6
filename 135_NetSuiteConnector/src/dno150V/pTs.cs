/*
 * Builds the criteria and column fragments of a NetSuite search request from the query held in a
 * ds context, and answers a few related named values (count mode, join map, client-side filter
 * flag, deleted-record date range). tL asks GetNetsuiteValue first and falls back to base.tL when
 * it yields null or empty. Criteria go through BuildCriteria, which refreshes predefinedDates and
 * then takes a single-table path (BuildBasicCriteria) or a join path (BuildJoinCriteria); both
 * gather conditions into hc objects keyed by lowercased column name through AddCriteria and render
 * them with WriteCriteria. Columns go through BuildColumns, which gathers selected names and
 * renders them with WriteColumns or, for joins, CollectJoinColumns. Both join paths parse the
 * table=searchName text that GetJoinTables produces, and the deletedStart, deletedEnd and
 * predefinedDates fields carry state from one call to the next.
 */
using System;
using System.Collections.Generic;

namespace dno150V
{

    /// <summary>
    /// Overrides xs and tL of ew. An instance keeps state between calls in deletedStart, deletedEnd
    /// and predefinedDates, so what it answers can depend on which names were asked for earlier on
    /// the same instance.
    /// </summary>
    class pTs : ew
    {
        /// <summary>
        /// Names that FormatDate treats as predefined dates. The list starts empty and is replaced
        /// by BuildCriteria from the SearchDate type entry, but only when that entry exists and is
        /// a pii; otherwise the earlier list stays in place.
        /// </summary>
        private prq predefinedDates = new prq();
        /// <summary>
        /// Set by ParseGetDeletedRange from a &gt; or &gt;= condition, while deletedEnd below comes
        /// from &lt; or &lt;=. A null or empty value counts as not yet parsed, so GetNetsuiteValue
        /// parses the condition tree again the next time that end is requested.
        /// </summary>
        private string deletedStart = null; //needed for GetDeleted support
        private string deletedEnd = null;

        public pTs()
        {
        }

        /// <summary>
        /// Search kinds returned by GetSearchKind, stored in pTO.d and compared in groups by the
        /// builders. The value -1 is used everywhere for an unknown kind, so these constants must
        /// stay distinct from each other and from -1.
        /// </summary>
        private static int AdvancedSearch = 0;
        private static int RecordSearch = 1;
        private static int BasicSearch = 2;
        private static int TransactionSearch = 3;
        private static int ItemSearch = 4;
        private static int GetAllSearch = 5;
        /// <summary>
        /// FormatDate appends a literal Z after formatting with this pattern, so a formatted date
        /// has second precision and the shape yyyy-MM-ddTHH:mm:ssZ.
        /// </summary>
        private static string DateFormat = "yyyy-MM-dd'T'HH:mm:ss";

        /// <summary>
        /// Collects everything written for one search field. AddCriteria and AddTableCriteria fill
        /// it, and WriteCriteria renders it according to Type. Up to two comparisons on one scalar
        /// column are kept in Operator and SecondOperator and may be folded into a between or
        /// within range. Values holds plain operands, and the four reference lists hold parts of
        /// record references that are paired by position when written.
        /// </summary>
        internal sealed class hc
        {
            /// <summary>
            /// Taken from the first condition merged into this entry, or from the constructor.
            /// WriteCriteria uses it as the element name for standard fields and as the internalId
            /// attribute for custom fields.
            /// </summary>
            public string Name = "";
            /// <summary>
            /// The criteriatype from column metadata, or a type fixed by AddTableCriteria. Every
            /// branch in WriteCriteria, ValidateValue and GetOperator is chosen from this text.
            /// </summary>
            public string Type = "";
            /// <summary>
            /// The search operator that GetOperator produced. AddCriteria replaces it with between
            /// or within when a second operator completes a valid range.
            /// </summary>
            public string Operator = "";
            /// <summary>
            /// Only a second condition on a scalar field sets this. A non-empty value starts the
            /// range check at the end of AddCriteria.
            /// </summary>
            public string SecondOperator = "";
            /// <summary>
            /// Operands for plain and enum fields. For a merged range, index 0 and index 1 are read
            /// as the two ends and may be swapped so the smaller one comes first.
            /// </summary>
            public prq Values = new prq();
            /// <summary>
            /// InternalIds, ExternalIds, TypeIds and Names are read by index in WriteCriteria. The
            /// longest list sets how many searchValue entries are written, and a shorter list adds
            /// nothing once its items run out.
            /// </summary>
            public prq InternalIds = new prq();
            public prq ExternalIds = new prq();
            public prq TypeIds = new prq();
            public prq Names = new prq();

            public hc()
            {
            }

            /// <summary>
            /// Used by AddTableCriteria for the fields it adds itself (type, costingMethod,
            /// subType, recType). AddCriteria uses the empty constructor and sets Name from the
            /// first condition.
            /// </summary>
            public hc(string name, string type, string op)
            {
                Name = name;
                Type = type;
                Operator = op;
            }
        }

        /// <summary>
        /// Adds the seven names that GetNetsuiteValue answers to the base list. tL still hands any
        /// of them that come back empty to the base implementation.
        /// </summary>
        public override plh<string> xs()
        {
            plh<string> names = base.xs();
            names.Add("NetsuiteCriteria");
            names.Add("NetsuiteColumns");
            names.Add("NetsuiteGetDeletedStart");
            names.Add("NetsuiteGetDeletedEnd");
            names.Add("NetsuiteCount");
            names.Add("NetsuiteJoinTables");
            names.Add("NetsuiteClientFilter");
            return names;
        }

        /// <summary>
        /// An empty string from GetNetsuiteValue is treated like null. So a name it does not know,
        /// or a known one that yields nothing (for example NetsuiteColumns with nothing
        /// selectable), is resolved by base.tL.
        /// </summary>
        public override string tL(string name, ds context)
        {
            string value = GetNetsuiteValue(name, context);
            if (value == null || value.Length == 0)
            {
                value = base.tL(name, context);
            }

            return value;
        }

        /// <summary>
        /// Chooses the answer from the requested name. Criteria and Columns are answered whatever
        /// context.P.Lg() returns. The deleted range is answered only when Lg() is non-null. Count,
        /// JoinTables and ClientFilter are answered only when Lg() is null, because they sit in the
        /// else-if chain behind that test. Any other name, including a deleted-range name while
        /// Lg() is null, gets an empty string.
        /// </summary>
        private string GetNetsuiteValue(string name, ds context)
        {
            plh<pMz> columns = context.X;
            if (ple.j(name, "NetsuiteCriteria"))
            {
                return BuildCriteria(context);
            }

            if (name.Equals("NetsuiteColumns"))
            {
                return BuildColumns(context);
            }

            if (context.P.Lg() != null)
            {
                if (ple.j(name, "NetsuiteGetDeletedStart"))
                {
                    // The range is parsed only while this end is still null or empty. One parse
                    // sets every end that the conditions supply, so a later request for the other
                    // end reuses its value when it was set. A date that fails to parse is stored
                    // as an empty string and causes another parse on the next request.
                    if (deletedStart == null || deletedStart.Equals(""))
                    {
                        ParseGetDeletedRange(context.P.Lg().bfc, context.x, columns);
                    }

                    return deletedStart;
                }

                if (ple.j(name, "NetsuiteGetDeletedEnd"))
                {
                    if (deletedEnd == null || deletedEnd.Equals(""))
                    {
                        ParseGetDeletedRange(context.P.Lg().bfc, context.x, columns);
                    }

                    return deletedEnd;
                }
            }
            else if (ple.j(name, "NetsuiteCount"))
            {
                // With P or k() null nothing is returned here, and the method ends with an empty
                // string. Otherwise the first selected aggregate whose M is COUNT in upper case
                // decides the answer: InlineCount when k().p.m() is above 1, else CountOnly. With
                // no such column the answer is None.
                if (context.P != null && context.P.k() != null)
                {
                    using (pla<iB> selected = context.P.k().p.b())
                    {
                        while (selected.MoveNext())
                        {
                            iB column = selected.Current;
                            if (column.F == iv.Aggregate && "COUNT".Equals(column.M.ToUpper()))
                            {
                                return context.P.k().p.m() > 1 ? "InlineCount" : "CountOnly";
                            }
                        }
                    }

                    return "None";
                }
            }
            else if (ple.j(name, "NetsuiteJoinTables"))
            {
                // Uses the same arguments as BuildColumns (column attributes, the searchrowbasic
                // suffix, strict mode), so the map reported here matches the joins the column list
                // is built for, and it throws in the same cases.
                return GetJoinTables(context, "joincolumntypes", "joincolumnnames", "searchrowbasic", true);
            }
            else if (ple.j(name, "NetsuiteClientFilter"))
            {
                // Becomes true only for a query with a bfc condition tree and no joins, whose
                // table has a listname, when some condition column starts with that listname and
                // an underscore. A failure loading the table is swallowed and leaves the flag
                // false.
                bool clientFilter = false;
                if (!(context.P == null || context.P.k() == null || context.P.k().bfc == null ||
                      (context.P.k().bfe != null && context.P.k().bfe.m() != 0)))
                {
                    pMz table = null;
                    try
                    {
                        table = context.N(true);
                    }
                    catch (Exception)
                    {
                    }

                    if (table != null && !pfz.Lp(table.GetAttr("listname")))
                    {
                        clientFilter = HasChildColumnCriteria(clientFilter, context.P.k().bfc, context.P.k().p,
                                                              table.GetAttr("listname"));
                    }
                }

                // Concatenating a bool with a string gives True or False, so callers receive those
                // exact words.
                return "" + clientFilter;
            }

            // This empty string makes tL fall back to the base implementation for unknown names.
            return "";
        }

        /// <summary>
        /// Produces the columns element. For one table, every selected column is reduced to a
        /// lowercased bare name and WriteColumns writes one basic section. For a join, selected
        /// names are grouped by table, each table is paired with its search name from
        /// GetJoinTables, and one section is written per search name using CollectJoinColumns.
        /// Invalid join columns are gathered across all sections and reported in one exception at
        /// the end. The result is empty when no section produced anything.
        /// </summary>
        private string BuildColumns(ds context)
        {
            string result = "";
            plh<pMz> columns = context.X;
            plw output = new plw();
            plw invalidColumns = new plw();
            // The same join test as BuildCriteria and GetJoinTables: bfe is present and bfe.m() is
            // nonzero.
            bool isJoin = context.P.k().bfe != null && context.P.k().bfe.m() != 0;
            if (!isJoin)
            {
                pMz table = null;
                try
                {
                    table = context.N(true);
                }
                catch (Exception ex)
                {
                    // Any failure loading the table metadata is rethrown as a psz with code 500
                    // and the text from pfz.ga.
                    throw new psz("500", pfz.ga(ex));
                }

                // Custom record tables need a recType element carrying the table's internalid, and
                // WriteColumns writes it right after the section header. For other tables
                // recordType stays empty and adds nothing.
                bool isCustomTable = pfz.Y(table.GetAttr("iscustomtable"), false);
                string recordType = "";
                if (isCustomTable)
                {
                    recordType =
                        string.Format(
                            "        <platformCommon:recType platformCore:internalId=\"{0}\"/>\r\n",
                            table.GetAttr("internalid"));
                }

                // When the list stays empty, WriteColumns writes every standard column that has a
                // searchcolumn. A * is never added, so SELECT * leaves the list empty and selects
                // all standard columns.
                plh<string> selected = new plh<string>();
                using (pla<iB> selectedColumns = context.P.k().p.b())
                {
                    while (selectedColumns.MoveNext())
                    {
                        iB column = selectedColumns.Current;
                        if (column is iq)
                        {
                            // Nested iq groups add only their columns whose P is non-null.
                            // Top-level columns below are taken whatever their P is.
                            CollectNestedColumns(selected, (iq) column);
                        }
                        else
                        {
                            string columnName = column.M.ToLower();
                            // Only a dot after the first character counts as a table prefix. For
                            // example, t.name becomes name, while a name that starts with a dot is
                            // kept unchanged.
                            if (columnName.IndexOf('.') > 0)
                            {
                                columnName = ple.S(columnName, columnName.IndexOf('.') + 1);
                            }

                            // Duplicates and the * wildcard are left out, so two prefixes naming
                            // the same column give one entry.
                            if (!columnName.Equals("*") && !selected.Contains(columnName))
                            {
                                selected.Add(columnName);
                            }
                        }
                    }
                }

                // strict is false here, so a selected column that cannot be written stops
                // WriteColumns without an exception. The section is then not closed normally.
                WriteColumns(output, columns, selected, recordType, "basic", false);
            }
            else
            {
                // Maps each table named in a selected column's P to its lowercased bare column
                // names. A table whose list stays empty has all of its standard columns written by
                // CollectJoinColumns.
                SortedDictionary<string, plh<string>> selectedByTable = new SortedDictionary<string, plh<string>>();
                using (pla<iB> selectedColumns = context.P.k().p.b())
                {
                    while (selectedColumns.MoveNext())
                    {
                        iB column = selectedColumns.Current;
                        if (column is iq)
                        {
                            CollectNestedJoinColumns(selectedByTable, (iq) column);
                        }
                        else if (column.P == null)
                        {
                            // A * with no table seeds an empty list for every table in bey, but
                            // only while nothing has been collected yet. A * met after qualified
                            // columns adds nothing. Columns with a null P that are not * are
                            // ignored in the join case.
                            if (column.M.Equals("*") && selectedByTable.Count == 0)
                            {
                                plG tables = context.P.k().bey.Y();
                                while (tables.gn())
                                {
                                    string tableName = (string) tables.gp();
                                    selectedByTable.Add(tableName, new plh<string>());
                                }
                            }
                        }
                        else
                        {
                            if (!selectedByTable.ContainsKey(column.P))
                            {
                                selectedByTable.Add(column.P, new plh<string>());
                            }

                            string columnName = column.M.ToLower();
                            if (columnName.IndexOf('.') > 0)
                            {
                                columnName = ple.S(columnName, columnName.IndexOf('.') + 1);
                            }

                            // Like the single-table path, duplicates and a table.* wildcard are
                            // not stored. A table.* still creates the table's empty list above,
                            // which selects all of its columns.
                            if (!columnName.Equals("*") && !selectedByTable[column.P].Contains(columnName))
                            {
                                selectedByTable[column.P].Add(columnName);
                            }
                        }
                    }
                }

                // Each entry has the form table=searchName, with the main table first as
                // main=basic, for example main=basic,other=otherJoin. Splitting at the first =
                // gives the table name and the search element name.
                string[] joins = pfz.uf(GetJoinTables(context, "joincolumntypes", "joincolumnnames", "searchrowbasic", true), ',');
                // Groups the tables under their search name, so tables sharing one search element
                // share one section. SortedDictionary makes the sections come out ordered by
                // search name.
                SortedDictionary<string, plh<string>> tablesBySearch = new SortedDictionary<string, plh<string>>();
                for (int i = 0; i < joins.Length; i++)
                {
                    string tableName = joins[i].Substring(0, joins[i].IndexOf('='));
                    string searchName = joins[i].Substring(joins[i].IndexOf('=') + 1);
                    plh<string> tables;
                    if (tablesBySearch.ContainsKey(searchName))
                    {
                        tables = tablesBySearch[searchName];
                    }
                    else
                    {
                        tables = new plh<string>();
                        tablesBySearch.Add(searchName, tables);
                    }

                    tables.Add(tableName);
                }

                foreach (KeyValuePair<string, plh<string>> entry in tablesBySearch)
                {
                    string searchName = entry.Key;
                    plh<string> tables = entry.Value;
                    plw section = new plw();
                    // Set from the first table in the group that has a searchname. Only an exact
                    // TransactionSearchAdvanced or ItemSearchAdvanced changes it, and that decides
                    // whether a type column is forced in below.
                    int searchKind = -1;
                    plh<string> fields = new plh<string>();
                    plh<string> customFields = new plh<string>();
                    for (int i = 0; i < tables.m(); i++)
                    {
                        string tableName = tables.i(i);
                        bool isCustomTable = false;
                        pMz table = null;
                        try
                        {
                            // A failure to load this table's metadata, or to read its
                            // iscustomtable flag, is rethrown as a psz with code 500.
                            table = context.A.j(dX.Table, tableName, true, true).i(0);
                            isCustomTable = pfz.Y(table.GetAttr("iscustomtable"), false);
                        }
                        catch (Exception ex)
                        {
                            throw new psz("500", pfz.ga(ex));
                        }

                        string searchType = table.GetAttr("searchname");
                        if (searchKind == -1 && !pfz.Lp(searchType))
                        {
                            if (searchType.Equals("TransactionSearchAdvanced"))
                            {
                                searchKind = TransactionSearch;
                            }
                            else if (searchType.Equals("ItemSearchAdvanced"))
                            {
                                searchKind = ItemSearch;
                            }
                        }

                        string recordType = "";
                        // Only the query's main table (bfb) gets a recType element, and only when
                        // it is a custom table.
                        if (isCustomTable && tableName.Equals(context.P.k().bfb))
                        {
                            recordType =
                                string.Format(
                                    "        <platformCommon:recType platformCore:internalId=\"{0}\"/>\r\n",
                                    table.GetAttr("internalid"));
                        }

                        // Tables missing from selectedByTable or from context.azm add nothing.
                        // Because fields and customFields are shared by every table under this
                        // search name, a table that CollectJoinColumns finds incomplete also
                        // clears lines gathered for earlier tables. Its bad columns still reach
                        // invalidColumns, which throws after the loop. The recordType line goes
                        // after this table's columns, and an empty recordType is still added as an
                        // empty entry.
                        if (selectedByTable.ContainsKey(tableName) && context.azm.ContainsKey(tableName.ToLower()))
                        {
                            CollectJoinColumns(context.azm.d(tableName.ToLower()), selectedByTable[tableName], searchName, true,
                                               fields, customFields, invalidColumns, tableName);
                            fields.Add(recordType);
                        }
                    }

                    // Transaction and item searches always get a type column, added once even if
                    // it was already selected.
                    if ((searchKind == TransactionSearch || searchKind == ItemSearch) &&
                        !fields.Contains("        <platformCommon:type/>\r\n"))
                    {
                        fields.Add("        <platformCommon:type/>\r\n");
                    }

                    using (pla<string> fieldLines = fields.b())
                    {
                        while (fieldLines.MoveNext())
                        {
                            string line = fieldLines.Current;
                            // The section header is written just before the first line, so a
                            // search name with no lines and no custom fields produces no section
                            // at all.
                            if (section.w() == 0)
                            {
                                section.Es("      <platformSearch:" + searchName + ">\r\n");
                            }

                            section.Es(line);
                        }
                    }

                    // Custom lines come after all standard lines of the section. The
                    // customFieldList wrapper opens with the first custom line and closes after
                    // the loop only if there was one.
                    for (int i = 0; i < customFields.m(); i++)
                    {
                        string line = customFields.i(i);
                        if (section.w() == 0)
                        {
                            section.Es("      <platformSearch:" + searchName + ">\r\n");
                        }

                        if (i == 0)
                        {
                            section.Es("        <platformCommon:customFieldList>\r\n");
                        }

                        section.Es(line);
                    }

                    if (customFields.m() > 0)
                    {
                        section.Es("        </platformCommon:customFieldList>\r\n");
                    }

                    // The closing tag is added only if a header was written, keeping each section
                    // balanced.
                    if (section.w() > 0)
                    {
                        section.Es("      </platformSearch:" + searchName + ">\r\n");
                    }

                    output.Es(section);
                }
            }

            // Checked once after every section is built, so the message lists all rejected join
            // columns at once, separated by commas, as table.column.
            if (invalidColumns.w() > 0)
            {
                throw new psz("500",
                              "The columns [" + invalidColumns.ToString() + "] may not be selected in a join query.");
            }

            // With no section produced, the method returns an empty string, and tL then asks the
            // base implementation.
            if (output.w() > 0)
            {
                result = "    <platformSearch:columns>\r\n" +
                         output.ToString() + "    </platformSearch:columns>";
            }

            return result;
        }

        /// <summary>
        /// Reloads predefinedDates from the SearchDate entry of the type set that pid builds from
        /// the version and usesandbox settings, then chooses the path with the same join test used
        /// elsewhere. The reload has to come first, because WriteCriteria, reached from both paths,
        /// matches dates against predefinedDates through FormatDate.
        /// </summary>
        private string BuildCriteria(ds context)
        {
            plM types =
                new pid(context.A.w("version"),
                        pfz.Y(context.A.w("usesandbox"), false)).r();

            // The list is replaced only when the entry exists and is a pii. Otherwise the list
            // from an earlier call, or the initial empty one, stays.
            if (!(types.i("platformCoreTyp:SearchDate") == null ||
                  !(types.i("platformCoreTyp:SearchDate") is pii)))
            {
                predefinedDates =
                    (prq) ((pii) types.i("platformCoreTyp:SearchDate")).p.Clone();
            }

            string criteria = "";
            bool isJoin = context.P.k().bfe != null &&
                          context.P.k().bfe.m() != 0;

            if (!isJoin)
            {
                criteria = BuildBasicCriteria(context);
            }
            else
            {
                criteria = BuildJoinCriteria(context);
            }

            return criteria;
        }

        /// <summary>
        /// Builds criteria for a single table. The table's searchname decides the kind.
        /// AddTableCriteria adds the filters implied by the metadata, AddCriteria adds the user's
        /// conditions, and WriteCriteria renders both as a section named basic. Only advanced,
        /// transaction and item kinds have their rendered criteria wrapped and returned; other
        /// kinds return an empty string.
        /// </summary>
        private string BuildBasicCriteria(ds context)
        {
            plw result = new plw();
            int searchKind = -1;
            SortedDictionary<string, hc> fields =
                new SortedDictionary<string, hc>();
            pMz table = null;
            try
            {
                table = context.N(true);
            }
            catch (Exception ex)
            {
                throw new psz("500", pfz.ga(ex));
            }

            // GetSearchKind returns -1 when the table has no searchname or it matches no known
            // suffix. That skips both branches below, so the result is empty.
            searchKind = GetSearchKind(table.GetAttr("searchname"), -1);

            // Runs before the user's conditions, so the added type, costingMethod, subType or
            // recType entries already exist by key. AddCriteria then merges into them or throws
            // against them.
            AddTableCriteria(fields, searchKind, table, context);
            SortedDictionary<string, hc> customFields =
                new SortedDictionary<string, hc>();
            plw criteria = new plw();
            if (searchKind > -1 && searchKind != GetAllSearch)
            {
                if (!(context.P == null || context.P.k() == null ||
                      context.P.k().bfc == null))
                {
                    // Conditions are resolved against context.X, the columns of the single table,
                    // and against the selected columns in k().p.
                    AddCriteria(context.P.k().bfc, fields, customFields, context.x, context.X,
                                context.P.k().p);
                }

                // Defaults to false when the requestmemorizedtransactions setting is absent or
                // empty. WriteCriteria writes the flag only for transaction searches.
                bool memorized = false;
                if (!pfz.Lp(context.A.w("requestmemorizedtransactions")))
                {
                    memorized =
                        pfz.Y(
                            context.A.w("requestmemorizedtransactions"),
                            false);
                }

                WriteCriteria(criteria, fields, customFields, searchKind, memorized, "basic");
            }
            else if (searchKind == GetAllSearch)
            {
                // For GetAll only internalid conditions are collected into fields, and nothing
                // here renders them, so this kind always returns an empty string from this method.
                if (context.P.k().bfc != null)
                {
                    AddInternalIdCriteria(context.P.k().bfc, fields, context.x,
                                          context.P.k().p);
                }
            }

            // A RecordSearch kind still renders criteria, but the text is not placed in the result
            // because only the three advanced kinds pass this test.
            if (criteria.w() > 0 &&
                (searchKind == AdvancedSearch || searchKind == TransactionSearch || searchKind == ItemSearch))
            {
                result.Es("    <platformSearch:criteria>\r\n" + criteria + "    </platformSearch:criteria>\r\n");
            }

            return result.ToString();
        }

        /// <summary>
        /// Builds criteria for a join. It first maps lowercased aliases from bey to table names and
        /// groups the condition leaves by the table their column prefix names. It then checks that
        /// those tables appear in the join map, builds one pTO per search name with the metadata
        /// filters and the user's conditions, and renders each one inside a single criteria
        /// element.
        /// </summary>
        private string BuildJoinCriteria(ds context)
        {
            string result = "";
            plw output = new plw();
            SortedDictionary<string, string> aliases = new SortedDictionary<string, string>();
            if (context.P.k().bey != null)
            {
                plG tables = context.P.k().bey.Y();
                while (tables.gn())
                {
                    string tableName = (string) tables.gp();
                    // The key is the lowercased alias, or the lowercased table name when the alias
                    // is empty or an earlier table already took it.
                    string alias = context.P.k().bey.d(tableName).ToLower();
                    if (!pfz.Lp(alias) && !aliases.ContainsKey(alias))
                    {
                        aliases.Add(alias, tableName);
                    }
                    else
                    {
                        aliases.Add(tableName.ToLower(), tableName);
                    }
                }
            }

            SortedDictionary<string, plh<iT>> criteriaByTable = new SortedDictionary<string, plh<iT>>();
            if (context.P.k().bfc != null)
            {
                GroupCriteriaByTable(criteriaByTable, context.P.k().bfc, aliases);
            }

            // Uses the criteria attributes with the searchbasic suffix in non-strict mode. Joins
            // that match no metadata pair are left out instead of throwing, and the child and
            // custom table checks are skipped.
            string[] joins = pfz.uf(GetJoinTables(context, "joincriteriatypes", "joincriterianames", "searchbasic", false),
                                    ',');

            // The membership check runs only when more tables carry criteria than there are join
            // entries. Then every table with criteria must appear as a join table, or the query is
            // rejected with its name and the main table's name.
            if (criteriaByTable.Count > joins.Length)
            {
                foreach (KeyValuePair<string, plh<iT>> entry in criteriaByTable)
                {
                    string tableName = entry.Key;
                    bool found = false;
                    for (int i = 0; i < joins.Length; i++)
                    {
                        string joinTable = joins[i].Substring(0, joins[i].IndexOf('='));
                        if (tableName.Equals(joinTable))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        throw
                            piK.w("NetSuiteProviderQueryValidation",
                                  "Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.",
                                  new object[] { tableName, context.P.k().bfb });
                    }
                }
            }

            // One pTO per search name. Tables that share a search name add to the same pTO, so
            // their criteria end up in one section.
            SortedDictionary<string, pTO> searches = new SortedDictionary<string, pTO>();
            for (int i = 0; i < joins.Length; i++)
            {
                string tableName = joins[i].Substring(0, joins[i].IndexOf('='));
                string searchName = joins[i].Substring(joins[i].IndexOf('=') + 1);
                pMz table = null;
                try
                {
                    // The main table is loaded through context.N and joined tables by name through
                    // context.A.j. Either failure becomes a psz with code 500.
                    if (!tableName.Equals(context.P.k().bfb))
                    {
                        table = context.A.j(dX.Table, tableName, true, true).i(0);
                    }
                    else
                    {
                        table = context.N(true);
                    }
                }
                catch (Exception ex)
                {
                    throw new psz("500", pfz.ga(ex));
                }

                string searchType = table.GetAttr("searchname");
                // Tables without a searchname are skipped entirely, including any criteria grouped
                // under them.
                if (!pfz.Lp(searchType))
                {
                    pTO search = null;
                    if (searches.ContainsKey(searchName))
                    {
                        search = searches[searchName];
                    }
                    else
                    {
                        search = new pTO();
                        search.cjq = searchName;
                        searches.Add(searchName, search);
                    }

                    // The kind is matched with EndsWith here, unlike the exact match in
                    // BuildColumns, and defaults to AdvancedSearch. A later table with the same
                    // search name overwrites search.d.
                    if (searchType.EndsWith("TransactionSearchAdvanced"))
                    {
                        search.d = TransactionSearch;
                    }
                    else if (searchType.EndsWith("ItemSearchAdvanced"))
                    {
                        search.d = ItemSearch;
                    }
                    else
                    {
                        search.d = AdvancedSearch;
                    }

                    // search.Q and search.Y are passed as the fields and customFields arguments
                    // both here and to WriteCriteria, so the metadata filters and the user's
                    // conditions share the same maps.
                    AddTableCriteria(search.Q, search.d, table, context);
                    if (criteriaByTable.ContainsKey(tableName))
                    {
                        plh<iT> tableCriteria = criteriaByTable[tableName];
                        if (!(context.P == null || context.P.k() == null ||
                              context.P.k().bfc == null))
                        {
                            using (pla<iT> conditions = tableCriteria.b())
                            {
                                while (conditions.MoveNext())
                                {
                                    iT condition = conditions.Current;
                                    // Each condition is resolved against its own table's columns
                                    // from context.azm, looked up by lowercased table name, rather
                                    // than against context.X.
                                    AddCriteria(condition, search.Q, search.Y, context.x,
                                                context.azm.d(tableName.ToLower()),
                                                context.P.k().p);
                                }
                            }
                        }
                    }
                }
            }

            // Sections come out in search-name order. Each WriteCriteria call gets a fresh plw, so
            // its test for writing the header starts from nothing for every section.
            foreach (KeyValuePair<string, pTO> entry in searches)
            {
                pTO search = entry.Value;
                plw criteria = new plw();
                bool memorized = false;
                if (!pfz.Lp(context.A.w("requestmemorizedtransactions")))
                {
                    memorized =
                        pfz.Y(
                            context.A.w("requestmemorizedtransactions"),
                            false);
                }

                WriteCriteria(criteria, search.Q, search.Y, search.d, memorized, search.cjq);
                output.Es(criteria);
            }

            // Wrapped only if some section produced text, so a join with no usable criteria
            // returns an empty string.
            if (output.w() > 0)
            {
                result =
                    "    <platformSearch:criteria>\r\n" + output +
                    "    </platformSearch:criteria>\r\n";
            }

            return result;
        }

        /// <summary>
        /// Maps a searchname to a kind by suffix, testing the more specific suffixes first.
        /// TransactionSearchAdvanced gives 3, ItemSearchAdvanced gives 4, any other SearchAdvanced
        /// gives 0, a name ending in Search gives 1, SearchBasic gives 2 and exactly GetAll gives
        /// 5. For example, CustomerSearchAdvanced gives 0. An empty or unmatched name returns
        /// defaultKind.
        /// </summary>
        private int GetSearchKind(string searchName, int defaultKind)
        {
            int kind = defaultKind;
            if (!pfz.Lp(searchName))
            {
                if (searchName.EndsWith("TransactionSearchAdvanced"))
                {
                    kind = TransactionSearch;
                }
                else if (searchName.EndsWith("ItemSearchAdvanced"))
                {
                    kind = ItemSearch;
                }
                else if (searchName.EndsWith("SearchAdvanced"))
                {
                    kind = AdvancedSearch;
                }
                else if (searchName.EndsWith("Search"))
                {
                    kind = RecordSearch;
                }
                else if (searchName.EndsWith("SearchBasic"))
                {
                    kind = BasicSearch;
                }
                else if (searchName.Equals("GetAll"))
                {
                    kind = GetAllSearch;
                }
            }

            return kind;
        }

        /// <summary>
        /// Adds the filters that come from table metadata rather than from the query. For a
        /// transaction or item search with a searchtype, the searchtype joins an anyOf type field.
        /// Item searches also take the comma-separated costingmethod values, skipping duplicates,
        /// and the subtype. When this is the query's main custom table, its internalid goes into a
        /// recType RecordRef. Existing entries are extended, so several tables in one join search
        /// add to the same field.
        /// </summary>
        private void AddTableCriteria(SortedDictionary<string, hc> fields, int searchKind, pMz table, ds context)
        {
            if ((searchKind == TransactionSearch || searchKind == ItemSearch) && !pfz.Lp(table.GetAttr("searchtype")))
            {
                hc typeField = null;
                if (fields.ContainsKey("type"))
                {
                    typeField = fields["type"];
                }
                else
                {
                    typeField = new hc("type", "SearchEnumMultiSelectField",
                                       "anyOf");

                    fields.Add("type", typeField);
                }

                // Added without a duplicate check, unlike the costing methods below, so two tables
                // with the same searchtype list it twice.
                typeField.Values.Add(table.GetAttr("searchtype"));
                if (searchKind == ItemSearch)
                {
                    if (!pfz.Lp(table.GetAttr("costingmethod")))
                    {
                        hc costingField = null;
                        if (fields.ContainsKey("costingMethod"))
                        {
                            costingField = fields["costingMethod"];
                        }
                        else
                        {
                            costingField = new hc("costingMethod", "SearchEnumMultiSelectField",
                                                  "anyOf");

                            fields.Add("costingMethod", costingField);
                        }

                        string[] costingMethods =
                            pfz.uf(
                                table.GetAttr("costingmethod"),
                                ',');

                        for (int i = 0; i < costingMethods.Length; i++)
                        {
                            if (!costingField.Values.Contains(costingMethods[i]))
                            {
                                costingField.Values.Add(costingMethods[i]);
                            }
                        }
                    }

                    if (!pfz.Lp(table.GetAttr("subtype")))
                    {
                        hc subTypeField = null;
                        if (fields.ContainsKey("subType"))
                        {
                            subTypeField = fields["subType"];
                        }
                        else
                        {
                            subTypeField = new hc("subType", "SearchEnumMultiSelectField",
                                                  "anyOf");

                            fields.Add("subType", subTypeField);
                        }

                        subTypeField.Values.Add(table.GetAttr("subtype"));
                    }
                }
            }

            bool isCustomTable = false;
            if (!pfz.Lp(table.GetAttr("iscustomtable")))
            {
                isCustomTable = pfz.Y(table.GetAttr("iscustomtable"), false);
            }

            // bfb must equal the table's tablename attribute exactly for the recType filter to
            // apply, so joined custom tables never receive one.
            if (context.P.k().bfb.Equals(table.GetAttr("tablename")) && isCustomTable)
            {
                hc recordTypeField = null;
                if (fields.ContainsKey("recType"))
                {
                    recordTypeField = fields["recType"];
                }
                else
                {
                    recordTypeField = new hc("recType", "RecordRef", "");
                    fields.Add("recType", recordTypeField);
                }

                recordTypeField.InternalIds.Add(table.GetAttr("internalid"));
            }
        }


        /// <summary>
        /// Walks a condition tree and turns each leaf into hc entries. Group nodes recurse into bfl
        /// and then L, and the group's connector is not read here. For a leaf, the steps are:
        /// resolve the column name through the selected columns, drop a table prefix, find the
        /// column's metadata, split out a reference attribute, get the operator, store the values,
        /// and fold two scalar conditions into a range.
        /// </summary>
        private void AddCriteria(iU node, SortedDictionary<string, hc> fields, SortedDictionary<string, hc> customFields,
                                 plh<dM> parameters,
                                 plh<pMz> columns,
                                 plh<iB> selected)
        {
            if (node is id)
            {
                id group = (id) node;
                if (group.bfl != null)
                {
                    AddCriteria(group.bfl, fields, customFields, parameters, columns, selected);
                }

                if (group.L != null)
                {
                    AddCriteria(group.L, fields, customFields, parameters, columns, selected);
                }

                return;
            }

            iT condition = (iT) node;
            // When a non-iq selected column's D matches the condition's column ignoring case, the
            // name is replaced by that column's M. The loop does not stop, so the last match wins.
            string columnName = condition.L.V;
            using (pla<iB> selectedColumns = selected.b())
            {
                while (selectedColumns.MoveNext())
                {
                    iB column = selectedColumns.Current;
                    if (!(column is iq) && column.D.ToLower().Equals(columnName.ToLower()))
                    {
                        columnName = column.M;
                    }
                }
            }

            // Drops text before the first dot. For example, c.entity.name becomes entity.name, and
            // the non-custom branch below then splits that into column entity with attribute name.
            if (columnName.IndexOf('.') > 0)
            {
                columnName = ple.S(columnName, columnName.IndexOf('.') + 1);
            }

            string criteriaType = "";
            bool isCustom = false;
            using (pla<pMz> tableColumns = columns.b())
            {
                while (tableColumns.MoveNext())
                {
                    pMz column = tableColumns.Current;
                    // The first metadata column whose ColumnName matches wins. Custom columns
                    // switch to internalcolumnname and others to criteriacolumnname when present,
                    // and criteriatype decides everything below. With no match criteriaType stays
                    // empty, and the condition is dropped at the check further down.
                    if (column.GetAttr("ColumnName") != null &&
                        ple.j(columnName, column.GetAttr("ColumnName")))
                    {
                        isCustom = pfz.Y(column.GetAttr("iscustom"), false);
                        if (isCustom)
                        {
                            columnName = column.GetAttr("internalcolumnname");
                        }
                        else if (column.GetAttr("criteriacolumnname") != null)
                        {
                            columnName = column.GetAttr("criteriacolumnname");
                        }

                        criteriaType = column.GetAttr("criteriatype");
                        break;
                    }
                }
            }

            string attribute = "";
            SortedDictionary<string, hc> target;
            if (isCustom)
            {
                columnName = columnName.ToLower();
                target = customFields;
                // For multi-select custom fields the suffix picks which part of the reference is
                // filtered. .internalid and .externalid (11 characters each) and .typeid (7) are
                // cut off and choose that part; anything else filters by name. Other custom types
                // leave attribute empty.
                if (ple.j(criteriaType, "SearchMultiSelectCustomField"))
                {
                    if (columnName.ToLower().EndsWith(".internalid"))
                    {
                        columnName = ple.r(columnName, 0, columnName.Length - 11);
                        attribute = "internalid";
                    }
                    else if (columnName.ToLower().EndsWith(".externalid"))
                    {
                        columnName = ple.r(columnName, 0, columnName.Length - 11);
                        attribute = "externalid";
                    }
                    else if (columnName.ToLower().EndsWith(".typeid"))
                    {
                        columnName = ple.r(columnName, 0, columnName.Length - 7);
                        attribute = "typeid";
                    }
                    else
                    {
                        attribute = "name";
                    }
                }
            }
            else
            {
                target = fields;
                // Standard fields may carry the attribute after a comma or a dot. For example,
                // entity.externalId gives column entity and attribute externalId. With neither,
                // internalId is assumed, and when both appear the two tails are joined into
                // attribute.
                if (columnName.IndexOf(',') > 0)
                {
                    attribute += ple.S(columnName, columnName.IndexOf(',') + 1);
                    columnName = ple.r(columnName, 0, columnName.IndexOf(','));
                }

                if (columnName.IndexOf('.') > 0)
                {
                    attribute += ple.S(columnName, columnName.IndexOf('.') + 1);
                    columnName = ple.r(columnName, 0, columnName.IndexOf('.'));
                }

                if (attribute.Equals(""))
                {
                    attribute = "internalId";
                }
            }

            // Conditions on columns without metadata, or whose resolved name is empty, are skipped
            // without an error.
            if (pfz.Lp(criteriaType) || pfz.Lp(columnName))
            {
                return;
            }

            hc field = null;
            // A second condition on the same lowercased column merges into the existing entry,
            // including one added by AddTableCriteria. Boolean and string fields allow only one
            // condition and throw on a repeat.
            if (target.ContainsKey(columnName.ToLower()))
            {
                if (ple.j(criteriaType, "SearchBooleanField") ||
                    ple.j(criteriaType, "SearchStringField"))
                {
                    throw
                        piK.w("NetSuiteProviderQueryValidation",
                              "The column {0} can only have one value specified in the criteria.",
                              new object[] { columnName });
                }

                field = target[columnName.ToLower()];
            }
            else
            {
                field = new hc();
            }

            string value = "";
            // A parameter reference is resolved through dO.C. A missing parameter or a null s
            // leaves value empty, which ValidateValue then rejects for number and date types.
            // Literal values are used as written.
            if (condition.u.P() && parameters != null)
            {
                dM parameter = dO.C(parameters, condition.u.V);
                if (parameter != null && parameter.s != null)
                {
                    value = "" + parameter.s;
                }
            }
            else
            {
                value = condition.u.V;
            }

            // The check for K comes after the value lookup but before anything is stored in the
            // field.
            if (condition.K != null)
            {
                throw
                    piK.w("NetSuiteProviderQueryValidation",
                          "Functions can not be used to filter results at this time.",
                          new object[0]);
            }

            // For an IN whose operand is a Cz, each element is validated on its own. The single
            // value found above is still what GetOperator receives.
            if (condition.u is Cz && condition.X.ToUpper().Equals("IN"))
            {
                Cz list = (Cz) condition.u;
                for (int i = 0; i < list.e(); i++)
                {
                    ValidateValue(criteriaType, list.G(i).V);
                }
            }
            else
            {
                ValidateValue(criteriaType, value);
            }

            // Name is set only once, from the first condition, so later merges keep it.
            if (pfz.Lp(field.Name))
            {
                field.Name = columnName;
            }

            // GetOperator runs before the % signs are removed, because where a % sits decides
            // between contains and startsWith.
            string op = GetOperator(criteriaType, condition.X.ToUpper(), value, field.Name);
            field.Type = criteriaType;
            if (condition.X.ToUpper().Equals("LIKE") ||
                condition.X.ToUpper().Equals("NOT LIKE"))
            {
                // Removes one leading and one trailing %. For example, %abc% and abc% both become
                // abc. A value that is just % is kept because of the length guards.
                if (value.IndexOf('%') == 0 && value.Length > 1)
                {
                    value = ple.S(value, 1);
                }

                if (value.LastIndexOf('%') == value.Length - 1 && value.Length > 1)
                {
                    value = ple.r(value, 0, value.Length - 1);
                }
            }

            if (ple.j(criteriaType, "SearchEnumMultiSelectField") ||
                ple.j(criteriaType, "SearchMultiSelectField") ||
                ple.j(criteriaType,
                      "SearchEnumMultiSelectCustomField") ||
                ple.j(criteriaType, "SearchMultiSelectCustomField"))
            {
                // Every condition on one multi-select field must map to the same operator. For
                // example, status = A together with status <> B gives anyOf and noneOf, and that
                // throws.
                if (!pfz.Lp(field.Operator) && !field.Operator.Equals(op))
                {
                    throw
                        piK.w("NetSuiteProviderQueryValidation",
                              "Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.",
                              new object[] { columnName });
                }

                field.Operator = op;
                if (criteriaType.Equals("SearchEnumMultiSelectField") ||
                    ple.j(criteriaType,
                          "SearchEnumMultiSelectCustomField"))
                {
                    // Enum multi-selects keep the list items, or the single value, in Values.
                    // Other multi-selects send each value into the reference list chosen by
                    // attribute.
                    if (condition.u is Cz)
                    {
                        Cz list = (Cz) condition.u;
                        for (int i = 0; i < list.e(); i++)
                        {
                            field.Values.Add(list.G(i).V);
                        }
                    }
                    else
                    {
                        field.Values.Add(value);
                    }
                }
                else
                {
                    if (condition.u is Cz)
                    {
                        Cz list = (Cz) condition.u;
                        for (int i = 0; i < list.e(); i++)
                        {
                            if (ple.j(attribute, "internalId"))
                            {
                                field.InternalIds.Add(list.G(i).V);
                            }
                            else if (ple.j(attribute, "externalId"))
                            {
                                field.ExternalIds.Add(list.G(i).V);
                            }
                            else if (ple.j(attribute, "type") ||
                                     ple.j(attribute, "typeId"))
                            {
                                field.TypeIds.Add(list.G(i).V);
                            }
                            else if (ple.j(attribute, "name"))
                            {
                                field.Names.Add(list.G(i).V);
                            }
                            else
                            {
                                // An attribute outside internalId, externalId, type or typeId, and
                                // name raises the unknown attribute error naming both the
                                // attribute and the column.
                                throw
                                    piK.w("NetSuiteProviderQueryValidation",
                                          "Unknown attribute or element {0} specified for the record reference {1}.",
                                          new object[] { attribute, columnName });
                            }
                        }
                    }
                    else
                    {
                        if (ple.j(attribute, "internalId"))
                        {
                            field.InternalIds.Add(value);
                        }
                        else if (ple.j(attribute, "externalId"))
                        {
                            field.ExternalIds.Add(value);
                        }
                        else if (ple.j(attribute, "type") ||
                                 ple.j(attribute, "typeId"))
                        {
                            field.TypeIds.Add(value);
                        }
                        else if (ple.j(attribute, "name"))
                        {
                            field.Names.Add(value);
                        }
                        else
                        {
                            throw
                                piK.w("NetSuiteProviderQueryValidation",
                                      "Unknown attribute or element {0} specified for the record reference {1}.",
                                      new object[] { attribute, columnName });
                        }
                    }
                }
            }
            else
            {
                // A scalar field holds at most two conditions. The first sets Operator, the second
                // sets SecondOperator, each adds its value, and a third throws.
                if (pfz.Lp(field.Operator))
                {
                    field.Operator = op;
                    field.Values.Add(value);
                }
                else if (pfz.Lp(field.SecondOperator))
                {
                    field.SecondOperator = op;
                    field.Values.Add(value);
                }
                else
                {
                    throw
                        piK.w("NetSuiteProviderQueryValidation",
                              "At most only two criteria may be specified for {0}.",
                              new object[] { columnName });
                }
            }

            // Two conditions on a numeric field must form a range, which is folded into between
            // with the smaller value first. For example, amount < 10 and amount > 5 give lessThan
            // and greaterThan, become between, and Values [10, 5] is reordered to [5, 10]. Two
            // lower bounds, or any pair involving equalTo, throw.
            if (!pfz.Lp(field.SecondOperator))
            {
                if (ple.j(criteriaType, "SearchLongField") ||
                    ple.j(criteriaType,
                          "SearchLongCustomField") ||
                    ple.j(criteriaType,
                          "SearchTextNumberField") ||
                    ple.j(criteriaType,
                          "SearchTextNumberCustomField") ||
                    ple.j(criteriaType, "SearchDoubleField") ||
                    ple.j(criteriaType,
                          "SearchDoubleCustomField"))
                {
                    bool validRange =
                        ((field.Operator.Equals("greaterThan") || field.Operator.Equals("greaterThanOrEqualTo")) &&
                         (field.SecondOperator.Equals("lessThan") ||
                          field.SecondOperator.Equals("lessThanOrEqualTo"))) ||
                        ((field.Operator.Equals("lessThan") || field.Operator.Equals("lessThanOrEqualTo")) &&
                         (field.SecondOperator.Equals("greaterThan") ||
                          field.SecondOperator.Equals("greaterThanOrEqualTo")));

                    if (validRange)
                    {
                        field.Operator = "between";
                        // Both values must parse as double, or the exception from double.Parse
                        // escapes. The swapped values are written back as the text of the parsed
                        // doubles.
                        double first = double.Parse((string) field.Values.f(0));
                        double second = double.Parse((string) field.Values.f(1));
                        if (first > second)
                        {
                            field.Values.f("" + second, 0);
                            field.Values.f("" + first, 1);
                        }
                    }
                    else
                    {
                        throw
                            piK.w("NetSuiteProviderQueryValidation",
                                  "Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.",
                                  new object[] { columnName });
                    }
                }
                else if (ple.j(criteriaType,
                               "SearchDateField") ||
                         ple.j(criteriaType,
                               "SearchDateCustomField"))
                {
                    // Date pairs fold into within in the same way. Both ends are read through pfe,
                    // and they are swapped when pfz.uZ on the two reports a positive result.
                    bool validRange =
                        ((field.Operator.Equals("after") || field.Operator.Equals("onOrAfter")) &&
                         (field.SecondOperator.Equals("before") ||
                          field.SecondOperator.Equals("onOrBefore"))) ||
                        ((field.Operator.Equals("before") || field.Operator.Equals("onOrBefore")) &&
                         (field.SecondOperator.Equals("after") ||
                          field.SecondOperator.Equals("onOrAfter")));

                    if (validRange)
                    {
                        field.Operator = "within";
                        string first = (string) field.Values.f(0);
                        string second = (string) field.Values.f(1);
                        pfe firstDate = pfe.b(first).O();
                        pfe secondDate = pfe.b(second).O();
                        if (pfz.uZ(firstDate.d(), secondDate.d()) > 0)
                        {
                            field.Values.f(second, 0);
                            field.Values.f(first, 1);
                        }
                    }
                    else
                    {
                        throw
                            piK.w("NetSuiteProviderQueryValidation",
                                  "Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.",
                                  new object[] { columnName });
                    }
                }
            }

            // A new entry is added only after every check has passed, so a condition that throws
            // leaves no new entry behind. A merged entry was already in the map and was changed in
            // place.
            if (!target.ContainsKey(columnName.ToLower()))
            {
                target.Add(columnName.ToLower(), field);
            }
        }


        /// <summary>
        /// The GetAll counterpart of AddCriteria. It walks the tree and resolves names the same
        /// way, but keeps only conditions on internalid in any case, adding each value to the
        /// InternalIds of one internalid entry. Operators are not read, other columns are ignored,
        /// and a table prefix is not stripped, so t.internalid does not match.
        /// </summary>
        private void AddInternalIdCriteria(iU node, SortedDictionary<string, hc> fields, plh<dM> parameters,
                                           plh<iB> selected)
        {
            if (node is id)
            {
                id group = (id) node;
                if (group.bfl != null)
                {
                    this.AddInternalIdCriteria(group.bfl, fields, parameters, selected);
                }

                if (group.L != null)
                {
                    this.AddInternalIdCriteria(group.L, fields, parameters, selected);
                }
            }
            else
            {
                iT condition = (iT) node;
                string columnName = condition.L.V;
                using (pla<iB> selectedColumns = selected.b())
                {
                    while (selectedColumns.MoveNext())
                    {
                        iB column = selectedColumns.Current;
                        if (!(column is iq) && column.D.ToLower().Equals(columnName.ToLower()))
                        {
                            columnName = column.M;
                        }
                    }
                }

                if (columnName.ToLower().Equals("internalid"))
                {
                    string value = "";
                    // Parameter handling matches AddCriteria: an unresolved parameter leaves an
                    // empty value, and that value is still added.
                    if (condition.u.P() && parameters != null)
                    {
                        dM parameter = dO.C(parameters, condition.u.V);
                        if (parameter != null && parameter.s != null)
                        {
                            value = "" + parameter.s;
                        }
                    }
                    else
                    {
                        value = condition.u.V;
                    }

                    hc field = null;
                    if (fields.ContainsKey("internalid"))
                    {
                        field = fields["internalid"];
                    }
                    else
                    {
                        field = new hc();
                        fields.Add("internalid", field);
                    }

                    field.InternalIds.Add(value);
                }
            }
        }


        /// <summary>
        /// Reads the date range of a deleted-records query from the condition tree. Groups recurse
        /// left then right, and an Or connector is rejected after the left side is read, so only
        /// chains without Or pass. Each leaf must compare lastModifiedDate or lastModified using
        /// &lt;, &lt;=, &gt; or &gt;=, or the usage message is thrown. A repeated bound overwrites
        /// the earlier one, so the last one read wins.
        /// </summary>
        private void ParseGetDeletedRange(iU node, plh<dM> parameters, plh<pMz> columns)
        {
            if (node == null)
            {
                return;
            }

            if (node is id)
            {
                id group = (id) node;
                ParseGetDeletedRange(group.bfl, parameters, columns);
                if (group.j == Cr.Or)
                {
                    throw
                        piK.w("NetSuiteProviderQueryValidation",
                              "GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;",
                              new object[0]);
                }

                ParseGetDeletedRange(group.L, parameters, columns);
            }
            else
            {
                iT condition = (iT) node;
                string columnName = condition.L.V;
                string op = condition.X.ToUpper();
                // Starts from the literal text. A parameter replaces it only when found with a
                // non-null s; otherwise the parameter reference text itself goes to the date
                // parser.
                string value = condition.u.V;
                if ((ple.j(columnName, "lastModifiedDate") || ple.j(columnName, "lastModified")) &&
                    (op.Equals("<") || op.Equals(">") || op.Equals("<=") || op.Equals(">=")))
                {
                    if (condition.u.P() && parameters != null)
                    {
                        dM parameter = dO.C(parameters, condition.u.V);
                        if (parameter != null && parameter.s != null)
                        {
                            value = parameter.s.ToString();
                        }
                    }

                    string date = "";
                    // A value that pfe.G cannot parse leaves date empty. The empty string is still
                    // stored, which GetNetsuiteValue treats as not yet parsed.
                    try
                    {
                        pfe parsed = pfe.G(value, false, true);
                        date = parsed.k("");
                    }
                    catch (Exception)
                    {
                    }

                    // Inclusive and exclusive bounds are treated alike, so <= and < both set
                    // deletedEnd.
                    if (op.Equals("<") || op.Equals("<="))
                    {
                        deletedEnd = date;
                    }

                    if (op.Equals(">") || op.Equals(">="))
                    {
                        deletedStart = date;
                    }
                }
                else
                {
                    throw
                        piK.w("NetSuiteProviderQueryValidation",
                              "GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;",
                              new object[0]);
                }
            }
        }


        /// <summary>
        /// Renders fields and then customFields into output as one platformSearch element named
        /// searchName. For advanced, transaction, item and record kinds, the opening tag is written
        /// before the first entry, followed for transaction searches by the memorized flag. Entries
        /// come out in the key order of the SortedDictionary, so the element order follows the
        /// lowercased column names.
        /// </summary>
        private void WriteCriteria(plw output, SortedDictionary<string, hc> fields,
                                   SortedDictionary<string, hc> customFields, int searchKind, bool memorized,
                                   string searchName)
        {
            foreach (KeyValuePair<string, hc> entry in fields)
            {
                hc field = entry.Value;
                string type = field.Type;
                if (output.w() == 0 &&
                    (searchKind == AdvancedSearch || searchKind == TransactionSearch || searchKind == ItemSearch ||
                     searchKind == RecordSearch))
                {
                    output.Es(string.Format("      <platformSearch:{0}>\r\n", searchName));
                    if (searchKind == TransactionSearch)
                    {
                        output.Es("        <platformCommon:memorized>\r\n          <platformCore:searchValue>" +
                                  (memorized ? "true" : "false") +
                                  "</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
                    }
                }

                // Boolean fields open without an operator attribute. RecordRef fields get no
                // opening here because each of their entries below is written as the field element
                // itself.
                if (ple.j(type, "SearchBooleanField"))
                {
                    output.Es(string.Format("        <platformCommon:{0}>\r\n", field.Name));
                }
                else if (!ple.j(type, "RecordRef"))
                {
                    output.Es(string.Format("        <platformCommon:{0} platformCommon:operator=\"{1}\">\r\n",
                                            field.Name, field.Operator));
                }

                if (ple.j(type, "SearchBooleanField") ||
                    ple.j(type, "SearchStringField") ||
                    ple.j(type, "SearchEnumMultiSelectField"))
                {
                    // One searchValue per stored value, each passed through pfz.LX.
                    for (int i = 0; i < field.Values.C(); i++)
                    {
                        output.Es(string.Format("          <platformCore:searchValue>{0}</platformCore:searchValue>\r\n",
                                                pfz.LX((string) field.Values.f(i))));
                    }
                }
                else if (ple.j(type, "SearchMultiSelectField"))
                {
                    // count is the length of the longest of the four reference lists, and entry i
                    // takes the i-th item of every list that long. For example, two internal ids
                    // and one name give two entries: the first has an id and a name, the second
                    // only an id.
                    int count = field.ExternalIds.C() > field.InternalIds.C() ? field.ExternalIds.C() : field.InternalIds.C();
                    count = count > field.TypeIds.C() ? count : field.TypeIds.C();
                    count = count > field.Names.C() ? count : field.Names.C();
                    for (int i = 0; i < count; i++)
                    {
                        string internalId = field.InternalIds.C() > i
                                                ? "platformCore:internalId=\"" +
                                                  pfz.LX((string) field.InternalIds.f(i)) +
                                                  "\" "
                                                : "";

                        string externalId = field.ExternalIds.C() > i
                                                ? "platformCore:externalId=\"" +
                                                  pfz.LX((string) field.ExternalIds.f(i)) +
                                                  "\" "
                                                : "";

                        string typeId = field.TypeIds.C() > i
                                            ? "platformCore:type=\"platformCoreTyp:" +
                                              pfz.LX((string) field.TypeIds.f(i)) +
                                              "\" "
                                            : "";

                        string name = field.Names.C() > i
                                          ? "<platformCore:name>" +
                                            pfz.LX((string) field.Names.f(i)) +
                                            "</platformCore:name>"
                                          : "";

                        output.Es(
                            string.Format(
                                "            <platformCore:searchValue {0}{1}{2}>{3}</platformCore:searchValue>\r\n",
                                internalId, externalId, typeId, name));
                    }
                }
                else if (ple.j(type, "RecordRef"))
                {
                    // Pairs the lists by position in the same way as the multi-select branch, but
                    // each entry becomes a platformCommon element named after the field, with the
                    // reference parts as attributes.
                    int count = field.ExternalIds.C() > field.InternalIds.C() ? field.ExternalIds.C() : field.InternalIds.C();
                    count = count > field.TypeIds.C() ? count : field.TypeIds.C();
                    count = count > field.Names.C() ? count : field.Names.C();
                    for (int i = 0; i < count; i++)
                    {
                        string internalId = field.InternalIds.C() > i
                                                ? "platformCore:internalId=\"" +
                                                  pfz.LX((string) field.InternalIds.f(i)) +
                                                  "\" "
                                                : "";

                        string externalId = field.ExternalIds.C() > i
                                                ? "platformCore:externalId=\"" +
                                                  pfz.LX((string) field.ExternalIds.f(i)) +
                                                  "\" "
                                                : "";

                        string typeId = field.TypeIds.C() > i
                                            ? "platformCore:type=\"platformCoreTyp:" +
                                              pfz.LX((string) field.TypeIds.f(i)) +
                                              "\" "
                                            : "";

                        string name = field.Names.C() > i
                                          ? "<platformCore:name>" +
                                            pfz.LX((string) field.Names.f(i)) +
                                            "</platformCore:name>"
                                          : "";

                        output.Es(
                            string.Format(
                                "        <platformCommon:{0} {1}{2}{3}>{4}",
                                field.Name, internalId, externalId, typeId, name));
                    }
                }
                else
                {
                    // At most two values are allowed, matching the two operators AddCriteria
                    // accepts for a scalar field.
                    if (field.Values.C() > 2)
                    {
                        throw
                            new pfi(
                                "There cannot be more than two values specified for " +
                                field.Name);
                    }

                    for (int i = 0; i < field.Values.C(); i++)
                    {
                        string value = (string) field.Values.f(i);
                        // empty and notEmpty need no operand, so a blank or NULL value is not
                        // written for them.
                        if ((pfz.Lp(value) || value.Equals("NULL")) &&
                            (field.Operator.Equals("empty") || field.Operator.Equals("notEmpty")))
                        {
                            continue;
                        }

                        bool predefined = false;
                        // Date values go through FormatDate. A predef= prefix marks a predefined
                        // date name, which is then written as predefinedSearchValue instead of
                        // searchValue.
                        if (ple.j(type, "SearchDateField"))
                        {
                            value = FormatDate(value);
                            if (value.StartsWith("predef="))
                            {
                                value = ple.S(value, 7);
                                predefined = true;
                            }
                        }

                        string element = predefined ? "predefinedSearchValue" : "searchValue";
                        // The second value uses an element name ending in 2. For example, a
                        // between range writes searchValue for the lower end and searchValue2 for
                        // the upper end.
                        output.Es(
                            string.Format(
                                "          <platformCore:" + element + "{0}>{1}</platformCore:" + element + "{0}>\r\n",
                                (i > 0 ? (i + 1).ToString() : ""), pfz.LX(value)));
                    }
                }

                // Every standard field, RecordRef included, ends with a closing tag named after
                // the field.
                output.Es(string.Format("        </platformCommon:{0}>\r\n", field.Name));
            }

            // Counts the custom fields written, so customFieldList opens before the first and
            // closes after the last.
            int customCount = 0;
            foreach (KeyValuePair<string, hc> entry in customFields)
            {
                hc field = entry.Value;
                // If no standard field was written, the section header and memorized flag are
                // written here instead, so custom-only criteria still get them once.
                if (output.w() == 0 &&
                    (searchKind == AdvancedSearch || searchKind == TransactionSearch || searchKind == ItemSearch ||
                     searchKind == RecordSearch))
                {
                    output.Es(string.Format("      <platformSearch:{0}>\r\n", searchName));
                    if (searchKind == TransactionSearch)
                    {
                        output.Es("        <platformCommon:memorized>\r\n          <platformCore:searchValue>" +
                                  (memorized ? "true" : "false") +
                                  "</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
                    }
                }

                string type = field.Type;
                if (customCount == 0)
                {
                    output.Es("        <platformCommon:customFieldList>\r\n");
                }

                // Custom fields carry the field name as internalId and their criteria type as
                // xsi:type. Only boolean custom fields omit the operator attribute.
                if (ple.j(type, "SearchBooleanCustomField"))
                {
                    output.Es(
                        string.Format(
                            "          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\">\r\n",
                            field.Name, field.Type));
                }
                else
                {
                    output.Es(
                        string.Format(
                            "          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\" platformCommon:operator=\"{2}\">\r\n",
                            field.Name, field.Type, field.Operator));
                }

                if (ple.j(type, "SearchBooleanCustomField") ||
                    ple.j(type, "SearchStringCustomField") ||
                    ple.j(type, "SearchEnumMultiSelectCustomField"))
                {
                    for (int i = 0; i < field.Values.C(); i++)
                    {
                        output.Es(string.Format("            <platformCore:searchValue>{0}</platformCore:searchValue>\r\n",
                                                pfz.LX((string) field.Values.f(i))));
                    }
                }
                else if (ple.j(type, "SearchMultiSelectCustomField"))
                {
                    int count = field.ExternalIds.C() > field.InternalIds.C() ? field.ExternalIds.C() : field.InternalIds.C();
                    count = count > field.TypeIds.C() ? count : field.TypeIds.C();
                    count = count > field.Names.C() ? count : field.Names.C();
                    for (int i = 0; i < count; i++)
                    {
                        string internalId = field.InternalIds.C() > i
                                                ? "platformCore:internalId=\"" +
                                                  pfz.LX((string) field.InternalIds.f(i)) +
                                                  "\" "
                                                : "";

                        string externalId = field.ExternalIds.C() > i
                                                ? "platformCore:externalId=\"" +
                                                  pfz.LX((string) field.ExternalIds.f(i)) +
                                                  "\" "
                                                : "";

                        // Custom multi-selects use a typeId attribute and a value element, whereas
                        // the standard multi-select branch uses type and name.
                        string typeId = field.TypeIds.C() > i
                                            ? "platformCore:typeId=\"" +
                                              pfz.LX((string) field.TypeIds.f(i)) +
                                              "\" "
                                            : "";

                        string name = field.Names.C() > i
                                          ? "<platformCore:value>" +
                                            pfz.LX((string) field.Names.f(i)) +
                                            "</platformCore:value>"
                                          : "";

                        output.Es(
                            string.Format(
                                "            <platformCore:searchValue {0}{1}{2}>{3}</platformCore:searchValue>\r\n",
                                internalId, externalId, typeId, name));
                    }
                }
                else
                {
                    // The same two-value limit and empty-operand skip as for standard scalar
                    // fields apply to custom ones.
                    if (field.Values.C() > 2)
                    {
                        throw
                            new pfi(
                                "There cannot be more than two values specified for " +
                                field.Name);
                    }

                    for (int i = 0; i < field.Values.C(); i++)
                    {
                        string value = (string) field.Values.f(i);
                        if ((pfz.Lp(value) || value.Equals("NULL")) &&
                            (field.Operator.Equals("empty") || field.Operator.Equals("notEmpty")))
                        {
                            continue;
                        }

                        bool predefined = false;
                        if (ple.j(type, "SearchDateCustomField"))
                        {
                            value = FormatDate(value);
                            if (value.StartsWith("predef="))
                            {
                                value = ple.S(value, 7);
                                predefined = true;
                            }
                        }

                        string element = predefined ? "predefinedSearchValue" : "searchValue";
                        output.Es(
                            string.Format(
                                "            <platformCore:" + element + "{0}>{1}</platformCore:" + element + "{0}>\r\n",
                                (i > 0 ? (i + 1).ToString() : ""), pfz.LX(value)));
                    }
                }

                output.Es("          </platformCore:customField>\r\n");
                customCount++;
            }

            if (customCount > 0)
            {
                output.Es("        </platformCommon:customFieldList>\r\n");
            }

            // The section is closed only when something was written to output.
            if (output.w() != 0)
            {
                output.Es(string.Format("      </platformSearch:{0}>\r\n", searchName));
            }
        }


        /// <summary>
        /// Rejects an empty operand for the numeric and date types listed here by throwing a pfi.
        /// Every other type accepts an empty value.
        /// </summary>
        private static void ValidateValue(string type, string value)
        {
            if (ple.j(type, "SearchLongField") ||
                ple.j(type, "SearchTextNumberField") ||
                ple.j(type, "SearchDoubleField") ||
                ple.j(type, "SearchLongCustomField") ||
                ple.j(type, "SearchDoubleCustomField"))
            {
                if (pfz.Lp(value))
                {
                    throw new pfi("Cannot filter on an empty number.");
                }
            }

            if (type.Equals("SearchDateField") ||
                type.Equals("SearchDateCustomField"))
            {
                if (pfz.Lp(value))
                {
                    throw new pfi("Cannot filter on an empty DateTime.");
                }
            }
        }


        /// <summary>
        /// Turns a query value into either predef= followed by a predefinedDates entry that matches
        /// it ignoring case, or a pfe-parsed date formatted with DateFormat and a trailing Z. The
        /// predefined lookup is tried only for values whose first character passes the test below.
        /// An empty value returns an empty string.
        /// </summary>
        private string FormatDate(string value)
        {
            string result = "";
            if (!pfz.Lp(value))
            {
                char first = value[0];
                if (!((first <= 'a' || first >= 'z') && (first <= 'A' || first >= 'Z')))
                {
                    string lowerValue = value.ToLower();
                    for (int i = 0; i < predefinedDates.C(); i++)
                    {
                        if (lowerValue.Equals(((string) predefinedDates.f(i)).ToLower()))
                        {
                            result = "predef=" + (string) predefinedDates.f(i);
                            break;
                        }
                    }
                }

                // Anything not matched as a predefined name is parsed through pfe.b(...).O().
                // Nothing is caught here, so a parse failure reaches the caller of WriteCriteria.
                if (result.Equals(""))
                {
                    pfe date = pfe.b(value).O();
                    result = date.k(DateFormat) + "Z";
                }
            }

            return result;
        }


        /// <summary>
        /// Maps a SQL-style operator to the search operator for a field type. String, numeric and
        /// date types reject IN. Multi-select types turn = or IN into anyOf and &lt;&gt;, != or NOT
        /// IN into noneOf. Boolean types return an empty operator, and any other type throws.
        /// Unrecognised operators fall back to is, equalTo, on or anyOf depending on the type.
        /// </summary>
        private static string GetOperator(string type, string op, string value, string column)
        {
            string result = "";
            op = op.ToUpper();
            if (ple.j(type, "SearchStringField") ||
                ple.j(type, "SearchStringCustomField"))
            {
                if (op.Equals("LIKE"))
                {
                    // For example, abc% (a trailing % and no leading one) gives startsWith, while
                    // %abc, %abc% and plain abc give contains.
                    result = "contains";
                    if (value.LastIndexOf('%') == value.Length - 1 &&
                        value.IndexOf('%') != 0)
                    {
                        result = "startsWith";
                    }
                }
                else if (op.Equals("NOT LIKE"))
                {
                    result = "doesNotContain";
                    if (value.LastIndexOf('%') == value.Length - 1 &&
                        value.IndexOf('%') != 0)
                    {
                        result = "doesNotStartWith";
                    }
                }
                else if ((op.Equals("IS") && ple.j(value, "NULL")) ||
                         (op.Equals("=") && value.Equals("")))
                {
                    // IS NULL and = with an empty value become empty. These are tested before
                    // plain IS or =, so an empty comparison is not sent as is.
                    result = "empty";
                }
                else if (op.Equals("IS") || op.Equals("="))
                {
                    result = "is";
                }
                else if ((op.Equals("IS NOT") && ple.j(value, "NULL")) ||
                         ((op.Equals("<>") || op.Equals("!=")) && value.Equals("")))
                {
                    result = "notEmpty";
                }
                else if (op.Equals("IS NOT") || op.Equals("<>") || op.Equals("!="))
                {
                    result = "isNot";
                }
                else if (op.Equals("IN"))
                {
                    throw
                        new pfi(
                            "The IN operator is not supported for the column " +
                            column + ".");
                }
                else
                {
                    result = "is";
                }
            }
            else if (ple.j(type, "SearchLongField") ||
                     ple.j(type, "SearchTextNumberField") ||
                     ple.j(type, "SearchDoubleField") ||
                     ple.j(type, "SearchLongCustomField") ||
                     ple.j(type, "SearchDoubleCustomField"))
            {
                // The empty and not-empty forms are tested before the comparison operators, so IS
                // NULL gives empty rather than a fallback operator.
                if ((op.Equals("=") && value.Equals("")) ||
                    (op.Equals("IS") && ple.j(value, "NULL")))
                {
                    result = "empty";
                }
                else if (((op.Equals("<>") || op.Equals("!=")) && value.Equals("")) ||
                         (op.Equals("IS NOT") && ple.j(value, "NULL")))
                {
                    result = "notEmpty";
                }
                else if (op.Equals("="))
                {
                    result = "equalTo";
                }
                else if (op.Equals("<>") || op.Equals("!="))
                {
                    result = "notEqualTo";
                }
                else if (op.Equals(">"))
                {
                    result = "greaterThan";
                }
                else if (op.Equals(">="))
                {
                    result = "greaterThanOrEqualTo";
                }
                else if (op.Equals("<"))
                {
                    result = "lessThan";
                }
                else if (op.Equals("<="))
                {
                    result = "lessThanOrEqualTo";
                }
                else if (op.Equals("IN"))
                {
                    throw
                        new pfi(
                            "The IN operator is not supported for the column " +
                            column + ".");
                }
                else
                {
                    result = "equalTo";
                }
            }
            else if (type.Equals("SearchDateField") ||
                     type.Equals("SearchDateCustomField"))
            {
                // For dates only IS NULL and IS NOT NULL map to empty and notEmpty. Unlike the
                // other types, = with an empty value is not special-cased here.
                if (op.Equals("IS") && ple.j(value, "NULL"))
                {
                    result = "empty";
                }
                else if (op.Equals("IS NOT") && ple.j(value, "NULL"))
                {
                    result = "notEmpty";
                }
                else if (op.Equals(">"))
                {
                    result = "after";
                }
                else if (op.Equals(">="))
                {
                    result = "onOrAfter";
                }
                else if (op.Equals("<"))
                {
                    result = "before";
                }
                else if (op.Equals("<="))
                {
                    result = "onOrBefore";
                }
                else if (op.Equals("="))
                {
                    result = "on";
                }
                else if (op.Equals("<>") || op.Equals("!="))
                {
                    result = "notOn";
                }
                else if (op.Equals("IN"))
                {
                    throw
                        new pfi(
                            "The IN operator is not supported for the column " +
                            column + ".");
                }
                else
                {
                    result = "on";
                }
            }
            else if (type.Equals("SearchEnumMultiSelectField") ||
                     type.Equals("SearchMultiSelectField") ||
                     type.Equals("SearchMultiSelectCustomField") ||
                     type.Equals("SearchEnumMultiSelectCustomField"))
            {
                // Multi-select operators ignore the value, so every condition on one field must
                // use operators of the same group for the check in AddCriteria to pass.
                if (op.Equals("=") || op.Equals("IN"))
                {
                    result = "anyOf";
                }
                else if (op.Equals("<>") || op.Equals("!=") ||
                         op.Equals("NOT IN"))
                {
                    result = "noneOf";
                }
                else
                {
                    result = "anyOf";
                }
            }
            else if (!type.Equals("SearchBooleanField") &&
                     !type.Equals("SearchBooleanCustomField"))
            {
                throw
                    new pfi("Fields of type " + type +
                            " may not currently be used as criteria for searching.");
            }

            return result;
        }


        /// <summary>
        /// Writes one platformSearch section for a table's columns. Each searchcolumn is written
        /// once: standard columns become empty platformCommon elements, and selected custom columns
        /// become customField entries gathered separately and added at the end inside
        /// customFieldList. With an empty selected list, every standard column with a searchcolumn
        /// is written and no custom ones. A selected column that fits neither case throws in strict
        /// mode; otherwise the loop stops and output.P(0) is called instead of closing the section.
        /// </summary>
        private static void WriteColumns(plw output, plh<pMz> columns, plh<string> selected,
                                         string recordType,
                                         string searchName, bool strict)
        {
            // Tracks the searchcolumn values already emitted, so two metadata columns sharing a
            // searchcolumn produce one element.
            prq written = new prq();
            plw customFields = new plw();
            bool complete = true;
            using (pla<pMz> tableColumns = columns.b())
            {
                while (tableColumns.MoveNext())
                {
                    pMz column = tableColumns.Current;
                    // A column is skipped as standard when it has no searchcolumn, is custom, is
                    // not selected (when the selection is non-empty), or shares a searchcolumn
                    // already written. The branches below then decide whether a skipped column is
                    // a selected custom one or a selection that cannot be written.
                    bool skip = pfz.Lp(column.GetAttr("searchcolumn")) ||
                                pfz.Y(column.GetAttr("iscustom"), false) ||
                                (selected.m() != 0 &&
                                 !selected.Contains(column.GetAttr("columnname").ToLower())) ||
                                written.Contains(column.GetAttr("searchcolumn"));

                    if (!skip)
                    {
                        // The header and recordType are written before the first element of either
                        // kind, so they appear once and only when something is written.
                        if (output.w() == 0)
                        {
                            output.Es("      <platformSearch:" + searchName +
                                      ">\r\n");

                            output.Es(recordType);
                        }

                        output.Es(string.Format("        <platformCommon:{0}/>\r\n",
                                                column.GetAttr("searchcolumn")));

                        written.Add(column.GetAttr("searchcolumn"));
                    }
                    else if (selected.Contains(column.GetAttr("columnname").ToLower()) &&
                             pfz.Y(column.GetAttr("iscustom"), false) &&
                             !written.Contains(column.GetAttr("searchcolumn")))
                    {
                        if (output.w() == 0)
                        {
                            output.Es("      <platformSearch:" + searchName +
                                      ">\r\n");

                            output.Es(recordType);
                        }

                        string selectType = column.GetAttr("selecttype");
                        string internalId = column.GetAttr("searchcolumn");
                        // Custom entries go to a separate buffer so they come after all standard
                        // columns, inside one wrapper.
                        if (customFields.w() == 0)
                        {
                            customFields.Es("        <platformCommon:customFieldList>\r\n");
                        }

                        customFields.Es(
                            string.Format(
                                "          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"/>\r\n",
                                internalId, selectType));

                        written.Add(column.GetAttr("searchcolumn"));
                    }
                    else if (!written.Contains(column.GetAttr("searchcolumn")) &&
                             selected.Contains(column.GetAttr("columnname").ToLower()))
                    {
                        if (strict)
                        {
                            throw
                                new psz("500",
                                        "The column " +
                                        column.GetAttr("columnname") +
                                        " may not be selected in this type of query.");
                        }

                        complete = false;
                        break;
                    }
                }
            }

            // Only a completed pass adds the custom block and the closing tag.
            if (complete)
            {
                if (customFields.w() > 0)
                {
                    customFields.Es("        </platformCommon:customFieldList>\r\n");
                }

                output.Es(customFields.ToString());
                if (output.w() > 0)
                {
                    output.Es("      </platformSearch:" + searchName + ">\r\n");
                }
            }
            else
            {
                output.P(0);
            }
        }


        /// <summary>
        /// The join counterpart of WriteColumns. Instead of writing, it adds distinct standard and
        /// custom lines to the shared fields and customFields lists that BuildColumns assembles per
        /// search name. When reportInvalid is set, each selection that cannot be written is added
        /// to invalidColumns as table.column without stopping the loop, so every such column is
        /// listed. Afterwards both lists are cleared if any was found.
        /// </summary>
        private static void CollectJoinColumns(plh<pMz> columns, plh<string> selected, string searchName,
                                               bool reportInvalid,
                                               plh<string> fields,
                                               plh<string> customFields, plw invalidColumns, string tableName)
        {
            prq written = new prq();
            bool complete = true;
            using (pla<pMz> tableColumns = columns.b())
            {
                while (tableColumns.MoveNext())
                {
                    pMz column = tableColumns.Current;
                    bool skip = pfz.Lp(column.GetAttr("searchcolumn")) ||
                                pfz.Y(column.GetAttr("iscustom"), false) ||
                                (selected.m() != 0 && !selected.Contains(column.GetAttr("columnname").ToLower())) ||
                                written.Contains(column.GetAttr("searchcolumn"));

                    if (!skip)
                    {
                        string line = string.Format("        <platformCommon:{0}/>\r\n",
                                                    column.GetAttr("searchcolumn"));
                        // Lines are compared as whole strings, so a searchcolumn already added by
                        // another table in the same group is not repeated.
                        if (!fields.Contains(line))
                        {
                            fields.Add(line);
                        }

                        written.Add(column.GetAttr("searchcolumn"));
                    }
                    else if (selected.Contains(column.GetAttr("columnname").ToLower()) &&
                             pfz.Y(column.GetAttr("iscustom"), false) &&
                             !written.Contains(column.GetAttr("searchcolumn")))
                    {
                        string selectType = column.GetAttr("selecttype");
                        string internalId = column.GetAttr("searchcolumn");
                        string line =
                            string.Format(
                                "          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"/>\r\n",
                                internalId, selectType);

                        if (!customFields.Contains(line))
                        {
                            customFields.Add(line);
                        }

                        written.Add(column.GetAttr("searchcolumn"));
                    }
                    else if (!written.Contains(column.GetAttr("searchcolumn")) &&
                             selected.Contains(column.GetAttr("columnname").ToLower()))
                    {
                        if (reportInvalid)
                        {
                            if (invalidColumns.w() > 0)
                            {
                                invalidColumns.Es(", ");
                            }

                            invalidColumns.Es(tableName + "." +
                                              column.GetAttr("columnname"));
                        }

                        complete = false;
                    }
                }
            }

            // Clearing both lists makes the whole group contribute nothing, and BuildColumns then
            // throws with the gathered names.
            if (!complete)
            {
                fields.Clear();
                customFields.Clear();
            }
        }


        /// <summary>
        /// Collects qualified columns from nested iq groups into selectedByTable, in the same way
        /// as the top-level join loop in BuildColumns. Nested columns with a null P are ignored, a
        /// nested * among them, so a bare * inside a group never seeds the table list.
        /// </summary>
        private void CollectNestedJoinColumns(SortedDictionary<string, plh<string>> selectedByTable, iq group)
        {
            for (int i = 0; i < group.j.C(); i++)
            {
                if (group.j.f(i) is iq)
                {
                    CollectNestedJoinColumns(selectedByTable, (iq) group.j.f(i));
                }
                else if (group.j.f(i) is iB)
                {
                    iB column = (iB) group.j.f(i);
                    if (column.P != null)
                    {
                        if (!selectedByTable.ContainsKey(column.P))
                        {
                            selectedByTable.Add(column.P, new plh<string>());
                        }

                        string columnName = column.M.ToLower();
                        if (columnName.IndexOf('.') > 0)
                        {
                            columnName = ple.S(columnName, columnName.IndexOf('.') + 1);
                        }

                        if (!columnName.Equals("*") && !selectedByTable[column.P].Contains(columnName))
                        {
                            selectedByTable[column.P].Add(columnName);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Assigns each condition leaf to the table named by the prefix of its column operand. A
        /// side is examined only when it is a ws.Column reference. When exactly one side has a
        /// prefix, that prefix is mapped through aliases, or kept as it is when the alias is
        /// unknown. Conditions with prefixes on both sides, or on neither side, are not grouped;
        /// equal prefixes on both sides throw. Leaves with K or F set throw before any of this.
        /// </summary>
        private void GroupCriteriaByTable(SortedDictionary<string, plh<iT>> criteriaByTable, iU node,
                                          SortedDictionary<string, string> aliases)
        {
            if (node is id)
            {
                this.GroupCriteriaByTable(criteriaByTable, ((id) node).bfl, aliases);
                this.GroupCriteriaByTable(criteriaByTable, ((id) node).L, aliases);
            }
            else
            {
                iT condition = (iT) node;
                if (!(condition.K == null && condition.F == null))
                {
                    throw
                        new pfi(
                            "Functions may not be used to filter results at this time.");
                }

                string leftTable = "";
                if (condition.L.bfr == ws.Column)
                {
                    string name = condition.L.V;
                    if (name.IndexOf('.') > 0)
                    {
                        leftTable = ple.r(name, 0, name.IndexOf('.'));
                    }
                }

                string rightTable = "";
                if (condition.u.bfr == ws.Column)
                {
                    string name = condition.u.V;
                    if (name.IndexOf('.') > 0)
                    {
                        rightTable = ple.r(name, 0, name.IndexOf('.'));
                    }
                }

                string table = "";
                // Different prefixes on the two sides leave table empty, so the condition is not
                // grouped and no criteria are built from it.
                if (!leftTable.Equals("") && !rightTable.Equals(""))
                {
                    if (ple.j(leftTable, rightTable))
                    {
                        throw
                            new psz("500",
                                    "Unable to filter based on two criteria in the same table. This is not supported in the NetSuite Web API.");
                    }

                    table = "";
                }
                else if (leftTable.Equals("") && !rightTable.Equals(""))
                {
                    if (aliases.ContainsKey(rightTable.ToLower()))
                    {
                        table = aliases[rightTable.ToLower()];
                    }
                    else
                    {
                        table = rightTable;
                    }
                }
                else if (!leftTable.Equals("") && rightTable.Equals(""))
                {
                    if (aliases.ContainsKey(leftTable.ToLower()))
                    {
                        table = aliases[leftTable.ToLower()];
                    }
                    else
                    {
                        table = leftTable;
                    }
                }

                if (!table.Equals(""))
                {
                    if (!criteriaByTable.ContainsKey(table))
                    {
                        criteriaByTable.Add(table, new plh<iT>());
                    }

                    criteriaByTable[table].Add(condition);
                }
            }
        }


        /// <summary>
        /// The single-table version of CollectNestedJoinColumns. It adds the bare lowercased names
        /// of nested iB columns with a non-null P to selected, skipping * and duplicates. Nested
        /// columns without P are not collected, unlike top-level ones in BuildColumns.
        /// </summary>
        private void CollectNestedColumns(plh<string> selected, iq group)
        {
            for (int i = 0; i < group.j.C(); i++)
            {
                if (group.j.f(i) is iq)
                {
                    CollectNestedColumns(selected, (iq) group.j.f(i));
                }
                else if (group.j.f(i) is iB)
                {
                    iB column = (iB) group.j.f(i);
                    if (column.P != null)
                    {
                        string columnName = column.M.ToLower();
                        if (columnName.IndexOf('.') > 0)
                        {
                            columnName = ple.S(columnName, columnName.IndexOf('.') + 1);
                        }

                        if (!columnName.Equals("*") && !selected.Contains(columnName))
                        {
                            selected.Add(columnName);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the join map text: the main table first as bfb=basic, then joinTable=joinName for
        /// each entry of bfe. Join names come from two parallel comma lists on the main table,
        /// chosen by typesAttribute and namesAttribute, which must be non-empty and of equal
        /// length. A pair matches a joined table when its type is the table name plus suffix, its
        /// name is the table name plus join, or it is the generic transaction or item pair and the
        /// joined table's searchname is the matching advanced search. Returns an empty string when
        /// there are no joins.
        /// </summary>
        private string GetJoinTables(ds context, string typesAttribute, string namesAttribute, string suffix, bool strict)
        {
            string result = "";
            if (!(context.P == null || context.P.k() == null || context.P.k().bfe == null ||
                  !(context.P.k().bfe.m() > 0)))
            {
                pMz table = null;
                try
                {
                    table = context.N(true);
                }
                catch (Exception ex)
                {
                    throw new psz("500", pfz.ga(ex));
                }

                // In strict mode a main table with a listname cannot be joined from, and below,
                // joined tables may not have a listname or be custom tables.
                if (strict && !pfz.Lp(table.GetAttr("listname")))
                {
                    throw
                        new psz("500",
                                "Joining from a child table is not currently supported.");
                }

                string[] joinTypes = pfz.uf(table.GetAttr(typesAttribute), ',');
                string[] joinNames = pfz.uf(table.GetAttr(namesAttribute), ',');
                if (joinTypes.Length == 0 || joinNames.Length == 0)
                {
                    throw
                        new psz("500",
                                "Joins cannot be made on the " +
                                context.P.k().bfb + " table.");
                }

                // The two lists are matched by index, so a difference in length makes every
                // pairing doubtful and is rejected.
                if (joinTypes.Length != joinNames.Length)
                {
                    throw
                        new psz("500",
                                "There was a problem retrieving join metadata for the " +
                                context.P.k().bfb + " table.");
                }

                result = result + context.P.k().bfb + "=basic";
                for (int i = 0; i < context.P.k().bfe.m(); i++)
                {
                    CO join = context.P.k().bfe.i(i);
                    // Only join types written exactly as LEFT or LEFT OUTER in join.x are
                    // accepted, in both modes.
                    if (!(join.x.Equals("LEFT") || join.x.Equals("LEFT OUTER")))
                    {
                        throw
                            new psz("500",
                                    "Only LEFT OUTER joins are supported by NetSuite.");
                    }

                    string joinTable = join.H;
                    string joinName = "";
                    pMz joinedTable = null;
                    try
                    {
                        plh<pMz> found = context.A.j(dX.Table, joinTable, true, true);
                        if (found.m() > 0)
                        {
                            joinedTable = found.i(0);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new psz("500", pfz.ga(ex));
                    }

                    if (strict && !pfz.Lp(joinedTable.GetAttr("listname")))
                    {
                        throw
                            new psz("500",
                                    "Joining to a child table is not currently supported.");
                    }

                    if (strict && !pfz.Lp(joinedTable.GetAttr("iscustomtable")) &&
                        pfz.Y(joinedTable.GetAttr("iscustomtable"), false))
                    {
                        throw
                            new psz("500",
                                    "Joining to a custom record table is not currently supported.");
                    }

                    // The loop stops at the first matching pair. For example, with the suffix
                    // searchrowbasic, joining table customer matches the type
                    // customersearchrowbasic or the name customerjoin, compared in lower case.
                    for (int index = 0; index < joinTypes.Length; index++)
                    {
                        if (joinTypes[index].ToLower().Equals(joinTable.ToLower() + suffix) ||
                            joinNames[index].ToLower().Equals(joinTable.ToLower() +
                                                              "join"))
                        {
                            joinName = joinNames[index];
                            break;
                        }

                        // When the lookup found no table, joinedTable is null and this branch is
                        // skipped, so only the name-based tests above can match.
                        if ((joinTypes[index].ToLower().Equals("transaction" + suffix) ||
                             joinTypes[index].ToLower().Equals("item" + suffix)) && joinedTable != null)
                        {
                            string searchName =
                                joinedTable.GetAttr(
                                    "searchname");

                            if ((searchName.Equals("ItemSearchAdvanced") &&
                                 joinTypes[index].ToLower().Equals("item" + suffix)) ||
                                (searchName.Equals("TransactionSearchAdvanced") &&
                                 joinTypes[index].ToLower().Equals("transaction" + suffix)))
                            {
                                joinName = joinNames[index];
                                break;
                            }
                        }
                    }

                    // An unmatched join is an error only in strict mode. Otherwise it is left out
                    // of the map, and BuildJoinCriteria builds no search for that table.
                    if (!joinName.Equals(""))
                    {
                        result = result + "," + joinTable + "=" + joinName;
                    }
                    else if (strict)
                    {
                        throw new psz("500",
                                      "Unable to find a way to join the " + context.P.k().bfb +
                                      " table to the " + joinTable + " table.");
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Returns true once any condition leaf's column, after resolving names through the
        /// selected columns as AddCriteria does, starts with listName followed by an underscore,
        /// compared in lower case. For example, listName item matches item_quantity. Group nodes
        /// stop early, skipping the right side once the left side matched, and a true found
        /// argument passes straight through.
        /// </summary>
        private bool HasChildColumnCriteria(bool found, iU node, plh<iB> selected, string listName)
        {
            if (found)
            {
                return true;
            }

            if (node is id)
            {
                if (!found)
                {
                    found = HasChildColumnCriteria(found, ((id) node).bfl, selected, listName);
                }

                if (!found)
                {
                    found = HasChildColumnCriteria(found, ((id) node).L, selected, listName);
                }
            }
            else
            {
                iT condition = (iT) node;
                string columnName = condition.L.V;
                using (pla<iB> selectedColumns = selected.b())
                {
                    while (selectedColumns.MoveNext())
                    {
                        iB column = selectedColumns.Current;
                        if (!(column is iq) && column.D.ToLower().Equals(columnName.ToLower()))
                        {
                            columnName = column.M;
                        }
                    }
                }

                found = columnName.ToLower().StartsWith(listName.ToLower() + "_");
            }

            return found;
        }
    }
}
