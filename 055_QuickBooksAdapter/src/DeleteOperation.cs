/*
 * Handles a delete request. Process initializes and validates the context and applies the qbXML
 * version before ExecuteDelete runs. ExecuteDelete picks a service operation name from ObjectType
 * and sends Request through context.XQ, with this object as the row sink. Returned rows come back
 * through AddRow into Records, and a Records.VX() above zero counts as one affected row. An Id is
 * required, and an ObjectType outside the handled set ends in a bad-request error.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace QuickBooksAdapter
{
    internal class DeleteOperation : QbRequestBase2, IRequestHandler, IReportSchemaHost
    {
        // Methods
        public void Process(RequestContext context)
        {
            this.Initialize(context);
            this.ValidateRequest(context);
            this.ApplyQbXmlVersion(context);
            this.ExecuteDelete(context);
        }

        public void ExecuteDelete(RequestContext context)
        {
            var operation = "";
            var builder = this.BuildQuery(context);
            builder.AddFilterFromItem(Query.u());
            var id = builder.GetEntityId();
            if (StringHelper2.No(id))
            {
                // The Id check runs before ObjectType is examined, so a missing Id is reported
                // even when the ObjectType is also unknown.
                throw QueryErrorFactory.CreateBadRequest("500", "The Id must be specified to perform a delete.", new object[0]);
            }
            if (ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction"))
            {
                // Known types get an entity-specific operation name; for example, EntityName
                // "Customer" gives "qbDeleteCustomer".
                operation = "qbDelete" + EntityName;
                Request.QT("id", id);
            }
            else if (ObjectType.Equals("List") || ObjectType.Equals("Transaction"))
            {
                // Generic List and Transaction deletes share one operation name, and the entity is
                // carried by objecttype ("List" or "Txn") and objectname.
                operation = "qbDelete";
                if (ObjectType.Equals("List"))
                {
                    Request.QT("objecttype", "List");
                }
                else
                {
                    Request.QT("objecttype", "Txn");
                }
                Request.QT("id", id);
                Request.QT("objectname", EntityName);
            }
            else if (ObjectType.Equals("LineItem"))
            {
                // A line item is removed through the entity's update operation, with a "DELETE"
                // marker passed to WriteIndexedValues. ParseIdPair receives the whole id.
                operation = "qbUpdate" + EntityName;
                this.ParseIdPair(id);
                this.WriteIndexedValues(Request, "DELETE");
                var columns = ColumnFormatter.XZ(context, Query.K().n());
                // includeretelements gets "EditSequence," followed by the CX value for
                // "other:selectcolumnname" from the first entry that ColumnFormatter.XZ returns.
                Request.QT("includeretelements", "EditSequence," + columns[0].CX("other:selectcolumnname"));
            }
            if (StringHelper2.No(operation))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.",
                    new object[] { "ObjectType", "KnownList, KnownTransaction, LineItem, List, or Transaction." });
            }
            // Records is cleared so that only rows from this call decide whether an affected row
            // is reported.
            Records.Clear();
            context.XQ(QbRequestBase2.Services.q(operation), Request, (IReportSchemaHost) this);
            if (Records.VX() > 0)
            {
                // At most one affected row is reported, however many rows came back.
                this.SetAffectedRows(1);
            }
        }

        public string GetName()
        {
            var text = "";
            return text;
        }

        public void AddRow(IStringStore row)
        {
            // Each row is cast to RecordSource and the result of l() is stored; a row of any other
            // runtime type makes the cast throw InvalidCastException.
            var dataRow = ((RecordSource) row).l();
            Records.Add(dataRow);
        }
    }
}
