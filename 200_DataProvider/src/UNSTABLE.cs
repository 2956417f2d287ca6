/*
 * Wraps a statement builder so that a failed call can be retried once on a reinitialized
 * connection, and manages the list of server channels that a cluster connection switches between.
 * FailoverConnection passes each call to its inner builder. When a call throws and the owner's
 * ShouldFailover returns true, it closes and reinitializes the inner builder and makes the call
 * one more time. ClusterConnectionBase reads the switch mode, the strategy and the server list
 * from configuration into BackoffScheduler channels and opens the first one. After a failure, or
 * after a commit in load-balance mode, it asks a SwitchStrategy for the next channel. The three
 * strategies pick in sequence, at random, or by lowest recorded run time; each first refreshes
 * channel states and throws when no channel is waiting or ready, and ServerListParser turns the
 * alternate server setting into host and port pairs for that list.
 */
namespace DataProvider {
    using System;

    /// <summary>
    /// Most public members share one shape. Without an owner, the call goes straight to inner. With
    /// an owner, a thrown exception is passed to owner.ShouldFailover together with inner. On true,
    /// inner is closed, reinitialized and called once more, so a second failure reaches the caller
    /// unhandled. On false, the original exception is rethrown with its stack intact by the bare
    /// throw.
    /// </summary>
    internal class FailoverConnection : IStatementBuilder, IDictionaryStore, IResettable2 {
        /// <summary>
        /// The wrapped builder that every call goes to. On retry, the same object is closed and
        /// reinitialized rather than replaced, so GetInner returns the same reference before and
        /// after a failover.
        /// </summary>
        private IStatementBuilder inner;
        /// <summary>
        /// Decides, for each exception, whether a retry happens. When it is null, no method except
        /// CreateTableHandle ever enters the retry path.
        /// </summary>
        private MultiServerConnection owner;
        /// <summary>
        /// Read only by Reset; when it is null, Reset does nothing at all.
        /// </summary>
        private IFlushable flushable;

