/*
 * Holds the parsed pieces of a SOQL-style query (function calls, dotted column paths, TYPEOF
 * blocks, grouping keys and aggregate specs) and the static helpers that inspect them.
 * AggregateFunction works out its result type by resolving its first argument's path through the
 * query and reading that field's description from the resolved object's Relationships map.
 * TypeOfExpression collects TypeOfWhen branches grouped by lower-cased type name and renders them
 * back to text. QueryHelpers walks table and condition trees recursively, matches columns and
 * aliases, and escapes literals. Any helper that cannot resolve a table or column raises an
 * exception.
 */
using System;
using System.Linq;

namespace SalesforceConnector
{
    /***********************
     *    Function Call
     ***********************/

    class AggregateFunction
    {
        /// <summary>
        /// Arguments are fixed when the object is built; ToString and GetResultType read them in
        /// order, and GetResultType only uses the first.
        /// </summary>
        public readonly ColumnReference[] Arguments;
        public readonly String FunctionName;
        public readonly String Alias;

        public AggregateFunction(String name, ObjectList<ColumnReference> args, String alias)
        {
            this.FunctionName = name;
            this.Arguments = args.f();
            this.Alias = alias;
        }

        /// <summary>
        /// A count with no arguments at all, such as COUNT(), counts as bare; COUNT(Id) does not
        /// because it has one argument.
        /// </summary>
        public bool IsBareCount()
        {
            return DataUtils.AM(this.FunctionName, "count") && this.Arguments.Length == 0;
        }

        public bool IsFieldsFunction()
        {
            return StringHelper.A(this.FunctionName, "fields");
        }

        public bool IsAggregateFunction()
        {
            // Every name outside these five non-aggregate functions counts as aggregate, so an
            // unrecognised function name also returns true.
            String c = this.FunctionName.ToLower();
            return !c.Equals("converttimezone") && !c.Equals("convertcurrency") && !c.Equals("format") &&
                   !IsFieldsFunction() && !c.Equals("tolabel");
        }

        /* returns the data type name of the function's result */
        public string GetResultType(SoqlQuery query, LookupMap<String, ObjectDescriptor> existingGroups)
        {
            // Checks run on the lower-cased name in a fixed order, so FORMAT, Format and format
            // all take the same branch, and the prefix tests catch whole families such as
            // calendar_year or fiscal_quarter.
            String c = FunctionName.ToLower();
            if (c.Equals("format"))
            {
                return "string";
            }

            if (c.Equals("convertcurrency"))
            {
                return "decimal";
            }

            if (c.Equals("tolabel"))
            {
                return "string";
            }

            if (c.Equals("count") || c.Equals("count_distinct"))
            {
                return "long";
            }

            if (c.Equals("avg"))
            {
                return "double";
            }

            if (c.StartsWith("calendar_"))
            {
                return "int";
            }

            if (c.StartsWith("day_in_"))
            {
                return "int";
            }

            if (c.StartsWith("week_in_"))
            {
                return "int";
            }

            if (c.StartsWith("fiscal_"))
            {
                return "int";
            }

            if (c.Equals("hour_in_day"))
            {
                return "int";
            }

            if (c.Equals("sum") || c.Equals("min") || c.Equals("max") || c.Equals("converttimezone"))
            {
                // With no argument there is no field to look at, so the generic string type is
                // used.
                if (Arguments.Length == 0)
                {
                    return "string";
                }
                else
                {
                    /* in this case the resulting/returned data type depends on the data type of the input argument */

                    ObjectDescriptor targetTable = query.ResolveFieldPath(Arguments[0], existingGroups, null);
                    // The field is looked up by its last path segment, lower-cased, in the
                    // Relationships map of the object the path resolved to; for
                    // SUM(Opportunity.Amount) the key is "amount".
                    String fieldName = Arguments[0].GetLastSegment().ToLower();

                    return DataTypeNames.U(targetTable.Relationships.t(fieldName).Description.H());
                }
            }

            // Any function not matched above, such as an unknown name, falls back to string.
            return "string"; // we can not really know, but "string" is a save bet
        }

