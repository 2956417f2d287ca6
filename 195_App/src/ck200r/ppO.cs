/*
 * Turns a parsed SQL statement into N1QL text by overriding the base visitor's hooks for tables,
 * joins, columns, constants, functions, GROUP BY lists and filters. AF is the entry point: it
 * builds the pap analyzer in f. When f.W() is true, the table visitors write '(ERROR)' markers and
 * XJ writes the FROM content itself, as the primary bucket followed by UNNEST clauses for child
 * tables. Problems found during the visit go through c, which either collects the node in dfq for
 * enhanced SQL or stores an exception in e when none is stored yet; vF throws that exception when
 * the text is requested. The counter dfp and the flag d are shared state that methods raise around
 * nested renders, to stop select-list alias resolution and to turn on GROUP BY aliases.
 */
namespace ck200r
{
    using Jv960d;
    using System;
    using System.Text;

    /// <summary>
    /// Base class for translating parsed SQL statements into N1QL queries.
    /// </summary>
    internal abstract class ppO : htt
    {
        /// <summary>
        /// Type codes compared against the results of TZ and used by CastToType and QG. UnknownType
        /// marks an expression whose type could not be found; CastToType then leaves the expression
        /// unconverted, and QG routes it through CastToType, which writes it as is.
        /// </summary>
        private const int UnknownType = -99;
        private const int StringType = 16;
        private const int BooleanType = 3;
        private const int DateType = 5;
        private const int TimestampType = 6;
        private const int TimeType = 17;
        private const int NumericType = 8;
        private const int IntegerType = 11;

        /// <summary>
        /// The first exception raised while translating; it is thrown when the query text is requested.
        /// </summary>
        protected internal Exception e;

        /// <summary>
        /// Whether we're visiting the columns of the GROUP BY list
        /// </summary>
        protected internal bool d;

        /// <summary>
        /// the columns collected from the GROUP BY list
        /// </summary>
        protected internal hab<pfQ> q;

        /// <summary>
        /// the class that analyzes the joins of child tables
        /// </summary>
        protected internal pap f;

        /// <summary>
        /// the name of the DOCUMENT(*) column found in the GROUP BY list
        /// </summary>
        private string documentColumnName;

        /// <summary>
        /// whether or not the query reads from more than one table
        /// </summary>
        private bool hasMultipleTables;

        /// <summary>
        /// whether columns missing from the metadata are still translated
        /// </summary>
        private bool allowUndefinedColumns;

        /// <summary>
        /// the class that translates functions.
        /// </summary>
        private paf functionTranslator;

        /// <summary>
        /// The metadata of the tables in the query
        /// </summary>
        protected internal ppQ Y;

        /// <summary>
        /// The collection of columns by table name
        /// </summary>
        protected internal RRC<string, nM> dfn;

        /// <summary>
        /// The separator of nested property names
        /// </summary>
        protected internal string U;

        /// <summary>
        /// The separator of child table names
        /// </summary>
        protected internal string o;

        /// <summary>
        /// Whether comparisons against boolean columns are left without type conversion
        /// </summary>
        protected internal bool s;

        /// <summary>
        /// Whether comparisons against date and time columns are left without type conversion
        /// </summary>
        protected internal bool p;

        /// <summary>
        /// Whether comparisons against numeric columns are left without type conversion
        /// </summary>
        protected internal bool k;

        /// <summary>
        /// Whether comparisons against string columns are left without type conversion
        /// </summary>
        protected internal bool dfo;

        /// <summary>
        /// Whether child tables are joined with the syntax of the derived class instead of a plain UNNEST
        /// </summary>
        protected internal bool Q;

        /// <summary>
        /// Set through Tv and passed on to other translators by Xv along with the other settings.
        /// </summary>
        protected internal bool B;

        /// <summary>
        /// Non-zero while select-list aliases must not be resolved
        /// </summary>
        protected internal int dfp;

        /// <summary>
        /// Whether to support enhanced SQL or not
        /// </summary>
        protected internal bool h;

        /// <summary>
        /// The objects that need to be handled by enhanced SQL
        /// </summary>
        protected internal hab<object> dfq;

        /// <summary>
        /// Whether cross joins and joins without conditions are allowed
        /// </summary>
        protected internal abstract bool XU();

        /// <summary>
        /// Builds the join syntax of a child table
        /// </summary>
        protected internal abstract string m(string alias, string path, string parentAlias, bool isTopLevel, bool isValueArray);

        /// <summary>
        /// Initializes a new instance of the ppO class.
        /// </summary>
        /// <param name="statement">
        /// an outer class informing this instance of various statement configuration parameters
        /// </param>
        /// <param name="columns">
        /// the map of table names to columns
        /// </param>
        /// <param name="metadata">
        /// the class that will manage any metadata discovery operations
        /// </param>
        public ppO(hDu statement, RRC<string, nM> columns, ppQ metadata) : base(statement)
        {
            // Runs before any field of this class is assigned, so the base class is configured
            // from the statement first.
            qg(statement.x());

            // Start with no recorded error, outside any GROUP BY visit, with an empty GROUP BY
            // column list, and treated as a single-table query until AF inspects the FROM clause.
            this.e = null;
            this.d = false;
            this.q = new hab<pfQ>();
            this.hasMultipleTables = false;

            // The function translator is built with this instance; QC hands it every function that
            // is neither a CAST nor DOCUMENT(*).
            this.functionTranslator = new paf(this);

            // Off by default, so QB rethrows the metadata error for a column the table does not
            // define unless Tl(true) was called or the statement is an hXb.
            this.allowUndefinedColumns = false;

            // Both objects are shared, not copied: XA looks up columns in this map by lower-cased
            // table name, and Y answers every bucket, scope, path and structure question.
            this.dfn = columns;
            this.Y = metadata;

            // Default separators: '.' between nested property names (used by QB and x) and '_'
            // between parts of a child table name (XJ splits table paths on it). TT and TX replace
            // them.
            this.U = ".";
            this.o = "_";

            // All four conversion switches start false, so QG converts the operands of every type
            // family until Tw, TH, TE or TD set the matching flag.
            this.s = false;
            this.p = false;
            this.k = false;
            this.dfo = false;

            // Enhanced SQL starts off, so c records errors instead of collecting nodes, and dfq
            // stays null until TQ(true) or Xv supplies a list.
            this.h = false;
            this.B = false;
        }

        /// <summary>
        /// Retrieves the columns collected from the GROUP BY list
        /// </summary>
        public hab<pfQ> O()
        {
            // Filled by AY while it visits the GROUP BY list; empty before that.
            hab<pfQ> return_hab = this.q;
            return return_hab;
        }

        /// <summary>
        /// Retrieves the name of the DOCUMENT(*) column in the GROUP BY list
        /// </summary>
        public string y()
        {
            // Null unless AY met a DOCUMENT(*) column; with several such columns, the last one
            // visited is the name kept.
            string return_string = this.documentColumnName;
            return return_string;
        }

        /// <summary>
        /// Sets whether we're using enhanced SQL or not
        /// </summary>
        public void TQ(bool enableEnhancedSQL)
        {
            // Enabling creates a fresh dfq, dropping anything collected before; disabling leaves
            // dfq as it is, so x() can still return the earlier list.
            this.h = enableEnhancedSQL;

            bool isEnabled = this.h == true;

            if (isEnabled)
            {
                this.dfq = new hab<object>();
            }
        }

        /// <summary>
        /// Stores B; Xv copies it to other translators.
        /// </summary>
        public void Tv(bool value)
        {
            this.B = value;
        }

        /// <summary>
        /// Retrieves the objects that need to be handled by enhanced SQL
        /// </summary>
        public hab<object> x()
        {
            // Null unless TQ(true) ran or Xv shared another translator's list with this one.
            hab<object> return_object = this.dfq;
            return return_object;
        }

        /// <summary>
        /// Adds an object to the enhanced SQL list, or stores an exception when enhanced SQL is off
        /// </summary>
        /// <param name="message">
        /// the exception message if enhanced SQL is off
        /// </param>
        /// <param name="target">
        /// the object that needs enhanced SQL
        /// </param>
        protected internal void c(string message, object target)
        {
            // With enhanced SQL on, the node is queued for x() and no error is recorded. With it
            // off, only the first message becomes an exception: later calls leave e untouched, so
            // vF reports the earliest problem found.
            bool isEnhancedSql = this.h == true;

            if (isEnhancedSql)
            {
                // dfq must already exist here; TQ(true) creates it, and Xv may assign a shared
                // one.
                this.dfq.Add(target);
            }
            else
            {
                bool isNull = (this.e == null);
                if (isNull)
                {
                    // The message is wrapped in an fD exception; it is not thrown here but kept
                    // for vF.
                    this.e = new fD("Couchbase", message);
                }
            }
        }

        /// <summary>
        /// Sets whether columns missing from the metadata are still translated
        /// </summary>
        public void Tl(bool allowUndefined)
        {
            // When true, QB builds placeholder metadata through x for unknown columns instead of
            // rethrowing the lookup error.
            this.allowUndefinedColumns = allowUndefined;
        }

        /// <summary>
        /// True leaves comparisons whose left side is boolean unconverted in QG.
        /// </summary>
        public void Tw(bool value)
        {
            this.s = value;
        }

        /// <summary>
        /// True leaves comparisons whose left side is a date, time or timestamp unconverted in QG,
        /// which also skips the STR_TO_MILLIS wrapping.
        /// </summary>
        public void TH(bool value)
        {
            this.p = value;
        }

        /// <summary>
        /// True leaves comparisons whose left side is an integer or decimal type unconverted in QG.
        /// </summary>
        public void TE(bool value)
        {
            this.k = value;
        }

        /// <summary>
        /// True leaves comparisons whose left side is a string type unconverted in QG.
        /// </summary>
        public void TD(bool value)
        {
            this.dfo = value;
        }

        /// <summary>
        /// sets the separator of nested property names
        /// </summary>
        public void TT(string separator)
        {
            // Used by QB to format property paths and by x when it builds metadata for undefined
            // columns.
            this.U = separator;
        }

        /// <summary>
        /// sets the separator of child table names
        /// </summary>
        public void TX(string separator)
        {
            // Used by XJ both to split child table paths and to join them back together, so it
            // must match how the metadata names child tables.
            this.o = separator;
        }

        /// <summary>
        /// True makes XJ write child joins through the derived m instead of M, and stops QB from
        /// mapping a 'value' column to TS.
        /// </summary>
        public void Tp(bool value)
        {
            this.Q = value;
        }

