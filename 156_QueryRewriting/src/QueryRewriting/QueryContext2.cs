/*
 * Holds the per-statement state that query rewriting reads while it runs: the state node, planner,
 * bind parameters, row limit, options and value converters, all captured in the constructor from
 * the node and its connection. Callers look up bind parameters by name, ask for the effective row
 * limit, and get converters either shared or lazily cloned. Named key trackers group cursor
 * sources per lowercased name and step them together. GetAt, ResetCursor and SetAt form a feedback
 * loop: GetAt picks a concurrency, ResetCursor marks the start of a run, SetAt records time per
 * unit, and later GetAt calls feed that average into the optimizer.
 */
using System;

namespace QueryRewriting
{
    internal class QueryContext2 : IWriterCursor
    {
        #region Static members

        /// <summary>
        /// Sends text to the sink at the given level under LogCategory.SqlMessage chained with
        /// "EM", passing an empty argument array.
        /// </summary>
        public static void LogMessage(int level, string text, IOutputSink sink)
        {
            sink.Log(level, LogCategory.SqlMessage.ChainValue("EM"), text, new object[0]);
        }

        /// <summary>
        /// Shortcut for LogMessage at the fixed level 6.
        /// </summary>
        public static void LogInfo(string text, IOutputSink sink)
        {
            LogMessage(6, text, sink);
        }

        #endregion

        /// <summary>
        /// Free-form bag shared with callers: GetProperties hands out this same instance, so
        /// entries added by one caller are seen by every user of this context.
        /// </summary>
        private readonly PropertyDictionary<string, object> properties = new PropertyDictionary<string, object>();
        #region Private fields

        private readonly IStateNode stateNode;

        private readonly BindParameterList parameters;
        private readonly QueryPlanner planner;
        private readonly int maxRows;
        private readonly WriterOptions writerOptions;
        private readonly SelectQuery syntaxContext;
        private readonly bool quotedIdentifier;
        private bool insertSubselect;
        private readonly IOrderedCursor comparer;
        private readonly ConnectionBase connection;
        private readonly IValueConverter2 tableConverter;
        private readonly IValueConverter2 vaultConverter;
        private readonly bool caseSensitive;
        /// <summary>
        /// Created on the first RegisterHandler call; until then ContainsName and HasKey return
        /// false and RemoveName does nothing.
        /// </summary>
        private PropertyDictionary<string, KeyTracker> trackers;
        /// <summary>
        /// Cloned by Push on first request and reused after, unlike tableConverter, which is built
        /// once in the constructor.
        /// </summary>
        private ValueConverter2 tableValueConverter;
        private ValueConverter2 vaultValueConverter;
        private GradientOptimizer optimizer;
        /// <summary>
        /// Smoothed seconds per unit from SetAt; -1 means no sample yet, so the first SetAt stores
        /// its value unblended.
        /// </summary>
        private double averageSeconds = -1;
        /// <summary>
        /// Base reading for Elapsed; 0 means no reading has been taken yet.
        /// </summary>
        private long lastTimestamp;

        #endregion

        /// <summary>Initializes a new instance of the <see cref="QueryContext2" /> class.</summary>
        /// <param name="node">The state node.</param>
        /// <param name="rows">The maximum rows.</param>
        /// <param name="statement">The statement.</param>
        public QueryContext2(IStateNode node, int rows, QueryPlanner statement)
        {
            // Every value is read once here, so later changes to the node or connection are not
            // seen by this context. The workspace handle must be a ConnectionBase or the cast
            // throws InvalidCastException.
            stateNode = node;
            this.planner = statement;
            parameters = node.GetWorkspaceState();
            this.maxRows = rows;
            writerOptions = node.GetOptions();
            syntaxContext = node.GetSettingsBag();
            // The comparer receives this context, so it can call back into its accessors.
            comparer = new DecisionNode.NodeComparer(this);
            connection = (ConnectionBase)node.GetWorkspaceHandle();
            quotedIdentifier = connection.PQ(OptionKey.QuotedIdentifier, false);
            // Case-sensitive mode is on only when the QueryEngineMode setting equals
            // "CaseSensitive" under StringUtil.NamesEqual; HasValue returns the negation.
            caseSensitive = StringUtil.NamesEqual(connection.rx("QueryEngineMode"), "CaseSensitive");
            tableConverter = new ValueConverter3(connection.yQ());
            vaultConverter = new ValueConverter3(connection.yr());
        }