        public override string ToString()
        {
            // Each argument is rendered by ColumnReference.ToString, so an argument that carries
            // an alias shows it inside the parentheses.
            String[] a = new String[Arguments.Length];
            for (int i = 0; i < Arguments.Length; ++i)
            {
                a[i] = Arguments[i].ToString();
            }

            return FunctionName + "(" + DataUtils.SW(", ", a) + ")" + (Alias == null ? "" : (" " + Alias));
        }
    }

    class ColumnReference
    {
        /// <summary>
        /// Path is the dotted column reference split into segments; the first segment has any
        /// _queryall suffix already removed.
        /// </summary>
        public readonly String[] Path;
        public readonly String Alias;
        public readonly bool IsQueryAll;

        public ColumnReference(ObjectList<String> parts, String alias)
        {
            this.Path = parts.f();
            this.Alias = alias;
            // Path[0] is read unconditionally, so parts must contain at least one segment or
            // construction fails.
            this.IsQueryAll = this.Path[0].ToLower().EndsWith("_queryall");

            if (this.IsQueryAll)
            {
                var v = this.Path[0].ToLower();
                // The suffix is nine characters long, so "Account_queryall" becomes "Account"
                // while IsQueryAll keeps the fact that the suffix was present. The check is
                // case-insensitive because it runs on the lower-cased copy.
                this.Path[0] = this.Path[0].Substring(0, v.Length - 9);
            }
        }

        public String GetLastSegment()
        {
            // Returns the final segment, which is the field name itself; for Owner.Name that is
            // "Name".
            return Path[Path.Length - 1];
        }

        public override string ToString()
        {
            return DataUtils.SW(".", Path) + (Alias == null ? "" : " " + Alias);
        }
    }

    class DescribedField
    {
        public readonly String Name;
        public readonly FieldDescriptor2 Description;

        public DescribedField(String name, FieldDescriptor2 jsonStructure)
        {
            this.Name = name;
            this.Description = jsonStructure;
        }
    }

    class TypeOfExpression /* TYPEOF case statement */
    {
        private readonly String referenceField;
        private ObjectList<TypeOfWhen> elseItems;
        /// <summary>
        /// Maps each lower-cased type name to every WHEN branch given for it, so several branches
        /// for the same type keep their order of addition under one key.
        /// </summary>
        private LookupMap<String, ObjectList<TypeOfWhen>> whenGroups;

        internal TypeOfExpression(String referenceField)
        {
            this.referenceField = referenceField;
            this.elseItems = new ObjectList<TypeOfWhen>();
            this.whenGroups = new LookupMap<String, ObjectList<TypeOfWhen>>();
        }

        public void AddWhen(TypeOfWhen when)
        {
            // Keys are lower-cased, so WHEN Account and WHEN account end up in the same group, and
            // ToString prints the lower-cased form.
            String b = when.GetTypeName().ToLower();

            if (whenGroups.ContainsKey(b))
            {
                whenGroups.t(b).Add(when);
            }
            else
            {
                ObjectList<TypeOfWhen> p = new ObjectList<TypeOfWhen>();
                p.Add(when);
                whenGroups.aS(b, p);
            }
        }

        public void AddElse(TypeOfWhen noMoreWhens)
        {
            // Else items are kept without duplicates, whereas repeated WHEN items are all stored.
            if (!elseItems.Contains(noMoreWhens))
            {
                elseItems.Add(noMoreWhens);
            }
        }

        public String GetFieldName()
        {
            return referenceField;
        }

        public LookupMap<string, ObjectList<TypeOfWhen>> GetWhenGroups()
        {
            return whenGroups;
        }

        public ObjectList<TypeOfWhen> GetElseItems()
        {
            return elseItems;
        }

