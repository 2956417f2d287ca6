/*
 * A SelectCommand2 variant that skips preparation and result wrapping. CreateStatement goes
 * straight to CreatePlan, and every non-null prepared statement has its pf() value passed through
 * s().i(true).G() and set back with lw.
 */
using QueryRewriting;

namespace QueryRewriting
{
    internal class DerivedSelectCommand : SelectCommand2
    {
        /// <summary>
        /// Left empty, so the coercion and pseudo-column rewriting in
        /// SelectCommand2.PrepareForExecution does not run.
        /// </summary>
        public override void PrepareForExecution()
        {
        }

        protected internal override ISqlContext CreatePreparedStatement(IDataSource dataSource, IOptions options)
        {
            ISqlContext statement = base.CreatePreparedStatement(dataSource, options);
            if (statement != null)
            {
                statement.lw(statement.pf().s().i(true).G());
            }
            return statement;
        }

        public override DataReaderWrapper CreateStatement()
        {
            DataReaderWrapper reader = this.CreatePlan();
            return reader;
        }

        protected internal override DataReaderWrapper WrapStatement(DataReaderWrapper reader)
        { 
            return reader;
        }
    }
}