        /// <summary>Returns the time elapsed since the previous call.</summary>
        private long Elapsed()
        {
            // The returned difference is computed before the finally block replaces lastTimestamp
            // with now, so each call measures from the previous call. The first call, with
            // lastTimestamp still 0, returns 1000 instead of a difference.
            long now = ArrayCopier.E();

            try
            {
                return this.lastTimestamp == 0 ? 1000 : now - this.lastTimestamp;
            }
            finally
            {
                this.lastTimestamp = now;
            }
        }

        /// <summary>
        /// Calculates the degree of concurrency.
        /// </summary>
        /// <param name="threshold">Either predicted or revealed parallel threshold.</param>
        /// <param name="fallback">The value used when the threshold is not positive.</param>
        /// <param name="isDiscredited"><b>true</b> if predicted optimum is considered discredited, <b>false</b> otherwise.</param>
        private int AdjustConcurrency(int threshold, int fallback, bool isDiscredited)
        {
            // A non-positive threshold is replaced by the fallback, e.g. threshold 0 with fallback
            // 8 becomes 8.
            if (threshold <= 0)
            {
                threshold = fallback;
            }

            // When a discredited prediction lands on the fallback, a random amount from 1 to
            // ProcessorCount is added so the next sample differs: fallback 8 with 4 processors
            // yields 9 to 12. The generator is seeded from ArrayCopier.E() on every call.
            if (threshold == fallback && isDiscredited)
            {
                var n = Environment.ProcessorCount;

                threshold += new Random((int)ArrayCopier.E()).Next(n) + 1;
            }

            // Clamps to at least 1, so a fallback of 0 or below still yields 1.
            var result = Math.Max(threshold, 1);

            return result;
        }

        #region Public methods

        /// <summary>Gets the current connection.</summary>
        public ConnectionBase GetCurrent()
        {
            ConnectionBase result = connection;
            return result;
        }

        /// <summary>Gets the value converter for tables or for the vault.</summary>
        /// <param name="forTables">true - tables; false - vault.</param>
        public ValueConverter2 Push(bool forTables)
        {
            // Each kind's clone is made on the first request from the connection's yQ() or yr()
            // result and cached, so later calls return the same instance and changes made to it
            // persist for this context.
            ValueConverter2 getResult;
            if (forTables)
            {
                if (tableValueConverter == null)
                {
                    tableValueConverter = connection.yQ().Clone();
                }

                getResult = tableValueConverter;
            }
            else
            {
                if (vaultValueConverter == null)
                {
                    vaultValueConverter = connection.yr().Clone();
                }

                getResult = vaultValueConverter;
            }

            return getResult;
        }

        /// <summary>Gets the converter for tables or for the vault.</summary>
        public IValueConverter2 Pop(bool forTables) { var result = forTables ? tableConverter : vaultConverter; return result; }

        /// <summary>
        /// Returns the value read for OptionKey.QuotedIdentifier in the constructor, where false is
        /// passed as the second argument.
        /// </summary>
        public bool IsEmpty() { var result = quotedIdentifier; return result; }

        /// <summary>Gets a value indicating whether subselect should be inserted into resulting statement.</summary>
        public bool IsOpen() { var result = insertSubselect; return result; }

