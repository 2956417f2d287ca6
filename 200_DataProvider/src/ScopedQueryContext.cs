/*
 * Wraps an inner statement as a nested scope. Name, catalog, depth, flag, column names and options
 * are delegated to the inner statement. The plan, parameter bindings, named containers, settings
 * and owner are kept locally. Scopes can nest, and both parameter lookup and container lookup walk
 * outward through the chain of inner IScopeContext objects. The plan is either passed in or
 * rebuilt from the target node's values, with missing values filled by name from the innermost
 * scope's plan.
 */
namespace DataProvider {
    using System;

    internal sealed class ScopedQueryContext
     : IScopeContext
     , EvdeFenStatement
     , IProvider2
     {
        private EvdeFenStatement
        statement;
        private NamedItem
        settings;
        private QualifiedName
        activeKey;
        private ConnectionProperties<string, IContainerNode>
        containers;
        private TypedValueList
        plan;
        /// <summary>
        /// A two-level map holding, for each binding key, a map of named entries; only "LIMIT" is
        /// written here.
        /// </summary>
        private ConnectionProperties<object, ConnectionProperties<string, object>>
        parameters;
        /// <summary>
        /// A non-null owner marks the scope as frozen; see IsFrozen.
        /// </summary>
        private ExecutionState2
        contextOwner = null;
        public ScopedQueryContext(EvdeFenStatement statement, NamedItem item, TypedValueList plan, ExecutionState2 owner)
        {
            this.statement = statement;
            this.settings = item;
            this.contextOwner = owner;
            // A supplied plan is used as is; only a null plan triggers resolution.
            this.plan = plan == null ? ResolveColumns(statement, item) : plan;
            // Takes the first non-null parameter map found along the chain. That may be the very
            // map object of an enclosing scope, so bindings added later through RegisterBinding
            // can be seen there as well.
            this.parameters = FindParameters(statement);

        }

        private static ConnectionProperties<object, ConnectionProperties<string, object>>
        FindParameters(EvdeFenStatement statement)
        {
            // Stops at the first statement that is not a scope context, and returns null if no
            // scope along the way has parameters.
            while (statement is IScopeContext)
            {
                ConnectionProperties<object, ConnectionProperties<string, object>> found = ((IScopeContext)statement).GetParameters();
                if (found != null)
                {
                    return found;
                }
                statement = ((IScopeContext)statement).GetInner();
            }
            return null;
        }

        private static TypedValueList
        ResolveColumns(EvdeFenStatement statement, NamedItem item)
        {
            // Descends until the next inner statement is not a scope context. The plan therefore
            // comes from the innermost scope, or from the statement itself when it is not a scope
            // at all.
            while (statement is IScopeContext && ((IScopeContext)statement).GetInner() is IScopeContext)
            {
                statement = ((IScopeContext)statement).GetInner();
            }
            TypedValueList current = statement.GetPlan();
            ColumnSchemaRow node = item.GetTarget().GetNode();
            // When the target node has no values, the plan that was found is returned unchanged
            // rather than copied.
            if (node.Y() == null || node.Y().GetCount() == 0)
            {
                return current;
            }
            TypedValueList resolved = new TypedValueList();
            ItemListEnumerator<ValueExpression> values = node.Y().GetEnumerator();
            try
            {
                while (values.MoveNext())
                {
                    ValueExpression value = values.get_Current();
                    Object raw = value.GetRawValueObject();
                    int typeCode = value.GetTypeCode();
                    // Only values without a raw value are looked up; values that already carry one
                    // keep their own type code.
                    if (raw == null)
                    {
                        ItemListEnumerator<TypedValue> existing = current.GetEnumerator();
                        try
                        {
                            while (existing.MoveNext())
                            {
                                TypedValue candidate = existing.get_Current();
                                String candidateName = candidate.GetText();
                                // A leading "@" is ignored on both sides and case does not matter,
                                // so a value named "@Id" picks up a plan entry named "ID".
                                if (candidateName.StartsWith("@"))
                                {
                                    candidateName = candidateName.Substring(1);
                                }
                                String valueName = value.GetName();
                                if (valueName.StartsWith("@"))
                                {
                                    valueName = valueName.Substring(1);
                                }
                                if (StringHelper2.EqualsIgnoreCase(candidateName, valueName))
                                {
                                    raw = candidate.GetValue();
                                    // The plan entry's size becomes the type code of the new
                                    // entry.
                                    typeCode = candidate.GetSize();
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (existing != null)
                            {
                                ((IDisposable)existing).Dispose();
                            }
                        }
                    }
                    // Unmatched values are still added, with a null value and their own type code,
                    // and every entry keeps the value's original name, including any "@".
                    TypedValue entry = new TypedValue(value.GetName(), typeCode, raw);
                    resolved.Add(entry);
                }
            }
            finally
            {
                if (values != null)
                {
                    ((IDisposable)values).Dispose();
                }
            }
            return resolved;
        }
        public ConnectionProperties<object, ConnectionProperties<string, object>>
        GetParameters()
        {
            ConnectionProperties<object, ConnectionProperties<string, object>> result = this.parameters;
            return result;
        }

        public void RegisterBinding(QualifiedName key, Expression limit)
        {
            // A null key or limit is ignored without creating the map.
            if (key == null || limit == null)
            {
                return;
            }
            if (this.parameters == null)
            {
                this.parameters = new ConnectionProperties<object, ConnectionProperties<string, object>>();
            }
            ConnectionProperties<string, object> entry;
            if (this.parameters.ContainsKey(key))
            {
                entry = this.parameters.j(key);
            }
            else
            {
                entry = new ConnectionProperties<string, object>();
                this.parameters.I(key, entry);
            }
            // Stores the limit under this key, replacing any earlier LIMIT entry for it.
            entry.I("LIMIT", limit);
        }

        public Expression
        GetBinding(QualifiedName key)
        {
            Expression result;
            if (this.parameters != null && this.parameters.ContainsKey(key))
            {
                ConnectionProperties<string, object> entry = this.parameters.j(key);
                // Returns null when the key exists but has no LIMIT entry, and also when the key
                // or the whole map is missing.
                return entry.ContainsKey("LIMIT") ? (Expression)entry.j("LIMIT") : null;
            }
            else
            {
                result = null;
            }
            return result;
        }

        public EvdeFenStatement GetInner()
        {
            EvdeFenStatement result = this.statement;
            return result;
        }

        public IDatabase GetCatalog()
        {
            IDatabase result = this.statement.GetCatalog();
            return result;
        }

        public String GetName()
        {
            String result = this.statement.GetName();
            return result;
        }

        public NamedItem GetSettings()
        {
            NamedItem result = this.settings;
            return result;
        }

        public void SetSettings(NamedItem item)
        {
            this.settings = item;
        }

        public TypedValueList GetPlan()
        {
            TypedValueList result = this.plan;
            return result;
        }

        public void ApplyPlan(TypedValueList plan)
        {
        }

        public void Reset()
        {
            return;
        }

        public int GetDepth()
        {
            int result = this.statement.GetDepth();
            return result;
        }

        public void SetDepth(int depth)
        {
            this.statement.SetDepth(depth);
        }

        public bool GetFlag()
        {
            bool result = this.statement.GetFlag();
            return result;
        }

        public void SetFlag(bool flag)
        {
            this.statement.SetFlag(flag);
        }

        public EvdeFenStatement GetProviderValue()
        {
            EvdeFenStatement result = this.statement;
            return result;
        }

        public void SetScope(ExecutionState2 owner)
        {
            this.contextOwner = owner;
        }

        public ExecutionState2
        GetContextOwner()
        {
            ExecutionState2 result = this.contextOwner;
            return result;
        }

        /// <summary>
        /// True once an owner is set, either by the constructor or by SetScope; SetScope(null)
        /// makes it false again.
        /// </summary>
        public bool IsFrozen()
        {
            bool result = this.contextOwner != null;
            return result;
        }

        public void SetOwnerBinding(QualifiedName key)
        {
            this.activeKey = key;
        }

        public QualifiedName
        GetActiveKey()
        {
            QualifiedName result = this.activeKey;
            return result;
        }

        public void RegisterContainer(String name, IContainerNode container)
        {
            if (this.containers == null)
            {
                this.containers = new ConnectionProperties<string, IContainerNode>();
            }
            // Names are lowercased, so registration and FindContainer lookups ignore case.
            this.containers.I(name.ToLower(), container);
        }

        private IContainerNode FindParentContainer(String name)
        {
            // Searches outward only when the inner statement is itself a scope; otherwise the
            // search ends with null.
            IContainerNode container = this.statement is IScopeContext ? ((IScopeContext)this.statement).FindContainer(name) : null;
            return container;
        }

        public IContainerNode
        FindContainer(String name)
        {
            IContainerNode container;
            if (this.containers == null)
            {
                // With no local containers, the name is passed outward as given; an enclosing
                // ScopedQueryContext lowercases it itself.
                container = this.FindParentContainer(name);
            }
            else
            {
                name = name.ToLower();
                // Local containers shadow those of enclosing scopes that have the same lowercased
                // name.
                container = this.containers.ContainsKey(name) ? this.containers.j(name) : this.FindParentContainer(name);
            }
            return container;
        }

        public String[] GetColumnNames()
        {
            String[] result = this.statement.GetColumnNames();
            return result;
        }

        public String
        ResolveName(String name)
        {
            String result = this.statement.ResolveName(name);
            return result;
        }
        public void SetProperty(string name, string value) { statement.SetProperty(name, value); }

        public ParameterTable GetOptions()
        {
            ParameterTable result = this.statement.GetOptions();
            return result;
        }
    }
}
