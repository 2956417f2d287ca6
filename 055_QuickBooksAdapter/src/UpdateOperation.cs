/*
 * Sends a single-record update to the service and writes the returned record. ExecuteUpdate picks
 * an entity-specific or generic update operation from ObjectType and builds report-style request
 * fields. It refuses bulk updates, passes each column key listed by the builder with an empty
 * value, and places the required Id according to ObjectType. After the context.XQ call, the rows
 * that AddRow collected are written by the same writers the select handler uses, chosen by
 * ObjectType. One affected row is reported.
 */
#region

using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;

#endregion

namespace QuickBooksAdapter
{
    internal class UpdateOperation : QbRequestBase2, IRequestHandler, IReportSchemaHost
    {
        // Methods
        public void Process(RequestContext context)
        {
            this.Initialize(context);
            this.ValidateRequest(context);
            this.ApplyQbXmlVersion(context);
            this.ExecuteUpdate(context);
        }

        public void ExecuteUpdate(RequestContext context)
        {
            var text = "";
            var builder = this.BuildQuery(context);
            // Individual column selection is set before the operation is chosen and before the
            // request fields are built.
            builder.SetColumnSelection("selectindividualcolumns");
            if (ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction") || ObjectType.Equals("LineItem"))
            {
                text = "qbUpdate" + EntityName;
            }
            else if (ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("OtherCollection"))
            {
                text = "qbUpdate";
                builder.SetAggregatesEnabled(true);
                // objecttype takes the request's listtype when StringHelper2.No is false for it.
                // Otherwise List maps to "List", while Transaction and OtherCollection both map to
                // "Txn".
                if (!StringHelper2.No(Request.br("listtype")))
                {
                    Request.QT("objecttype", Request.br("listtype"));
                }
                else if (ObjectType.Equals("List"))
                {
                    Request.QT("objecttype", "List");
                }
                else
                {
                    Request.QT("objecttype", "Txn");
                }
                Request.QT("objectname", EntityName);
            }
            if (StringHelper2.No(text))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.",
                    new object[] { "ObjectType", "KnownList, KnownTransaction, LineItem, List, or Transaction." });
            }
            // The request fields are built before the bulk check, so the check sees the query
            // state after BuildFullReportRequest.
            builder.BuildFullReportRequest(Query.ss(), Request);
            var fields = builder.GetRequestFields();
            if (Query.ss() != null && Query.ss().u() != null)
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Bulk updates are not allowed at this time.", new object[0]);
            }
            // The keys come from builder.s(Query.K()) split on ","; each key gets "" before the id
            // and return elements are set.
            var array = StringHelper2.uY(builder.s(Query.K()), true, ",");
            var array2 = array;
            foreach (var text2 in array2)
            {
                Request.QT(text2, "");
            }
            var id = builder.GetEntityId();
            // The Id check follows the bulk check, so a bulk request without an Id fails with the
            // bulk message.
            if (StringHelper2.No(id))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "The Id must be specified to perform an update.", new object[0]);
            }
            if (ObjectType.Equals("LineItem"))
            {
                // For line items the UPDATE values are written before ParseIdPair, the reverse of
                // the delete handler's order. OtherCollection only parses the id pair, and the
                // remaining types send the id unchanged.
                this.WriteIndexedValues(Request, "UPDATE");
                ParseIdPair(id);
            }
            else if (ObjectType.Equals("OtherCollection"))
            {
                ParseIdPair(id);
            }
            else
            {
                Request.QT("id", id);
            }
            Request.QT("includeretelements", fields);
            Records.Clear();
            context.XQ(QbRequestBase2.Services.q(text), Request, this);
            if (!StringHelper2.No(LineKey))
            {
                LineKey = LineKey.ToLower();
            }
            // One affected row is reported as soon as the call returns, whatever number of rows
            // came back.
            this.SetAffectedRows(1);
            if (ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("KnownList") ||
                ObjectType.Equals("KnownTransaction"))
            {
                if (Tables.VX() < 1)
                {
                    CopyResultRows();
                    return;
                }
                this.BuildRowsXml();
                return;
            }
            else
            {
                if (ObjectType.Equals("LineItem"))
                {
                    // The token returned here is not used, and the service is not called again.
                    FindNextPageToken(LineKey, true);
                    return;
                }
                if (ObjectType.Equals("OtherCollection"))
                {
                    WriteRowsFlat(LineKey);
                }
            }
        }

        public string GetName()
        {
            var text = "";
            return text;
        }

        public void AddRow(IStringStore row)
        {
            // Each row is cast to RecordSource and the result of l() is stored; any other row type
            // makes the cast throw.
            var dataRow = ((RecordSource) row).l();
            Records.Add(dataRow);
        }
    }
}