        /// <summary>Sets a value indicating whether subselect should be inserted into resulting statement.</summary>
        public void SetOpen(bool value) { insertSubselect = value; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public PropertyDictionary<string, object> GetProperties()
        {
            var result = this.properties;
            return result;
        }

        public void RegisterHandler(string name, ProcedureCall call, KeySliceSource source)
        {
            if (trackers == null)
            {
                trackers = new PropertyDictionary<string, KeyTracker>();
            }

            // Names are lowercased and null becomes the empty string, the same step ContainsName,
            // HasKey and RemoveName apply, so lookups ignore case. A name gets one tracker,
            // created on first use; each further call adds or replaces a call's source in it.
            name = name == null ? "" : name.ToLower();

            KeyTracker tracker;
            if (trackers.ContainsKey(name))
            {
                tracker = trackers.Y(name);
            }
            else
            {
                tracker = new KeyTracker();
                trackers.W(name, tracker);
            }

            tracker.Register(call, source);
        }

        public bool ContainsName(string name)
        {
            bool getResult;
            if (trackers == null)
            {
                getResult = false;
            }
            else
            {
                name = name == null ? "" : name.ToLower();

                // Success needs the tracker's sources to step via TryAcquireFrom(0); when none
                // can, every source gets ReleaseCursor and the result is false.
                if (!trackers.ContainsKey(name))
                {
                    getResult = false;
                }
                else
                {
                    KeyTracker tracker = trackers.Y(name);
                    if (tracker != null)
                    {
                        if (tracker.TryAcquireFrom(0))
                        {
                            getResult = true;
                        }
                        else
                        {
                            tracker.ReleaseAll();
                            getResult = false;
                        }
                    }
                    else
                    {
                        getResult = false;
                    }
                }
            }

            return getResult;
        }

        public bool HasKey(string name)
        {
            bool getResult;
            if (trackers == null)
            {
                getResult = false;
            }
            else
            {
                name = name == null ? "" : name.ToLower();

                // True only when the name is registered and IsAllReady finds a source reporting
                // HasCursor.
                getResult = trackers.ContainsKey(name) && trackers.Y(name).IsAllReady();
            }

            return getResult;
        }

        public void RemoveName(string name)
        {
            if (trackers == null)
            { return; }

            name = name == null ? "" : name.ToLower();
            // Releases every source of the name but leaves the tracker registered, so a later
            // RegisterHandler or ContainsName for the same name reuses it.
            if (trackers.ContainsKey(name))
            {
                trackers.Y(name).ReleaseAll();
            }
        }

        /// <summary>Gets the node comparer.</summary>
        public IOrderedCursor GetComparer() { var result = comparer; return result; }

        /// <summary>Indicates that query engine should use emulation logic for case insensitive queries.</summary>
        public bool HasValue() { var result = !caseSensitive; return result; }

        /// <summary>Gets current statement.</summary>
        public QueryPlanner GetPath() { var result = this.planner; return result; }

        /// <summary>Gets the parameters collection.</summary>
        public BindParameterList GetParent() { var result = parameters; return result; }

        /// <summary>Gets the max rows which was ordered by user.</summary>
        public int GetDepth()
        {
            int result;
            // A zero limit, or one with HasBitTwo set, is returned unchanged. Otherwise, when
            // HasBitEight is set, the limit drops to 0 if the workspace column set meets any
            // checked condition (Tf non-null, Te, p, or non-empty Ls or Lg) or selects an
            // aggregate function through an AliasedColumn; in all other cases maxRows is returned.
            if (this.maxRows == 0 || CacheFlagTests.HasBitTwo(this.maxRows))
            {
                result = this.maxRows;
            }
            else
            {
                if (CacheFlagTests.HasBitEight(this.maxRows))
                {
                    ColumnSetNode doc = stateNode.GetWorkspaceOptions().q().l();

                    if (doc.Tf() != null || doc.Te()
                    || doc.p()
                    || doc.Ls().l() > 0
                    || doc.Lg().l() > 0)
                    {
                        return 0;
                    }

                    foreach (Expression2 item in doc.Th())
                    {
                        if ((item is AliasedColumn) && SelectBinder.IsAggregateFunction(item.F()))
                        {
                            return 0;
                        }
                    }
                }

                result = this.maxRows;
            }

            return result;
        }

        /// <summary>Gets the writer options.</summary>
        public WriterOptions GetLocation() { var result = writerOptions; return result; }

        /// <summary>Returns syntax context of the current connection.</summary>
        public SelectQuery GetSettings() { var result = syntaxContext; return result; }

        /// <summary>Gets the metadata resolver.</summary>
        public TableMetaDataResolver GetBuffer()
        {
            TableMetaDataResolver result = planner.GetResolver();
            return result;
        }

        /// <summary>Gets the query options.</summary>
        public IQueryOptions GetStack()
        {
            IQueryOptions result = this.planner.GetOptions();
            return result;
        }

        /// <summary>Gets the state node.</summary>
        public IStateNode GetRoot() { var result = stateNode; return result; }

        public BindParameter FindChild(string name)
        {
            BindParameterList list = GetParent();

            // With no parameters at all, lookup throws unless HasBitTwo is set on maxRows, in
            // which case a placeholder parameter with the requested name, 16 and "0" is returned.
            if (list == null || list.Count == 0)
            {
                if (!CacheFlagTests.HasBitTwo(this.maxRows))
                {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidParameter, "Parameters not assigned"));
                }

                return new BindParameter(name, 16, "0");
            }

