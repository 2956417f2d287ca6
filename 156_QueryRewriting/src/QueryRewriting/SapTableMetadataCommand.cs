/*
 * Probes the SAP system and its read-table function for optional features and emits one row for
 * each feature found. After connecting, it emits SUPPORT_MANDT_FILTER false when kD of the release
 * against 756 is zero or more. It then reads the signature of the function named by
 * ReadTableFunction with this object as the IReportVisitor. The client is disconnected afterwards
 * unless HasClient accepts the connection.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    internal class SapTableMetadataCommand : SapConnectionBase, IKeyProvider2, IReportVisitor
    {
        /// <summary>
        /// Request row whose Function field is set to the ReadTableFunction value before the
        /// signature read.
        /// </summary>
        private ResultRow functionRow;
        /// <summary>
        /// Kept so that Visit, which receives only a row, can emit rows into the request.
        /// </summary>
        private RequestContext context;

        public string GetKeyText()
        {
            string NoData = null;
            return (NoData);
        }
        public void ApplyKey(RequestContext requestContext)
        {
            try
            {
                context = requestContext;
                Connect(context);
                functionRow = context.ex();

                StringUtil2.BA(context.eh(), functionRow, false);

                // Hands the inherited charset to the client as a Charset setting before any
                // metadata call.
                base.client.E("Charset=" + charset);

                CheckMandtSupport();
                ReadFunctionSignature();
            }
            catch (LogException)
            {
                throw;
            }
            finally
            {
                if (!HasClient(connection))
                {
                    base.client.Disconnect();
                }
            }
        }
        /// <summary>
        /// Each recognised ParamName yields its own row; other parameter names emit nothing.
        /// </summary>
        public void Visit(ResultRow row)
        {
            if (StringUtil2.uQ(row.Br("ParamName"), "USE_ET_DATA_4_RETURN"))
            {
                context.rw("SUPPORT_USE_ET_DATA_4_RETURN", "true");
                context.ew();
            }
            else
                if (StringUtil2.uQ(row.Br("ParamName"), "ORDER_BY"))
            {
                context.rw("SupportOrderBy", "true");
                context.ew();
            }
            else
                if (StringUtil2.uQ(row.Br("ParamName"), "GET_SORTED"))
            {
                context.rw("SUPPORT_GET_SORTED", "true");
                context.ew();
            }
        }
        private void ReadFunctionSignature()
        {
            functionRow.sf("Function", functionRow.Br("ReadTableFunction"));
            context.oM(new FunctionSignatureReader(), functionRow, this);
        }
        private void CheckMandtSupport()
        {
            base.client.GetAttributes();

            String release = ((RfcConnection)base.client).GetSystemInfo().U();
            if (!StringUtil2.CZ(release) && StringUtil2.kD(release, "756") >= 0)
            {
                context.rw("SUPPORT_MANDT_FILTER", "false");
                context.ew();
            }
        }
    }
}