        /// <summary>
        /// Checks if the query had errors and returns it
        /// </summary>
        public override string vF()
        {
            // base.vF produces the text. An exception it throws is kept only when no earlier error
            // exists, so the error rethrown below is the first one recorded.
            string return_string = null;

            try
            {
                return_string = base.vF();
            }
            catch (Exception exception)
            {
                bool isNull = (this.e == null);

                if (isNull)
                {
                    this.e = exception;
                }
            }

            // This is the point where errors recorded by c, or caught in AF and vR, reach the
            // caller; nothing is returned when one exists.
            bool exceptionExists = this.e != null;
            if (exceptionExists)
            {
                throw this.e;
            }

            // When the join analyzer's k() is true, AF returned before the base visit ran, so an
            // empty string is returned in place of the generated text.
            bool isHandled = (this.f != null && this.f.k() == true);
            string query = isHandled ? "" : return_string;

            return query;
        }

        /// <summary>
        /// Initializes the join support class and visits the select statement
        /// </summary>
        public override void AF(hOC select)
        {
            // A fresh analyzer is built for each statement from the same column map and metadata;
            // Q is passed to it through k before the analysis runs.
            this.f = new pap(this.dfn, this.Y, select);
            this.f.k(this.Q);

            // UNION statements skip the join analysis; both of their sides are checked for
            // DOCUMENT(*) further down instead.
            bool isUnion = (select is hOf);
            if (!isUnion)
            {
                try
                {
                    this.f.e();
                }
                catch (Exception exception)
                {
                    // Only the first exception is kept, matching c and vF.
                    bool isNull = (this.e == null);

                    if (isNull)
                    {
                        this.e = exception;
                    }
                }
                finally
                {
                    // The finally block runs even when the analysis threw, so when W() is true the
                    // analyzer's own message and its pending objects are still reported.
                    bool isUsed = this.f.W();
                    if (isUsed)
                    {
                        string errorMessage = this.f.O();
                        hab<object> cacheObjects = this.f.t();

                        bool isErrorMessage = errorMessage != null;
                        if (isErrorMessage)
                        {
                            // An analyzer message replaces any exception caught above, so it is
                            // the error vF throws.
                            this.e = new fD("Couchbase", "Failure during family join analysis: " + errorMessage);
                        }

                        // Each object the analyzer returned goes through c: with enhanced SQL it
                        // is queued in dfq; without it, an error is recorded from the analyzer
                        // message unless e already holds one.
                        bool hasCache = (cacheObjects != null && cacheObjects.QX() > 0);
                        if (hasCache)
                        {
                            using (RJh<object> cacheEnumerator = cacheObjects.b())
                            {
                                while (cacheEnumerator.MoveNext())
                                {
                                    this.c(errorMessage, cacheEnumerator.Current);
                                }
                            }
                        }
                    }
                }
            }

            // Every select column on both sides of the UNION is checked, and each DOCUMENT(*) is
            // routed to c, so enhanced SQL collects all of them while plain mode records only the
            // first.
            bool isUnionCondition = (select is hOf);
            if (isUnionCondition)
            {
                hOf union = (hOf) select;
                using (hDb<hDy> firstColumns = union.P().Qm().L())
                {
                    while (firstColumns.MoveNext())
                    {
                        hDy column = firstColumns.Current;
                        bool isDocument = this.XQ(column);
                        if (isDocument)
                        {
                            this.c("Cannot execute UNION query containing DOCUMENT(*) without Support Enhanced SQL", column);
                        }
                    }
                }
                using (hDb<hDy> secondColumns = union.V().Qm().L())
                {
                    while (secondColumns.MoveNext())
                    {
                        hDy column = secondColumns.Current;
                        bool isDocument = this.XQ(column);
                        if (isDocument)
                        {
                            this.c("Cannot execute UNION query containing DOCUMENT(*) without Support Enhanced SQL", column);
                        }
                    }
                }
            }

            // When the analyzer handled the whole statement, nothing else is visited and vF later
            // returns an empty string.
            bool wasHandled = this.f.k();
            if (wasHandled)
            {
                return;
            }

            // hasMultipleTables becomes true when an hOp statement's c() list has more than one
            // entry, or when vT() of any statement is non-empty. For example, a FROM list with two
            // tables gives 2 > 1, so true. AY relies on it to strip table prefixes from GROUP BY
            // names.
            bool hasFromClause = select is hOp;
            if (hasFromClause)
            {
                this.hasMultipleTables = ((hOp) select).c().e() > 1;
            }
            this.hasMultipleTables = this.hasMultipleTables || select.vT().e() > 0;

            // The base visit runs first, and XJ then writes the FROM content from the analyzer's
            // tables. This is why Qo and QI emit '(ERROR)' in this mode instead of table text.
            base.AF(select);
            bool usesJoinSupport = this.f.W();
            if (usesJoinSupport)
            {
                this.XJ();
            }
        }

        /// <summary>
        /// Builds the UNNEST syntax of a child table
        /// </summary>
        /// <param name="alias">
        /// the alias of the unnested array
        /// </param>
        /// <param name="path">
        /// the path of the array below its parent
        /// </param>
        /// <param name="parentAlias">
        /// the alias of the parent
        /// </param>
        protected internal string M(string alias, string path, string parentAlias)
        {
            // The path is appended as given, without ppK.W, so the caller must pass it already
            // formatted. XJ does this. For example, alias unnest$0, path orders and parent c give
            // ' UNNEST W(c).orders AS W(unnest$0)', where W is ppK.W.
            StringBuilder join_query = new StringBuilder();
            join_query.Append(" UNNEST ");
            join_query.Append(ppK.W(parentAlias));
            join_query.Append(".");
            join_query.Append(path);
            join_query.Append(" AS ");
            join_query.Append(ppK.W(alias));
            string join_string = join_query.ToString();

            return join_string;
        }

        /// <summary>
        /// Writes the FROM clause with the primary bucket and the unnested child tables
        /// </summary>
        protected internal virtual void XJ()
        {
            // e(0) is the same call used below to empty currentPath before each table, so D, and C
            // when present, restart empty before the FROM text is written.
            D.e(0);

            bool hasSecondBuilder = this.C != null;
            if (hasSecondBuilder)
            {
                this.C.e(0);
            }

            hOX primaryTable = null;
            hab<hOX> secondaryTables = new hab<hOX>();

            // If more than one table reports f() true, the last one seen becomes primary; if none
            // does, the bucket name comes from the analyzer's g().
            using (RJh<hOX> tableEnumerator = this.f.i().b())
            {
                while (tableEnumerator.MoveNext())
                {
                    hOX table = tableEnumerator.Current;
                    bool isPrimary = this.f.f(table);
                    if (isPrimary)
                    {
                        primaryTable = table;
                    }
                    else
                    {
                        secondaryTables.Add(table);
                    }
                }
            }

            // Every UNNEST that hangs directly below the root uses this alias as its parent, and
            // QB uses it for META() in join mode.
            string primaryAlias = this.f.P();
            string bucketName;
            if (primaryTable != null)
            {
                bucketName = primaryTable.M();
            }
            else
            {
                bucketName = this.f.g();
            }
            // TA turns the table name into the bucket name through the metadata; derived classes
            // may override it.
            D.DA(this.TA(bucketName));
            D.DA(" AS ");
            D.DA(ppK.W(primaryAlias));

            // The ppI comparer orders the child tables by metadata. The order decides which table
            // first creates an alias for an array path shared by several tables, and the order of
            // the UNNEST clauses.
            hOX[] sortedTables = secondaryTables.V();
            Vb.oS(sortedTables, new ppI(this.Y));

            // parentPaths maps each path to its enclosing array path, which is empty for arrays
            // directly under the primary document. aliases maps each path to its UNNEST alias.
            // valueArrays only records which table paths are arrays of plain values.
            RRC<string, string> parentPaths = new RRC<string, string>();
            RRC<string, string> aliases = new RRC<string, string>();
            RRC<string, string> valueArrays = new RRC<string, string>();

            // paths keeps insertion order, and a parent array is always added before anything
            // below it, so each UNNEST is written after the one it hangs from. Generated aliases
            // are numbered unnest$0, unnest$1, and so on.
            hab<string> paths = new hab<string>();
            int unnestCount = 0;
            RJI currentPath = new RJI();

            foreach (hOX childTable in sortedTables)
            {
                string tablePath = this.Y.DW(childTable.M());
                string structure = this.Y.Df(childTable.M());
                bool isValueArray = this.Y.Dc(childTable.M());
                string[] pathParts = Vb.oH(tablePath, this.o);
                int partIndex = 0;
                string parentPath = "";

                currentPath.e(0);
                // Index -1 stands for an opening '{' so the first part of the table path is
                // appended before the structure is read. Each later '{' appends the next part,
                // joined by o. Each '[' that is not the last character marks the path built so far
                // as an array needing its own UNNEST. Example with o '_', path a_b and structure
                // '[{[': -1 appends a, '[' registers a as unnest$0, '{' appends _b, and the final
                // '[' is skipped.
                for (int index = -1; index < structure.Length; index++)
                {
                    // the table itself is handled first, then every nested array in its structure
                    char currentCharacter = (index == -1) ? '{' : structure[index];

                    bool startsArray = (currentCharacter == '[' && index < (structure.Length - 1));
                    if (startsArray)
                    {
                        string arrayPath = currentPath.ToString();
                        // An intermediate array shared with an earlier table keeps the alias it
                        // got then; the parent chain still advances to it.
                        bool needsNewAlias = !aliases.ContainsKey(arrayPath);
                        if (needsNewAlias)
                        {
                            string newAlias = "unnest$" + unnestCount;
                            unnestCount++;

                            aliases.L(arrayPath, newAlias);
                            paths.Add(arrayPath);
                            parentPaths.L(arrayPath, parentPath);
                        }

                        parentPath = arrayPath;
                    }
                    else if (currentCharacter == '{')
                    {
                        if (currentPath.f() > 0)
                        {
                            currentPath.DA(this.o);
                        }
                        currentPath.DA(pathParts[partIndex]);
                        partIndex++;
                    }
                }

                // The table's own path is registered under the table's alias t(), the same name TG
                // writes before its column names, so its columns resolve against the unnested
                // element. In the example above, a_b gets the table alias with parent a.
                aliases.L(tablePath, childTable.t());
                paths.Add(tablePath);
                parentPaths.L(tablePath, parentPath);

                // The empty string is a placeholder; only ContainsKey is used to tell m that the
                // table is a value array.
                if (isValueArray)
                {
                    valueArrays.L(tablePath, "");
                }
            }

            using (RJh<string> pathEnumerator = paths.b())
            {
                while (pathEnumerator.MoveNext())
                {
                    string path = pathEnumerator.Current;
                    string parentPath = parentPaths.e(path);

                    string relativePath;
                    // Paths directly under the primary document are unnested from the primary
                    // alias with their full path. Deeper paths start after the parent path and one
                    // separator: for a_b under a, the offset is 1 + 1 = 2.
                    if (parentPath.Equals(""))
                    {
                        relativePath = path;
                    }
                    else
                    {
                        relativePath = RJX.t(path, parentPath.Length + this.o.Length);
                    }
                    // The structure is recomputed for the relative part only, so the formatting
                    // below matches just the segment being unnested.
                    string relativeStructure = ppK.e(relativePath, this.o, false);

                    string unnestAlias = aliases.e(path);

                    string parentAlias;
                    if (parentPath.Equals(""))
                    {
                        parentAlias = primaryAlias;
                    }
                    else
                    {
                        parentAlias = aliases.e(parentPath);
                    }

                    // The three-argument ppK.W formats the relative path using the separator and
                    // its structure; M and m receive the result as it is.
                    string unnestPath = ppK.W(relativePath, this.o, relativeStructure);

                    // The derived m also gets whether the parent path is empty by Vb.hA, meaning
                    // directly under the primary document, and whether the table is a value array;
                    // M only needs the alias, path and parent.
                    if (this.Q)
                    {
                        D.DA(this.m(unnestAlias, unnestPath, parentAlias, Vb.hA(parentPath), valueArrays.ContainsKey(path)));
                    }
                    else
                    {
                        D.DA(this.M(unnestAlias, unnestPath, parentAlias));
                    }
                }
            }
        }

