/*
 * Abstract base for handlers that build a DataReader from a statement. Callers set the statement
 * and execution context before calling Build, as DbQueryBuilder does for ExecSp.
 */
using System.Diagnostics.CodeAnalysis;

namespace QueryEngine
{
    internal abstract class SpecialQueryHandler
    {
        /// <summary>
        /// Held for subclasses; set once by the constructor.
        /// </summary>
        protected internal DataConnection database;
        protected internal ExecutionContext context;
        protected internal DbRequest statement;

        public SpecialQueryHandler(DataConnection database)
        {
            this.database = database;
        }
        
        public void SetContext(ExecutionContext context)
        {
            this.context=context;
        }
        
        public void SetStatement(DbRequest statement)
        {
            this.statement=statement;
        }

        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Keep implementation unchanged.")]
        public abstract DataReader Build(int rowLimit);
    }
}