        /// <summary>
        /// Builds a LabeledException that describes the unavailable event and offers it to the
        /// owner along with the current inner builder. Only when the owner declines failover is
        /// flushable refreshed. If that refresh throws, the error is logged at level 2 when an
        /// event log exists and is never rethrown, so Reset itself does not fail on a refresh
        /// error.
        /// </summary>
        public void Reset() {
            if ((this.flushable != null)) {
                LabeledException exception = new LabeledException("ClusterConnection", "Connection disconnected, reason: fireUnavailable");
                if ((!owner.ShouldFailover(exception, inner))) {
                    try {
                        this.flushable.Refresh();
                    }
                    catch (System.Exception error) {
                        if ((owner.GetEventLog() != null)) {
                            owner.GetEventLog().a(2, LogEntry.CoreLog, "Failed to disconnect the DataConnection, error: " + StringUtil.xB(error), new object[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the wrapped builder itself, so calls made directly on it bypass the retry logic
        /// in this class.
        /// </summary>
        public IStatementBuilder GetInner() {
            IStatementBuilder result = inner;
            return result;
        }

        /// <summary>
        /// Worked case of the shared shape: if the first GetTransactionDepth throws and
        /// ShouldFailover returns true, the value returned is the one from the second call on the
        /// reinitialized builder. If ShouldFailover returns false, the caller sees the first
        /// exception.
        /// </summary>
        public int GetTransactionDepth() {
            int result;
            if ((owner != null)) {
                try {
                    result = inner.GetTransactionDepth();
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        // Close comes before Initialize, so Initialize always starts from a closed
                        // builder rather than the one that just failed.
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetTransactionDepth();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetTransactionDepth();
            }
            return result;
        }

        public bool IsRoot() {
            bool result;
            if ((owner != null)) {
                try {
                    result = inner.IsRoot();
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.IsRoot();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.IsRoot();
            }
            return result;
        }

        /// <summary>
        /// Same shape, with no arguments to carry over; the retry asks the reinitialized builder
        /// for the list afresh.
        /// </summary>
        public ProviderEntry[] GetDatabases() {
            ProviderEntry[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetDatabases();
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetDatabases();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetDatabases();
            }
            return result;
        }

        /// <summary>
        /// The catalog is passed unchanged to both the first call and the retry.
        /// </summary>
        public FieldGroup[] GetSchemas(string catalog) {
            FieldGroup[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetSchemas(catalog);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetSchemas(catalog);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetSchemas(catalog);
            }
            return result;
        }

        /// <summary>
        /// The types array is a reference, so the retry receives the very same array object as the
        /// first attempt.
        /// </summary>
        public ColumnKey[] GetTables(string catalog, string schema, string table, string[] types) {
            ColumnKey[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetTables(catalog, schema, table, types);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetTables(catalog, schema, table, types);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetTables(catalog, schema, table, types);
            }
            return result;
        }

        /// <summary>
        /// All four filters are passed again unchanged on the retry.
        /// </summary>
        public ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column) {
            ConnectionSettings5[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetColumns(catalog, schema, table, column);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetColumns(catalog, schema, table, column);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetColumns(catalog, schema, table, column);
            }
            return result;
        }

        /// <summary>
        /// Same retry shape as the other metadata lookups; catalog, schema and table are reused as
        /// given.
        /// </summary>
        public ParameterDescriptor[] GetKeys(string catalog, string schema, string table) {
            ParameterDescriptor[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetKeys(catalog, schema, table);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetKeys(catalog, schema, table);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetKeys(catalog, schema, table);
            }
            return result;
        }

        public SchemaEntry[] GetSequences(string catalog, string schema, string table) {
            SchemaEntry[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetSequences(catalog, schema, table);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetSequences(catalog, schema, table);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetSequences(catalog, schema, table);
            }
            return result;
        }

        /// <summary>
        /// Same shape; a null result from inner is returned as it is, without any retry.
        /// </summary>
        public ColumnInfo2[] GetConstraints(string catalog, string schema, string table) {
            ColumnInfo2[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetConstraints(catalog, schema, table);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetConstraints(catalog, schema, table);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetConstraints(catalog, schema, table);
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetSequences, and it also returns SchemaEntry values.
        /// </summary>
        public SchemaEntry[] GetTriggers(string catalog, string schema, string table) {
            SchemaEntry[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetTriggers(catalog, schema, table);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetTriggers(catalog, schema, table);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetTriggers(catalog, schema, table);
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetConstraints, and it also returns ColumnInfo2 values.
        /// </summary>
        public ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string table) {
            ColumnInfo2[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetUniqueKeys(catalog, schema, table);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetUniqueKeys(catalog, schema, table);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetUniqueKeys(catalog, schema, table);
            }
            return result;
        }

        /// <summary>
        /// Unlike its siblings, this method guards on inner rather than on owner. With no inner
        /// builder it returns null without throwing. The owner is only checked inside the catch, so
        /// with no owner a failure is rethrown.
        /// </summary>
        public EvdeFenStatement CreateTableHandle(NamedItem valFactory) {
            EvdeFenStatement result;
            if ((inner != null)) {
                try {
                    result = inner.CreateTableHandle(valFactory);
                }
                catch (System.Exception valFactoryError) {
                    if (((owner != null) 
                                && (owner.ShouldFailover(valFactoryError, inner) == true))) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.CreateTableHandle(valFactory);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                // Null here means there is no inner builder, not that a call failed.
                result = null;
            }
            return result;
        }

        /// <summary>
        /// On retry, the handle passed in is not reused. The method calls wh on it, then builds a
        /// new handle through this wrapper's CreateTableHandle from what ww returns, and runs
        /// BeginScope on that. Only the local parameter is reassigned, so the caller's variable
        /// still refers to the old handle.
        /// </summary>
        public DescriptorSet BeginScope(EvdeFenStatement valFactory) {
            DescriptorSet result;
            if ((owner != null)) {
                try {
                    result = inner.BeginScope(valFactory);
                }
                catch (System.Exception e) {
                    if ((owner.ShouldFailover(e, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        valFactory.wh();
                        // Goes through this class's CreateTableHandle, so creating the replacement
                        // handle can itself fail over once more.
                        valFactory = CreateTableHandle(valFactory.ww());
                        result = inner.BeginScope(valFactory);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.BeginScope(valFactory);
            }
            return result;
        }

        /// <summary>
        /// Uses the same handle replacement as BeginScope. The st and blob arguments are passed
        /// unchanged to both attempts.
        /// </summary>
        public ResultSet CreateTable(EvdeFenStatement valFactory, TypedValueList st, int blob) {
            ResultSet result;
            if ((owner != null)) {
                try {
                    result = inner.CreateTable(valFactory, st, blob);
                }
                catch (System.Exception e) {
                    if ((owner.ShouldFailover(e, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        valFactory.wh();
                        valFactory = CreateTableHandle(valFactory.ww());
                        result = inner.CreateTable(valFactory, st, blob);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.CreateTable(valFactory, st, blob);
            }
            return result;
        }

        /// <summary>
        /// The retry here reopens with Open instead of calling Initialize, unlike most other
        /// members.
        /// </summary>
        public void Open() {
            if ((owner != null)) {
                try {
                    inner.Open();
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Open();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.Open();
            }
        }

        /// <summary>
        /// Same shape, with Initialize called again as the retry step.
        /// </summary>
        public void Initialize() {
            if ((owner != null)) {
                try {
                    inner.Initialize();
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.Initialize();
            }
        }

        /// <summary>
        /// Close is never retried and does not consult the owner. It only skips a null inner
        /// builder.
        /// </summary>
        public void Close() {
            if ((inner != null)) {
                inner.Close();
            }
        }

        /// <summary>
        /// Without an owner, the inner connection is reset directly.
        /// </summary>
        public void Reset3() {
            if ((owner != null)) {
                try {
                    // With an owner but no inner builder, nothing is called and the method returns
                    // quietly.
                    if ((inner != null)) {
                        inner.Reset3();
                    }
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        // The retry closes inner and calls Reset3 again directly, without an
                        // Initialize step in between.
                        inner.Close();
                        inner.Reset3();
                    }
                    else {
                        throw;
                    }
                }
            }
            else if ((inner != null)) {
                inner.Reset3();
            }
        }

        /// <summary>
        /// The autoCommit flag is sent again to the reinitialized builder, so the setting is
        /// applied after a failover too.
        /// </summary>
        public void SetAutoCommit(bool autoCommit) {
            if ((owner != null)) {
                try {
                    inner.SetAutoCommit(autoCommit);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        inner.SetAutoCommit(autoCommit);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.SetAutoCommit(autoCommit);
            }
        }

        /// <summary>
        /// The retry begins the transaction on the reinitialized builder.
        /// </summary>
        public void BeginTransaction() {
            if ((owner != null)) {
                try {
                    inner.BeginTransaction();
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        inner.BeginTransaction();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.BeginTransaction();
            }
        }

        public void Commit() {
            if ((owner != null)) {
                try {
                    inner.Commit();
                }
                catch (System.Exception error) {
                    // The retry sends Commit to the reinitialized builder. This wrapper keeps no
                    // record of whether the first attempt took effect.
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        inner.Commit();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.Commit();
            }
        }

        public void Rollback() {
            if ((owner != null)) {
                try {
                    inner.Rollback();
                }
                catch (System.Exception error) {
                    // Same as Commit: the rollback is issued once more after reinitializing.
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        inner.Rollback();
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.Rollback();
            }
        }

        /// <summary>
        /// The same timeout value is applied again after reinitializing.
        /// </summary>
        public void SetTimeout(int timeout) {
            if ((owner != null)) {
                try {
                    inner.SetTimeout(timeout);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        inner.SetTimeout(timeout);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.SetTimeout(timeout);
            }
        }

        /// <summary>
        /// Unlike BeginScope and CreateTable, the retry reuses the same statement object without
        /// replacing it.
        /// </summary>
        public void Attach(EvdeFenStatement statement) {
            if ((owner != null)) {
                try {
                    inner.Attach(statement);
                }
                catch (System.Exception e) {
                    if ((owner.ShouldFailover(e, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        inner.Attach(statement);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                inner.Attach(statement);
            }
        }

        /// <summary>
        /// Works only when inner also implements IDictionaryStore. Otherwise it returns null, and
        /// that includes the case where a retry succeeds on a builder that is not one.
        /// </summary>
        public ResultSet ResolvePrimary(string key) {
            if ((owner != null)) {
                try {
                    if ((inner is IDictionaryStore)) {
                        return ((IDictionaryStore)(inner)).ResolvePrimary(key);
                    }
                }
                catch (System.Exception e) {
                    if ((owner.ShouldFailover(e, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        if ((inner is IDictionaryStore)) {
                            return ((IDictionaryStore)(inner)).ResolvePrimary(key);
                        }
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                if ((inner is IDictionaryStore)) {
                    return ((IDictionaryStore)(inner)).ResolvePrimary(key);
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors ResolvePrimary, including the null result when inner is not an IDictionaryStore.
        /// </summary>
        public ResultSet ResolveSecondary(string key) {
            if ((owner != null)) {
                try {
                    if ((inner is IDictionaryStore)) {
                        return ((IDictionaryStore)(inner)).ResolveSecondary(key);
                    }
                }
                catch (System.Exception e) {
                    if ((owner.ShouldFailover(e, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        if ((inner is IDictionaryStore)) {
                            return ((IDictionaryStore)(inner)).ResolveSecondary(key);
                        }
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                if ((inner is IDictionaryStore)) {
                    return ((IDictionaryStore)(inner)).ResolveSecondary(key);
                }
            }
            return null;
        }

        /// <summary>
        /// Never retried and does not consult the owner. When inner is not an IDictionaryStore,
        /// including when inner is null, the call does nothing.
        /// </summary>
        public void SwitchRoute(string route) {
            if ((inner is IDictionaryStore)) {
                ((IDictionaryStore)(inner)).SwitchRoute(route);
            }
        }

        /// <summary>
        /// Same retry shape, with the three names passed through on both attempts.
        /// </summary>
        public ConnectionDescriptor[] GetIndexes(string catalog, string schemaName, string table) {
            ConnectionDescriptor[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetIndexes(catalog, schemaName, table);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetIndexes(catalog, schemaName, table);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetIndexes(catalog, schemaName, table);
            }
            return result;
        }

        /// <summary>
        /// The type value is passed as given on both the first call and the retry.
        /// </summary>
        public ColumnDescriptor3[] GetProcedures(string catalog, string schema, string procedure, int type) {
            ColumnDescriptor3[] result;
            if ((owner != null)) {
                try {
                    result = inner.GetProcedures(catalog, schema, procedure, type);
                }
                catch (System.Exception error) {
                    if ((owner.ShouldFailover(error, inner) == true)) {
                        inner.Close();
                        inner.Initialize();
                        result = inner.GetProcedures(catalog, schema, procedure, type);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                result = inner.GetProcedures(catalog, schema, procedure, type);
            }
            return result;
        }
    }

    /// <summary>
    /// Subclasses supply CreateChannel and OnChannelChanged. LoadConfiguration must run before
    /// OpenDefaultChannel, because channels is filled only there and OpenDefaultChannel reads index
    /// 0. currentChannel is first set by OpenDefaultChannel, and HandleSwitchFailure, OnCommitted
    /// and SwitchChannel read it afterwards.
    /// </summary>
    internal abstract class ClusterConnectionBase : IResettable2 {
        /// <summary>
        /// Source of the connection options read by LoadConfiguration and of the event log used for
        /// all logging.
        /// </summary>
        protected internal IDatabaseEx Configuration;
        /// <summary>
        /// Handed to OnChannelChanged on every open and every switch.
        /// </summary>
        protected internal IStatementBuilder Connection;
        private IFlushable flushable;
        /// <summary>
        /// Every configured endpoint, with the primary first, in the order LoadConfiguration built
        /// them.
        /// </summary>
        private BackoffScheduler[] channels;
        private BackoffScheduler currentChannel;
        /// <summary>
        /// After LoadConfiguration this is exactly one of none, failover or loadBalance.
        /// </summary>
        private string switchMode;
        private SwitchStrategy switchStrategy;
        private bool replication;
        private int masterSize;

        /// <summary>
        /// On an unavailable event, ValidateChannels refreshes states and checks whether any
        /// channel is usable. If it throws, no channel is waiting or ready, so flushable is
        /// refreshed; a failure of that refresh is only logged. Nothing happens when flushable is
        /// null.
        /// </summary>
        public void Reset() {
            this.Log(3, "[Cluster] ", "Received an fireUnavailable event");
            if ((flushable != null)) {
                try {
                    this.switchStrategy.ValidateChannels(this.channels);
                }
                catch (System.Exception error) {
                    this.Log(3, "[Cluster] ", "There is no available channels, error: " + StringUtil.xB(error));
                    try {
                        this.flushable.Refresh();
                    }
                    catch (System.Exception disconnectError) {
                        this.Log(3, "[Cluster] ", "Failed to disconnect the DataConnection, error: " + StringUtil.xB(disconnectError));
                    }
                }
            }
        }

        /// <summary>
        /// Called once per endpoint by LoadConfiguration, and each result is wrapped in a
        /// BackoffScheduler.
        /// </summary>
        protected internal abstract IPositionTracker CreateChannel(string host, int port);

        /// <summary>
        /// previous is null on the initial open from OpenDefaultChannel. On each switch, both the
        /// old callback and the new callback are passed.
        /// </summary>
        protected internal abstract void OnChannelChanged(IStatementBuilder connection, IPositionTracker previous, IPositionTracker next);

        public void LoadConfiguration() {
            // A value that matches none of none, failover or loadBalance falls back to failover.
            string switchMode = this.Configuration.GetConnectionOption("SwitchMode");
            if ((StringUtil.tA(switchMode, "none") == true)) {
                this.switchMode = "none";
            }
            else {
                if ((StringUtil.tA(switchMode, "failover") == true)) {
                    this.switchMode = "failover";
                }
                else {
                    if ((StringUtil.tA(switchMode, "loadBalance") == true)) {
                        this.switchMode = "loadBalance";
                    }
                    else {
                        this.switchMode = "failover";
                    }
                }
            }
            // An unrecognized strategy falls back to sequential, the same as an explicit sequence.
            string switchStrategy = this.Configuration.GetConnectionOption("SwitchStrategy");
            if ((StringUtil.tA(switchStrategy, "sequence") == true)) {
                this.switchStrategy = new SequentialSwitchStrategy();
            }
            else {
                if ((StringUtil.tA(switchStrategy, "random") == true)) {
                    this.switchStrategy = new RandomSwitchStrategy();
                }
                else {
                    if ((StringUtil.tA(switchStrategy, "bestResponse") == true)) {
                        this.switchStrategy = new BestResponseSwitchStrategy();
                    }
                    else {
                        this.switchStrategy = new SequentialSwitchStrategy();
                    }
                }
            }
            // Only a value that matches true enables replication. False and anything else leave it
            // off.
            string replication = this.Configuration.GetConnectionOption("Replication");
            if ((StringUtil.tA(replication, "true") == true)) {
                this.replication = true;
            }
            else {
                if ((StringUtil.tA(replication, "false") == true)) {
                    this.replication = false;
                }
                else {
                    this.replication = false;
                }
            }
            // If tk throws, masterSize is also set to 1.
            string masterSize = this.Configuration.GetConnectionOption("MasterSize");
            try {
                this.masterSize = StringUtil.tk(masterSize, 1);
            }
            catch (System.Exception) {
                this.masterSize = 1;
            }
            // server is read after host, so when both pass the vO check, server replaces host.
            string server = null;
            string host = this.Configuration.GetConnectionOption("host");
            if ((StringUtil.vO(host) == false)) {
                server = host;
            }
            string server0 = this.Configuration.GetConnectionOption("server");
            if ((StringUtil.vO(server0) == false)) {
                server = server0;
            }
            if ((StringUtil.vO(server) == true)) {
                throw new System.Exception("The server/host setting cannot be null");
            }
            string port = this.Configuration.GetConnectionOption("port");
            if ((StringUtil.vO(port) == true)) {
                throw new System.Exception("The port setting cannot be null");
            }
            // A tk result below zero is rejected, so the -1 passed in as the fallback also ends in
            // this exception.
            int digitPort = StringUtil.tk(port, -1);
            if ((digitPort < 0)) {
                throw new System.Exception(StringUtil.ro("The port setting '{0}' is invalid.", port));
            }
            // The primary endpoint is added first and so ends up at index 0, which is the channel
            // OpenDefaultChannel opens.
            RecordList2<ServerEndpoint> serverSets = new RecordList2<ServerEndpoint>();
            serverSets.Add(new ServerEndpoint(server, digitPort));
            string alternateServers = this.Configuration.GetConnectionOption("AlternateServers");
            if ((StringUtil.vO(alternateServers) == false)) {
                // Alternate entries that carry no port of their own receive the primary's port,
                // because the parser falls back to its defaultPort.
                ServerListParser s = new ServerListParser(alternateServers, digitPort);
                s.Parse();
                ServerEndpoint[] additionalPorts = s.GetServers();
                for (int i = 0; (i < additionalPorts.Length); i = (i + 1)) {
                    ServerEndpoint additionalPort = additionalPorts[i];
                    bool isDuplicated = false;
                    // An alternate is skipped when an endpoint already in the list matches it on
                    // host, through tA, and on port. This also drops later repeats within the
                    // alternate list itself.
                    for (int j = 0; (j < serverSets.Length()); j = (j + 1)) {
                        ServerEndpoint existPort = serverSets.GetAt(j);
                        if (((StringUtil.tA(additionalPort.Host, existPort.Host) == true) 
                                    && (additionalPort.Port == existPort.Port))) {
                            isDuplicated = true;
                            break;
                        }
                    }
                    if ((isDuplicated == false)) {
                        serverSets.Add(additionalPort);
                    }
                }
            }
            // Creates one BackoffScheduler per unique endpoint, in the same order as serverSets.
            BackoffScheduler[] transportChannels = new BackoffScheduler[serverSets.Length()];
            for (int i = 0; (i < serverSets.Length()); i = (i + 1)) {
                transportChannels[i] = new BackoffScheduler(this.CreateChannel(serverSets.GetAt(i).Host, serverSets.GetAt(i).Port));
            }
            this.channels = transportChannels;
        }

        /// <summary>
        /// The error is recorded first, so that if selection later finds no usable channel,
        /// ValidateChannels throws this failure rather than a generic one.
        /// </summary>
        public void HandleSwitchFailure(System.Exception failure, string methodName) {
            this.switchStrategy.RecordError(failure);
            BackoffScheduler transport = this.currentChannel;
            // In none mode nothing is switched, and the failure goes back to the caller.
            if ((StringUtil.tA(this.switchMode, "none") == false)) {
                try {
                    // The failed channel is advanced before a new one is chosen. A failure at this
                    // step is only logged, so the switch still goes ahead.
                    transport.Advance();
                }
                catch (System.Exception error) {
                    this.Configuration.GetEventLog().a(3, LogEntry.CoreLog, StringUtil.rb("Failed to close current channel, error message: {0}", new [] {
                                    StringUtil.xB(error)}), new object[0]);
                }
                this.Configuration.GetEventLog().a(1, LogEntry.CoreLog, StringUtil.rb("Failed to execute method {0}, trying to do failover switch, error message: {1}", new [] {
                                methodName,
                                StringUtil.xB(failure)}), new object[0]);
                // If no channel is waiting or ready, the strategy throws inside
                // SelectAndOpenChannel. That exception leaves this method with currentChannel
                // unchanged, because SwitchChannel is never reached.
                this.SwitchChannel(this.SelectAndOpenChannel(this.currentChannel));
            }
            else {
                throw failure;
            }
        }

        /// <summary>
        /// In loadBalance mode, every successful commit moves the connection to the channel the
        /// strategy picks next. In other modes this method does nothing.
        /// </summary>
        public void OnCommitted() {
            if ((StringUtil.tA(this.switchMode, "loadBalance") == true)) {
                this.Configuration.GetEventLog().a(1, LogEntry.CoreLog, "Commit successfully, trying to do load balancing switch", new object[0]);
                this.SwitchChannel(this.SelectAndOpenChannel(this.currentChannel));
            }
        }

        private BackoffScheduler SelectAndOpenChannel(BackoffScheduler current) {
            BackoffScheduler nextValidTransport = this.switchStrategy.SelectNextChannel(this.channels, current);
            // Only a ready channel is opened here. A channel in the waiting state is returned as
            // it is.
            if ((nextValidTransport.IsReady() == true)) {
                try {
                    nextValidTransport.BeginWait();
                }
                catch (System.Exception) {
                    this.Configuration.GetEventLog().a(3, LogEntry.CoreLog, "Failed to open the selected transport channel, try to select another", new object[0]);
                    try {
                        nextValidTransport.Advance();
                    }
                    catch (System.Exception error) {
                        this.Configuration.GetEventLog().a(3, LogEntry.CoreLog, StringUtil.rb("Failed to close the selected channel, error message: {0}", new [] {
                                        StringUtil.xB(error)}), new object[0]);
                    }
                    // The failed channel is passed as current, so sequential selection moves past
                    // it. The recursion ends when a pick is not ready, when a pick opens, or when
                    // the strategy throws for lack of usable channels.
                    nextValidTransport = this.SelectAndOpenChannel(nextValidTransport);
                }
            }
            return nextValidTransport;
        }

        public BackoffScheduler GetCurrentChannel() {
            BackoffScheduler result = this.currentChannel;
            return result;
        }

        public void OpenDefaultChannel() {
            this.currentChannel = this.channels[0];
            try {
                this.currentChannel.BeginWait();
                this.OnChannelChanged(this.Connection, null, this.currentChannel.GetCallback());
            }
            catch (System.Exception error) {
                this.Log(3, "[Cluster] ", "Failed to open the default transport channel");
                // Only failures with a LabeledException or AbortException somewhere in their chain
                // trigger a switch. Any other failure is rethrown unchanged by the bare throw.
                System.Exception e = this.UnwrapException(error);
                if ((e != null)) {
                    this.HandleSwitchFailure(e, "initDefaultChannel");
                }
                else {
                    throw;
                }
            }
            // Runs after a successful open and after a handled switch alike, on whichever channel
            // is current by that point.
            this.currentChannel.MarkStopped();
        }

        /// <summary>
        /// The previous callback is read before currentChannel is overwritten, so OnChannelChanged
        /// receives both the old and the new callback. currentChannel must already be set, or the
        /// first line throws.
        /// </summary>
        public void SwitchChannel(BackoffScheduler next) {
            IPositionTracker prev = this.currentChannel.GetCallback();
            this.currentChannel = next;
            this.OnChannelChanged(this.Connection, prev, next.GetCallback());
        }

        /// <summary>
        /// Walks the InnerException chain and returns the first LabeledException or AbortException
        /// it finds, or null when there is none. For example, an outer exception wrapping a second
        /// exception that wraps a LabeledException returns that innermost LabeledException.
        /// </summary>
        public System.Exception UnwrapException(System.Exception wrapper) {
            System.Exception result = null;
            System.Exception cause = wrapper;
            while ((cause != null)) {
                if (((cause is LabeledException) 
                            || (cause is AbortException))) {
                    result = cause;
                    break;
                }
                cause = cause.InnerException;
            }
            return result;
        }

        /// <summary>
        /// Only channels in the waiting state are reset. If one reset throws, it is logged and the
        /// loop moves on to the remaining channels.
        /// </summary>
        public void CloseChannels() {
            BackoffScheduler[] transportChannels = this.channels;
            for (int i = 0; (i < transportChannels.Length); i = (i + 1)) {
                BackoffScheduler transport = transportChannels[i];
                if ((transport.IsWaiting() == true)) {
                    try {
                        transport.Reset();
                    }
                    catch (System.Exception) {
                        this.Log(3, "[Cluster] ", "Failed to close this transport channel");
                    }
                }
            }
        }

        /// <summary>
        /// Messages are dropped without error when the configuration has no event log.
        /// </summary>
        private void Log(int level, string prefix, string message) {
            if ((this.Configuration.GetEventLog() != null)) {
                this.Configuration.GetEventLog().a(level, LogEntry.CoreLog, (prefix + message), new object[0]);
            }
        }
    }

    /// <summary>
    /// LastError holds the failure recorded through HandleSwitchFailure. When no channel is usable,
    /// that failure is thrown instead of a NoMoreChannelsException.
    /// </summary>
    internal abstract class SwitchStrategy {
        protected internal System.Exception LastError;

        public abstract BackoffScheduler SelectNextChannel(BackoffScheduler[] channels, BackoffScheduler current);

        public void RecordError(System.Exception error) {
            this.LastError = error;
        }

        /// <summary>
        /// Calls ValidateChannels first, so it throws rather than returning an empty list. The
        /// states that call refreshes decide which channels are collected here.
        /// </summary>
        protected internal RecordList2<BackoffScheduler> GetAvailableChannels(BackoffScheduler[] channels) {
            int availableCount = this.ValidateChannels(channels);
            RecordList2<BackoffScheduler> validTransports = new RecordList2<BackoffScheduler>(availableCount);
            for (int i = 0; (i < channels.Length); i = (i + 1)) {
                if (((channels[i].IsWaiting() == true) 
                            || (channels[i].IsReady() == true))) {
                    validTransports.Add(channels[i]);
                }
            }
            return validTransports;
        }

        /// <summary>
        /// Mutates channel states as it counts them. For example, a running channel whose next
        /// attempt time is 100 is marked ready when the current seconds are 120 and then counted;
        /// at 90 it stays running and is left out. Waiting and ready channels each add one to the
        /// count.
        /// </summary>
        protected internal int ValidateChannels(BackoffScheduler[] channels) {
            int availableCount = 0;
            for (int i = 0; (i < channels.Length); i = (i + 1)) {
                if (((channels[i].IsRunning() == true) 
                            && (BackoffScheduler.GetCurrentSeconds() > channels[i].GetNextAttemptTime()))) {
                    channels[i].MarkReady();
                }
                if (((channels[i].IsWaiting() == true) 
                            || (channels[i].IsReady() == true))) {
                    availableCount = (availableCount + 1);
                }
            }
            if ((availableCount == 0)) {
                if ((this.LastError != null)) {
                    // Throws the recorded exception object itself, so the caller sees the failure
                    // that started the switch.
                    throw this.LastError;
                }
                else {
                    throw new NoMoreChannelsException(null);
                }
            }
            return availableCount;
        }
    }

    internal sealed class SequentialSwitchStrategy : SwitchStrategy {
        public override BackoffScheduler SelectNextChannel(BackoffScheduler[] channels, BackoffScheduler current) {
            this.ValidateChannels(channels);
            // The last matching index wins. When current is null or not in the array, currentIdx
            // stays -1, so the search starts at index 0.
            int currentIdx = -1;
            for (int i = 0; (i < channels.Length); i = (i + 1)) {
                if ((channels[i] == current)) {
                    currentIdx = i;
                }
            }
            BackoffScheduler nextValidTransport;
            // With four channels and current at index 3, the loop checks index 0 first, then 1,
            // and so on. The loop always ends because ValidateChannels has guaranteed at least one
            // waiting or ready channel. If current is the only such channel, it is returned after
            // a full lap.
            do  {
                currentIdx = ((currentIdx + 1) 
                            % channels.Length);
                nextValidTransport = channels[currentIdx];
            }
            while (((nextValidTransport.IsWaiting() == false) 
                        && (nextValidTransport.IsReady() == false)));
            return nextValidTransport;
        }
    }

    internal sealed class RandomSwitchStrategy : SwitchStrategy {
        /// <summary>
        /// A single generator shared by all instances of this strategy.
        /// </summary>
        private static Random random = new Random();

        public override BackoffScheduler SelectNextChannel(BackoffScheduler[] transports, BackoffScheduler currentTransport) {
            RecordList2<BackoffScheduler> validTransports = this.GetAvailableChannels(transports);
            // Next(n) returns a value from 0 to n-1. Here n is at least 1, because
            // GetAvailableChannels throws when no channel counts.
            int idx = random.Next(validTransports.Length());
            BackoffScheduler randomTransport = validTransports.GetAt(idx);
            return randomTransport;
        }
    }

    internal sealed class BestResponseSwitchStrategy : SwitchStrategy {
        /// <summary>
        /// Picks the usable channel with the lowest non-negative last run time. If none has a
        /// non-negative time, the first usable channel is picked.
        /// </summary>
        public override BackoffScheduler SelectNextChannel(BackoffScheduler[] channels, BackoffScheduler current) {
            // Refreshes states and throws when no channel is usable. That guarantee also keeps
            // bestIdx from still being -1 at the array access below.
            this.ValidateChannels(channels);
            long minCost = long.MaxValue;
            int bestIdx = -1;
            for (int i = 0; (i < channels.Length); i = (i + 1)) {
                if (((channels[i].IsWaiting() == false) 
                            && (channels[i].IsReady() == false))) {
                    continue;
                }
                // Example: with usable channels whose costs are -1, 30 and 10, index 0 is taken
                // first as a fallback. Index 1 then takes over with 30, and index 2 wins with 10.
                long cost = channels[i].GetLastRunTime();
                if (((cost >= 0) 
                            && (cost < minCost))) {
                    minCost = cost;
                    bestIdx = i;
                }
                else if ((bestIdx < 0)) {
                    bestIdx = i;
                }
            }
            BackoffScheduler bestTransport = channels[bestIdx];
            // The chosen channel is probed through GetCallbackValue. A non-negative value is
            // stored as its new last run time and shapes later picks.
            long ping = bestTransport.GetCallbackValue();
            if ((ping >= 0)) {
                bestTransport.SetLastRunTime(ping);
            }
            else {
                try {
                    // A negative probe advances the channel and ignores any error. Selection then
                    // starts over with no current channel. This repeats while probes come back
                    // negative and ends when one is non-negative or when ValidateChannels throws.
                    bestTransport.Advance();
                }
                catch (System.Exception) {
                }
                bestTransport = this.SelectNextChannel(channels, null);
            }
            return bestTransport;
        }
    }

    /// <summary>
    /// An immutable host and port pair. LoadConfiguration compares instances by these two fields,
    /// not by reference.
    /// </summary>
    internal sealed class ServerEndpoint {
        public readonly string Host;
        public readonly int Port;
        public ServerEndpoint(string host, int port) {
            this.Host = host;
            this.Port = port;
        }
    }

    /// <summary>
    /// Parse must be called before GetServers, which otherwise returns null.
    /// </summary>
    internal sealed class ServerListParser {
        private ServerEndpoint[] servers;
        private readonly string serverList;
        private readonly int defaultPort;

        public ServerListParser(string serverList, int defaultPort) {
            this.serverList = serverList;
            this.defaultPort = defaultPort;
        }

        public void Parse() {
            // Each element of items becomes an endpoint at the same index. An empty element gives
            // an empty host with the default port.
            string[] items = StringUtil.UX(this.serverList, ",");
            this.servers = new ServerEndpoint[items.Length];
            for (int p = 0; (p < items.Length); p = (p + 1)) {
                string str = items[p];
                // parsing holds the state: 0 before the first character, 1 inside brackets, 2
                // inside an unbracketed host, and 3 inside the port.
                int parsing = 0;
                int idx = 0;
                SqlBuilder hostBuilder = new SqlBuilder();
                SqlBuilder portBuilder = new SqlBuilder();
                for (; (idx < str.Length); idx = (idx + 1)) {
                    char c = str[idx];
                    if ((parsing == 0)) {
                        // A leading '[' starts a bracketed host, and every colon inside the
                        // brackets is kept as part of the host.
                        if ((c == '[')) {
                            parsing = 1;
                        }
                        else {
                            parsing = 2;
                            hostBuilder.NM(c);
                        }
                    }
                    else {
                        if ((parsing == 1)) {
                            if ((c == ']')) {
                                // The closing ']' jumps straight to the port state, so
                                // '[::1]:5433' and '[::1]5433' both give host ::1 and port 5433.
                                parsing = 3;
                            }
                            else {
                                hostBuilder.NM(c);
                            }
                        }
                        else {
                            if ((parsing == 2)) {
                                // A colon ends a plain host only if no later colon follows and the
                                // host so far has none. So 'db1:5433' splits into db1 and 5433,
                                // while for 'fe80::1' both colons stay in the host, which then
                                // gets the default port.
                                if ((c == ':')) {
                                    bool neededCheck = true;
                                    for (int lookAheadIdx = (idx + 1); (lookAheadIdx < str.Length); lookAheadIdx = (lookAheadIdx + 1)) {
                                        char lookAheadChar = str[lookAheadIdx];
                                        if ((lookAheadChar == ':')) {
                                            neededCheck = false;
                                            break;
                                        }
                                    }
                                    string host = hostBuilder.ToString();
                                    bool addressExisted = (host.IndexOf(':') != -1);
                                    if (((neededCheck == true) 
                                                && (addressExisted == false))) {
                                        parsing = 3;
                                    }
                                    else {
                                        hostBuilder.NM(c);
                                    }
                                }
                                else {
                                    hostBuilder.NM(c);
                                }
                            }
                            else {
                                if ((parsing == 3)) {
                                    if ((c == ':')) {
                                        // Colons in the port state are skipped rather than
                                        // rejected.
                                        continue;
                                    }
                                    if ((char.IsDigit(c) == true)) {
                                        portBuilder.NM(c);
                                    }
                                    else {
                                        // Any other non-digit in the port, such as a space, aborts
                                        // the whole parse, and the message quotes the offending
                                        // item.
                                        throw new System.Exception(StringUtil.ro("The server setting '{0}' is invalid.", str));
                                    }
                                }
                            }
                        }
                    }
                }
                ServerEndpoint address;
                // Without port digits, the default port is used. A digit run too large for an int
                // makes int.Parse throw an OverflowException.
                if ((portBuilder.I() > 0)) {
                    address = new ServerEndpoint(hostBuilder.ToString(), int.Parse(portBuilder.ToString()));
                }
                else {
                    address = new ServerEndpoint(hostBuilder.ToString(), this.defaultPort);
                }
                this.servers[p] = address;
            }
        }

        /// <summary>
        /// Returns the parser's own array rather than a copy.
        /// </summary>
        internal ServerEndpoint[] GetServers() {
            ServerEndpoint[] result = this.servers;
            return result;
        }
    }
}
