/*
 * Expression for a named variable that may hold an SqlValue as its scope. The constructor chain
 * fills in the name, prefixed flag, scope and qualifier, using null or false for whatever a
 * shorter constructor leaves out. When no scope is set, GetScope falls back to a new empty value,
 * GetValue and GetScopeName to null, and GetScopeId to -99. The three shared instances (empty,
 * missing, anonymous) are never copied: Clone and WithName return them as they are, and for any
 * other node the copy gets a clone of the scope.
 */
namespace QueryRewriting
{
    /// <summary>Expression naming a variable, optionally bound to a value.</summary>
    public sealed class VariableExpression : QueryRewriting.Expression
    {
        /// <summary>
        /// The only mutable field, changed by SetScope and CopyFrom; name, prefixed flag and
        /// qualifier stay fixed after construction.
        /// </summary>
        private QueryRewriting.SqlValue scope;
        private readonly string name;
        private readonly bool prefixed;
        private readonly string qualifier;
        /// <summary>
        /// Builds an unnamed variable whose scope is a new SqlValue of the given kind and text.
        /// </summary>
        public VariableExpression(QueryRewriting.ValueKind kind, string text) : this((string)null, new QueryRewriting.SqlValue(kind, text))
        {}
        public VariableExpression(string name) : this(name, (QueryRewriting.SqlValue)null)
        {}
        public VariableExpression(QueryRewriting.SqlValue scope) : this((string)null, scope)
        {}
        public VariableExpression(string name, QueryRewriting.SqlValue scope) : this(name, false, scope)
        {}
        public VariableExpression(string name, bool prefixed, QueryRewriting.SqlValue scope) : this(name, prefixed, scope, (string)null)
        {}
        public VariableExpression(string name, bool prefixed, QueryRewriting.SqlValue scope, string qualifier)
        {
            this.scope = scope;
            this.name = name;
            this.prefixed = prefixed;
            this.qualifier = qualifier;
        }
        public bool IsPrefixed()
        {
            bool result = prefixed;
            return result;
        }
        /// <summary>
        /// Never returns null: without a scope it gives a fresh empty value on each call, so
        /// HasScope is the way to tell a missing scope from an empty one.
        /// </summary>
        public override QueryRewriting.SqlValue GetScope()
        {
            QueryRewriting.SqlValue result;
            bool hasScope = !(scope == null);
            if (!hasScope)
            {
                result = QueryRewriting.SqlValue.CreateEmpty();
            }
            else
            {
                result = scope;
            }
            return result;
        }
        public override bool HasScope()
        {
            bool result = !(scope == null);
            return result;
        }
        public bool HasName()
        {
            // An empty name is treated the same as a null one.
            bool result = name != null && !name.Equals("");
            return result;
        }
        public string GetName()
        {
            string result = name;
            return result;
        }
        public object GetValue()
        {
            object result;
            bool noScope = scope == null;
            if (!noScope)
            {
                // A missing scope and a scope whose IsNull is true both give null, so a null
                // result does not tell these two apart.
                bool hasValue = !scope.IsNull();
                if (!hasValue)
                {
                    result = null;
                }
                else
                {
                    result = scope.GetValue();
                }
            }
            else
            {
                result = null;
            }
            return result;
        }
        public string GetScopeName()
        {
            string result;
            bool noScope = scope == null;
            if (!noScope)
            {
                result = scope.GetName(null);
            }
            else
            {
                result = null;
            }
            return result;
        }
        public int GetScopeId()
        {
            int result;
            bool noScope = scope == null;
            if (!noScope)
            {
                result = scope.GetId();
            }
            else
            {
                result = -99;
            }
            return result;
        }
        public string FormatWithPrefix(QueryRewriting.ParameterBuilder builder)
        {
            // When the builder gives no format, "@{0}" is used, and the name from index 1 onward
            // fills the placeholder; for example, name ":id" with the default format gives "@id".
            string format = QueryRewriting.StringUtil2.DefaultIfEmpty(builder.GetParameterFormat(), "@{0}");
            string bareName = "";
            string result;
            // For a null or empty name, bareName stays empty and Substring is never called.
            bool noName = name == null || !(name.Length > 0);
            if (!noName)
            {
                bareName = QueryRewriting.StringHelper.Substring(name, 1);
            }
            string template = format;
            string[] arguments = new string[1];
            arguments[0] = bareName;
            result = QueryRewriting.StringUtil2.Format(template, arguments);
            return result;
        }
        public void SetScope(QueryRewriting.SqlValue value)
        {
            scope = value;
        }
        public override object Clone()
        {
            QueryRewriting.VariableExpression copy;
            object result;
            // The three shared instances are compared by reference and returned unchanged, so
            // identity checks against GetEmpty, GetMissing and GetAnonymous still hold for their
            // clones.
            bool copyable = !((object)this == (object)EmptyInstance) && !((object)this == (object)MissingInstance) && !((object)this == (object)AnonymousInstance);
            if (!copyable)
            {
                result = this;
            }
            else
            {
                // The name, prefixed flag and qualifier pass to the new node; CopyFrom copies
                // the scope.
                copy = new QueryRewriting.VariableExpression(name, prefixed, null, qualifier);
                copy.CopyFrom(this);
                result = copy;
            }
            return result;
        }
        public QueryRewriting.VariableExpression WithName(string newName)
        {
            QueryRewriting.VariableExpression copy, result;
            bool copyable = !((object)this == (object)EmptyInstance) && !((object)this == (object)MissingInstance) && !((object)this == (object)AnonymousInstance);
            if (!copyable)
            {
                result = this;
            }
            else
            {
                // The result has newName and a clone of this node's scope, because CopyFrom copies
                // only the scope.
                copy = new QueryRewriting.VariableExpression(newName, null);
                copy.CopyFrom(this);
                result = copy;
            }
            return result;
        }
        protected override void CopyFrom(QueryRewriting.Expression source)
        {
            QueryRewriting.VariableExpression other = (QueryRewriting.VariableExpression)source;
            // The scope is cloned, not shared, so the two nodes never hold the same SqlValue
            // object; a null scope stays null.
            scope = other.scope == null?null:(QueryRewriting.SqlValue)other.scope.Clone();
        }
        public static QueryRewriting.VariableExpression GetEmpty()
        {
            QueryRewriting.VariableExpression result = EmptyInstance;
            return result;
        }
        public static QueryRewriting.VariableExpression GetMissing()
        {
            QueryRewriting.VariableExpression result = MissingInstance;
            return result;
        }
        public static QueryRewriting.VariableExpression GetAnonymous()
        {
            QueryRewriting.VariableExpression result = AnonymousInstance;
            return result;
        }
        /// <summary>
        /// Static fields are initialized in textual order when the type is first used; each takes
        /// its scope from the matching SqlValue factory.
        /// </summary>
        private static readonly QueryRewriting.VariableExpression EmptyInstance = new QueryRewriting.VariableExpression(QueryRewriting.SqlValue.CreateEmpty());
        private static readonly QueryRewriting.VariableExpression MissingInstance = new QueryRewriting.VariableExpression(QueryRewriting.SqlValue.CreateMissing());
        private static readonly QueryRewriting.VariableExpression AnonymousInstance = new QueryRewriting.VariableExpression(QueryRewriting.SqlValue.CreateAnonymous());
    }
}
