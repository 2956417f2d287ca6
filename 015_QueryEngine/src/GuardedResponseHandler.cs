/*
 * Applies the same guarded setup to a query validator. ValidateQuery prepares Builder for a select
 * over the table and stores any setup exception. CreateTransaction then rethrows that exception
 * after the base run, under a lock on the instance. The validator's checks for filters, orderings
 * and select items are answered by the builder. Each check returns false when no builder exists or
 * when the builder throws. Filters the builder refuses are turned into issues by ReportFailures,
 * which reads the builder's failure list.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
    internal abstract class GuardedResponseHandler : QueryValidator2
    {
        protected internal QueryBuilder Builder;
        protected internal ColumnSet TableSchema;
        protected internal Exception PendingError;

        public abstract void Prepare();

        #region IProcessor Members

        public override IRecordInfo CreateTransaction(DbCommandRequest request)
        {
            lock (this)
            {
                // Cleared before each run so that an error from an earlier transaction is not
                // rethrown.
                PendingError = null;
                IRecordInfo ywResults = base.CreateTransaction(request);

                if (PendingError != null)
                {
                    throw PendingError;
                }

                return ywResults;
            }
        }

        #endregion

        #region IParseProcessor Members

        protected internal override IRecordInfo ValidateQuery(ColumnDef source)
        {
            try
            {
                TableSchema = ConnectionHelper.GetColumnSet(this.Provider, source.GetTableName());

                Prepare();

                Builder.SetSchema(TableSchema);
                Builder.SetMode(ColumnKind.SELECT);
                Builder.SetItemKey(source.GetTableName());
                Builder.SetRequest(source);

            }
            catch (Exception ex)
            {
                PendingError = ex;
            }

            IRecordInfo t = base.ValidateQuery(source);
            return t;
        }

        #endregion

        #region IParseLibrary Members

        protected internal override bool IsFormulaSupported(ITerm term)
        {
            bool bResult;

            if (Builder == null)
            {
                return false;
            }

            try
            {
                bResult = Builder.ApplyCondition(term, null, false);

                // When the builder refuses a filter, the refused terms it recorded at the
                // decomposition-error level are added as issues.
                if (!(bResult))
                {
                    ReportFailures(Level.KonotoriOdataDecompositionError);
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        protected internal override bool IsOrderBySupported(IOrderItem item)
        {
            bool bResult;

            if (Builder == null)
            {
                return false;
            }

            try
            {
                // The base validator is asked first, and only an ordering it accepts is passed to
                // the builder, whose base version accepts every ordering.
                if (base.IsOrderBySupported(item))
                {
                    bResult = Builder.ApplyOrdering(item);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        protected internal override bool IsSelectItemSupported(INode item)
        {
            bool bResult;

            if (Builder == null)
            {
                return false;
            }

            try
            {
                // In the same way, the builder's IsIncluded decides only for items the base
                // validator already accepts.
                if (base.IsSelectItemSupported(item))
                {
                    bResult = Builder.IsIncluded(item);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        #endregion

        #region ICondition Management and Error Processing ... 

        protected internal void ReportFailures(Level level)
        {
            // Walks every recorded failure and reports those at the given level. An Exists
            // condition is unwrapped to its inner term, and that inner term is written back into
            // the failure entry before it is reported, so later reads see the unwrapped term.
            ItemEnumerator<PendingFilter> iter = Builder.GetFailures().Iterate();

            try
            {
                while (iter.MoveNext())
                {
                    PendingFilter je = iter.Current;

                    if (je.Kind == level)
                    {
                        if (je.Value is ExistsCondition)
                        {
                            je.Value = ((ExistsCondition)je.Value).GetInner();
                        }

                        AddIssue(je.Value, level);
                    }
                }
            }
            finally
            {
                if (iter != null)
                {
                    iter.Dispose();
                }
            }
        }

        #endregion

        protected GuardedResponseHandler()
        {
        }
    }
}