        /// <summary>
        /// Visits the select clause and adds an implicit GROUP BY when only aggregates and constants are selected.
        /// </summary>
        protected internal override string vR()
        {
            // The select list is checked only when v.f() is positive and E.f() is zero; f() is the
            // same length call XJ uses on its path builder.
            bool skipsImplicitGroupBy = v.f() <= 0 || E.f() != 0;
            if (!skipsImplicitGroupBy)
            {
                hOC select = (hOC) bzf;
                using (hDb<hDy> columns = select.Qm().L())
                {
                    while (columns.MoveNext())
                    {
                        hDy column = columns.Current;

                        // Any select column that is not a function rejects the implicit grouping
                        // at once; the node reported is the whole select list.
                        bool isFunction = column is hXs;
                        if (!isFunction)
                        {
                            this.c("Implicit GROUP BY can only be used with aggregation columns", select.vX());
                            return "";
                        }

                        // ppn.L(column, true) accepts aggregates. A non-aggregate function passes
                        // only when XH finds no table column in it, so a function of constants
                        // passes while the same function applied to a column fails.
                        bool isAgg = ppn.L(column, true);
                        if (isAgg)
                        {
                            continue;
                        }

                        try
                        {
                            bool isConstant = this.XH(column);
                            if (isConstant)
                            {
                                continue;
                            }
                        }
                        catch (Exception exception)
                        {
                            // An exception from XH replaces any stored error and ends the visit
                            // with empty output.
                            this.e = exception;

                            return "";
                        }

                        this.c("Implicit GROUP BY can only be used with aggregation columns", select.vX());
                        return "";
                    }
                }

                // Every select column passed, so the constant 1 is written to E as the grouping
                // expression, putting all rows into a single group for the aggregates.
                E.DA("1");
            }

            return base.vR();
        }

        /// <summary>
        /// checks that a join is supported without enhanced SQL
        /// </summary>
        /// <param name="join">
        /// the join to check
        /// </param>
        private void ValidateJoin(hMC join)
        {
            // When XU() is true, CROSS JOIN, CROSS APPLY and OUTER APPLY are accepted without
            // further checks. Any other join must be LEFT or INNER and must have a condition
            // unless XU() allows it; one join can trigger both reports, and c keeps only the first
            // when enhanced SQL is off.
            hVE type = join.L();
            bool isCrossType = type == hVE.CROSS_JOIN || type == hVE.CROSS_APPLY || type == hVE.OUTER_APPLY;
            bool isSupportedCrossJoin = this.XU() && isCrossType;
            if (isSupportedCrossJoin)
            {
                return;
            }

            bool isInnerLeft = type == hVE.LEFT || type == hVE.INNER;
            if (!isInnerLeft)
            {
                this.c("Only LEFT and INNER joins are supported when querying without Support Enhanced SQL", join);
            }

            hXp condition = join.e();
            bool isValid = condition != null || this.XU();
            if (!isValid)
            {
                this.c("Joins must have conditions when querying without Support Enhanced SQL", join);
            }
        }

        /// <summary>
        /// Visits a table and writes its full name
        /// </summary>
        public override string Qo(hOX node)
        {
            // In join-analyzer mode XJ writes the FROM content, so the table name is replaced by a
            // marker.
            bool usesJoinSupport = (this.f != null && this.f.W() == true);
            if (usesJoinSupport)
            {
                return "(ERROR)";
            }

            // The name is the bucket, then '.scope' and '.name' only when Vb.hA says those parts
            // are present; each part goes through ppK.W. For example, bucket b, no scope and name
            // c give W(b).W(c).
            string table_bucket = this.Xo(node);
            string table_scope = this.XI(node);
            string table_name = this.XG(node);

            string unique_name = ppK.W(table_bucket);
            bool hasNoScope = Vb.hA(table_scope);
            if (!hasNoScope)
            {
                unique_name = unique_name + "." + ppK.W(table_scope);
            }

            bool hasNoName = Vb.hA(table_name);
            if (!hasNoName)
            {
                unique_name = unique_name + "." + ppK.W(table_name);
            }

            string return_string = unique_name;
            return return_string;
        }

        /// <summary>
        /// Visits a table and adds its alias when it differs from the name
        /// </summary>
        protected internal override string AR(hOX node)
        {
            RJI return_value = new RJI();

            // Tables with q(), h() or i() set are written by the base visitor and get ' AS alias'
            // whenever cM() is false.
            bool isDerived = node.q() != null || node.h() != null || node.i() != null;
            if (isDerived)
            {
                return_value.DA(base.AR(node));
                bool hasNoAlias = node.cM();
                if (!hasNoAlias)
                {
                    return_value.DA(" AS ").DA(ppK.W(node.M()));
                }
            }
            else
            {
                // Other tables get ' AS alias' only when cM() is false and the alias differs from
                // the table name, or from the bucket name when the metadata has no table name. The
                // comparison is case-sensitive: alias orders on table orders writes nothing, and
                // alias o writes ' AS W(o)'.
                return_value.DA(base.AR(node));
                bool hasNoAlias = node.cM();
                if (!hasNoAlias)
                {
                    string bucketName = this.Xo(node);
                    string tableName = this.XG(node);
                    string alias = node.M();

                    bool hasNoName = Vb.hA(tableName);
                    if (!hasNoName)
                    {
                        if (!tableName.Equals(alias))
                        {
                            return_value.DA(" AS ").DA(ppK.W(alias));
                        }
                    }
                    else
                    {
                        if (!bucketName.Equals(alias))
                        {
                            return_value.DA(" AS ").DA(ppK.W(alias));
                        }
                    }
                }
            }

            string string_value = return_value.ToString();
            return string_value;
        }

        /// <summary>
        /// Writes a table together with all of its joins.
        /// </summary>
        public override string QI(hOX node)
        {
            bool usesJoinSupport = (this.f != null && this.f.W() == true);
            if (usesJoinSupport)
            {
                return "(ERROR)";
            }

            // A null table yields an empty string. Otherwise the output is the table, its optional
            // table expression j(), and then the join chain: each join's target table h() supplies
            // the next join through d(), until that is null.
            RJI queryModel = new RJI();

            bool hasTable = node != null;
            if (hasTable)
            {
                queryModel.DA(this.AR(node));

                hXI tableExpression = node.j();
                bool hasExpression = tableExpression != null;
                if (hasExpression)
                {
                    queryModel.DA(this.xT(tableExpression));
                }

                hMC currentJoin = node.d();
                while (currentJoin != null)
                {
                    // Each join is validated before it is written, so problems are recorded while
                    // the text is still produced in full.
                    this.ValidateJoin(currentJoin);
                    queryModel.DA(this.TI(currentJoin));
                    currentJoin = currentJoin.h().d();
                }
            }

            string return_string = queryModel.ToString();
            return return_string;
        }

        /// <summary>
        /// Writes a join with its operator, target table and ON clause
        /// </summary>
        /// <param name="node">
        /// The current join that is being appended
        /// </param>
        public virtual string TI(hMC node)
        {
            RJI return_value = new RJI();

            hOX currentTable = node.h();
            string type = "";
            hVE typeEnum = node.L();

            bool isOnClauseNeeded = true;
            // CROSS JOIN and both APPLY forms are written as a comma with no ON clause; every
            // other join uses the operator text n().
            bool isInnerLeftJoin = (typeEnum != hVE.CROSS_JOIN && typeEnum != hVE.OUTER_APPLY && typeEnum != hVE.CROSS_APPLY);
            if (!isInnerLeftJoin)
            {
                isOnClauseNeeded = false;
                type = ",";
            }
            else
            {
                type = node.n();
            }

            return_value.DA(" ").DA(type).DA(" ");
            return_value.DA(this.AR(currentTable));

            if (isOnClauseNeeded)
            {
                bool hasCriteria = node.e() != null;
                if (hasCriteria)
                {
                    return_value.DA(" ON ").DA(this.QG(node.e()));
                }
                else
                {
                    // A missing condition gets ' ON 1=1' only when XU() allows it; otherwise no ON
                    // is written, and QI has already reported the join through ValidateJoin.
                    bool allowsMissingCondition = this.XU();
                    if (allowsMissingCondition)
                    {
                        return_value.DA(" ON 1=1");
                    }
                }
            }

            string return_string = return_value.ToString();
            return return_string;
        }