        public override string ToString()
        {
            SqlBuilder sb = new SqlBuilder();
            sb.Rb("TYPEOF ").Rb(referenceField);
            String ttype;

            // Emits one WHEN clause per type key, followed by that key's fields separated by
            // commas, so two Account branches on Name and Phone render as "WHEN account THEN
            // Name,Phone".
            IKeyEnumerator tableTypes = whenGroups.r();
            while (tableTypes.Tw())
            {
                ttype = (String)tableTypes.TK();
                sb.Rb(" WHEN ").Rb(ttype).Rb(" THEN ");

                bool start = true;
                using (IFieldEnumerator<TypeOfWhen> whens = whenGroups.t(ttype).A())
                {
                    while (whens.MoveNext())
                    {
                        TypeOfWhen t = whens.get_Current();
                        if (start)
                        {
                            start = false;
                        }
                        else
                        {
                            sb.Rb(",");
                        }

                        sb.Rb(t.GetField().ToString());
                    }
                }
            }

            // The ELSE clause is written only when at least one else item was added; the result
            // always ends with " END " including the trailing space.
            if (elseItems != null && elseItems.NF() > 0)
            {
                sb.Rb(" ELSE ");
                bool start = true;

                using (IFieldEnumerator<TypeOfWhen> items = elseItems.A())
                {
                    while (items.MoveNext())
                    {
                        TypeOfWhen t = items.get_Current();
                        if (start)
                        {
                            start = false;
                        }
                        else
                        {
                            sb.Rb(",");
                        }

                        sb.Rb(t.GetField().ToString());
                    }
                }
            }

            sb.Rb(" END ");
            return sb.ToString();
        }
    }

    class TypeOfWhen
    {
        private readonly ColumnReference field;
        private readonly String typeName;
        private readonly String alias;

        /// <summary>
        /// The second constructor argument is stored as the alias and the third as the type name,
        /// so callers must pass them in that order.
        /// </summary>
        public TypeOfWhen(ColumnReference fieldName, String tableTypeFilter, String typeName)
        {
            this.field = fieldName;
            this.alias = tableTypeFilter;
            this.typeName = typeName;
        }

        public ColumnReference GetField()
        {
            return field;
        }

        public String GetTypeName()
        {
            return typeName;
        }

        public String GetAlias()
        {
            return alias;
        }
    }

    class FieldDescriptor
    {
        public readonly string ApiName;
        public readonly String DisplayName;
        public readonly bool IsSortable;

        public FieldDescriptor(String structureName, String structureField, bool addNameSuffix, bool seriousDeltaField)
        {
            this.ApiName = structureName;
            // With addNameSuffix set, the display name is the fixed text "Name" and structureField
            // is ignored.
            this.DisplayName = addNameSuffix ? "Name" : structureField;
            this.IsSortable = seriousDeltaField;
        }
    }

    class ObjectDescriptor
    {
        public readonly String ObjectName;
        /// <summary>
        /// Fields and Relationships start empty and are filled by callers;
        /// AggregateFunction.GetResultType reads field descriptions from Relationships by
        /// lower-cased field name.
        /// </summary>
        public readonly LookupMap<String, FieldDescriptor> Fields;
        public readonly LookupMap<String, DescribedField> Relationships;

        public ObjectDescriptor(String alias)
        {
            this.ObjectName = alias;

            this.Fields = new LookupMap<String, FieldDescriptor>();
            this.Relationships = new LookupMap<String, DescribedField>();
        }
    }

    class GroupingKey
    {
        public readonly String Prefix;
        public readonly String Key;

        public GroupingKey(String fld, ObjectList<String> v)
        {
            this.Prefix = fld;

            // A null or empty list leaves Key null, so callers must treat Key as optional.
            if (v == null || v.NF() == 0)
            {
                this.Key = null;
            }
            else
            {
                SqlBuilder sb = new SqlBuilder();

                using (IFieldEnumerator<String> e = v.A())
                {
                    while (e.MoveNext())
                    {
                        String x = e.get_Current();
                        // Parts are separated by underscores, so a list of "Account" and "Name"
                        // gives the key "Account_Name".
                        if (sb.X() > 0)
                        {
                            sb.Rb("_");
                        }

                        sb.Rb(x);
                    }
                }

                this.Key = sb.ToString();
            }
        }
    }

    internal class QueryHelpers
    {
        private QueryHelpers()
        {
        }

