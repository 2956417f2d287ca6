/*
 * Query scope that also carries a grouped flag, a scope kind, its own list of source expressions
 * and a lazily created set of lowercased alias names. Copying goes through CopyFrom. A clone, or a
 * scope built from another AliasScope, gets its own copies of the sources and the alias set. A
 * scope built from any other QueryScope starts with empty sources and no alias set.
 */
using System;
using System.Collections.Generic;

namespace DataProviders {
    internal sealed partial class AliasScope : QueryScope {
        private bool grouped;
        private System.Collections.Generic.HashSet<string> aliases;
        /// <summary>
        /// From another AliasScope the grouped flag and kind are carried over; from any other scope
        /// they default to true and Base.
        /// </summary>
        public AliasScope(QueryScope other) : this(other, other is AliasScope ? ((AliasScope)other).grouped : true, other is AliasScope ? ((AliasScope)other).kind : ScopeKind.Base) {
        }
        private ExprList<ExprNode> sources = new ExprList<ExprNode>();
        private ScopeKind kind = ScopeKind.Base;
        public AliasScope(QueryScope other, bool isGrouped, ScopeKind scopeKind) : base(((CommandParameters)other).l()) {
            grouped = isGrouped;
            kind = scopeKind;
            // Runs after grouped and kind are assigned, and replaces the sources list set by the
            // field initializer.
            CopyFrom(other);
        }
        public ExprList<ExprNode> GetSources2() {
            ExprList<ExprNode> result = this.sources;
            return result;
        }
        public override object Clone() {
            AliasScope copy = new AliasScope(this);
            object result = copy;
            return result;
        }
        protected override void CopyFrom(CommandParameters other) {
            base.CopyFrom(other);
            bool notScope = !(other is AliasScope);
            if (!notScope) {
                AliasScope scope = (AliasScope)other;
                // Sources are copied through Mk() and alias names into a new set, so later changes
                // to this scope don't reach the other one; when the other scope has no alias set,
                // this one keeps its own.
                sources = (ExprList<ExprNode>)scope.sources.Mk();
                notScope = scope.aliases == null;
                if (!notScope) {
                    aliases = new System.Collections.Generic.HashSet<string>();
                    foreach (string alias in scope.aliases) {
                        aliases.Add(alias);
                    }
                }
            } else {
                sources = new ExprList<ExprNode>();
            }
        }
        public bool IsGrouped2() {
            bool result = grouped;
            return result;
        }
        public bool IsBase() {
            bool result = kind == ScopeKind.Base;
            return result;
        }
        public bool IsJoined() {
            bool result = kind == ScopeKind.Joined;
            return result;
        }
        public void RegisterAlias(Mid item) {
            string name;
            bool exists = !(aliases == null);
            if (!exists) {
                aliases = new System.Collections.Generic.HashSet<string>();
            }
            // Names are stored lowercased, so HasAlias matches "T1" against a registered "t1". A
            // null schema name is skipped, though the set has already been created.
            name = item.GetSchemaName();
            exists = name == null;
            if (!exists) {
                aliases.Add(name.ToLower());
            }
        }
        public bool HasAlias(Mid item) {
            // A missing set or a null schema name gives false rather than throwing.
            bool found = aliases != null && item.GetSchemaName() != null && aliases.Contains(item.GetSchemaName().ToLower());
            return found;
        }
    }
}
