/*
 * Extends FilterBase with an optional policy object that can veto filters, deferrals and count
 * queries. Execute resets the per-run fields under a lock on the instance, runs the base visit,
 * and throws any Failure recorded during it. During the visit jj builds Query from the request's
 * bindings and asks CreatePolicy for a policy, which is null unless a subclass overrides it. With
 * no policy each check defers to the base class; with one, the policy can only narrow the base
 * answer, and any exception it throws counts as false.
 */
namespace App.Buffers {
    using System;

    /// <summary>
    /// Visitor to allow updating criteria to be complete
    /// </summary>
    internal abstract class PolicyFilterBase : FilterBase {
        /// <summary>
        /// Determine extra params
        /// </summary>
        protected internal nCE Policy;

        /// <summary>
        /// Primary param
        /// </summary>
        protected internal IBindingSet Query;

        /// <summary>
        /// Handle any exception from set up or visit phase.
        /// </summary>
        protected internal System.Exception Failure = default;

        /// <inherits/>
        public override YXH Execute(SQ statement) {
            YXH result;
            lock (this) {
                // Cleared first so state from a previous run on this instance is neither thrown
                // nor reused; the lock keeps concurrent runs from sharing these fields.
                this.Failure = null;
                this.Policy = null;
                this.Query = null;
                result = base.Execute(statement);
                if (this.Failure != null) {
                    throw Failure;
                }
                return result;
            }
        }

        /// <summary>
        /// Visitor to gather extra params
        /// </summary>
        /// <returns>configured visitor, or null</returns>
        protected internal virtual nCE CreatePolicy(IBindingSet bindings, ServiceContext context) {
            return (nCE)null;
        }

        /// <inherits/>
        protected internal override YXH jj(IRestRequest request) {
            // build up options
            try {
                // Bindings and policy are built only when request.dr().Q() returns null; otherwise
                // Policy stays null from Execute and base behaviour applies.
                if (request.dr().Q() == null) {
                    KeyValueMap<string, IBindingSet> bindings = ((IRequestContext)(object)bmv).g(request, YRH.I("*=*"));
                    this.Query = new IBindingSet();
                    ColumnEnumerator keys = bindings.U();
                    while (keys.Tk()) {
                        string key = (string)keys.fz();
                        // Every binding set in the map is added into one combined Query.
                        this.Query.D((vF<IBindingColumn>)bindings.K(key));
                    }

                    Policy = CreatePolicy(Query, request);
                }
            } catch (System.Exception) {
                // ignore, don't set the visitor.
            }
            // Runs whether or not building the policy failed, since the catch above swallows that
            // error and leaves Policy unset.
            YXH result = base.jj(request);
            ApplyFilterParameters();
            return result;
        }

        /// <inherits/>
        protected internal override bool ValidateFilter(YQX filter) {
            bool valid;
            if (Policy == null) {
                return base.ValidateFilter(filter);
            } else {
                try {
                    valid = Policy.fa(filter);
                } catch (System.Exception) {
                    valid = false;
                }
                // A rejected filter passes the policy's Value-kind parameters on through
                // CollectParameters.
                if (!valid) {
                    CollectParameters(XnH.Value);
                }
                return valid;
            }
        }

        /// <inherits/>
        protected internal override bool ShouldDefer(YZj item) {
            if (Policy == null) {
                return base.ShouldDefer(item);
            } else {
                try {
                    // The policy is asked only when the base already says true, so the result is
                    // true only when both agree.
                    if (base.ShouldDefer(item)) {
                        return Policy.fH(item);
                    }
                } catch (System.Exception) {
                    return false;
                }
                return false;
            }
        }

        /// <inherits/>
        protected internal override bool IsCountQuery(Record query) {
            if (Policy == null) {
                return base.IsCountQuery(query);
            } else {
                try {
                    if (base.IsCountQuery(query)) {
                        // Same narrowing as ShouldDefer: base and policy must both return true.
                        return Policy.fs(query);
                    }
                } catch (System.Exception) {
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Iterate over the gathered parameters, passing on those of the given kind
        /// </summary>
        /// <param name="kind">the parameter kind</param>
        private void CollectParameters(XnH kind) {
            ItemEnumerator<StateEntry> entries = Policy.Tc().L();
            try {
                while (true == entries.MoveNext()) {
                    StateEntry entry = (StateEntry)entries.get_Current();
                    // Entries of other kinds are skipped.
                    if (entry.Kind == kind) {
                        n(entry.Value, kind);
                    }
                }
            } finally {
                if (entries != null) {
                    ((System.IDisposable)entries).Dispose();
                }
            }
        }

        /// <summary>
        /// Pass in any IQuery provided filter params not replaced by the criteria
        /// </summary>
        private void ApplyFilterParameters() {
            KeyValueMap<object, object> replaced = F();
            if (null == replaced) {
                return;
            }
            // values
            IntList<object> values = bna.K(XnH.Value);
            int index;
            if (values != null) {
                for (index = 0; index < values.qX(); index++) {
                    object value = values.lH(index);
                    // An item is replaced only when it is a YQu and a key of the replaced map; for
                    // [q, "x"] with q in the map the list becomes [q.I(), "x"].
                    if(value is YQu && replaced.ContainsKey(value)) {
                        values.m(index, ((YQu)value).I());
                    }
                }
            }
            // The j list, when present, gets the same in-place replacement.
            if (this.j != null) {
                for (index = 0; index < this.j.qX(); index++) {
                    object value = this.j.lH(index);
                    if(value is YQu && replaced.ContainsKey(value)) {
                        this.j.m(index, ((YQu)value).I());
                    }
                }
            }
        }
    }
}