            // name must be non-empty because its first character is read. A leading '@', or a '?'
            // followed by more characters, sends the name through StringHelper.N(name, 1); each
            // candidate gets the same step below, so both sides are compared in the same form. A
            // lone "?" is left as is.
            if (name[0] == '@' || (name[0] == '?' && name.Length > 1))
                name = StringHelper.N(name, 1);

            foreach (BindParameter parameter in list)
            {
                string candidate = parameter.GetName();

                if (candidate[0] == '@' || (candidate[0] == '?' && candidate.Length > 1))
                    candidate = StringHelper.N(candidate, 1);

                // The first match in list order wins; later parameters with an equal name are
                // never returned.
                if (StringUtil.NamesEqual(name, candidate))
                {
                    return parameter;
                }
            }

            // The message carries the name after the prefix handling above.
            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidParameter, "Parameter '" + name + "' not found"));
        }

        /// <summary>Determines whether the specified nodes are the same.</summary>
        /// <param name="first">The first node.</param>
        /// <param name="second">The second node.</param>
        public bool IsSameItem(ColumnExpression2 first, ColumnExpression2 second)
        {
            bool getResult;
            // Both columns need an owner, with aliases equal under NamesEqual; then neither may
            // report Co(), and the planner decides via AreAliasEquivalent using the first column's
            // owner and both node texts. A null owner on either side gives false.
            if (first.GetNodeOwner() != null
            && second.GetNodeOwner() != null
            && StringUtil.NamesEqual(first.GetNodeOwner().GetAlias(), second.GetNodeOwner().GetAlias()))
            {
                getResult = !first.Co() && !second.Co() && planner.AreAliasEquivalent(first.GetNodeOwner(), first.GetNodeText(), second.GetNodeText());
            }
            else
            {
                getResult = false;
            }

            return getResult;
        }

        private int PredictConcurrency(double seconds, double maxParallel)
        {
            // Reached only from GetAt after the optimizer exists. The first coordinate is rounded
            // up, so 3.2 becomes 4.
            double[] result = optimizer.NextPoint(seconds, new double[] { maxParallel });
            int optimalConcurrency = (int)Math.Ceiling(result[0]);
            return optimalConcurrency;
        }

        /// <summary>
        /// Calculates the optimal degree of concurrency (parallel threshold).
        /// </summary>
        /// <param name="maxParallel">The max of parallel.</param>
        public int GetAt(int maxParallel)
        {
            int getResult;
            // When the query options' m() is false, maxParallel is returned unchanged and no
            // optimizer is created.
            if (!GetStack().m())
            {
                getResult = maxParallel;
            }
            else
            {
                int first;
                int second;

                if (optimizer == null)
                {
                    // The first call seeds the optimizer and returns maxParallel itself, or 1 if
                    // maxParallel is not positive; later calls ask the optimizer for a prediction.
                    optimizer = new GradientOptimizer(1, 2);
                    // two initial samples locate the point of best performance

                    if (maxParallel < Environment.ProcessorCount * 2)
                    { // fewer threads than double the amount of cores
                        first = maxParallel;
                        second = 2 * maxParallel; // double threads
                    }
                    else
                    { // more threads than cores
                        first = maxParallel;
                        // With 4 processors, maxParallel 4 is below 8, so the samples are 4 and 8,
                        // while 16 gives 16 and 16 + 4 = 20. Math.Max keeps the step at least 1:
                        // with one processor, maxParallel 2 gives 2 and 3.
                        second = maxParallel + Math.Max(1, maxParallel / 4); // add 25% threads
                    }

                    optimizer.SetSamples(new double[][] { new double[] { first, second } });

                    getResult = AdjustConcurrency(first, maxParallel, false);
                }
                else
                {
                    // averageSeconds is still -1 here if SetAt has not run since the first GetAt.
                    // The prediction is passed as discredited, so a result equal to maxParallel,
                    // or non-positive, gets random extra threads from AdjustConcurrency.
                    var optimal = PredictConcurrency(averageSeconds, maxParallel);
                    getResult = AdjustConcurrency(optimal, maxParallel, true);
                }
            }

            return getResult;
        }


        /// <summary>
        /// Sets the time origin for the next measurement.
        /// </summary>
        public void ResetCursor()
        {
            // Call before the measured work; the value Elapsed returns is discarded, only the new
            // base reading matters.
            this.Elapsed(); // set new base point
        }

        /// <summary>
        /// Adds the elapsed time per unit to the concurrency statistics.
        /// </summary>
        /// <param name="count">Revealed optimum.</param>
        public void SetAt(int count)
        {
            // Time since the last ResetCursor or SetAt is divided by count, with count below 1
            // treated as 1. The new sample weighs 0.8 and the old average 0.2: an average of 10
            // and 600 over 20 units (30 each) give 0.8 * 30 + 0.2 * 10 = 26.
            var elapsed = this.Elapsed();

            var seconds = elapsed / (double)Math.Max(1, count);

            averageSeconds = averageSeconds < 0 ? seconds : 0.8 * seconds + 0.2 * averageSeconds;
        }

        #endregion

        #region Nested classes

        /// <summary>
        /// Holds, for one name, the source registered for each procedure call, plus the calls in
        /// first-registration order; that order decides which source TryAcquireFrom tries first.
        /// </summary>
        private sealed class KeyTracker
        {
            private PropertyDictionary<ProcedureCall, KeySliceSource> handlers = new PropertyDictionary<ProcedureCall, KeySliceSource>();

            private ResultList<ProcedureCall> order = new ResultList<ProcedureCall>();

            public void Register(ProcedureCall call, KeySliceSource source)
            {
                // Re-registering a call replaces its source but keeps its original position in
                // order.
                if (!this.handlers.ContainsKey(call))
                {
                    order.Add(call);
                }

                this.handlers.W(call, source);
            }

            public bool TryAcquireFrom(int index)
            {
                bool getResult;
                // Steps the sources like a counter: the source at index is tried with
                // Rewind(false); if that fails, the following sources are tried recursively and,
                // when one succeeds, this source gets Rewind(true) before true is returned. Past
                // the end, including an empty tracker, the result is false. With sources A and B:
                // A fails, B succeeds, then A.Rewind(true) runs.
                if (index >= order.ra())
                {
                    getResult = false;
                }
                else
                {
                    var call = order.LB(index);
                    var source = this.handlers.Y(call);

                    if (source.Rewind(false))
                        return true;

                    if (TryAcquireFrom(index + 1))
                    {
                        source.Rewind(true);
                        getResult = true;
                    }
                    else
                    {
                        getResult = false;
                    }
                }

                return getResult;
            }

            public bool IsAllReady()
            {
                // Returns true as soon as any source reports HasCursor, and false when none does
                // or none is registered.
                foreach (var key in order)
                {
                    var source = this.handlers.Y(key);
                    if (source.HasCursor())
                        return true;
                }

                return false;
            }

            public void ReleaseAll()
            {
                // Every registered source is released, in registration order.
                foreach (var key in order)
                {
                    var source = this.handlers.Y(key);
                    source.ReleaseCursor();
                }
            }
        }

        #endregion
    }
}
