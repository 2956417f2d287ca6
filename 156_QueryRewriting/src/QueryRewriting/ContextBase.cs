/*
 * Holds the state shared by query-evaluation contexts: a date-string flag, a lazily filled table
 * of system variables and a lazily created table of user variables. Subclasses supply the host,
 * converters, formatter and expression compilation. The variable methods here treat a missing
 * table as empty, so reads work before any write.
 */
namespace QueryRewriting
{
    internal abstract class ContextBase
    {
        protected bool useDateTimeStrings;
        protected PropertyDictionary<string, object> systemVariables;
        protected PropertyDictionary<string, object> variables;

        public abstract IConnectionHost GetHost();
        public abstract IValueConverter2 GetPrimaryTable();
        public abstract IValueConverter2 GetSecondaryTable();
        public abstract IFormatter GetConnectionInfo();
        public abstract IValueEvaluator GetQueryFormatter();
        public abstract ColumnInfo2 FindFunction(Expression2 expression);
        public abstract IExpression CompileExpression(AliasedColumn column);
        public abstract bool AcceptsDateTimeStrings();
        public abstract PropertyDictionary<string, object> GetSystemVariables();

        /// <summary>
        /// Returns null while no variable has ever been set, because the table is only created by
        /// SetVariable.
        /// </summary>
        public virtual object GetVariable(string name)
        {
            if (this.variables == null)
            {
                return null;
            }
            return this.variables.Y(name);
        }

        /// <summary>
        /// Creates the table on first write. A null value for a key already present goes to the
        /// single-argument W call instead of being stored. A null value for an absent key still
        /// reaches the two-argument call.
        /// </summary>
        public virtual void SetVariable(string name, object value)
        {
            if (this.variables == null)
            {
                this.variables = new PropertyDictionary<string, object>();
            }
            if (value == null && this.variables.ContainsKey(name))
            {
                this.variables.W(name);
                return;
            }
            this.variables.W(name, value);
        }

        /// <summary>
        /// Leaves the table allocated, so later writes reuse it.
        /// </summary>
        public virtual void ClearVariables()
        {
            if (this.variables != null)
            {
                this.variables.Clear();
            }
        }
    }
}