        public static String ResolveColumnAlias(QueryEntry query, ColumnEntry column)
        {
            // Walks the columns of the query reached through query.hh().m() and returns the n()
            // value of the first column whose X() or n() matches the requested column's n(), so
            // both an alias and a plain name resolve to the same result.
            QueryEntry l = (QueryEntry)query.hh().m();
            ColumnEntry a;

            using (BatchEnumerator<ColumnEntry> e = l.hM().k())
            {
                while (e.MoveNext())
                {
                    a = e.get_Current();
                    String cn = column.n();
                    if (DataUtils.AM(cn, a.X()) || DataUtils.AM(cn, a.n()))
                    {
                        return a.n();
                    }
                }
            }

            // Reaching this point means no column matched, and the caller receives a SOAP fault
            // instead of a null alias.
            throw new SoapFaultException("42S22", "Column alias could not be resolved.");
        }

        public static bool MatchesColumn(String aliasFirst, String nameFirst, String aliasSecond, String nameSecond, ObjectList<String> add)
        {
            // The aliases must always match. After that, either the names match, or the first name
            // equals its own alias and that alias is not listed in add. The alias is lower-cased
            // before the lookup, so add must hold lower-case entries.
            return DataUtils.AM(aliasFirst, aliasSecond) &&
                   ((DataUtils.AM(nameFirst, nameSecond) || (!add.Contains(aliasFirst.ToLower()) && DataUtils.AM(nameFirst, aliasFirst))));
        }

        public static string WrapCurrency(FieldDescriptor2 definition, string value, bool applyLCF)
        {
            // The value is wrapped only when applyLCF is set, a definition exists and its
            // iscurrency check passes; for example Amount becomes convertCurrency(Amount). In
            // every other case the text is returned as it came in.
            if (applyLCF && definition != null && DataUtils.Ar(definition.Il("iscurrency"), false))
            {
                return "convertCurrency(" + value + ")";
            }
            else
            {
                return value;
            }
        }

        public static string EscapeLiteral(String s, ComparisonOperator op)
        {
            SqlBuilder b = new SqlBuilder("'");
            for (int z = 0; z < s.Length; z++)
            {
                char c = s[z];
                // Single quotes are always escaped with a backslash; backslashes are escaped
                // except in LIKE patterns, where a backslash and the character after it keep their
                // pattern-escape meaning, unless that character is a quote or there is none. For
                // example O'Brien becomes 'O\'Brien'.
                if (c == '\\' && op == ComparisonOperator.Like && z + 1 < s.Length && s[z + 1] != '\'')
                {
                    b.Rb(c);
                    // Advancing z copies the next character without escaping it, so under LIKE the
                    // input a\%b stays 'a\%b', while with any other operator it becomes 'a\\%b'.
                    c = s[++z];
                }
                else if (c == '\\' || c == '\'')
                {
                    b.Rb('\\');
                }

                b.Rb(c);
            }

            b.Rb("'");
            return b.ToString();
        }

        /// <summary>
        /// MatchesPrimary, MatchesSecondary and MatchesLookup apply the same MatchesColumn rule to
        /// the table's L() and J() values. They differ only in which pair of values they take from
        /// the route.
        /// </summary>
        public static bool MatchesPrimary(RequestRoute member, EventEntity table, ObjectList<string> add)
        {
            return MatchesColumn(table.L(), table.J(), member.expectedHost, member.expectedPath, add);
        }

        public static bool MatchesSecondary(RequestRoute member, EventEntity table, ObjectList<string> add)
        {
            return MatchesColumn(table.L(), table.J(), member.requestedHost, member.requestedPath, add);
        }

        public static bool MatchesLookup(RequestRoute member, EventEntity table, ObjectList<string> add)
        {
            return MatchesColumn(table.L(), table.J(), member.pathInfo.H(), member.pathInfo.s(), add);
        }

        public static bool IsPseudoColumn(FieldTable e, String p)
        {
            // e.U(p) is checked first so that e.p(p) is only read when that check passes; the
            // attribute must then equal the text "true".
            return e.U(p) && DataUtils.AM(e.p(p).Il("ispseudocolumn"), "true");
        }

