namespace QueryRewriting {
    /**
     * Rewrites a query and merges the result with a constrained rewrite of the same query.
     */
    internal class QueryTranslator : ConnectionAdapter {
        public QueryTranslator(IConnectionHost ic) : base(ic) {
        }

        public IKeyStoreSource Rewrite(CacheRequest request) {
            // The first pass is unconstrained; its outcome is handed to the visitor and merged
            // with the constrained pass.
            var result = GetItemByRef(request);
            var visitor = new ReferenceVisitor(result);
            result = visitor.GetItemByRef(request);
            return result;
        }
    }

    /**
     * Constrains a query to column references on the visited tables.
     */
    internal sealed class ReferenceVisitor : SqlQueryValidator {
        private IKeyStoreSource raw;
        private bool substitutable;
        /// <summary>
        /// Remains true only when IsColumnAllowed is never called, that is, when no table or join
        /// is visited.
        /// </summary>
        private bool noTableVisited = true;

        internal ReferenceVisitor(IKeyStoreSource raw) {
            this.raw = raw;
        }

        public override IKeyStoreSource GetItemByRef(CacheRequest sql) {
            var result = base.GetItemByRef(sql);
            var udt = new ResultSetMerger(raw, result, substitutable, noTableVisited);
            return udt;
        }

        protected internal override bool IsFunctionAllowed(Expression2 x, IQueryBuilder builder) {
            // Only column references pass as function arguments.
            var member = x is ColumnReference;
            return member;
        }

        protected internal override bool IsColumnAllowed(SelectQuery query) {
            // Recording the visit must come before the type check, since the merger reads this
            // flag even when the table is rejected.
            noTableVisited = false;

            var match = query != null && TypeMapper.IsUserDefinedType(query.GetCatalog(), query.GetSchema(), query.GetName());
            // Once a user-defined type is seen the flag stays set for the rest of the pass.
            if (match) substitutable = true;
            return match;
        }

        /// <summary>
        /// The expression, limit, offset, grouping, having, order and union checks below always
        /// refuse, so the constrained pass admits only table and column references.
        /// </summary>
        protected internal override bool IsExpressionAllowed(Expression x, IQueryBuilder builder) {
            bool match = false;

            return match;
        }

        protected internal override bool IsLimitAllowed(Expression limit) {
            var match = false;

            return match;
        }

        protected internal override bool IsOffsetAllowed(Expression offset) {
            var match = false;

            return match;
        }

        protected internal override bool IsGroupByAllowed(Expression x, IQueryBuilder builder) {
            bool match = false;

            return match;
        }

        protected internal override bool IsHavingAllowed(PredicateNode having, IQueryBuilder builder) {
            var match = false;

            return match;
        }

        protected internal override bool IsJoinAllowed(TableSource x, IQueryBuilder builder) {
            // Called only for its effect on the two flags; every join is still refused.
            IsColumnAllowed(x.GetQuery());
            bool match = false;
            return match;
        }

        protected internal override bool IsOrderByAllowed(OrderItem x, IQueryBuilder builder) {
            bool match = false;
            return match;
        }

        protected internal override bool IsUnionAllowed(JoinNode union) {
            var match = false;
            return match;
        }
    }

    /**
     * Merges the outcome of a raw query with the outcome of its constrained form.
     */
    internal sealed class ResultSetMerger : IKeyStoreSource {
        private bool substitutable;
        private bool noTableVisited;
        private PropertyDictionary<object, object> tokens = new PropertyDictionary<object, object>();
        private PropertyDictionary<ContextKey, ResultList<object>> substitutions = new PropertyDictionary<ContextKey, ResultList<object>>();
        private ResultKind state = ResultKind.Fail;

        internal ResultSetMerger(IKeyStoreSource raw, IKeyStoreSource udt, bool substitutable, bool noTableVisited) {
            this.substitutable = substitutable;
            this.noTableVisited = noTableVisited;
            Merge(raw, udt);
        }

        /**
        * Merges the two queries.
        */

        private void Merge(IKeyStoreSource raw, IKeyStoreSource udt) {
            // without any visited table the query is accepted as it is
            if (noTableVisited) {
                state = ResultKind.Success;
                return;
            }

            // obtain union of states
            var nRaw = raw.GetKeyInfo();
            var nUdt = udt.GetKeyInfo();
            // The constrained outcome is the default state, and a success in either pass overrides
            // it.
            state = nUdt;

            // check for tentative query
            if (nRaw == ResultKind.Success || nUdt == ResultKind.Success) {
                // Success in either pass is turned into Substitutable when a user-defined type was
                // seen.
                state = substitutable ? ResultKind.Substitutable : ResultKind.Success;
            }
            // check for substitutions
            else if (nUdt == ResultKind.Fail && nRaw == ResultKind.Substitutable) {
                // fail condition
                if (substitutions.GetCount() == 0) {
                    state = ResultKind.Fail;
                }
            }

            // combine substitutes of both queries
            if (state == ResultKind.Substitutable) {
                var rSubs = raw.GetChains();
                var uSubs = udt.GetChains();
                AddSubstitutions(rSubs);
                AddSubstitutions(uSubs);
            }
        }

        /*
         * Combines two sets of substitutions.
         */

        private void AddSubstitutions(PropertyDictionary<ContextKey, ResultList<object>> subs) {
            // ignore empty substitutions
            if (subs == null) return;

            // fill existing substitutions
            foreach (var key in subs.GetKeys()) {
                // obtain existing values in substitution
                var ex = substitutions.ContainsKey(key) ? substitutions.Get(key) : null;

                // get existing values or create new collection
                if (ex == null) {
                    ex = new ResultList<object>();
                }

                // obtain new values
                var nw = subs.Get(key);
                // if new values exist, add it
                if (nw != null) {
                    foreach (var value in nw) {
                        // Values are appended without removing duplicates, so a key found in both
                        // passes keeps the values of each pass.
                        ex.Add(value);
                    }
                }

                // store back
                substitutions.Set(key, ex);
            }
        }

        public ResultKind GetKeyInfo() {
            return state;
        }

        public ConnectionSource GetPolicy() {
            return null;
        }

        public ResultList<object> GetCertificates() {
            return null;
        }

        public PropertyDictionary<ContextKey, ResultList<object>> GetChains() {
            return substitutions;
        }

        public PropertyDictionary<object, object> GetTokens() {
            return tokens;
        }
    }
}
