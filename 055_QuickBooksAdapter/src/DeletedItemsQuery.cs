/*
 * Finds deleted list entities or transactions within a modified-date window and writes one output
 * row per hit. ExecuteDeletedQuery chooses between the deleted-entities and deleted-transactions
 * operations from ObjectType; for LineItem and OtherCollection the choice comes from the context's
 * listtype instead. It sends Request through context.XQ and reads listid or txnid from each row
 * that AddRow collected into Records. For LineItem, a second pass in QueryDeletedLineItems runs a
 * SelectOperation and writes line-item ids. A rows@next value in the context skips straight to
 * that second pass.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace QuickBooksAdapter
{
    internal class DeletedItemsQuery : QbRequestBase2, IRequestHandler, IReportSchemaHost
    {
        // Methods
        public void Process(RequestContext context)
        {
            this.Initialize(context);
            this.ValidateRequest(context);
            this.ApplyQbXmlVersion(context);
            this.ExecuteDeletedQuery(context);
        }

        public void ExecuteDeletedQuery(RequestContext context)
        {
            var builder = this.BuildQuery(context);
            builder.AddFilterFields(Query.sj());
            var operation = "";
            var listType = "";
            // The modified-date range is passed on for every ObjectType, before the operation is
            // chosen.
            Request.QT("startmodifieddate", builder.GetModifiedFrom());
            Request.QT("endmodifieddate", builder.GetModifiedTo());
            if (ObjectType.Equals("KnownList") || ObjectType.Equals("List"))
            {
                operation = "qbSearchDeletedEntities";
            }
            else if (ObjectType.Equals("KnownTransaction") || ObjectType.Equals("Transaction"))
            {
                operation = "qbSearchDeletedTransactions";
            }
            else if (ObjectType.Equals("LineItem") || ObjectType.Equals("OtherCollection"))
            {
                var text2 = context.DZ("listtype");
                // Any listtype other than "List", including a null one, leads to the transaction
                // search.
                if (text2 != null && text2.Equals("List"))
                {
                    listType = "KnownList";
                    operation = "qbSearchDeletedEntities";
                }
                else
                {
                    listType = "KnownTransaction";
                    operation = "qbSearchDeletedTransactions";
                }
            }
            // With rows@next present, the deleted-record search is skipped and only
            // QueryDeletedLineItems runs, using the listType set above. For ObjectTypes other than
            // LineItem and OtherCollection, that listType is still "".
            if (!StringHelper2.No(context.DZ("rows@next")))
            {
                QueryDeletedLineItems(context, listType);
                return;
            }
            // This check comes after the rows@next branch, so a paging call returns before
            // reaching it.
            if (StringHelper2.No(operation))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.",
                    new object[] { "ObjectType", "KnownList, KnownTransaction, LineItem, List, or Transaction." });
            }
            Request.QT("deltype", EntityName);
            Records.Clear();
            context.XQ(QbRequestBase2.Services.q(operation), Request, this);
            var num = 0;
            while (num < Records.VX())
            {
                var row = (IStringStore) Records.f(num);
                var text3 = "";
                // The id column depends on the operation: listid for entities and txnid for
                // transactions. When StringHelper2.No holds for that value, the id stays "".
                if (operation.Equals("qbSearchDeletedEntities"))
                {
                    if (!StringHelper2.No(row.br("listid")))
                    {
                        text3 = row.br("listid");
                    }
                }
                else if (operation.Equals("qbSearchDeletedTransactions"))
                {
                    if (!StringHelper2.No(row.br("txnid")))
                    {
                        text3 = row.br("txnid");
                    }
                }
                if (ObjectType.Equals("LineItem"))
                {
                    // Line-item output is keyed by the mapped type. For example, if
                    // MapTransactionType returns "Invoice", deleteby is set to "InvoiceId" and
                    // InvoiceId receives the id read above.
                    var text4 = QbRequestBase2.MapTransactionType(EntityName);
                    context.yw("deleteby", text4 + "Id");
                    context.yw(text4 + "Id", text3);
                }
                else
                {
                    context.yw("id", text3);
                }
                // context.FI() follows each row's yw calls, once per row in Records.
                context.FI();
                num++;
            }
            if (ObjectType.Equals("LineItem"))
            {
                // Line items get a second query, run after the parent rows have been written.
                QueryDeletedLineItems(context, listType);
            }
        }

        /// <summary>
        /// Builds a request from context.Fp(), passes it with context.Fa() to StringHelper2.uG,
        /// sets objecttype to listType, passes "outputitem" to bS and runs a new SelectOperation
        /// through XQ. Records is cleared first, so the loop below reads only the select results.
        /// </summary>
        private void QueryDeletedLineItems(RequestContext context, string listType)
        {
            var request = context.Fp();
            StringHelper2.uG(context.Fa(), request, false);
            request.QT("objecttype", listType);
            request.bS("outputitem");
            Records.Clear();
            ((EMO) context).XQ(new SelectOperation(), request, this);
            var num = 0;
            while (num < Records.VX())
            {
                var row = (IStringStore) Records.f(num);
                var text2 = QbRequestBase2.MapTransactionType(EntityName);
                context.yw("deleteby", text2 + "Id");
                context.yw(text2 + "Id", row.br("id"));
                // A rows@next value found on a row is copied to the output for that row. This loop
                // makes no further service calls itself.
                if (!StringHelper2.No(row.br("rows@next")))
                {
                    context.yw("rows@next", row.br("rows@next"));
                }
                context.FI();
                num++;
            }
        }

        public string GetName()
        {
            var text = "";
            return text;
        }

        public void AddRow(IStringStore row)
        {
            // Rows are stored as received, without the RecordSource conversion that the other
            // handlers apply.
            Records.Add(row);
        }
    }
}
