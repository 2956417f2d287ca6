/*
 * Turns a parsed request into N1QL-style query text and fragments: a caller passes a template name
 * and the request to aa, which stores the request and routes to one builder per name, falling back
 * to the base class for names it does not handle. BuildSelect assembles a whole statement by
 * calling the WHERE, JOIN, USE KEYS, GROUP BY, HAVING, ORDER BY and LIMIT builders in a fixed
 * order, while the column, value, alias and key builders return standalone pieces. The instance
 * keeps state between calls: request is overwritten on every aa call, usedAliases is reset for
 * each select, and keys is refilled by each WHERE build, so BuildWhere must run before
 * BuildUseKeys reads keys. Identifiers are backticked when they are reserved words or contain
 * other characters, string literals are escaped, and a condition on an id column becomes a key
 * lookup instead of a WHERE term.
 */
using System;

namespace taldeza
{
	/// <summary>
	/// The rz overrides are QT and aa; every other member is private and is reached only through
	/// aa.
	/// </summary>
	internal class MrN : rz
	{
        /// <summary>
        /// cfj through cfn hold the template names this class answers; aa compares incoming names
        /// against them and QT lists them.
        /// </summary>
        public static string cfj = "Criteria";
        public static string cfk = "SortOrder";
        public static string X = "SelectN1QL";
        public static string k = "SelectColumnsAsAliases";
        public static string cfl = "InsertColumns";
        public static string a = "InsertValues";
        public static string f = "UpdateColumns";
        public static string cfm = "UpdateValues";
        public static string D = "UpdateKey";
        public static string cfn = "DeleteKey";
        /// <summary>
        /// Mode tokens passed to BuildColumnList and BuildValueList to choose the insert or the
        /// update column list; any other string leaves that list null.
        /// </summary>
        private static string updateMode = "update";
        private static string insertMode = "insert";
        /// <summary>
        /// QuotePath and NeedsQuoting wrap a path part in backticks when it matches one of these
        /// words, so such names can still be used as field identifiers.
        /// </summary>
        private static string[] reservedWords = new string[] { "ALL", "ALTER", "ANALYZE", "AND", "ANY", "ARRAY", "AS", "ASC", "BEGIN", "BETWEEN", "BINARY", "BOOLEAN", "BREAK", "BUCKET", "BY", "CALL", "CASE", "CAST", "CLUSTER", "COLLATE", "COLLECTION", "COMMIT", "CONNECT", "CONTINUE", "CORRELATE", "CREATE", "DATABASE", "DATASET", "DATASTORE", "DECLARE", "DELETE", "DERIVED", "DESC", "DESCRIBE", "DISTINCT", "DO", "DROP", "EACH", "ELEMENT", "ELSE", "END", "EVERY", "EXCEPT", "EXCLUDE", "EXECUTE", "EXISTS", "EXPLAIN", "FALSE", "FIRST", "FLATTEN", "FOR", "FROM", "FUNCTION", "GRANT", "GROUP", "GSI", "HAVING", "IF", "IN", "INCLUDE", "INDEX", "INLINE", "INNER", "INSERT", "INTERSECT", "INTO", "IS", "JOIN", "KEY", "KEYS", "KEYSPACE", "LAST", "LEFT", "LET", "LETTING", "LIKE", "LIMIT", "LSM", "MAP", "MAPPING", "MATCHED", "MATERIALIZED", "MERGE", "MINUS", "MISSING", "NAMESPACE", "NEST", "NOT", "NULL", "NUMBER", "OFFSET", "ON", "OPTION", "OR", "ORDER", "OUTER", "OVER", "PARSE", "PARTITION", "PASSWORD", "PATH", "POOL", "PREPARE", "PRIMARY", "PRIVATE", "PRIVILEGE", "PROCEDURE", "PUBLIC", "RAW", "REALM", "REDUCE", "RENAME", "RETURN", "RETURNING", "REVOKE", "RIGHT", "ROLE", "ROLLBACK", "SATISFIES", "SCHEMA", "SELECT", "SELF", "SET", "SHOW", "SOME", "START", "STATISTICS", "STRING", "SYSTEM", "THEN", "TO", "TRANSACTION", "TRIGGER", "TRUE", "TRUNCATE", "UNDER", "UNION", "UNIQUE", "UNNEST", "UNSET", "UPDATE", "UPSERT", "USE", "USER", "USING", "VALIDATE", "VALUE", "VALUED", "VALUES", "VIEW", "WHEN", "WHERE", "WHILE", "WITH", "WITHIN", "WORK", "XOR" };
        /// <summary>
        /// The only JSON_ prefixed function names BuildFunction accepts; any other name starting
        /// with JSON_ makes it throw.
        /// </summary>
        private static string[] jsonFunctions = new string[] { "JSON_COUNT", "JSON_SUM", "JSON_MIN", "JSON_MAX", "JSON_AVG" };
        /// <summary>
        /// Alias names already emitted in the current select list; BuildSelect and
        /// BuildSelectAliases clear it first, so duplicates are judged per statement.
        /// </summary>
        private Myo<string> usedAliases = new Myo<string>();
        /// <summary>
        /// Collects numbered replacement aliases for duplicate names; this class only ever adds to
        /// it, so its count keeps growing across statements.
        /// </summary>
        private Myo<string> aliases = new Myo<string>();
        /// <summary>
        /// Quoted id values that AppendCriteria collects from conditions on an id column.
        /// BuildWhere clears it, and when it is non-empty the select uses USE KEYS and leaves out
        /// WHERE, GROUP BY, HAVING and ORDER BY.
        /// </summary>
        private Myo<string> keys = new Myo<string>();
        /// <summary>
        /// Set by aa before any builder runs; every builder reads the parsed statement, metadata
        /// and parameters from it, so no builder may run before aa.
        /// </summary>
        private US request;
        /// <summary>
        /// Adds the ten names declared above to the base class's list, so callers learn the full
        /// set of names aa can resolve.
        /// </summary>
        public override Myo<string> QT()
        {
            Myo<string> names = base.QT();
            names.Add(MrN.cfj);
            names.Add(MrN.cfk);
            names.Add(MrN.X);
            names.Add(MrN.k);
            names.Add(MrN.cfl);
            names.Add(MrN.a);
            names.Add(MrN.f);
            names.Add(MrN.cfm);
            names.Add(MrN.D);
            names.Add(MrN.cfn);
            Myo<string> result = names;
            return result;
        }
        /// <summary>
        /// Dispatch is an ordered chain of MyN.K comparisons: the first matching name wins, and
        /// names with no match go to base.aa with the same request. Example: "InsertValues" reaches
        /// BuildValueList with insertMode, and "UpdateValues" reaches the same method with
        /// updateMode.
        /// </summary>
        public override string aa(string name, US request)
        {
            // Stored first because every builder below reads this.request instead of taking the
            // request as an argument.
            this.request = request;
            string result;
            bool notCriteria = !MyN.K(name, MrN.cfj);
            if (notCriteria)
            {
                bool notSortOrder = !MyN.K(name, MrN.cfk);
                if (notSortOrder)
                {
                    bool notSelect = !MyN.K(name, MrN.X);
                    if (notSelect)
                    {
                        bool notAliases = !MyN.K(name, MrN.k);
                        if (notAliases)
                        {
                            bool notInsertColumns = !MyN.K(name, MrN.cfl);
                            if (notInsertColumns)
                            {
                                bool notInsertValues = !MyN.K(name, MrN.a);
                                if (notInsertValues)
                                {
                                    bool notUpdateColumns = !MyN.K(name, MrN.f);
                                    if (notUpdateColumns)
                                    {
                                        bool notUpdateValues = !MyN.K(name, MrN.cfm);
                                        if (notUpdateValues)
                                        {
                                            bool notUpdateKey = !MyN.K(name, MrN.D);
                                            if (notUpdateKey)
                                            {
                                                bool notDeleteKey = !MyN.K(name, MrN.cfn);
                                                if (notDeleteKey)
                                                {
                                                    result = base.aa(name, request);
                                                }
                                                else
                                                {
                                                    result = this.GetDeleteKey();
                                                }
                                            }
                                            else
                                            {
                                                result = this.GetUpdateKey();
                                            }
                                        }
                                        else
                                        {
                                            result = this.BuildValueList(MrN.updateMode);
                                        }
                                    }
                                    else
                                    {
                                        result = this.BuildColumnList(MrN.updateMode);
                                    }
                                }
                                else
                                {
                                    result = this.BuildValueList(MrN.insertMode);
                                }
                            }
                            else
                            {
                                result = this.BuildColumnList(MrN.insertMode);
                            }
                        }
                        else
                        {
                            result = this.BuildSelectAliases();
                        }
                    }
                    else
                    {
                        result = this.BuildSelect();
                    }
                }
                else
                {
                    result = this.BuildOrderBy();
                }
            }
            else
            {
                result = this.BuildWhere();
            }
            return result;
        }
        /// <summary>
        /// Joins the comma pieces of the argument text with the || concatenation operator. For
        /// pieces a, b and c the result is "a || b || c"; a single piece comes back unchanged.
        /// </summary>
        private string BuildConcat(string columns)
        {
            string result = "";
            string[] parts = MGL.h(columns, false, ',');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                // An empty result marks the first piece, so no operator is written before it.
                bool hasPrevious = !result.Equals("");
                if (hasPrevious)
                {
                    result += " || ";
                }
                result += part;
            }
            return result;
        }
        /// <summary>
        /// Renders one select column: an underscore-delimited number in the name becomes a
        /// bracketed index, the path is quoted, and the alias name is recorded in usedAliases. The
        /// alias argument plays no part in the result.
        /// </summary>
        private string BuildSelectColumn(string column, string alias)
        {
            string text = "";
            bool indexed = false;
            // The first pass looks for a number between underscores; if MGL.n leaves the text
            // unchanged, there is no such index.
            string marked = MGL.n(column, "_[\\d+]_", "[#]_");
            bool hasInnerIndex = !marked.Equals(column);
            int position;
            string index;
            if (hasInnerIndex)
            {
                // The index text is read from the original column starting one past the marker
                // position and cut at the next underscore, then placed in brackets where the
                // marker was.
                position = marked.IndexOf("[#]");
                index = MyN.s(column, position + 1);
                index = MyN.F(index, 0, index.IndexOf("_"));
                text = marked.Replace("[#]", "[" + index + "]");
                indexed = true;
            }
            bool notIndexed = !indexed;
            if (notIndexed)
            {
                // The second pass covers a number at the end of the name, where no underscore
                // follows the digits.
                marked = MGL.n(column, "_[\\d+]", "[#]");
                bool hasTrailingIndex = !marked.Equals(column);
                if (hasTrailingIndex)
                {
                    position = marked.IndexOf("[#]");
                    index = MyN.s(column, position + 1);
                    text = marked.Replace("[#]", "[" + index + "]");
                    indexed = true;
                }
            }
            bool stillNotIndexed = !indexed;
            if (stillNotIndexed)
            {
                text = column;
            }
            // Runs after the index rewrite so the bracketed part goes through QuotePath with the
            // rest of the path.
            text = this.QuotePath(text);
            string aliasName = this.GetAliasName(column);
            bool duplicate = this.usedAliases.Contains(aliasName);
            if (duplicate)
            {
                this.aliases.Add(this.QuotePath(aliasName + this.aliases.l()));
                text = text + " AS " + this.QuotePath(aliasName + this.aliases.l());
            }
            // Recorded after the duplicate check, so the first use of a name is never counted as a
            // duplicate.
            this.usedAliases.Add(aliasName);
            return text;
        }
        /// <summary>
        /// Moves an underscore-delimited number into a bracket index; a column in which MGL.n
        /// changes nothing for the _digits_ pattern comes back unchanged.
        /// </summary>
        private string NormalizeArrayIndex(string column)
        {
            bool noIndex = column.Equals(MGL.n(column, "_[\\d]+_", ""));
            string result;
            if (noIndex)
            {
                result = column;
            }
            else
            {
                // rest begins at the length of what remains once the first _digits_ segment and
                // everything after it are removed, which is where that segment starts; the digits
                // between its two underscores are then parsed with MGL.Tk.
                string rest = MyN.s(column, MGL.n(column, "_[\\d]+_[\\S]*", "").Length);
                int start = rest.IndexOf("_") + 1;
                rest = MyN.s(rest, start);
                int end = rest.IndexOf("_");
                int index = MGL.Tk(MyN.F(rest, 0, end));
                string text = MGL.n(column, "_[\\d]+_", "[" + index + "]_");
                result = text;
            }
            return result;
        }
        /// <summary>
        /// Removes double quotes from the argument text and joins its comma pieces with no
        /// separator; for pieces doc and .a the result is doc.a.
        /// </summary>
        private string BuildJsonExtract(string columns)
        {
            columns = columns.Replace("\"", "");
            string result = "";
            string[] parts = MGL.h(columns, false, ',');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                result += part;
            }
            return result;
        }
        /// <summary>
        /// Builds an ARRAY_ aggregate after removing [x] or [X] markers from the path. Example:
        /// function SUM, column items and path [x].price leave the path .price, giving
        /// ARRAY_SUM(ARRAY_STAR(items).price); when MGL.Tg holds for the stripped path, the column
        /// is wrapped directly, as in ARRAY_SUM(items).
        /// </summary>
        private string BuildArrayFunction(string function, string column, string path)
        {
            path = path.Replace("[x]", "").Replace("[X]", "");
            string result;
            bool noPath = MGL.Tg(path);
            if (noPath)
            {
                result = "ARRAY_" + function + "(" + column + ")";
            }
            else
            {
                result = "ARRAY_" + function + "(ARRAY_STAR(" + column + ")" + path + ")";
            }
            return result;
        }
        /// <summary>
        /// Expects at least two comma pieces, the column and then the path; with fewer, reading
        /// parts[1] throws. Example: SUM with doc,total gives SUM(doc.total), while a path
        /// containing [x] in any case goes to BuildArrayFunction instead.
        /// </summary>
        private string BuildJsonFunction(string function, string columns)
        {
            columns = columns.Replace("\"", "");
            string[] parts = MGL.h(columns, false, ',');
            string column = parts[0];
            string path = parts[1];
            string result;
            bool notArray = path.ToLower().IndexOf("[x]") <= -1;
            if (notArray)
            {
                result = function + "(" + column + "." + path + ")";
            }
            else
            {
                result = this.BuildArrayFunction(function, column, path);
            }
            return result;
        }
        /// <summary>
        /// Maps a function name and its already joined argument text to query text. COUNT_DISTINCT
        /// and ARRAY_AGG_DISTINCT become COUNT(DISTINCT ...) and ARRAY_AGG(DISTINCT ...), CONCAT
        /// and JSON_EXTRACT have their own builders, and any other name is written as name(args).
        /// </summary>
        private string BuildFunction(string function, string colList)
        {
            string result;
            bool notCountDistinct = !function.Equals("COUNT_DISTINCT");
            if (notCountDistinct)
            {
                bool notArrayAggDistinct = !function.Equals("ARRAY_AGG_DISTINCT");
                if (notArrayAggDistinct)
                {
                    bool notConcat = !function.Equals("CONCAT");
                    if (notConcat)
                    {
                        bool notJsonExtract = !function.Equals("JSON_EXTRACT");
                        if (notJsonExtract)
                        {
                            // Only names that begin with JSON_ reach the JSON branch; IndexOf must
                            // return exactly 0, so JSON_ inside a name does not count.
                            bool notJson = function.IndexOf("JSON_") != 0;
                            if (notJson)
                            {
                                result = function + "(" + colList + ")";
                            }
                            else
                            {
                                bool validJson = this.IsJsonFunction(function);
                                if (validJson)
                                {
                                    // The JSON_ prefix is removed before building, so JSON_SUM is
                                    // emitted as SUM or ARRAY_SUM.
                                    result = this.BuildJsonFunction(function.Replace("JSON_", ""), colList);
                                }
                                else
                                {
                                    throw new MSt("CouchbaseError", function + " is not a valid JSON function for Couchbase.");
                                }
                            }
                        }
                        else
                        {
                            result = this.BuildJsonExtract(colList);
                        }
                    }
                    else
                    {
                        result = this.BuildConcat(colList);
                    }
                }
                else
                {
                    result = "ARRAY_AGG(DISTINCT " + colList + ")";
                }
            }
            else
            {
                result = "COUNT(DISTINCT " + colList + ")";
            }
            return result;
        }
        /// <summary>
        /// Joins the group's arguments with commas, wrapping those whose M.S is set in double
        /// quotes, and passes the text to BuildFunction. AppendCriteria uses it for a function term
        /// on the left side of a condition.
        /// </summary>
        private string BuildFunctionFromGroup(string function, MyM group)
        {
            string text = "";
            foreach (bo current in group)
            {
                bool notFirst = !text.Equals("");
                if (notFirst)
                {
                    text += ",";
                }
                string argument = current.O;
                bool quoted = current.M.S;
                if (quoted)
                {
                    argument = "\"" + argument + "\"";
                }
                text += argument;
            }
            return this.BuildFunction(function, text);
        }
        /// <summary>
        /// Emits " GROUP BY " followed by the comma-separated N of each group column, for example "
        /// GROUP BY a,b". It returns an empty string when any link in the request chain is null or
        /// the list is empty.
        /// </summary>
        private string BuildGroupBy()
        {
            MDM builder = new MDM();
            // Each link is checked in order, so a request without a parsed statement or a group
            // list yields no clause instead of a null dereference.
            bool hasGroupBy = this.request.c != null && this.request.c.b() != null && this.request.c.b().B != null && this.request.c.b().B.l() > 0;
            if (hasGroupBy)
            {
                builder.fO(" GROUP BY ");
                for (int i = 0; i < this.request.c.b().B.l(); i++)
                {
                    Nc column = this.request.c.b().B.l(i);
                    bool notFirst = i != 0;
                    if (notFirst)
                    {
                        builder.fO(",");
                    }
                    Myo<UI> parameters = this.request.C;
                    string resolved = column.q() ? UA.d(parameters, column.N).t.ToString() : column.N;
                    builder.fO(column.N);
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Reuses AppendCriteria for the HAVING condition, so HAVING follows the same quoting and
        /// id-key rules as WHERE.
        /// </summary>
        private string BuildHaving()
        {
            MDM builder = new MDM();
            bool hasHaving = this.request.c.bfb != null && this.request.c.bfb.bep != null;
            if (hasHaving)
            {
                bU having = this.request.c.bfb.bep;
                builder.fO(" HAVING");
                this.AppendCriteria(having, builder);
            }
            return builder.ToString();
        }
        /// <summary>
        /// Writes the collected keys as a bracketed list; the keys "a" and "b", already quoted,
        /// give USE KEYS ["a", "b"]. BuildSelect calls it only after BuildWhere has filled keys.
        /// </summary>
        private string BuildUseKeys()
        {
            MDM builder = new MDM();
            builder.fO(" USE KEYS [");
            for (int i = 0; i < this.keys.l(); i++)
            {
                bool notFirst = i != 0;
                if (notFirst)
                {
                    builder.fO(", ");
                }
                builder.fO(this.keys.l(i));
            }
            builder.fO("]");
            return builder.ToString();
        }
        /// <summary>
        /// Returns the insert or update column names joined by '|'. With metadata, the name written
        /// is the metadata ColumnName matched without regard to case, so the metadata's spelling is
        /// used; without metadata, the request's spelling is used.
        /// </summary>
        private string BuildColumnList(string mode)
        {
            MDM builder = new MDM();
            Myo<MIt> metadata = this.request.A;
            Myo<bo> columns = null;
            bool isInsert = mode.Equals(MrN.insertMode);
            if (isInsert)
            {
                columns = this.request.c.z().bem;
            }
            else
            {
                bool isUpdate = mode.Equals(MrN.updateMode);
                if (isUpdate)
                {
                    columns = this.request.c.EE().bem;
                }
            }
            using (Myp<bo> enumerator = columns.d())
            {
                while (enumerator.MoveNext())
                {
                    bo current = enumerator.get_Current();
                    // The separator depends on what the builder already holds, so it is placed
                    // only after something has been written.
                    bool notFirst = !builder.ToString().Equals("");
                    if (notFirst)
                    {
                        builder.fO("|");
                    }
                    bool hasMetadata = metadata != null;
                    if (hasMetadata)
                    {
                        using (Myp<MIt> enumerator2 = metadata.d())
                        {
                            while (enumerator2.MoveNext())
                            {
                                MIt column = enumerator2.get_Current();
                                bool matches = current.O.ToLower().Equals(column.YN("ColumnName").ToLower());
                                if (matches)
                                {
                                    builder.fO(column.YN("ColumnName"));
                                    // Stops at the first metadata match, so each column is written
                                    // at most once.
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        builder.fO(current.O);
                    }
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Returns the insert or update values joined by '|', in the same order as BuildColumnList
        /// so the positions line up. A value is resolved from the parameters when current.h.q()
        /// holds, and a quoted value is wrapped in double quotes and escaped.
        /// </summary>
        private string BuildValueList(string mode)
        {
            MDM builder = new MDM();
            Myo<bo> columns = null;
            bool isInsert = mode.Equals(MrN.insertMode);
            if (isInsert)
            {
                columns = this.request.c.z().bem;
            }
            else
            {
                bool isUpdate = mode.Equals(MrN.updateMode);
                if (isUpdate)
                {
                    columns = this.request.c.EE().bem;
                }
            }
            using (Myp<bo> enumerator = columns.d())
            {
                while (enumerator.MoveNext())
                {
                    bo current = enumerator.get_Current();
                    bool notFirst = !builder.ToString().Equals("");
                    if (notFirst)
                    {
                        builder.fO("|");
                    }
                    Myo<UI> parameters = this.request.C;
                    string value = current.h.q() ? UA.d(parameters, current.h.N).t.ToString() : current.h.N;
                    // A value shaped like a JSON array or object stays unquoted, so it is written
                    // as a structure rather than as a string.
                    bool quote = current.h.S && !this.IsJsonLiteral(value);
                    if (quote)
                    {
                        builder.fO("\"" + this.EscapeLiteral(value, "\"") + "\"");
                    }
                    else
                    {
                        builder.fO(value);
                    }
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// The alias candidate is the text from one past the last dot, or the whole column when it
        /// has no dot; when MGL.kz holds for it, a $ is put in front. Example: a.b.c gives c.
        /// </summary>
        private string GetAliasName(string column)
        {
            string text = (column.IndexOf(".") < 0) ? column : MyN.s(column, column.LastIndexOf(".") + 1);
            bool isNumeric = MGL.kz(text);
            if (isNumeric)
            {
                text = "$" + text;
            }
            return text;
        }
        /// <summary>
        /// Takes the pieces MGL.h returns for the path and '_', rejoins them with dots, and
        /// backticks each piece that is a reserved word or has a character failing both MGL.To and
        /// MGL.kz. Brackets are ignored for the test but kept in the output.
        /// </summary>
        private string QuotePath(string path)
        {
            string text = "";
            string[] parts = MGL.h(path, true, '_');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                bool notFirst = !text.Equals("");
                if (notFirst)
                {
                    text += ".";
                }
                string bare = part.Replace("[", "").Replace("]", "");
                // Mrb.l is given the bracket-free piece and the reserved word list; a result above
                // -1 counts as reserved and skips the character scan.
                bool quote = (Mrb.l(MrN.reservedWords, bare, false) > -1);
                bool notReserved = !quote;
                if (notReserved)
                {
                    string characters = bare;
                    for (int j = 0; j < characters.Length; j++)
                    {
                        char c = characters[j];
                        // One failing character is enough to quote the piece, so the scan stops at
                        // the first one.
                        bool invalid = !MGL.To(c) && !MGL.kz(c.ToString());
                        if (invalid)
                        {
                            quote = true;
                            break;
                        }
                    }
                }
                if (quote)
                {
                    text = text + "`" + part + "`";
                }
                else
                {
                    text += part;
                }
            }
            return text;
        }
        /// <summary>
        /// Builds a dotted, quoted path from a metadata column name. The index is normalized first,
        /// everything before the last occurrence of leafName is treated as the parent path, and the
        /// leaf is appended after its own quoting check.
        /// </summary>
        private string BuildColumnPath(string column, string leafName)
        {
            string str = "";
            column = this.NormalizeArrayIndex(column);
            // LastIndexOf makes the split fall at the leaf name's final occurrence, even when the
            // same text also appears earlier in the path.
            int length = column.LastIndexOf(leafName);
            string parentPath = MyN.F(column, 0, length);
            bool hasParent = !parentPath.Equals("");
            if (hasParent)
            {
                string[] parts = MGL.h(parentPath, true, '_');
                for (int i = 0; i < parts.Length; i++)
                {
                    string part = parts[i];
                    bool notFirst = !str.Equals("");
                    if (notFirst)
                    {
                        str += ".";
                    }
                    string bare = part.Replace("[", "").Replace("]", "");
                    bool quote = this.NeedsQuoting(bare);
                    if (quote)
                    {
                        str = str + "`" + part + "`";
                    }
                    else
                    {
                        str += part;
                    }
                }
            }
            // The dot between parent and leaf is added only when a parent was written.
            bool hasPrefix = !str.Equals("");
            if (hasPrefix)
            {
                str += ".";
            }
            bool quoteLeaf = this.NeedsQuoting(leafName);
            if (quoteLeaf)
            {
                str = str + "`" + leafName + "`";
            }
            else
            {
                str += leafName;
            }
            return str;
        }
        /// <summary>
        /// Builds the JOIN clause from the first join entry only. The right side of the join
        /// condition, resolved from the parameters when m.q() holds, must name the join table's id,
        /// with or without a table. prefix and in any case; otherwise it throws. Example: table
        /// orders with target orders.ID passes and yields " JOIN orders ON KEYS " followed by the
        /// left column.
        /// </summary>
        private string BuildJoin()
        {
            Myo<UI> parameters = this.request.C;
            string table = this.request.c.b().beq.l(0).j;
            bb condition = (bb)this.request.c.b().beq.l(0).bez;
            string keyColumn = condition.O.N;
            // A parameter that UA.d does not find leaves target null here.
            string target = condition.m.q() ? ((UA.d(parameters, condition.m.N) == null) ? null : UA.d(parameters, condition.m.N).t.ToString()) : condition.m.N;
            bool notId = !target.Replace(table + ".", "").ToLower().Equals("id");
            if (notId)
            {
                throw new MSt("CouchbaseException", string.Concat(new string[]
                {
                    "JOIN must be performed against the ID of the Join table [",
                    table,
                    "]."
                }));
            }
            return string.Concat(new string[]
            {
                " JOIN ",
                table,
                " ON KEYS ",
                keyColumn
            });
        }
        /// <summary>
        /// Produces a complete SELECT, or the request's raw text with its parameters substituted
        /// when request.i.h("", false) holds. Otherwise it builds the column list, then FROM, JOIN
        /// and WHERE, then either USE KEYS or GROUP BY, HAVING and ORDER BY, and finally LIMIT.
        /// </summary>
        private string BuildSelect()
        {
            // Reset so that duplicate alias detection covers only this statement.
            this.usedAliases.Clear();
            string text = "";
            Myo<UI> parameters = this.request.C;
            Myo<MIt> metadata = this.request.A;
            bool isPassthrough = this.request.i.h("", false);
            string result;
            if (isPassthrough)
            {
                // The raw text is kept as written; only the @ placeholders change.
                result = this.ReplaceParameters(this.request.c.n(), parameters);
            }
            else
            {
                text += "SELECT ";
                string columns = "";
                bool hasMetadata = metadata != null;
                if (hasMetadata)
                {
                    // Only the first select entry is checked for *, so a * in any other position
                    // is handled like any other entry.
                    bool selectAll = this.request.c.b().bem.l(0).O.Equals("*");
                    if (selectAll)
                    {
                        using (Myp<MIt> enumerator = metadata.d())
                        {
                            while (enumerator.MoveNext())
                            {
                                MIt column = enumerator.get_Current();
                                bool notFirst = !columns.Equals("");
                                if (notFirst)
                                {
                                    columns += ",";
                                }
                                bool isId = column.YN("ColumnName").ToLower().Equals("id");
                                if (isId)
                                {
                                    // The id column is read through META on the backticked name
                                    // ben and given the alias id.
                                    columns = columns + "META(`" + this.request.c.b().ben + "`).id AS id";
                                }
                                else
                                {
                                    string columnName = column.YN("ColumnName");
                                    string leafName = column.YN("other:LeafName");
                                    string defaultAlias = column.YN("other:DefaultAlias");
                                    // An AS alias is added only when MyN.K is false for the leaf
                                    // name and the metadata default alias.
                                    columns = columns + this.BuildColumnPath(columnName, leafName) + ((MyN.K(leafName, defaultAlias)) ? "" : (" AS `" + defaultAlias + "`"));
                                }
                            }
                        }
                    }
                    else
                    {
                        using (Myp<bo> enumerator2 = this.request.c.b().bem.d())
                        {
                            while (enumerator2.MoveNext())
                            {
                                bo selected = enumerator2.get_Current();
                                // Entries of kind bgB are left out of the list.
                                bool isSkipped = selected.t == bp.bgB;
                                if (!isSkipped)
                                {
                                    bool isColumn = selected.t == bp.Y;
                                    if (isColumn)
                                    {
                                        string name = selected.O;
                                        // A column is emitted once for each metadata entry MyN.K
                                        // matches; a name with no matching metadata produces
                                        // nothing.
                                        using (Myp<MIt> enumerator3 = metadata.d())
                                        {
                                            while (enumerator3.MoveNext())
                                            {
                                                MIt column = enumerator3.get_Current();
                                                string columnName = column.YN("ColumnName");
                                                bool matches = MyN.K(name, columnName);
                                                if (matches)
                                                {
                                                    bool notFirst = !columns.Equals("");
                                                    if (notFirst)
                                                    {
                                                        columns += ",";
                                                    }
                                                    string leafName = column.YN("other:LeafName");
                                                    bool isId = MyN.K(name, "id");
                                                    if (isId)
                                                    {
                                                        columns = columns + "META(`" + this.request.c.b().ben + "`).id AS id";
                                                    }
                                                    else
                                                    {
                                                        columns += this.BuildColumnPath(columnName, leafName);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any entry that is not a column is treated as a function
                                        // call. Each argument is a column name or a literal,
                                        // double-quoted when S is set; an argument containing a
                                        // dash is backticked so it is not read as subtraction; and
                                        // the function is emitted upper-cased, followed by AS and
                                        // the entry's P.
                                        string arguments = "";
                                        for (int i = 0; i < ((xc)selected).O.e(); i++)
                                        {
                                            string argument = "";
                                            bool isColumnArgument = ((xc)selected).O.W(i) is bo;
                                            if (isColumnArgument)
                                            {
                                                argument = ((bo)((xc)selected).O.W(i)).O;
                                            }
                                            else
                                            {
                                                argument = ((Nc)((xc)selected).O.W(i)).N;
                                                bool quoted = ((Nc)((xc)selected).O.W(i)).S;
                                                if (quoted)
                                                {
                                                    argument = "\"" + argument + "\"";
                                                }
                                            }
                                            bool hasDash = argument.IndexOf("-") > -1;
                                            if (hasDash)
                                            {
                                                argument = "`" + argument + "`";
                                            }
                                            bool notFirstArgument = !arguments.Equals("");
                                            if (notFirstArgument)
                                            {
                                                arguments += ",";
                                            }
                                            arguments += argument;
                                        }
                                        bool notFirstColumn = !columns.Equals("");
                                        if (notFirstColumn)
                                        {
                                            columns += ",";
                                        }
                                        columns += this.BuildFunction(selected.O.ToUpper(), arguments);
                                        columns = columns + " AS " + selected.P;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without metadata, a * is passed through unchanged and named columns go
                    // through BuildSelectColumn, which handles indexes, quoting and aliases
                    // itself.
                    bool selectAll = this.request.c.b().bem.l(0).O.Equals("*");
                    if (selectAll)
                    {
                        columns = "*";
                    }
                    else
                    {
                        using (Myp<bo> enumerator4 = this.request.c.b().bem.d())
                        {
                            while (enumerator4.MoveNext())
                            {
                                bo selected = enumerator4.get_Current();
                                bool notFirst = !columns.Equals("");
                                if (notFirst)
                                {
                                    columns += ",";
                                }
                                bool isSkipped = selected.t == bp.bgB;
                                if (!isSkipped)
                                {
                                    bool isColumn = selected.t == bp.Y;
                                    if (isColumn)
                                    {
                                        bool notId = !selected.O.ToLower().Equals("id");
                                        if (notId)
                                        {
                                            // BuildSelectColumn receives P when it differs from O,
                                            // and O otherwise.
                                            columns += this.BuildSelectColumn(selected.O, selected.O.Equals(selected.P) ? selected.O : selected.P);
                                        }
                                        else
                                        {
                                            columns = columns + "META(`" + this.request.c.b().ben + "`).id AS id";
                                        }
                                    }
                                    else
                                    {
                                        string arguments = "";
                                        for (int j = 0; j < ((xc)selected).O.e(); j++)
                                        {
                                            string argument = "";
                                            bool isColumnArgument = ((xc)selected).O.W(j) is bo;
                                            if (isColumnArgument)
                                            {
                                                argument = ((bo)((xc)selected).O.W(j)).O;
                                            }
                                            else
                                            {
                                                argument = ((Nc)((xc)selected).O.W(j)).N;
                                                bool quoted = ((Nc)((xc)selected).O.W(j)).S;
                                                if (quoted)
                                                {
                                                    argument = "\"" + argument + "\"";
                                                }
                                            }
                                            bool hasDash = argument.IndexOf("-") > -1;
                                            if (hasDash)
                                            {
                                                argument = "`" + argument + "`";
                                            }
                                            bool notFirstArgument = !arguments.Equals("");
                                            if (notFirstArgument)
                                            {
                                                arguments += ",";
                                            }
                                            arguments += argument;
                                        }
                                        columns += this.BuildFunction(selected.O.ToUpper(), arguments);
                                        columns = columns + " AS " + selected.P;
                                    }
                                }
                            }
                        }
                    }
                }
                text += columns;
                text += " FROM ";
                // The source name is always backticked after FROM.
                text = text + "`" + this.request.c.b().ben + "`";
                bool hasJoin = this.request.c.b().beq.l() > 0;
                if (hasJoin)
                {
                    text += this.BuildJoin();
                }
                // Must run before the keys check below, because BuildWhere clears and refills keys
                // and returns nothing when id keys were found.
                text += this.BuildWhere();
                // When keys exist, the statement becomes a direct key lookup and GROUP BY, HAVING
                // and ORDER BY are not added. Example: WHERE id = 'k1' gives SELECT ... FROM `src`
                // USE KEYS ["k1"].
                bool hasKeys = this.keys.l() > 0;
                if (hasKeys)
                {
                    text += this.BuildUseKeys();
                }
                else
                {
                    text += this.BuildGroupBy();
                    text += this.BuildHaving();
                    text += this.BuildOrderBy();
                }
                // When N is zero or negative, LIMIT is left out.
                bool hasLimit = this.request.c.b().N > 0;
                if (hasLimit)
                {
                    text = text + " LIMIT " + this.request.c.b().N;
                }
                result = text;
            }
            return result;
        }
        /// <summary>
        /// Returns true for a word Mrb.l finds in the reserved list, or for any name containing a
        /// character that fails both MGL.To and MGL.kz. It applies the same test QuotePath runs
        /// inline.
        /// </summary>
        private bool NeedsQuoting(string name)
        {
            bool reserved = Mrb.l(MrN.reservedWords, name, false) > -1;
            bool result;
            if (reserved)
            {
                result = true;
            }
            else
            {
                string characters = name;
                for (int i = 0; i < characters.Length; i++)
                {
                    char c = characters[i];
                    bool invalid = !MGL.To(c) && !MGL.kz(c.ToString());
                    if (invalid)
                    {
                        result = true;
                        return result;
                    }
                }
                // reserved is false on this path, so a name that passes the scan stays unquoted.
                result = reserved;
            }
            return result;
        }
        /// <summary>
        /// Recovers aliases from raw query text between the first "SELECT " and the first " FROM".
        /// For each comma piece it takes the text after " AS " when present, then cuts at the last
        /// dot when there is one. The parameters argument is not used.
        /// </summary>
        private string GetAliasesFromQuery(string query, Myo<UI> parameters)
        {
            string text = "";
            string columnList = MyN.F(query, query.IndexOf("SELECT ") + "SELECT ".Length, query.IndexOf(" FROM"));
            string[] columns = MGL.h(columnList, false, ',');
            for (int i = 0; i < columns.Length; i++)
            {
                string column = columns[i];
                bool notFirst = !text.Equals("");
                if (notFirst)
                {
                    text += ",";
                }
                string alias = column;
                bool hasAlias = column.IndexOf(" AS ") > -1;
                if (hasAlias)
                {
                    alias = MyN.s(column, column.IndexOf(" AS ") + " AS ".Length);
                }
                bool hasPath = alias.IndexOf(".") > -1;
                if (hasPath)
                {
                    alias = MyN.s(alias, alias.LastIndexOf("."));
                }
                text += alias;
            }
            return text;
        }
        /// <summary>
        /// Returns the alias names of the select list as comma-separated text. Raw queries are
        /// parsed by GetAliasesFromQuery, * expands to every metadata ColumnName or stays * without
        /// metadata, and an explicit list gives GetAliasName of each entry's P.
        /// </summary>
        private string BuildSelectAliases()
        {
            this.usedAliases.Clear();
            string text = "";
            Myo<UI> parameters = this.request.C;
            Myo<MIt> metadata = this.request.A;
            string columns = "";
            bool isPassthrough = this.request.i.h("", false);
            string result;
            if (isPassthrough)
            {
                result = this.GetAliasesFromQuery(this.request.c.n(), parameters);
            }
            else
            {
                // Only the first entry decides whether the list is *.
                bool selectAll = this.request.c.b().bem.l(0).O.Equals("*");
                if (selectAll)
                {
                    bool hasMetadata = metadata != null;
                    if (hasMetadata)
                    {
                        using (Myp<MIt> enumerator = metadata.d())
                        {
                            while (enumerator.MoveNext())
                            {
                                MIt column = enumerator.get_Current();
                                bool notFirst = !columns.Equals("");
                                if (notFirst)
                                {
                                    columns += ",";
                                }
                                columns += column.YN("ColumnName");
                            }
                        }
                    }
                    else
                    {
                        columns = "*";
                    }
                }
                else
                {
                    using (Myp<bo> enumerator2 = this.request.c.b().bem.d())
                    {
                        while (enumerator2.MoveNext())
                        {
                            bo selected = enumerator2.get_Current();
                            bool notFirst = !columns.Equals("");
                            if (notFirst)
                            {
                                columns += ",";
                            }
                            bool isSkipped = selected.t == bp.bgB;
                            if (!isSkipped)
                            {
                                // GetAliasName keeps only the last dotted part and puts $ in front
                                // when MGL.kz holds.
                                string aliasName = this.GetAliasName(selected.P);
                                bool duplicate = this.usedAliases.Contains(aliasName);
                                if (duplicate)
                                {
                                    this.aliases.Add(this.QuotePath(aliasName + this.aliases.l()));
                                    text = text + " AS " + this.QuotePath(aliasName + this.aliases.l());
                                }
                                this.usedAliases.Add(aliasName);
                                columns += aliasName;
                            }
                        }
                    }
                }
                text += columns;
                result = text;
            }
            return result;
        }
        /// <summary>
        /// Emits ORDER BY from the sort items, adding ASC or DESC according to each item's
        /// direction. When the sort list exists but is empty, ordering falls back to the document
        /// key through META(...).id; when there is no sort list at all, the result is empty.
        /// </summary>
        private string BuildOrderBy()
        {
            MDM builder = new MDM();
            Myo<MIt> metadata = this.request.A;
            bool hasOrder = this.request.c.bfb != null && this.request.c.bfb.X != null;
            if (hasOrder)
            {
                Myo<xH> orderItems = this.request.c.bfb.X;
                bool hasItems = orderItems.l() > 0;
                if (hasItems)
                {
                    builder.fO(" ORDER BY ");
                    using (Myp<xH> enumerator = orderItems.d())
                    {
                        while (enumerator.MoveNext())
                        {
                            xH item = enumerator.get_Current();
                            // Whether a comma is needed is judged by the builder already holding "
                            // DESC" or " ASC", that is, by an earlier item having been written
                            // with a direction.
                            bool notFirst = builder.e(" DESC") > -1 || builder.e(" ASC") > -1;
                            if (notFirst)
                            {
                                builder.fO(", ");
                            }
                            builder.fO(item.I);
                            bool descending = item.f == bk.YD;
                            if (descending)
                            {
                                builder.fO(" DESC");
                            }
                            bool ascending = item.f == bk.YF;
                            if (ascending)
                            {
                                builder.fO(" ASC");
                            }
                        }
                    }
                }
                else
                {
                    builder.fO(" ORDER BY META(`" + this.request.c.b().ben + "`).id");
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Clears keys, walks the criteria tree into a fragment, and puts " WHERE" in front only
        /// when no id keys were collected and MGL.Tg is false for the fragment. Otherwise it
        /// returns an empty string and leaves the keys for BuildUseKeys.
        /// </summary>
        private string BuildWhere()
        {
            this.keys.Clear();
            MDM builder = new MDM();
            bool hasCriteria = this.request.c != null && this.request.c.b() != null && this.request.c.b().W != null;
            if (hasCriteria)
            {
                this.AppendCriteria(this.request.c.b().W, builder);
            }
            // No space follows WHERE because every fragment AppendCriteria writes begins with one.
            return (this.keys.l() == 0 && !MGL.Tg(builder.ToString())) ? (" WHERE" + builder.ToString()) : "";
        }
        /// <summary>
        /// Walks the criteria tree recursively, writing into builder. A br node writes its left
        /// side, its operator upper-cased, then its right side; a bb leaf writes the column,
        /// operator and value, or records an id key instead.
        /// </summary>
        private void AppendCriteria(bU criteria, MDM builder)
        {
            bool isCompound = criteria is br;
            if (isCompound)
            {
                this.AppendCriteria(((br)criteria).B, builder);
                // Once any key has been seen, the joining operator is left out, so id = 'a' OR id
                // = 'b' yields two keys and no text.
                bool noKeys = this.keys.l() == 0;
                if (noKeys)
                {
                    builder.fO(" " + ((br)criteria).x.ToString().ToUpper());
                }
                this.AppendCriteria(((br)criteria).l, builder);
            }
            else
            {
                Myo<UI> parameters = this.request.C;
                Myo<MIt> metadata = this.request.A;
                bb condition = (bb)criteria;
                string column = "";
                bool hasColumn = !MGL.Tg(condition.O.N);
                if (hasColumn)
                {
                    column = condition.O.N;
                }
                else
                {
                    // When there is no plain column name, the left side is treated as a function
                    // over condition.y and rendered by BuildFunctionFromGroup.
                    bool hasFunction = !MGL.Tg(((bo)condition.y).O);
                    if (hasFunction)
                    {
                        column = this.BuildFunctionFromGroup(((bo)condition.y).O.ToUpper(), condition.y.O);
                    }
                }
                string op = condition.H;
                // When m.q() holds, the value comes from the parameter list looked up by m.N and
                // is null when UA.d finds nothing; otherwise m.N is used as written.
                string value = condition.m.q() ? ((UA.d(parameters, condition.m.N) == null) ? null : UA.d(parameters, condition.m.N).t.ToString()) : condition.m.N;
                bool isId = column.ToLower().Equals("id");
                if (isId)
                {
                    // An id condition becomes a key: the value is escaped and double-quoted, and
                    // its operator is not checked.
                    this.keys.Add("\"" + this.EscapeLiteral(value, "\"") + "\"");
                }
                else
                {
                    bool hasKeys = this.keys.l() > 0;
                    if (hasKeys)
                    {
                        // Once a key is present, an ordinary column cannot be combined with the
                        // key lookup, so this throws instead of building a mixed statement.
                        throw new MSt("CouchbaseException", "Cannot use other columns (" + column + ") in WHERE clause when using KEYS.");
                    }
                    builder.fO(" " + column + " ");
                    builder.fO(op);
                    // When MGL.Tg holds for the value, only the operator is written, which suits
                    // operators that take no operand.
                    bool hasValue = !MGL.Tg(value);
                    if (hasValue)
                    {
                        bool quoted = condition.m.S;
                        if (quoted)
                        {
                            // Quoted values use single quotes here, whereas keys and insert or
                            // update values use double quotes.
                            builder.fO(" '" + this.EscapeLiteral(value, "'") + "'");
                        }
                        else
                        {
                            builder.fO(" " + value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only for names that start with JSON_ and that MyN.K matches against one of
        /// the five entries in jsonFunctions.
        /// </summary>
        private bool IsJsonFunction(string function)
        {
            bool isJson = function.IndexOf("JSON_") == 0;
            bool result;
            if (isJson)
            {
                string[] names = MrN.jsonFunctions;
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    bool matches = MyN.K(function, name);
                    if (matches)
                    {
                        result = true;
                        return result;
                    }
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Substitutes each parameter into raw query text, one parameter at a time in list order
        /// through MGL.U. The placeholder is @ plus the parameter's l; a string becomes an escaped
        /// double-quoted literal, and any other value uses ToString. A null parameter list returns
        /// the query untouched.
        /// </summary>
        private string ReplaceParameters(string query, Myo<UI> parameters)
        {
            bool noParameters = parameters == null;
            string result;
            if (noParameters)
            {
                result = query;
            }
            else
            {
                using (Myp<UI> enumerator = parameters.d())
                {
                    while (enumerator.MoveNext())
                    {
                        UI parameter = enumerator.get_Current();
                        object value = UA.d(parameters, parameter.t.ToString()).t;
                        query = MGL.U(query, "@" + parameter.l, (value is string) ? ("\"" + this.EscapeLiteral((string)value, "\"") + "\"") : value.ToString());
                    }
                }
                result = query;
            }
            return result;
        }
        /// <summary>
        /// Returns the key for a DELETE. The statement's WHERE must be a single bb condition on id,
        /// since a compound WHERE fails the cast, and any other column throws. The value is
        /// returned without quotes, resolved from the parameters when m.q() holds.
        /// </summary>
        private string GetDeleteKey()
        {
            bU where = this.request.c.K().W;
            Myo<UI> parameters = this.request.C;
            bb condition = (bb)where;
            // The column is lower-cased before the comparison, so Id and ID also pass.
            bool isId = condition.O.N.ToLower().Equals("id");
            string result;
            if (isId)
            {
                result = (condition.m.q() ? ((UA.d(parameters, condition.m.N) == null) ? null : UA.d(parameters, condition.m.N).t.ToString()) : condition.m.N);
            }
            else
            {
                throw new MSt("CouchbaseException", "Only ID column is allowed in the WHERE clause for an DELETE statement");
            }
            return result;
        }
        /// <summary>
        /// Applies the same rule as GetDeleteKey to the UPDATE statement, which is reached through
        /// EE and cast to bE.
        /// </summary>
        private string GetUpdateKey()
        {
            bU where = ((bE)this.request.c.EE()).W;
            Myo<UI> parameters = this.request.C;
            bb condition = (bb)where;
            bool isId = condition.O.N.ToLower().Equals("id");
            string result;
            if (isId)
            {
                result = (condition.m.q() ? ((UA.d(parameters, condition.m.N) == null) ? null : UA.d(parameters, condition.m.N).t.ToString()) : condition.m.N);
            }
            else
            {
                throw new MSt("CouchbaseException", "Only ID column is allowed in the WHERE clause for an UPDATE statement");
            }
            return result;
        }
        /// <summary>
        /// Doubles backslashes first and then puts a backslash before each quote character, so the
        /// backslashes added for quotes are not doubled again. Example with quote ": a"b\c becomes
        /// a\"b\\c. Null comes back as null.
        /// </summary>
        private string EscapeLiteral(string value, string quote)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace(quote, "\\" + quote);
        }
        /// <summary>
        /// Treats the value as JSON when it starts with [ and its first ] is the last character, or
        /// likewise with braces. Example: [1,2] passes, while [1]x does not, because its ] sits at
        /// index 2 and not at 3.
        /// </summary>
        private bool IsJsonLiteral(string value)
        {
            return (value.IndexOf("[") == 0 && value.IndexOf("]") == value.Length - 1) || (value.IndexOf("{") == 0 && value.IndexOf("}") == value.Length - 1);
        }
    }
}