        /// <summary>
        /// processes GROUP BY columns by removing duplicates, collecting them and checking the select list against them
        /// </summary>
        /// <param name="conditions">
        /// unvisited GROUP BY columns
        /// </param>
        /// <returns>
        /// visited version of the GROUP BY list
        /// </returns>
        public override string AY(hDQ<hDy> conditions)
        {
            // First pass over the GROUP BY list. Unnamed entries are kept as they are. DOCUMENT(*)
            // is recorded in q and documentColumnName but left out of the output. Other names are
            // compared lower-cased, so Name and name count once, and only the first occurrence is
            // kept.
            hDQ<hDy> clean_columns = new hDQ<hDy>();
            RRC<string, string> unique_columns = new RRC<string, string>();

            for (int count = 0; count < conditions.e(); count++)
            {
                hDy specificCondition = conditions.u(count);
                string unique_name = specificCondition.L();
                if (unique_name != null)
                {
                    unique_name = unique_name.ToLower();
                }

                // The source table is resolved before any checks, so its t() name is available
                // both for prefix stripping and for the pfQ entries.
                hOX sourceTable = this.XU(specificCondition.vG());
                string sourceTableName = (sourceTable == null ? null : sourceTable.t());

                bool isNullColumnName = (unique_name == null);
                if (isNullColumnName)
                {
                    clean_columns.Add(specificCondition);
                    continue;
                }

                bool isDocument = this.XQ(specificCondition);
                if (isDocument)
                {
                    this.documentColumnName = specificCondition.L();
                    this.q.Add(new pfQ(false, null, specificCondition.L(), StringType));

                    continue;
                }

                bool hasColumnAlreadyBeenReferenced = unique_columns.ContainsKey(unique_name);
                if (hasColumnAlreadyBeenReferenced)
                {
                    continue;
                }
                unique_columns.L(unique_name, unique_name);

                string processed_value;
                // With several tables, a name that starts with the source table name and a dot
                // loses that prefix: orders.total with source orders drops 6 + 1 characters,
                // leaving total.
                bool hasTablePrefix = this.hasMultipleTables && specificCondition.L() != null && specificCondition.L().StartsWith(sourceTableName + ".");
                if (hasTablePrefix)
                {
                    processed_value = specificCondition.L().Substring(sourceTableName.Length + 1);
                }
                else
                {
                    processed_value = specificCondition.L();
                }

                // XJ returns hasMultipleTables, so in a single-table query every entry is recorded
                // with false and its source table. With several tables, plain columns are recorded
                // with true and the stripped name, and other expressions with false, no table and
                // their full name.
                bool isSingleTable = !this.XJ(specificCondition);
                if (isSingleTable)
                {
                    this.q.Add(new pfQ(false, sourceTableName, processed_value, this.TZ(specificCondition)));
                }
                else
                {
                    bool isColumn = specificCondition is hXQ;
                    if (!isColumn)
                    {
                        this.q.Add(new pfQ(false, null, specificCondition.L(), this.TZ(specificCondition)));
                    }
                    else
                    {
                        this.q.Add(new pfQ(true, sourceTableName, processed_value, this.TZ(specificCondition)));
                    }
                }

                clean_columns.Add(specificCondition);
            }

            // Second pass: checks the GROUP BY entries against the select list, or fills an empty
            // select list.
            bool isSelect = bzf is hOC;
            if (isSelect)
            {
                hOC select = (hOC) bzf;
                hDQ<hDL> select_columns = select.vX();
                RRC<string, string> select_columns_unique = new RRC<string, string>();

                bool hasSelectList = select_columns != null && select_columns.e() > 0;
                if (hasSelectList)
                {
                    for (int count = 0; count < select_columns.e(); count++)
                    {
                        hDL selectColumn = select_columns.u(count);

                        // Plain select columns are resolved through the select list and lose their
                        // alias, so the names compared below are the underlying expressions.
                        hDL resolvedColumn = selectColumn;
                        if (selectColumn is hXQ)
                        {
                            resolvedColumn = this.Xw((hXQ) selectColumn);
                        }

                        // dfp = 1 stops QB and TZ from resolving names back through the select
                        // list, so the rendered text is the expression itself, not whatever select
                        // column shares its name.
                        this.dfp = 1;
                        string selectName = this.xb(resolvedColumn);
                        this.dfp = 0;
                        select_columns_unique.L(selectName, selectName);
                    }

                    for (int count = 0; count < clean_columns.e(); count++)
                    {
                        hDy groupColumn = this.Xl(clean_columns.u(count));

                        this.dfp = 1;
                        string groupName = this.xb(groupColumn);
                        this.dfp = 0;
                        // A GROUP BY entry passes when its rendered text matches a select column,
                        // or when a() finds every column inside it aggregated or among the select
                        // names. The first entry that fails is reported and ends the visit with
                        // empty output.
                        bool isInvalidColumn = !(select_columns_unique.ContainsKey(groupName) || this.a(groupColumn, select_columns_unique));
                        if (isInvalidColumn)
                        {
                            this.c("SELECT contains non-grouped, non-aggregated column [" + groupColumn.c() + "]", groupColumn);

                            return "";
                        }
                    }
                }
                else
                {
                    // With a non-null but empty select list, and a GROUP BY list that mixes
                    // aggregate and non-aggregate entries, each entry that a() does not accept is
                    // appended to the statement's select list. The statement is changed in place,
                    // and the names map grows as entries are added.
                    bool hasSelectColumns = select.vX() != null;
                    if (hasSelectColumns)
                    {
                        bool hasAggregates = false;
                        bool hasNonAggregates = false;
                        using (hDb<hDy> groupEnumerator = clean_columns.L())
                        {
                            while (groupEnumerator.MoveNext())
                            {
                                hDy groupByCandidate = groupEnumerator.Current;
                                bool isAggregate = ppn.L(groupByCandidate, true);
                                if (isAggregate)
                                {
                                    hasAggregates = true;
                                }
                                else
                                {
                                    hasNonAggregates = true;
                                }
                            }
                        }

                        bool hasMixedAggregation = hasAggregates && hasNonAggregates;
                        if (hasMixedAggregation)
                        {
                            for (int count = 0; count < clean_columns.e(); count++)
                            {
                                hDy groupColumn = this.Xl(clean_columns.u(count));

                                bool hasSelectColumn = this.a(groupColumn, select_columns_unique);
                                if (!hasSelectColumn)
                                {
                                    select.vX().Add(groupColumn);
                                    this.dfp = 1;
                                    string groupName = this.xb(groupColumn);
                                    this.dfp = 0;
                                    select_columns_unique.L(groupName, groupName);
                                }
                            }
                        }
                    }
                }
            }

            // When nothing is left, for example when the list held only DOCUMENT(*), an hOE entry
            // is visited instead; QB writes it as '*' and Am gives it no alias.
            bool noColumnsFound = clean_columns.e() == 0;
            if (noColumnsFound)
            {
                clean_columns.Add(new hOE());
            }

            // d = true makes Am append aliases to GROUP BY entries, and dfp = 1 keeps select-list
            // resolution off while the base writes them; both are reset afterwards.
            this.d = true;
            this.dfp = 1;
            string return_string = base.AY(clean_columns);
            this.dfp = 0;
            this.d = false;
            return return_string;
        }

        /// <summary>
        /// Visits the list of columns and removes duplicates
        /// </summary>
        /// <param name="toClean">
        /// the list of columns to visit
        /// </param>
        /// <returns>
        /// the visited list of columns
        /// </returns>
        public override string AK(hDQ<hDL> toClean)
        {
            // A null or empty list produces no text at all.
            bool isInvalid = toClean == null || toClean.e() == 0;
            if (isInvalid)
            {
                return "";
            }

            hDQ<hDL> clean_columns = new hDQ<hDL>();
            RRC<string, string> unique_columns = new RRC<string, string>();

            using (hDb<hDL> columnEnumerator = toClean.L())
            {
                while (columnEnumerator.MoveNext())
                {
                    hDL current_column = columnEnumerator.Current;
                    // Plain columns are resolved through the select list and lose their alias, and
                    // other select columns just lose their alias. The dedup key is their text
                    // rendered with resolution off, so two entries that render the same keep only
                    // the first.
                    hDL splitType = current_column;
                    bool isColumn = current_column is hXQ;
                    if (isColumn)
                    {
                        splitType = this.Xw((hXQ) current_column);
                    }
                    else
                    {
                        bool isSelectColumn = current_column is hDy;
                        if (isSelectColumn)
                        {
                            splitType = this.Xl((hDy) current_column);
                        }
                    }

                    this.dfp = 1;
                    string unique_name = this.xb(splitType);
                    this.dfp = 0;

                    bool hasColumnAlreadyBeenReferenced = unique_columns.ContainsKey(unique_name);
                    if (!hasColumnAlreadyBeenReferenced)
                    {
                        unique_columns.L(unique_name, unique_name);
                        clean_columns.Add(splitType);
                    }
                }
            }

            // Resolution stays off while the base writes the cleaned list, so each entry renders
            // as its own expression.
            this.dfp = 1;
            string return_string = base.AK(clean_columns);
            this.dfp = 0;
            return return_string;
        }

        /// <summary>
        /// Visits a column and, inside the GROUP BY list, adds its alias
        /// </summary>
        /// <param name="node">
        /// the target column
        /// </param>
        public override string Am(hDy node)
        {
            // d is cleared while the base renders the inner expression, so columns nested inside a
            // GROUP BY expression get no alias; it is restored for this node.
            bool visiting_group_by = this.d;
            this.d = false;

            RJI return_value = new RJI();
            return_value.DA(base.Am(node));

            this.d = visiting_group_by;

            // An alias is skipped when vl() is true, and for functions unless hOJ.f accepts the
            // function name and vl() is false.
            bool skipsAlias = node.vl() || node is hXs;
            bool isAliasedFunction = !node.vl() && node is hXs && hOJ.f(node.c());
            if (isAliasedFunction)
            {
                skipsAlias = false;
            }

            // An alias is written only inside GROUP BY, never for hOE, and only when L() is
            // non-null.
            bool writesAlias = !(skipsAlias || !this.d || node is hOE);
            if (writesAlias)
            {
                string alias = node.L();
                bool hasAlias = alias != null;
                if (hasAlias)
                {
                    return_value.DA(" AS ");
                    return_value.DA(ppK.W(alias));
                }
            }

            string string_value = return_value.ToString();
            return string_value;
        }

        /// <summary>
        /// The identifier used before the column names of a table
        /// </summary>
        protected internal virtual string TG(hOX node)
        {
            // Derived classes can override this prefix; QB writes it before every property path,
            // and it matches the alias XJ gives a child table.
            string result = ppK.W(node.t());
            return result;
        }

        /// <summary>
        /// The identifier used for the value column of an array of values
        /// </summary>
        protected internal virtual string TS(hOX node)
        {
            // Derived classes can override this; QB uses it as the whole expression for the
            // 'value' column of a value-array table.
            string return_value = ppK.W(node.t());
            return return_value;
        }