        public static bool IsSupplementalName(String p)
        {
            return DataUtils.AM(p, "formulas") || DataUtils.AM(p, "picklistvalues") ||
                   DataUtils.AM(p, "tablerelationships");
        }

        public static void CollectOrThrow(ObjectList<object> errors, Object member, string details, string description,
            bool omitErrors)
        {
            // The description "NoError" means success and does nothing. Any other description
            // either throws straight away or, when omitErrors is set, records the member in errors
            // so that processing can go on.
            if (!DataUtils.AM(description, "NoError"))
            {
                if (!omitErrors)
                {
                    throw new SoapFaultException(details, description);
                }
                else
                {
                    errors.Add(member);
                }
            }
        }

        public static bool IsReservedField(FunctionExpression query)
        {
            bool b = false;
            // Returns true as soon as the expression's n() matches any entry in
            // ProviderRegistry.AggregateFunctionNames; an empty list gives false.
            String[] e = ProviderRegistry.AggregateFunctionNames;
            foreach (String z in e)
            {
                if (DataUtils.AM(z, query.n()))
                {
                    b = true;
                    break;
                }
            }

            return b;
        }

        public static bool ContainsFieldRef(String o, RequestContext oc)
        {
            bool b = false;
            // Only two shapes are inspected: a bare AllDayEventField, or a FunctionExpression
            // whose direct arguments are fields. Fields nested more deeply inside function
            // arguments are not searched.
            if ((oc.q() is AllDayEventField))
            {
                AllDayEventField field = (AllDayEventField)oc.q();
                if (DataUtils.AM(o, field.G()))
                {
                    b = true;
                }
            }
            else if ((oc.q() is FunctionExpression))
            {
                FunctionExpression q = (FunctionExpression)oc.q();
                using (BatchEnumerator<Expression> e = q.C().k())
                {
                    while (e.MoveNext())
                    {
                        Expression e1 = e.get_Current();
                        if ((e1 is AllDayEventField))
                        {
                            AllDayEventField field = (AllDayEventField)e1;
                            if (DataUtils.AM(o, field.G()))
                            {
                                b = true;
                            }
                        }
                    }
                }
            }

            return b;
        }

        public static string MakeGroupFieldName(string cn, int pos)
        {
            // Names of up to 25 characters are kept as they are; a longer name is replaced by a
            // positional one, so a 30-character name at position 3 becomes "GroupField3".
            return (cn.Length <= 25 ? cn : ("GroupField" + pos));
        }

        public static BatchList<EventEntity> CollectTables(ObjectReference query)
        {
            BatchList<EventEntity> result = new BatchList<EventEntity>();

            // The root table of the main source always comes first in the result, followed by one
            // root table per join in join order. Joins whose root resolves to null are skipped.
            if (query.hh() != null)
            {
                result.Add(QueryHelpers.GetRootTable(query.hh()));
            }

            if ((query is QueryEntry))
            {
                BatchList<JoinEntry> joins = ((QueryEntry)query).Mw();
                using (BatchEnumerator<JoinEntry> e = joins.k())
                {
                    while (e.MoveNext())
                    {
                        JoinEntry join = e.get_Current();
                        EventEntity jt = QueryHelpers.GetRootTable(join.L());

                        if (jt != null)
                        {
                            result.Add(jt);
                        }
                    }
                }
            }

            return result;
        }

        public static string GetTableName(QueryEntry query)
        {
            return QueryHelpers.GetRootTable(query.hh()).L();
        }

        public static EventEntity ResolveTable(ColumnEntry c, EventEntity first)
        {
            EventEntity col = c.hx();
            EventEntity resolved = null;

            if (col != null)
            {
                // A column's own table is used only when neither KU() nor Km() holds for it. If
                // either holds, resolved stays null and the method throws instead of unwrapping
                // that table.
                if (!(col.Km() || col.KU()))
                {
                    resolved = col;
                }
            }
            else
            {
                // A column with no table of its own falls back to the main table reached from
                // first, and GetMainTable throws if it cannot find one.
                resolved = QueryHelpers.GetMainTable(first);
            }

            if (resolved == null)
            {
                throw MessageResources.CreateException("500", "Could not resolve the table for column: {0}", new object[] { c.n() });
            }

            return resolved;
        }

