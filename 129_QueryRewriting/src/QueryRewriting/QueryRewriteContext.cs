/*
 * Holds per-rewrite state: the execution context, parameters, row limit, options and engine
 * settings. Settings, the flag and both collators are read once in the constructor; collations are
 * built on first request. An alias registry maps lowercased names, with null becoming the empty
 * string, to entries that keep one binding per GroupExpression in arrival order. RegisterAlias
 * fills the registry; TryConsumeAlias, HasAlias and ReleaseAlias read or commit it. GetRowLimit
 * and FindParameter change their answers based on eh checks of rowLimit.
 */
namespace QueryRewriting {
    using System;




    using kp588md.kdU;

using kz6eb89;
using fo754r;
using jUU.zabhih;
using jf3519l;
using ln394l;
using System.IO;using System.Xml;using System.Data;using System.Data.Common;using System.Text.RegularExpressions;
using System.Linq;
using fv1508m.kLC;
using System.Transactions;
using fv1508m.ke0;

using k6;

internal class QueryRewriteContext : QueryContext2 {
        private ExecutionContext context;
        private ParameterList parameters;
        private RewriteOptions options;
        private int rowLimit;
        private SubqueryTranslator schema;
        private SqlTable table;
        private bool flagEnabled;
        private bool dirty;
        private knO binder;
        private kgh valueConverter;
        private ConfigurationProvider engineOptions;
        private kkf primaryCollator;
        private kkf secondaryCollator;
        private bool caseSensitive;
        private KeyedMap<string, QueryRewriteContext.AliasEntry> aliases;
        private TA primaryCollation;
        private TA secondaryCollation;