        /// <summary>
        /// Translates a column to its N1QL path, including the META() id and expiration columns
        /// </summary>
        /// <param name="data">
        /// the column to translate
        /// </param>
        public override string QB(hXQ data)
        {
            // hOE is written as '*' with no table prefix.
            bool isDocument = data is hOE;
            if (isDocument)
            {
                return "*";
            }

            // When dfp is 0, an unqualified column that names another select column is rendered as
            // that column. A plain column continues below with its alias removed. Anything else is
            // rendered by base.qz with dfp raised, so references inside it are not resolved again.
            bool resolvesAliases = this.dfp == 0;
            if (resolvesAliases)
            {
                hDy selectColumn = this.FindSelectColumn(data);

                bool hasSelectColumn = selectColumn != null;
                if (hasSelectColumn)
                {
                    bool isColumn = selectColumn is hXQ;
                    if (isColumn)
                    {
                        data = (hXQ) this.Xl(selectColumn);
                    }
                    else
                    {
                        this.dfp++;
                        string unique_name = base.qz(selectColumn);
                        this.dfp--;
                        return unique_name;
                    }
                }
            }

            hOX table = this.XU(data.vG());
            nM tableColumns = this.XA(table);
            hJa columnInfo;
            // The metadata lookup u() throws fD for an unknown column. In an hXb statement, P
            // builds string metadata for it. Otherwise x builds metadata with UnknownType when
            // allowUndefinedColumns is set, and the fD is rethrown when it is not. A table without
            // a column map gives null metadata, and the column name is then used as written.
            try
            {
                columnInfo = tableColumns != null ? tableColumns.u(data.c()) : null;
            }
            catch (fD)
            {
                bool isMaterialized = bzf is hXb;
                if (isMaterialized)
                {
                    columnInfo = P(table, data.c(), this.U);
                }
                else
                {
                    if (this.allowUndefinedColumns)
                    {
                        columnInfo = this.x(table, data);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Without metadata all flags are false and there is no property path, so the final
            // branch writes the prefix and the column name.
            bool isDataId = columnInfo != null && ppK.y(columnInfo);
            bool isStoredProperty = columnInfo != null && Vb.UM(columnInfo.QH(ppK.dfz), false);
            bool isDataExpirationDate = columnInfo != null && ppK.V(columnInfo);
            string propertyPath = (columnInfo == null ? null : ppK.z(columnInfo));
            string propertyStructure = columnInfo != null ? Vb.Ue(columnInfo.QH(ppK.dfw), "") : "";

            bool hasValueColumn;
            // Tables flagged by r(), a() or cE() never expose the 'value' column; for others, Dc
            // in the metadata says whether the table is an array of plain values.
            bool isSpecialTable = table.r() || table.a() || table.cE();
            if (isSpecialTable)
            {
                hasValueColumn = false;
            }
            else
            {
                hasValueColumn = this.Y.Dc(table.M());
            }

            bool usesJoinSupport = this.f != null && this.f.W() == true;

            // Precedence: a stored property writes prefix.name; then the META() id; then the
            // META() expiration; then the 'value' column of a value array; then the metadata
            // property path; and last the plain column name. In join mode, META() uses the
            // analyzer's primary alias instead of the table alias.
            string return_string;
            if (isStoredProperty)
            {
                return_string = this.TG(table) + "." + ppK.W(data.c());
            }
            else if (isDataId)
            {
                if (usesJoinSupport)
                {
                    return_string = "META(" + ppK.W(this.f.P()) + ").id";
                }
                else
                {
                    return_string = "META(" + ppK.W(table.t()) + ").id";
                }
            }
            else if (isDataExpirationDate)
            {
                if (usesJoinSupport)
                {
                    return_string = "META(" + ppK.W(this.f.P()) + ").expiration";
                }
                else
                {
                    return_string = "META(" + ppK.W(table.t()) + ").expiration";
                }
            }
            else
            {
                // The 'value' shortcut applies only when Q is false; with Q set, a column named
                // value is treated like any other property.
                bool isValueColumn = !this.Q && hasValueColumn && Vb.UN(data.c(), "value");
                if (isValueColumn)
                {
                    return_string = this.TS(table);
                }
                else if (propertyPath != null)
                {
                    // The property path is formatted with the nested-property separator U and the
                    // stored structure, so a path such as address.city renders as nested segments
                    // after the prefix.
                    return_string = this.TG(table) + "." + ppK.W(propertyPath, this.U, propertyStructure);
                }
                else
                {
                    return_string = this.TG(table) + "." + ppK.W(data.c());
                }
            }

            return return_string;
        }

        /// <summary>
        /// Visits a constant column and writes booleans and dates the way N1QL expects them
        /// </summary>
        /// <param name="node">
        /// the column to visit
        /// </param>
        public override string AZ(hXM node)
        {
            // When hIt.u accepts the inner expression vv(), the base handles it unchanged.
            bool isLiteral = hIt.u(node.vv());
            if (isLiteral)
            {
                return base.AZ(node);
            }

            hOQ constantValue = node.vI();
            bool isBoolean = constantValue.L() == hOb.Boolean;
            if (isBoolean)
            {
                // Booleans are written as their text lower-cased, without quotes.
                return constantValue.f("").ToLower();
            }

            bool isDateTimeType = constantValue.L() == hOb.DateTime || constantValue.L() == hOb.Date;
            if (isDateTimeType)
            {
                // Date and datetime values are written through Vb.oq, and an empty value becomes
                // an empty quoted string; QJ handles constants the same way.
                string stringValue = constantValue.f("");
                bool isEmpty = Vb.hA(stringValue);
                if (isEmpty)
                {
                    return "\"\"";
                }
                else
                {
                    return Vb.oq(stringValue, true);
                }
            }

            return base.AZ(node);
        }

        /// <summary>
        /// Finds the select-list column that a column without a table refers to by name
        /// </summary>
        /// <param name="condition">
        /// the column to look up
        /// </param>
        /// <returns>
        /// the select-list column, or null if there is none or it is the same column
        /// </returns>
        private hDy FindSelectColumn(hXQ condition)
        {
            // A qualified column never resolves to a select column.
            bool hasTable = condition.vG() != null;
            if (hasTable)
            {
                return null;
            }

            // bzf is the statement being visited; u(null, name) looks up a select column by the
            // column's name.
            hDy usingSelectColumn = this.bzf.u(null, condition.c());
            bool isMatch = usingSelectColumn != null && usingSelectColumn.vG() != null && condition.vG() != null;
            // The match is dropped when it is the same column: same name, same vl() flag and same
            // L() text.
            bool isSameColumn = (usingSelectColumn is hXQ) && usingSelectColumn.c().Equals(condition.c()) && usingSelectColumn.vl() == condition.vl() && usingSelectColumn.L().Equals(condition.L()) && (!isMatch || usingSelectColumn.vG().t().Equals(condition.vG().t()));
            // A null or identical match gives null; any other match is returned, and callers then
            // render or type that select column instead.
            bool isOtherAlias = usingSelectColumn == null ? true : isSameColumn;
            bool isOtherScalarExpression = usingSelectColumn == null ? true : isOtherAlias;
            if (!isOtherScalarExpression)
            {
                return usingSelectColumn;
            }
            return null;
        }

        /// <summary>
        /// determines if a given type is a string type
        /// </summary>
        private bool IsStringType(int type)
        {
            // Used by QG to pick the string switch dfo, and by CastToType to pick string
            // conversions.
            bool isStringType = type == StringType || type == 1 || type == 9;
            return isStringType;
        }

        /// <summary>
        /// determines if a given type is an integer type
        /// </summary>
        private bool IsIntegerType(int type)
        {
            // Together with IsNumericType, this makes up the number family that QG governs through
            // k.
            bool isIntegerType = type == IntegerType || type == 12 || type == 10 || type == 2;
            return isIntegerType;
        }

        /// <summary>
        /// determines if a given type is a numeric type with decimals
        /// </summary>
        private bool IsNumericType(int type)
        {
            // A decimal target makes CastToType use TONUMBER without truncation; integer targets
            // add TRUNC.
            bool isNumericType = type == 7 || type == NumericType || type == 15;
            return isNumericType;
        }

        /// <summary>
        /// determines if a given type is a date, time or timestamp type
        /// </summary>
        private bool IsDateType(int type)
        {
            // Date-family operands in QG are compared as STR_TO_MILLIS values unless p is set.
            bool isDateTimeType = type == DateType || type == TimeType || type == TimestampType;
            return isDateTimeType;
        }

        /// <summary>
        /// determines the data type of an expression
        /// </summary>
        /// <param name="node">
        /// the expression to examine
        /// </param>
        /// <returns>
        /// the data type of the expression, or -99 if it is unknown
        /// </returns>
        public int TZ(hDL node)
        {
            // For a column, an alias naming another select column takes that column's type, with
            // dfp raised for the recursive call. Otherwise the type comes from the table metadata
            // z(); an unknown column or a missing column map ends at UnknownType.
            bool isColumn = node is hXQ;
            if (isColumn)
            {
                hXQ data = (hXQ) node;

                // select-list aliases do not correspond to real columns -- the original column drives the type
                bool resolvesAliases = this.dfp == 0;
                if (resolvesAliases)
                {
                    hDy selectColumn = this.FindSelectColumn(data);
                    bool hasSelectColumn = selectColumn != null;
                    if (hasSelectColumn)
                    {
                        this.dfp++;
                        int type_value = this.TZ(selectColumn);
                        this.dfp--;
                        return type_value;
                    }
                }

                hOX table = this.XU(data.vG());
                nM tableColumns = this.XA(table);
                if (tableColumns != null)
                {
                    try
                    {
                        return tableColumns.z(data.c());
                    }
                    catch (fD)
                    {
                        // unknown columns have no type
                    }
                }
            }
            else
            {
                bool isFunction = node is hXs;
                if (isFunction)
                {
                    hXs function = (hXs) node;
                    string functionName = function.c().ToUpper();
                    hDQ<hDL> functionArguments = function.e();

                    // CAST takes its type from the constant text of its second argument through
                    // zu.r. CASE takes the type of its third argument, at index 2, which needs at
                    // least three arguments.
                    bool isCast = functionName.Equals("CAST") && functionArguments.e() >= 2;
                    if (isCast)
                    {
                        string type = functionArguments.u(1).vI().f("string");
                        int castType = zu.r(type);
                        return castType;
                    }

                    bool isCase = functionName.Equals("CASE") && functionArguments.e() >= 3;
                    if (isCase)
                    {
                        hDL firstResult = functionArguments.u(2);
                        int caseType = this.TZ(firstResult);
                        return caseType;
                    }

                    // AVG and SUM give NumericType and COUNT and COUNT_DISTINCT give IntegerType,
                    // whatever their argument. Other functions use the return type registered in
                    // paf.W under the upper-cased name, and unregistered ones are unknown.
                    bool isAvgOrSum = functionName.Equals("AVG") || functionName.Equals("SUM");
                    if (isAvgOrSum)
                    {
                        return NumericType;
                    }

                    bool isCountOrCountDistinct = functionName.Equals("COUNT") || functionName.Equals("COUNT_DISTINCT");
                    if (isCountOrCountDistinct)
                    {
                        return IntegerType;
                    }

                    bool exists = paf.W.ContainsKey(functionName);
                    if (exists)
                    {
                        int returnType = paf.W.e(functionName).P;
                        return returnType;
                    }
                }
                else
                {
                    bool isConstant = (node is hOw);
                    if (isConstant)
                    {
                        hOw constant_block = (hOw) node;

                        // A constant without a value (vo() false) is unknown; one with a value
                        // reports its value's type c().
                        bool hasValue = constant_block.vo();
                        if (hasValue)
                        {
                            hOQ columnConstant = constant_block.vI();
                            int constantType = columnConstant.c();
                            return constantType;
                        }
                    }
                    else
                    {
                        bool isConstantColumn = (node is hXM);
                        if (isConstantColumn)
                        {
                            hXM constantColumn = (hXM) node;
                            // A constant column takes the type of its inner expression vv().
                            int constantColumnType = this.TZ(constantColumn.vv());
                            return constantColumnType;
                        }
                    }
                }
            }

            int no_type = UnknownType;
            return no_type;
        }

        /// <summary>
        /// Converts an expression to the type of the value it is compared to
        /// </summary>
        /// <param name="node">
        /// the expression to convert
        /// </param>
        /// <param name="otherType">
        /// the type to convert to
        /// </param>
        /// <returns>
        /// the visited expression with the N1QL conversion functions
        /// </returns>
        private string CastToType(hDL node, int otherType)
        {
            hDL originalColumnExpression = node;
            // When either type is unknown, the expression is written unchanged.
            int nodeType = this.TZ(node);
            bool hasBothTypes = (nodeType != UnknownType && otherType != UnknownType);
            if (!hasBothTypes)
            {
                string return_string = this.xb(node);
                return return_string;
            }

            // For the checks below, a column naming a select expression is replaced by that
            // expression, while the text is still rendered from the original node.
            bool isColumn = node is hXQ;
            if (isColumn)
            {
                hDy selectColumn = this.FindSelectColumn((hXQ) node);
                bool hasSelectColumn = selectColumn != null;
                if (hasSelectColumn)
                {
                    node = selectColumn;
                }
            }

            // With equal types, functions and constants are written as they are, but plain columns
            // still go through the table below. A string column against a string type matches no
            // branch and is unchanged, while a decimal column against a decimal type becomes
            // TONUMBER(col).
            bool isSameType = nodeType == otherType;
            if (isSameType)
            {
                bool needsNoConversion = node is hXs;
                if (needsNoConversion)
                {
                    return this.xb(originalColumnExpression);
                }

                needsNoConversion = node is hOw || node is hXM;
                if (needsNoConversion)
                {
                    return this.xb(originalColumnExpression);
                }
            }

            // Numeric constants are left alone against any number type: a decimal column compared
            // with the integer constant 5 writes 5 unchanged.
            bool areBothNumbers = (this.IsIntegerType(nodeType) || this.IsNumericType(nodeType)) && (this.IsIntegerType(otherType) || this.IsNumericType(otherType));
            if (areBothNumbers)
            {
                bool isConstant = node is hOw || node is hXM;
                if (isConstant)
                {
                    return this.xb(originalColumnExpression);
                }
            }

            string expression = null;
            // A string value converts to an integer with TRUNC(TONUMBER(x),0), so '42.7' compares
            // as 42. A decimal target uses TONUMBER alone. A boolean target is true only for true,
            // t, yes or on in any case. A date or time target is parsed with STR_TO_MILLIS and
            // written back with a fixed format string.
            if (this.IsStringType(nodeType))
            {
                if (this.IsIntegerType(otherType))
                {
                    expression = "TRUNC(TONUMBER(" + this.xb(originalColumnExpression) + "),0)";
                }
                else if (this.IsNumericType(otherType))
                {
                    expression = "TONUMBER(" + this.xb(originalColumnExpression) + ")";
                }
                else if (otherType == BooleanType)
                {
                    expression = "ARRAY_CONTAINS(['true', 't', 'yes', 'on'], LOWER(" + this.xb(originalColumnExpression) + "))";
                }
                else if (otherType == DateType)
                {
                    expression = "MILLIS_TO_STR(STR_TO_MILLIS(" + this.xb(originalColumnExpression) + "),'1111-11-11')";
                }
                else if (otherType == TimeType)
                {
                    expression = "MILLIS_TO_STR(STR_TO_MILLIS(" + this.xb(originalColumnExpression) + "),'11:11:11')";
                }
            }
            else if (this.IsIntegerType(nodeType))
            {
                // An integer value is treated as milliseconds for date, time and timestamp
                // targets, written back through MILLIS_TO_STR; against any number type it is
                // wrapped in TONUMBER.
                if (this.IsStringType(otherType))
                {
                    expression = "TOSTRING(" + this.xb(originalColumnExpression) + ")";
                }
                else if (otherType == BooleanType)
                {
                    expression = "TOBOOLEAN(" + this.xb(originalColumnExpression) + ")";
                }
                else if (otherType == DateType)
                {
                    expression = "MILLIS_TO_STR(" + this.xb(originalColumnExpression) + ",'1111-11-11')";
                }
                else if (otherType == TimeType)
                {
                    expression = "MILLIS_TO_STR(" + this.xb(originalColumnExpression) + ",'11:11:11')";
                }
                else if (otherType == TimestampType)
                {
                    expression = "MILLIS_TO_STR(" + this.xb(originalColumnExpression) + ")";
                }
                else if (this.IsIntegerType(otherType) || this.IsNumericType(otherType))
                {
                    expression = "TONUMBER(" + this.xb(originalColumnExpression) + ")";
                }
            }
            else if (this.IsNumericType(nodeType))
            {
                if (this.IsStringType(otherType))
                {
                    expression = "TOSTRING(" + this.xb(originalColumnExpression) + ")";
                }
                else if (this.IsIntegerType(otherType))
                {
                    expression = "TRUNC(" + this.xb(originalColumnExpression) + ",0)";
                }
                else if (otherType == BooleanType)
                {
                    expression = "TOBOOLEAN(" + this.xb(originalColumnExpression) + ")";
                }
                else if (otherType == DateType)
                {
                    expression = "MILLIS_TO_STR(" + this.xb(originalColumnExpression) + ",'1111-11-11')";
                }
                else if (otherType == TimeType)
                {
                    expression = "MILLIS_TO_STR(" + this.xb(originalColumnExpression) + ",'11:11:11')";
                }
                else if (otherType == TimestampType)
                {
                    expression = "MILLIS_TO_STR(" + this.xb(originalColumnExpression) + ")";
                }
                else if (this.IsNumericType(otherType))
                {
                    expression = "TONUMBER(" + this.xb(originalColumnExpression) + ")";
                }
            }
            else if (nodeType == BooleanType)
            {
                if (this.IsStringType(otherType))
                {
                    expression = "TOSTRING(" + this.xb(originalColumnExpression) + ")";
                }
                else if (this.IsIntegerType(otherType) || this.IsNumericType(otherType))
                {
                    expression = "TONUMBER(" + this.xb(originalColumnExpression) + ")";
                }
            }
            else if (nodeType == DateType)
            {
                if (this.IsIntegerType(otherType) || this.IsNumericType(otherType))
                {
                    expression = "STR_TO_MILLIS(" + this.xb(originalColumnExpression) + ")";
                }
                else if (otherType == TimeType)
                {
                    expression = "MILLIS_TO_STR(STR_TO_MILLIS(" + this.xb(originalColumnExpression) + "),'11:11:11')";
                }
            }
            else if (nodeType == TimeType)
            {
                if (this.IsIntegerType(otherType) || this.IsNumericType(otherType))
                {
                    expression = "STR_TO_MILLIS(" + this.xb(originalColumnExpression) + ")";
                }
                else if (otherType == DateType)
                {
                    expression = "MILLIS_TO_STR(STR_TO_MILLIS(" + this.xb(originalColumnExpression) + "),'1111-11-11')";
                }
            }
            else if (nodeType == TimestampType)
            {
                if (this.IsIntegerType(otherType) || this.IsNumericType(otherType))
                {
                    expression = "STR_TO_MILLIS(" + this.xb(originalColumnExpression) + ")";
                }
                else if (otherType == DateType)
                {
                    expression = "MILLIS_TO_STR(STR_TO_MILLIS(" + this.xb(originalColumnExpression) + "),'1111-11-11')";
                }
                else if (otherType == TimeType)
                {
                    expression = "MILLIS_TO_STR(STR_TO_MILLIS(" + this.xb(originalColumnExpression) + "),'11:11:11')";
                }
            }

            // Pairs with no branch, such as a string value against a timestamp type, fall back to
            // the plain rendering.
            if (expression != null)
            {
                return expression;
            }

            string default_string = this.xb(originalColumnExpression);
            return default_string;
        }

        /// <summary>
        /// Visits a function: CAST conversions, DOCUMENT(*) checks and translated functions
        /// </summary>
        /// <param name="data">
        /// the function to visit
        /// </param>
        public override string QC(hXs data)
        {
            // CAST(x AS type) is written as x converted to the cast's type code by CastToType; no
            // CAST keyword is emitted.
            bool isCastCase = this.XC(data);
            if (isCastCase)
            {
                hDL dataValue = data.e().u(0);
                string dataType = data.e().u(1).vI().f("string");

                string return_string = this.CastToType(dataValue, zu.r(dataType));
                return return_string;
            }

            // DOCUMENT(*) reaching this point is reported through c and writes nothing. AY and AF
            // handle it separately in GROUP BY lists and UNION select lists.
            bool isDocument = this.XQ(data);
            if (isDocument)
            {
                this.c("DOCUMENT(*) columns can only be used in SELECT clauses when Support Enhanced SQL is false", data);
                return "";
            }

            // paf returns an empty string for functions it does not translate, and those go to the
            // base visitor.
            string handled_value = this.functionTranslator.c(data);
            bool isHandled = handled_value.Equals("") == false;
            if (isHandled)
            {
                return handled_value;
            }

            // The base rendering of CASE is wrapped in parentheses, so the whole expression stays
            // a single operand.
            bool isCaseFunction = Vb.UN(data.c(), "case");
            if (isCaseFunction)
            {
                string return_string = "(" + base.QC(data) + ")";
                return return_string;
            }
            else
            {
                string return_string = base.QC(data);
                return return_string;
            }
        }

        /// <summary>
        /// Writes a list of values as a N1QL array
        /// </summary>
        /// <param name="staging">
        /// The list of values to visit
        /// </param>
        public override string QU(hXn staging)
        {
            // Values are rendered with no spaces: 1, 2 and 3 become [1,2,3], and an empty list
            // gives [].
            hDL[] paramList = staging.vE();
            RJI return_string = new RJI();
            return_string.DA("[");

            for (int count = 0; count < paramList.Length; count++)
            {
                bool isFirstPast = count > 0;
                if (isFirstPast)
                {
                    return_string.DA(",");
                }

                return_string.DA(this.xb(paramList[count]));
            }

            return_string.DA("]");

            string return_value = return_string.ToString();
            return return_value;
        }

        /// <summary>
        /// Visits a constant value and writes dates the way N1QL expects them
        /// </summary>
        /// <param name="node">
        /// The constant value to visit
        /// </param>
        public override string QJ(hOw node)
        {
            hOQ constant = node.vI();

            // A constant without a value object goes to the base unchanged.
            bool isNull = (constant == null);
            if (isNull)
            {
                return base.QJ(node);
            }

            // Date and datetime constants are written through Vb.oq, and an empty value becomes an
            // empty quoted string, matching AZ.
            bool isDate = constant.L() == hOb.DateTime || constant.L() == hOb.Date;
            if (isDate)
            {
                string stringValue = constant.f("");
                bool isEmpty = Vb.hA(stringValue);
                if (isEmpty)
                {
                    return "\"\"";
                }
                else
                {
                    return Vb.oq(stringValue, true);
                }
            }

            return base.QJ(node);
        }

        /// <summary>
        /// Visits a comparison filter and converts the operands to the type of the left operand
        /// </summary>
        /// <param name="node">
        /// the filter to visit
        /// </param>
        public override string QG(hXp node)
        {
            // Only hXV comparisons are rewritten; other filters go to the base visitor.
            bool isComparison = node is hXV;
            if (!isComparison)
            {
                return base.QG(node);
            }

            hXV currentComparison = (hXV) node;

            RJI builderString = new RJI();

            // For IN and NOT IN, the right side is an hXn value list written as a N1QL array, and
            // the left operand's type decides how every element is converted.
            bool isInOperator = currentComparison.r() == hVu.IN || currentComparison.r() == hVu.NOT_IN;
            if (isInOperator)
            {
                string inOperatorString = currentComparison.r() == hVu.IN ? "IN" : "NOT IN";
                hDL firstColumnExpression = currentComparison.e();
                hDL[] remainingColumnExpressions = ((hXn) currentComparison.q()).vE();
                int firstColumnType = this.TZ(firstColumnExpression);

                // The switch for the left operand's type family decides whether operands are
                // converted. Types outside all four families, including UnknownType, always go
                // through CastToType, which writes unknown types unchanged.
                bool castOperands;
                bool isNumberType = this.IsIntegerType(firstColumnType) || this.IsNumericType(firstColumnType);
                if (isNumberType)
                {
                    castOperands = !this.k;
                }
                else if (firstColumnType == BooleanType)
                {
                    castOperands = !this.s;
                }
                else if (this.IsStringType(firstColumnType))
                {
                    castOperands = !this.dfo;
                }
                else if (this.IsDateType(firstColumnType))
                {
                    castOperands = !this.p;
                }
                else
                {
                    castOperands = true;
                }

                bool compareAsMillis = false;
                // Date-family comparisons are made in milliseconds. The left side is wrapped in
                // STR_TO_MILLIS directly, and each right value is first converted to the left's
                // type by CastToType and then wrapped, giving STR_TO_MILLIS(d) IN
                // [STR_TO_MILLIS(c1),STR_TO_MILLIS(c2)].
                bool isDateComparison = castOperands && this.IsDateType(firstColumnType);
                if (isDateComparison)
                {
                    compareAsMillis = true;
                    builderString.DA("STR_TO_MILLIS(").DA(this.xb(firstColumnExpression)).DA(")");
                }
                else if (castOperands)
                {
                    builderString.DA(this.CastToType(firstColumnExpression, firstColumnType));
                }
                else
                {
                    builderString.DA(this.xb(firstColumnExpression));
                }

                builderString.DA(" ").DA(inOperatorString).DA(" [");

                for (int count = 0; count < remainingColumnExpressions.Length; count++)
                {
                    bool isFirstPast = count > 0;
                    if (isFirstPast)
                    {
                        builderString.DA(",");
                    }

                    if (castOperands)
                    {
                        if (compareAsMillis)
                        {
                            builderString.DA("STR_TO_MILLIS(");
                        }
                        builderString.DA(this.CastToType(remainingColumnExpressions[count], firstColumnType));
                        if (compareAsMillis)
                        {
                            builderString.DA(")");
                        }
                    }
                    else
                    {
                        builderString.DA(this.xb(remainingColumnExpressions[count]));
                    }
                }

                builderString.DA("]");
            }
            else
            {
                // ALWAYS_FALSE becomes the literal false, with neither operand written.
                bool isAlwaysFalse = currentComparison.r() == hVu.ALWAYS_FALSE;
                if (isAlwaysFalse)
                {
                    return "false";
                }

                hDL leftArg = currentComparison.e();
                hDL rightArg = currentComparison.q();

                // comparing with NULL becomes IS VALUED / IS NOT VALUED
                string valuedTest = null;
                // Equality with a NULL constant on either side becomes ' IS NOT VALUED' on the
                // other operand, and inequality becomes ' IS VALUED'. For example, x = NULL writes
                // x IS NOT VALUED. No type conversion is applied in this case.
                bool isEqual = currentComparison.r() == hVu.EQUAL;
                if (isEqual)
                {
                    valuedTest = " IS NOT VALUED";
                }
                else
                {
                    bool isNotEqual = currentComparison.r() == hVu.NOT_EQUAL;
                    if (isNotEqual)
                    {
                        valuedTest = " IS VALUED";
                    }
                }

                hOQ leftValue = leftArg.vI();
                hOQ rightValue = rightArg.vI();

                bool hasValuedTest = valuedTest != null;
                if (hasValuedTest)
                {
                    // vo() is checked before the value's type, so an operand without a constant
                    // value is never treated as NULL.
                    bool isLeftNull = leftArg.vo() && leftValue.L() == hOb.Null;
                    if (isLeftNull)
                    {
                        builderString.DA(this.xb(rightArg)).DA(valuedTest);
                        return builderString.ToString();
                    }

                    bool isRightNull = rightArg.vo() && rightValue.L() == hOb.Null;
                    if (isRightNull)
                    {
                        builderString.DA(this.xb(leftArg)).DA(valuedTest);
                        return builderString.ToString();
                    }
                }

                // As with IN, only the left operand's type is considered; the right side is
                // converted toward it, never the other way.
                int firstColumnType = this.TZ(leftArg);

                bool castOperands;
                bool isNumberType = this.IsIntegerType(firstColumnType) || this.IsNumericType(firstColumnType);
                if (isNumberType)
                {
                    castOperands = !this.k;
                }
                else if (firstColumnType == BooleanType)
                {
                    castOperands = !this.s;
                }
                else if (this.IsStringType(firstColumnType))
                {
                    castOperands = !this.dfo;
                }
                else if (this.IsDateType(firstColumnType))
                {
                    castOperands = !this.p;
                }
                else
                {
                    castOperands = true;
                }

                // EQUAL and NOT_EQUAL are written as = and !=; every other operator uses its own
                // text from s().
                string equalityOperator;
                if (currentComparison.r() == hVu.EQUAL)
                {
                    equalityOperator = "=";
                }
                else
                {
                    bool isNotEqualOperator = currentComparison.r() == hVu.NOT_EQUAL;
                    if (isNotEqualOperator)
                    {
                        equalityOperator = "!=";
                    }
                    else
                    {
                        equalityOperator = currentComparison.s();
                    }
                }

                // The date handling matches the IN branch: both sides become STR_TO_MILLIS values,
                // and the right side is converted to the left's type first.
                bool compareAsMillis = false;
                bool isDateComparison = castOperands && this.IsDateType(firstColumnType);
                if (isDateComparison)
                {
                    compareAsMillis = true;
                    builderString.DA("STR_TO_MILLIS(").DA(this.xb(leftArg)).DA(")");
                }
                else if (castOperands)
                {
                    builderString.DA(this.CastToType(leftArg, firstColumnType));
                }
                else
                {
                    builderString.DA(this.xb(leftArg));
                }

                builderString.DA(" ").DA(equalityOperator).DA(" ");

                if (castOperands)
                {
                    if (compareAsMillis)
                    {
                        builderString.DA("STR_TO_MILLIS(");
                    }
                    builderString.DA(this.CastToType(rightArg, firstColumnType));
                    if (compareAsMillis)
                    {
                        builderString.DA(")");
                    }
                }
                else
                {
                    builderString.DA(this.xb(rightArg));
                }
            }

            string return_string = builderString.ToString();
            return return_string;
        }

        /// <summary>
        /// The bucket name used in the FROM clause
        /// </summary>
        protected internal virtual string TA(string tableName)
        {
            // Within this class, only XJ calls this, for the primary bucket; the name comes from
            // the metadata z() and is quoted through ppK.W.
            string bucketName = ppK.W(this.Y.z(tableName));
            return bucketName;
        }

        /// <summary>
        /// Whether the expression is a CAST function
        /// </summary>
        protected internal bool XC(hDL node)
        {
            // The name test is case-insensitive, and QC relies on it before reading the first two
            // arguments of the CAST.
            bool isCast = node is hXs && ((hXs) node).c().ToLower().Equals("cast");
            return isCast;
        }

        /// <summary>
        /// The category of a data type: 1 boolean, 2 date and time, 3 number, 4 string, 0 other
        /// </summary>
        protected internal int XB(int type)
        {
            // Category 0 also covers UnknownType (-99) and any code not listed.
            int category;
            switch (type)
            {
                case 3:
                    category = 1;
                    break;
                case 5:
                case 6:
                case 17:
                    category = 2;
                    break;
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    category = 3;
                    break;
                case 1:
                case 16:
                    category = 4;
                    break;
                default:
                    category = 0;
                    break;
            }
            return category;
        }

        /// <summary>
        /// Resolves a table reference within the current statement
        /// </summary>
        protected internal hOX XU(hOX table)
        {
            // Resolution runs against the current statement bzf; QB, TZ and AY call this before
            // reading a column's table.
            hOX resolvedTable = ppK.W(bzf, table);
            return resolvedTable;
        }

        /// <summary>
        /// Whether the GROUP BY column comes from a query over several tables
        /// </summary>
        protected internal bool XJ(hDy column)
        {
            // The column is not examined; the answer comes only from the FROM inspection done in
            // AF.
            bool result = this.hasMultipleTables;
            return result;
        }

        /// <summary>
        /// Bucket name from the metadata. Qo writes it first, and AR compares it with the alias
        /// when the table has no name.
        /// </summary>
        protected internal string Xo(hOX table)
        {
            string result = this.Y.z(table.M());
            return result;
        }

        /// <summary>
        /// Scope name from the metadata, written by Qo as the second part when present.
        /// </summary>
        protected internal string XI(hOX table)
        {
            string result = this.Y.De(table.M());
            return result;
        }

        /// <summary>
        /// Name from the metadata, written by Qo as the last part when present and compared with
        /// the alias in AR.
        /// </summary>
        protected internal string XG(hOX table)
        {
            string result = this.Y.DP(table.M());
            return result;
        }

        /// <summary>
        /// Reads Dx from the metadata for the table's M() name.
        /// </summary>
        protected internal string XS(hOX table)
        {
            string result = this.Y.Dx(table.M());
            return result;
        }

        /// <summary>
        /// Retrieves the columns of a table
        /// </summary>
        protected internal nM XA(hOX table)
        {
            // Tables where r() is true have no column map, and callers then treat every column as
            // unknown. The key is M() lower-cased, so the map must be keyed in lower case.
            nM result;
            bool hasNoColumns = table.r();
            if (hasNoColumns)
            {
                result = null;
            }
            else
            {
                result = this.dfn.e(table.M().ToLower());
            }
            return result;
        }

        /// <summary>
        /// Whether the column is a DOCUMENT(*) function
        /// </summary>
        protected internal bool XQ(hDy column)
        {
            bool isDocument;
            // Only the function name is checked, through Vb.UN against DOCUMENT; the arguments are
            // ignored.
            bool isFunction = column is hXs;
            if (!isFunction)
            {
                isDocument = false;
            }
            else
            {
                hXs function = (hXs) column;
                isDocument = Vb.UN(function.c(), "DOCUMENT");
            }
            return isDocument;
        }

        /// <summary>
        /// Copies the settings of this instance to another translator
        /// </summary>
        protected internal void Xv(ppO other)
        {
            // TQ runs before dfq is assigned, so the list TQ may create is replaced and both
            // translators share one list; objects queued by the other translator land in this one.
            // e, f and the function translator are not copied.
            other.Tw(this.s);
            other.TH(this.p);
            other.TE(this.k);
            other.TD(this.dfo);
            other.TX(this.o);
            other.TT(this.U);
            other.TQ(this.h);
            other.Tl(this.allowUndefinedColumns);
            other.Tp(this.Q);
            other.Tv(this.B);
            other.dfq = this.dfq;
        }

        /// <summary>
        /// Creates the metadata of a column that is not defined in the table
        /// </summary>
        public static hJa P(hOX table, string columnName, string separator)
        {
            // Builds string metadata for a column in an hXb statement that the table does not
            // define. The path property is set to the name, and the structure is computed by
            // ppK.e. Whether the name matches ppK.f(separator) decides three of the boolean flags
            // passed.
            bool isValueColumn = Vb.UN(columnName, ppK.f(separator));
            RKz properties = new RKz();
            properties.h(ppK.S, columnName);
            properties.h(ppK.dfw, ppK.e(columnName, separator, true));
            hJa column = new hJa(0, "EvdeFen", "Couchbase", table.M(), table.t(), columnName, columnName, StringType, 2000, 0, 0, false, false, false, !isValueColumn, isValueColumn, isValueColumn, false, "", "", properties);
            return column;
        }

        /// <summary>
        /// Creates the metadata of an undefined column with an unknown type
        /// </summary>
        protected internal hJa x(hOX table, hDy column)
        {
            // Like P, but typed UnknownType, so comparisons against such a column are left
            // unconverted; TZ reaches the same result when its own metadata lookup throws.
            RKz properties = new RKz();
            properties.h(ppK.S, column.c());
            properties.h(ppK.dfw, ppK.e(column.c(), this.U, true));
            hJa columnInfo = new hJa(0, "EvdeFen", "Couchbase", table.M(), table.t(), column.c(), column.c(), UnknownType, 2000, 0, 0, false, false, false, true, false, false, false, "", "", properties);
            return columnInfo;
        }

        /// <summary>
        /// Returns a copy of the column without its alias
        /// </summary>
        protected internal hDy Xl(hDy column)
        {
            // hOE and columns whose vl() is false are returned as they are. The others are rebuilt
            // with a null name argument for the five known kinds, and any other kind yields null.
            bool keepsColumn = column is hOE || !column.vl();
            if (keepsColumn)
            {
                return column;
            }

            if (column is hXQ)
            {
                hXQ tableColumn = (hXQ) column;
                return new hXQ(tableColumn.vG(), tableColumn.c(), (string) null, tableColumn.vS(), false);
            }

            if (column is hXs)
            {
                hXs function = (hXs) column;
                return new hXs(function.c(), (string) null, function.e(), false, function.P());
            }

            if (column is hXM)
            {
                hXM constantColumn = (hXM) column;
                return new hXM((string) null, (hOw) constantColumn.vv());
            }

            if (column is hOV)
            {
                hOV queryColumn = (hOV) column;
                return new hOV((string) null, (hOD) queryColumn.vv());
            }

            if (column is hMn)
            {
                hMn expressionColumn = (hMn) column;
                return new hMn((string) null, (hMs) expressionColumn.vv());
            }

            return null;
        }

        /// <summary>
        /// Resolves a column through the select list and removes its alias
        /// </summary>
        protected internal hDy Xw(hXQ column)
        {
            // A select-list match is taken first, falling back to the column itself; the alias is
            // then stripped, keeping the unstripped column when Xl returns null.
            hDy resolvedColumn = this.FindSelectColumn(column);
            bool isFromSelectList = false;
            if (resolvedColumn == null)
            {
                resolvedColumn = column;
            }
            else
            {
                isFromSelectList = true;
            }

            hDy withoutAlias = this.Xl(resolvedColumn);
            if (withoutAlias != null)
            {
                resolvedColumn = withoutAlias;
            }

            bool isSafe = isFromSelectList || resolvedColumn is hXQ;
            if (!isSafe)
            {
                this.c("Unable to determine whether GROUP BY expression is safe", column);
            }

            return resolvedColumn;
        }

        /// <summary>
        /// Whether every column of an expression is aggregated or listed in the given names
        /// </summary>
        protected internal bool a(hDL node, RRC<string, string> names)
        {
            // Recursive check: null and constants pass, aggregates pass without looking inside,
            // and columns pass when their text, rendered with resolution off, is among the names.
            // Subqueries and unknown node kinds fail, and composite nodes pass only when every
            // child passes. With names {x}, SUM(y) and UPPER(x) pass, but UPPER(y) fails.
            if (node == null)
            {
                return true;
            }

            if (node is hXs)
            {
                hXs function = (hXs) node;
                bool isAggregate = ppn.L(node, false);
                if (isAggregate)
                {
                    return true;
                }

                using (hDb<hDL> argumentEnumerator = function.e().L())
                {
                    while (argumentEnumerator.MoveNext())
                    {
                        bool isGrouped = this.a(argumentEnumerator.Current, names);
                        if (!isGrouped)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            if (node is hXQ)
            {
                // Rendering with dfp = 1 gives the same text AY used to build the names, so the
                // lookup compares like with like.
                this.dfp = 1;
                string name = this.xb(node);
                this.dfp = 0;
                return names.ContainsKey(name);
            }

            if (node is hMn)
            {
                return this.a(((hMn) node).vv(), names);
            }

            if (node is hOV)
            {
                return this.a(((hOV) node).vv(), names);
            }

            if (node is hXM || node is hOw)
            {
                return true;
            }

            if (node is hXL)
            {
                return this.a(((hXL) node).x(), names);
            }

            if (node is hMs)
            {
                hMs expression = (hMs) node;
                return this.a(expression.vT(), names) && this.a(expression.vX(), names);
            }

            if (node is hOD)
            {
                return false;
            }

            if (node is hXX)
            {
                return this.a(((hXX) node).c(), names);
            }

            if (node is hXf)
            {
                // The hXf's c() is wrapped in a subquery node, which always fails the check above.
                return this.a(new hOD(((hXf) node).c()), names);
            }

            if (node is hXa)
            {
                hXa expression = (hXa) node;
                return this.a(expression.O(), names) && this.a(expression.t(), names);
            }

            if (node is hXV)
            {
                hXV comparison = (hXV) node;
                return this.a(comparison.c(), names) && this.a(comparison.e(), names) && this.a(comparison.q(), names);
            }

            return false;
        }

        /// <summary>
        /// Whether an expression contains no table columns
        /// </summary>
        protected internal bool XH(hDL node)
        {
            // Works like a() without names. Any table column makes the result false, functions
            // (aggregates included) depend on their arguments, and subqueries are judged by their
            // select columns. Unknown node kinds count as not constant: CONCAT('a','b') passes,
            // LENGTH(name) fails.
            if (node == null)
            {
                return true;
            }

            if (node is hXs)
            {
                hXs function = (hXs) node;
                using (hDb<hDL> argumentEnumerator = function.e().L())
                {
                    while (argumentEnumerator.MoveNext())
                    {
                        bool isConstant = this.XH(argumentEnumerator.Current);
                        if (!isConstant)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            if (node is hXQ)
            {
                return false;
            }

            if (node is hMn)
            {
                return this.XH(((hMn) node).vv());
            }

            if (node is hOV)
            {
                return this.XH(((hOV) node).vv());
            }

            if (node is hXM || node is hOw)
            {
                return true;
            }

            if (node is hXL)
            {
                return this.XH(((hXL) node).x());
            }

            if (node is hMs)
            {
                hMs expression = (hMs) node;
                return this.XH(expression.vT()) && this.XH(expression.vX());
            }

            if (node is hOD)
            {
                hOD query = (hOD) node;
                // A subquery counts as constant only when every column of its select list does;
                // its FROM and filters are not examined.
                using (hDb<hDy> columnEnumerator = query.h().Qm().L())
                {
                    while (columnEnumerator.MoveNext())
                    {
                        bool isConstant = this.XH(columnEnumerator.Current);
                        if (!isConstant)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            if (node is hXX)
            {
                return this.XH(((hXX) node).c());
            }

            if (node is hXf)
            {
                // The hXf's c() is judged as a subquery through the hOD branch above.
                return this.XH(new hOD(((hXf) node).c()));
            }

            if (node is hXa)
            {
                hXa expression = (hXa) node;
                return this.XH(expression.O()) && this.XH(expression.t());
            }

            if (node is hXV)
            {
                hXV comparison = (hXV) node;
                return this.XH(comparison.c()) && this.XH(comparison.e()) && this.XH(comparison.q());
            }

            return false;
        }
    }
}