        public static EventEntity GetRootTable(EventEntity item)
        {
            EventEntity resolved;

            // Recurses through item.m().hh() or item.U() until reaching an entity for which
            // neither KU() nor Km() holds, then returns that entity. Unlike GetMainTable, this
            // method never throws.
            if (item.KU())
            {
                resolved = QueryHelpers.GetRootTable(item.m().hh());
            }
            else if (item.Km())
            {
                resolved = QueryHelpers.GetRootTable(item.U());
            }
            else
            {
                resolved = item;
            }

            return resolved;
        }

        public static EventEntity GetMainTable(EventEntity resolved)
        {
            // Stops as soon as KC() holds. Otherwise it unwraps through the same two paths as
            // GetRootTable, but only while QK() is false, and throws when neither path applies.
            if (resolved.KC())
            {
                return resolved;
            }

            if (resolved.KU() && !resolved.QK())
            {
                return QueryHelpers.GetMainTable(resolved.m().hh());
            }

            if (resolved.Km() && !resolved.QK())
            {
                return QueryHelpers.GetMainTable(resolved.U());
            }
            else
            {
                throw MessageResources.CreateException("500", "Could not resolve the main table.", new object[0]);
            }
        }

        public static bool IsHiddenField(ConnectionHandle table, string complexFieldName, bool workOfflineEnabled)
        {
            // The DataUtils.FL check on "__b" decides first. Only when that check fails is the
            // resolved object name compared against each entry in HiddenEventObjects, and the loop
            // stops at the first match.
            bool hidden = DataUtils.FL(complexFieldName, "__b", false);

            if (!hidden)
            {
                foreach (String v in HiddenEventObjects)
                {
                    if (DataUtils.AM(v, SalesforceDataLoader.ResolveObjectName(workOfflineEnabled, (ConnectionSettings)table, complexFieldName)))
                    {
                        hidden = true;
                        break;
                    }
                }
            }

            return hidden;
        }

        public static bool ContainsCurrencyRef(CriteriaNode cond)
        {
            if (cond == null)
            {
                return false;
            }

            // Compound criteria check both sides, and the right side is skipped once the left side
            // returns true. Wrappers are unwrapped, and a leaf counts only when it is a
            // ParentReferenceCriteria used with IN; any other node type gives false.
            if ((cond is CompoundCriteria))
            {
                return ContainsCurrencyRef(((CompoundCriteria)cond).p()) || ContainsCurrencyRef(((CompoundCriteria)cond).d());
            }

            if ((cond is CriteriaWrapper))
            {
                return ContainsCurrencyRef(((CriteriaWrapper)cond).H());
            }

            if ((cond is RequestContext))
            {
                RequestContext oc = (RequestContext)cond;
                return (oc.n() is ParentReferenceCriteria) && (oc.U() == ComparisonOperator.In);
            }

            return false;
        }

        /// <summary>
        /// Object names compared in IsHiddenField; a resolved name equal to any of these makes the
        /// field hidden.
        /// </summary>
        private static string[] HiddenEventObjects = new string[]
        {
            "ApiEvent", "BulkApiResultEventStore", "IdentityProviderEventStore", "IdentityVerificationEvent",
            "LightningUriEvent", "ListViewEvent", "LoginAsEvent", "LoginEvent", "LogoutEvent",
            "PermissionSetEventStore", "RecordActionHistory", "ReportEvent", "UriEvent"
        };
    }

    class AggregateSpec
    {
        public readonly String Name;
        public readonly String Label;
        public readonly FieldDescriptor2 Description;
        /// <summary>
        /// Expression and Grouping are left unset by the constructor and are assigned afterwards by
        /// callers.
        /// </summary>
        public String Expression;
        public String Grouping;

        public AggregateSpec(String name, String label, FieldDescriptor2 description)
        {
            this.Name = name;
            this.Label = label;
            this.Description = description;
        }

        public bool IsCountAll()
        {
            // The comparison is exact and case-sensitive, so only the literal "$count$" marks the
            // count-all spec.
            return this.Name.Equals("$count$");
        }
    }
}