        /// <summary>
        /// builder.Y receives the code, a level from LogLevel.z.Pg("EM"), the message and an empty
        /// argument array. LogError always uses code 6.
        /// </summary>
        public static void LogMessage(int code, string message, ColumnBuilder builder) {
            builder.Y(code, LogLevel.z.Pg("EM"), message, new object[0]);
        }
        public static void LogError(string message, ColumnBuilder builder)
        {
            LogMessage(6, message, builder);
        }
        public QueryRewriteContext(ExecutionContext context, int rowLimit, RewriteOptions options) {
            this.context = context;
            this.options = options;
            this.parameters = context.qR();
            this.rowLimit = rowLimit;
            this.schema = context.UK();
            this.table = context.Uw();
            this.binder = new kgm.yz(this);
            this.valueConverter = new kgs.xd(this);
            this.engineOptions = (ConfigurationProvider)context.qP();
            this.flagEnabled = engineOptions.TT((ColumnFlag)179, false);
            this.caseSensitive = engineOptions.PZ("QueryEngineCaseSensitive", false);
            // Collators are built eagerly from EY() and EB(). GetCollation builds collations
            // lazily from the same two calls.
            this.primaryCollator = new kxn(engineOptions.EY());
            this.secondaryCollator = new kxn(engineOptions.EB());
        }
        public ConfigurationProvider GetEngineOptions() {
            ConfigurationProvider result = engineOptions;
            return result;
        }
        /// <summary>
        /// Each collation is cached on first request. A null from c() is not cached, so the next
        /// request calls it again.
        /// </summary>
        public TA GetCollation(bool primary) {
            if (primary) {
                if (primaryCollation == null) {
                    primaryCollation = engineOptions.EY().c();
                }
                return primaryCollation;
            }
            if (secondaryCollation == null) {
                secondaryCollation = engineOptions.EB().c();
            }
            return secondaryCollation;
        }
        public kkf GetCollator(bool primary) {
            kkf result = primary ? primaryCollator : secondaryCollator;
            return result;
        }
        public bool IsFlagEnabled() {
            bool result = flagEnabled;
            return result;
        }
        public bool IsDirty() {
            bool result = dirty;
            return result;
        }
        public void SetDirty(bool value) {
            dirty = value;
        }
        /// <summary>
        /// The map is created on first use. Lowercasing makes names differ by case share an entry,
        /// and null shares the empty-string entry. Adding a GroupExpression that is already present
        /// replaces its binding but keeps its first position.
        /// </summary>
        public void RegisterAlias(string alias, GroupExpression expression, kfq binding) {
            if (aliases == null) {
                aliases = new KeyedMap<string, QueryRewriteContext.AliasEntry>();
            }
            alias = alias == null ? "" : alias.ToLower();
            QueryRewriteContext.AliasEntry entry;
            if (aliases.ContainsKey(alias)) {
                entry = aliases.c(alias);
            } else {
                entry = new QueryRewriteContext.AliasEntry();
                aliases.c(alias, entry);
            }
            entry.AddEntry(expression, binding);
        }
        /// <summary>
        /// False when there is no map or no entry. Otherwise the entry tries to bind from position
        /// 0; if that fails, its bindings are committed and false is returned.
        /// </summary>
        public bool TryConsumeAlias(string alias) {
            if (aliases == null) {
                return false;
            }
            alias = alias == null ? "" : alias.ToLower();
            if (!aliases.ContainsKey(alias)) {
                return false;
            }
            QueryRewriteContext.AliasEntry entry = aliases.c(alias);
            if (entry != null) {
                if (entry.TryBind(0)) {
                    return true;
                }
                entry.Commit();
            }
            return false;
        }
        public bool HasAlias(string alias) {
            if (aliases == null) {
                return false;
            }
            alias = alias == null ? "" : alias.ToLower();
            // An alias counts only when its entry has at least one binding whose MD() holds.
            return aliases.ContainsKey(alias) && aliases.c(alias).IsResolved();
        }
        public void ReleaseAlias(string alias) {
            if (aliases == null) {
                return;
            }
            alias = alias == null ? "" : alias.ToLower();
            if (!aliases.ContainsKey(alias)) {
                return;
            }
            aliases.c(alias).Commit();
        }
        public knO GetBinder() {
            knO result = binder;
            return result;
        }
        public kgh GetValueConverter() {
            kgh result = valueConverter;
            return result;
        }
        public bool IsCaseInsensitive() {
            bool result = !caseSensitive;
            return result;
        }
        public RewriteOptions GetRewriteOptions() {
            RewriteOptions result = options;
            return result;
        }
        public ParameterList GetParameters() {
            ParameterList result = parameters;
            return result;
        }
        public int GetRowLimit() {
            // 0 or a value accepted by eh.d is returned as is. When eh.H accepts rowLimit, 0 is
            // returned if the statement from context.qq().m().y() meets any of these: it has a
            // foreign key, is materialized, s() holds, fo() or lh() has V() above 0, or any Call
            // column passes QueryHelpers.y.
            if (rowLimit == 0 || eh.d(rowLimit)) {
                return rowLimit;
            }
            if (eh.H(rowLimit)) {
                JobHandle statement = this.context.qq().m().y();
                if (statement.GetForeignKey() != null || statement.IsMaterialized() || statement.s() || statement.fo().V() > 0 || statement.lh().V() > 0) {
                    return 0;
                }
                foreach (ColumnReference2 column in statement.GetColumns()) {
                    if (column is Call && QueryHelpers.y(column.GetName())) {
                        return 0;
                    }
                }
            }
            return rowLimit;
        }
        public SubqueryTranslator GetSchema() {
            SubqueryTranslator result = schema;
            return result;
        }
        public SqlTable GetTableName() {
            SqlTable result = table;
            return result;
        }
        public ExtraOptions GetColumnInfo() {
            ExtraOptions result = options.G();
            return result;
        }
        public RuntimeSettings GetStatistics() {
            RuntimeSettings result = options.b();
            return result;
        }
        public ExecutionContext GetContext() {
            ExecutionContext result = context;
            return result;
        }
        public QueryParameter FindParameter(string name) {
            ParameterList list = GetParameters();
            // With no parameters, returns a new QueryParameter of name, 16 and "0" when eh.d
            // accepts rowLimit, and throws otherwise.
            if (list == null || list.Count == 0) {
                if (eh.d(rowLimit)) {
                    return new QueryParameter(name, 16, (object)"0");
                }
                throw new System.Exception("Parameters not assigned");
            }
            // The same prefix rule applies to the requested name and to each listed name before
            // NameHelper.O compares them. Example: "@id" and "?id" pass through
            // StringUtil.YE(name, 1), while a lone "?" does not. An empty name throws
            // IndexOutOfRangeException at name[0].
            if (name[0] == '@' || (name[0] == '?' && name.Length > 1)) {
                name = StringUtil.YE(name, 1);
            }
            foreach (QueryParameter parameter in list) {
                string parameterName = parameter.d();
                if (parameterName[0] == '@' || (parameterName[0] == '?' && parameterName.Length > 1)) {
                    parameterName = StringUtil.YE(parameterName, 1);
                }
                if (NameHelper.O(name, parameterName)) {
                    return parameter;
                }
            }
            throw new System.Exception(string.Concat("Parameter '", name , "' not found"));
        }
        /// <summary>
        /// Keeps one binding per GroupExpression plus the order in which expressions first arrived.
        /// TryBind, IsResolved and Commit all walk that order.
        /// </summary>
        private sealed class AliasEntry {
            private KeyedMap<GroupExpression, kfq> entries = new KeyedMap<GroupExpression, kfq>();
            private CacheList<GroupExpression> order = new CacheList<GroupExpression>();
            public AliasEntry() {
            }
            public void AddEntry(GroupExpression expression, kfq binding) {
                if (!entries.ContainsKey(expression)) {
                    order.Add(expression);
                }
                entries.c(expression, binding);
            }
            /// <summary>
            /// Backtracking over the order from index, returning false past the end. If I(false) on
            /// the binding at index returns true, binding stops there. Otherwise later entries are
            /// tried, and on their success I(true) runs on this one. Example with three entries
            /// where only the third returns true from I(false): TryBind(0) reaches TryBind(2),
            /// which returns true. I(true) then runs on the second binding and then on the first.
            /// </summary>
            public bool TryBind(int index) {
                if (index >= order.Yq()) {
                    return false;
                }
                GroupExpression expression = order.ai(index);
                kfq binding = entries.c(expression);
                if (binding.I(false)) {
                    return true;
                }
                if (TryBind(index + 1)) {
                    binding.I(true);
                    return true;
                }
                return false;
            }
            public bool IsResolved() {
                foreach (GroupExpression expression in order)
                {
                    kfq binding = entries.c(expression);
                    if (binding.MD()) {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Calls t() on every binding in order. TryConsumeAlias calls Commit after a failed
            /// bind, and ReleaseAlias calls it directly.
            /// </summary>
            public void Commit()
            {
                foreach (GroupExpression expression in order)
                {
                    kfq binding = entries.c(expression);
                    binding.t();
                }
            }
        }
    }
}
