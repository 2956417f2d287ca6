/*
 * Lets errors raised while setting up the query builder for a response surface after the base
 * processing instead of stopping it. ProcessResponse loads the table's column set, calls Prepare
 * and configures Builder for a select over that table, storing any exception in PendingError
 * before running the base step. ProcessSynchronized holds a lock on the instance, clears
 * PendingError, runs the base processing and rethrows the stored error if there is one.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
    internal abstract class GuardedRequestHandler : DefaultConnectionHandler
    {
        protected internal QueryBuilder Builder;
        protected internal ColumnSet TableSchema;
        protected internal Exception PendingError;

        public abstract void Prepare();

        #region IProcessor Members

        public override IRecordInfo ProcessSynchronized(DbCommandRequest request)
        {
            lock (this)
            {
                PendingError = null;
                IRecordInfo ywResults = base.ProcessSynchronized(request);

                if (PendingError != null)
                {
                    throw PendingError;
                }

                return ywResults;
            }
        }

        #endregion

        #region IParseProcessor Members

        protected internal override IRecordInfo ProcessResponse(ColumnDef source)
        {
            try
            {
                this.TableSchema = ConnectionHelper.GetColumnSet(Connection, source.GetTableName());

                Prepare();

                // Builder is used right after Prepare, so Prepare must leave it non-null;
                // otherwise the null access is caught and stored like any other setup error.
                Builder.SetSchema(this.TableSchema);
                Builder.SetMode(ColumnKind.SELECT);
                Builder.SetItemKey(source.GetTableName());
                Builder.SetRequest(source);

            }
            catch (Exception e)
            {
                //
                // Get this error at a minimum
                //

                PendingError = e;
            }

            IRecordInfo t = base.ProcessResponse(source);

            return t;
        }

        #endregion

        #region IParseLibrary Members

        protected internal override bool TryApplyFilter(ITerm term)
        {
            bool bResult;

            // When there is no builder, or the builder throws, the filter is reported as not
            // applied instead of failing the request.
            if (Builder == null)
            {
                return false;
            }

            try
            {
                bResult = Builder.ApplyCondition(term, null, false);
            }
            catch (Exception)
            {
                return false;
            }

            return bResult;

        }

        #endregion

        protected GuardedRequestHandler()
        {
        }
    }
}
