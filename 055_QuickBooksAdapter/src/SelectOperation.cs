/*
 * Turns a select query into a service request and writes the results. ExecuteSelect builds the
 * filters and chooses a count, get-by-id or search operation from the count mode and ObjectType.
 * It copies the date, balance, name, reference, entity, item, account, class and type filters from
 * the query builder into Request, and registers a connection guid under the query id. It then
 * calls the service through MI, with this object collecting rows in Records. The final steps write
 * a count, copied rows, rows built from line-item tables, paged line items or flat rows, chosen by
 * ObjectType; LineKey and RowId, set along the way, steer those writers.
 */
#region

using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.VisualBasic.CompilerServices;

#endregion

namespace QuickBooksAdapter
{
    internal class SelectOperation : QbRequestBase2, IRequestHandler, IReportSchemaHost
    {
        // Methods
        public void Process(RequestContext context)
        {
            this.Initialize(context);
            this.ValidateRequest(context);
            this.ApplyQbXmlVersion(context);
            this.ExecuteSelect(context);
        }

        public void ExecuteSelect(RequestContext context)
        {
            var operation = "";
            var builder = this.BuildQuery(context);
            // The entity prefix is set from the mapped transaction type of EntityName before any
            // filters are built.
            builder.SetEntityPrefix(QbRequestBase2.MapTransactionType(EntityName));
            builder.BuildFilters(Query.K(), Request);
            var countMode = builder.GetCountModeName();
            var countColumns = new JsonFragmentList<string>();
            var fields = builder.GetRequestFields();
            var id = builder.GetEntityId();
            // Tables receives the builder's line items. Later, a Tables.VX() below 1 routes
            // results to CopyResultRows instead of BuildRowsXml.
            Tables = builder.GetLineItems();
            // PageSize is read only when the setting is given, with 0 passed as Connection.XX's
            // second argument. Only a positive result reaches the request; 0 or a negative value
            // leaves pagesize unset.
            if (!StringHelper2.No(Connection.pQ("PageSize")))
            {
                var pageSize = Connection.XX("PageSize", 0);
                if (pageSize > 0)
                {
                    Request.QT("pagesize", pageSize + "");
                }
            }
            // CountOnly takes precedence over ObjectType: the count operation is used for any
            // type. querytype comes from the context, or falls back to EntityName, and count
            // columns are prepared for the single output row.
            if (countMode.Equals("CountOnly"))
            {
                operation = "qbGetCount";
                Request.QT("specialquerytype", EntityName);
                Request.QT("objectname", EntityName);
                if (!StringHelper2.No(Context.DZ("querytype")))
                {
                    Request.QT("querytype", Context.DZ("querytype"));
                }
                else
                {
                    Request.QT("querytype", EntityName);
                }
                if (Query != null && Query.K() != null)
                {
                    countColumns = ColumnFormatter.XV("count", Query.K());
                }
            }
            else if (ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction"))
            {
                // Company takes the get path even without an id. Other known types use get with an
                // id and search without one; for example, Customer gives "qbGetCustomer" with an
                // id and "qbSearchCustomer" without.
                if (EntityName.Equals("Company") || !StringHelper2.No(id))
                {
                    Request.QT("id", id);
                    operation = "qbGet" + EntityName;
                }
                else
                {
                    operation = "qbSearch" + EntityName;
                    Request.bS("id");
                }
            }
            else if (ObjectType.Equals("List") || ObjectType.Equals("Transaction"))
            {
                // Generic types share the "qbGet" and "qbSearchEntities" operations and name the
                // entity through objecttype, specialquerytype and objectname. The context must
                // supply a querytype, or the request fails.
                if (!StringHelper2.No(id))
                {
                    operation = "qbGet";
                    Request.QT("id", id);
                }
                else
                {
                    operation = "qbSearchEntities";
                    Request.bS("id");
                }
                if (ObjectType.Equals("Transaction"))
                {
                    Request.QT("objecttype", "Txn");
                }
                else
                {
                    Request.QT("objecttype", "List");
                }
                Request.QT("specialquerytype", EntityName);
                Request.QT("objectname", EntityName);
                if (StringHelper2.No(Context.DZ("querytype")))
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "A querytype must be specified if the object type is {0}.",
                        new object[] { ObjectType });
                }
                Request.QT("querytype", Context.DZ("querytype"));
            }
            else if (ObjectType.Equals("LineItem"))
            {
                // A line-item id may carry a row part after "|". For example, "123|4" sends "123"
                // as the id and keeps "4" in RowId; an id without "|" sends the whole value and
                // leaves RowId untouched.
                operation = "qbSearch" + EntityName;
                if (!StringHelper2.No(id))
                {
                    operation = "qbGet" + EntityName;
                    var array = StringHelper2.KQ(id, "|");
                    Request.QT("id", array[0]);
                    if (array.Length > 1)
                    {
                        RowId = array[1];
                    }
                }
                else
                {
                    Request.bS("id");
                }
            }
            else if (ObjectType.Equals("OtherCollection"))
            {
                // OtherCollection searches by default, and its objecttype comes from the context's
                // listtype rather than from ObjectType.
                operation = "qbSearchEntities";
                Request.QT("specialquerytype", EntityName);
                Request.QT("objectname", EntityName);
                if (StringHelper2.No(Context.DZ("querytype")))
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "A querytype must be specified if the object type is {0}.",
                        new object[] { ObjectType });
                }
                Request.QT("querytype", Context.DZ("querytype"));
                Request.QT("objecttype", Context.DZ("listtype"));
                var text = QbRequestBase2.MapTransactionType(EntityName);
                if (!StringHelper2.No(id))
                {
                    operation = "qbGet";
                    // When the builder reports the id as set, it is passed on whole. Otherwise it
                    // is split on "|" like a line-item id, and a raw qbXML query is built as well.
                    if (builder.IsEntityIdSet())
                    {
                        Request.QT("id", id);
                    }
                    else
                    {
                        var array2 = StringHelper2.KQ(id, "|");
                        Request.QT("id", array2[0]);
                        if (array2.Length > 1)
                        {
                            RowId = array2[1];
                        }
                        // The raw query wraps an EntityName query element around an ID element
                        // named from the request's listtype. For example, EntityName "X" and
                        // listtype "Y" give an XQueryRq holding YID; only the id text goes through
                        // SecurityElement.Escape.
                        var text2 =
                            "<?xml version=\"1.0\" ?><?qbxml version=\"" +
                            Request.br("") +
                            "\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><" +
                            EntityName +
                            "QueryRq><" +
                            Request.br(
                                "listtype") +
                            "ID>" + SecurityElement.Escape(array2[0]) + "</" + Request.br("listtype") + "ID></" + EntityName +
                            "QueryRq></QBXMLMsgsRq></QBXML>";
                        Request.QT("rawxml", text2);
                    }
                }
                else
                {
                    Request.bS("id");
                }
            }
            // Paid and active status are passed on for every operation chosen above, including
            // counts.
            Request.QT("PaidStatus", builder.GetPaidStatus());
            Request.QT("ActiveStatus", builder.GetActiveStatus());
            // maxresults is sent only for a plain Select whose Query.i().E() is above zero, and
            // only when the enhanced-SQL condition doesn't hold. For example, with
            // supportenhancedsql on and Query.K().LF() non-null, no maxresults is sent.
            if (!((Connection.XG("supportenhancedsql", true) && Query.K().LF() != null) || Query.m() != FMG.Select ||
                  Query.i().E() <= 0))
            {
                Request.QT("maxresults", Query.i().E() + "");
            }
            // includeretelements is set from the builder's field list, whichever operation was
            // chosen.
            Request.QT("includeretelements", fields);
            Request.QT("customFieldMode", Connection.pQ(ConnectionSettings.CustomFieldModeKey));
            var str2 = builder.GetModifiedFrom();
            var str3 = builder.GetModifiedTo();
            var str4 = builder.GetFromDate();
            var str5 = builder.GetToDate();
            // Modified dates win: if either modified bound passes StringHelper2.No as false, both
            // modified bounds are sent and the transaction dates are not. Otherwise both
            // transaction-date bounds are sent, whatever their values.
            if (!StringHelper2.No(str2) || !StringHelper2.No(str3))
            {
                Request.QT("startmodifieddate", str2);
                Request.QT("endmodifieddate", str3);
            }
            else
            {
                Request.QT("starttxndate", str4);
                Request.QT("endtxndate", str5);
            }
            // The balance filters are tried in the order exact, maximum, minimum, and only one is
            // sent. The minbalance key is sent even when StringHelper2.No holds for its value.
            if (!StringHelper2.No(builder.GetBalanceExact()))
            {
                Request.QT("totalbalance", builder.GetBalanceExact());
            }
            else if (!StringHelper2.No(builder.GetBalanceTo()))
            {
                Request.QT("maxbalance", builder.GetBalanceTo());
            }
            else
            {
                Request.QT("minbalance", builder.GetBalanceFrom());
            }
            // This and the next four filters follow one pattern. When StringHelper2.No is false
            // for the value, it goes to QT; otherwise the key goes to bS. The matching match-type
            // or filter-type value is passed only when StringHelper2.No is false for it.
            if (!StringHelper2.No(builder.GetNameFilter()))
            {
                Request.QT("name", builder.GetNameFilter());
            }
            else
            {
                Request.bS("name");
            }
            if (!StringHelper2.No(builder.GetNameMatchType()))
            {
                Request.QT("namematchtype", builder.GetNameMatchType());
            }
            if (!StringHelper2.No(builder.GetRefNumberFilter()))
            {
                Request.QT("referencenumber", builder.GetRefNumberFilter());
            }
            else
            {
                Request.bS("referencenumber");
            }
            if (!StringHelper2.No(builder.GetRefNumberMatchType()))
            {
                Request.QT("referencenumbermatchtype", builder.GetRefNumberMatchType());
            }
            if (!StringHelper2.No(builder.GetEntityFilter()))
            {
                Request.QT("entity", builder.GetEntityFilter());
            }
            else
            {
                Request.bS("entity");
            }
            if (!StringHelper2.No(builder.GetEntityFilterType()))
            {
                Request.QT("entitytype", builder.GetEntityFilterType());
            }
            if (!StringHelper2.No(builder.GetItemFilter()))
            {
                Request.QT("item", builder.GetItemFilter());
            }
            else
            {
                Request.bS("item");
            }
            if (!StringHelper2.No(builder.GetItemFilterType()))
            {
                Request.QT("itemtype", builder.GetItemFilterType());
            }
            if (!StringHelper2.No(builder.GetAccountFilter()))
            {
                Request.QT("account", builder.GetAccountFilter());
            }
            else
            {
                Request.bS("account");
            }
            if (!StringHelper2.No(builder.GetAccountFilterType()))
            {
                Request.QT("accounttype", builder.GetAccountFilterType());
            }
            if (!StringHelper2.No(builder.GetClassFilter()))
            {
                Request.QT("class", builder.GetClassFilter());
            }
            else
            {
                Request.bS("class");
            }
            if (!StringHelper2.No(builder.GetClassFilterType()))
            {
                Request.QT("classtype", builder.GetClassFilterType());
            }
            // Delete types, transaction types and detail level are passed only when
            // StringHelper2.No is false for them, and have no bS counterpart.
            if (!StringHelper2.No(builder.GetTxnDeleteTypes()))
            {
                Request.QT("deltype", builder.GetTxnDeleteTypes());
            }
            if (!StringHelper2.No(builder.GetTxnTypes()))
            {
                Request.QT("txntype", builder.GetTxnTypes());
            }
            if (!StringHelper2.No(builder.GetDetailLevel()))
            {
                Request.QT("detaillevel", builder.GetDetailLevel());
            }
            var tableName = Query.K().n();
            // For a table that StringHelper.O matches against "templates", the isactive, name and
            // modified-date keys go to bS. This step has to stay after the filter steps above,
            // which pass name and the modified dates to QT.
            if (StringHelper.O(tableName, "templates"))
            {
                Request.bS("isactive");
                Request.bS("name");
                Request.bS("startmodifieddate");
                Request.bS("endmodifieddate");
            }
            // A request whose entityname lower-cases to "transaction" gets includelineitems
            // "false".
            if (Request.br("entityname").ToLower().Equals("transaction"))
            {
                Request.QT("includelineitems", "false");
            }
            // The ObjectType check comes after all request values are set. CountOnly has already
            // chosen an operation, so an unknown ObjectType fails here only outside CountOnly.
            if (StringHelper2.No(operation))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.",
                    new object[] { "ObjectType", "KnownList, KnownTransaction, LineItem, List, or Transaction" });
            }
            // queryid is cast to string. Its first use adds Connection.z() to the shared
            // ConnectionGuids, and later selects with the same queryid don't add it again.
            var text3 = (string) context.bj("queryid");
            if (!QbRequestBase2.ConnectionGuids.ContainsKey(text3))
            {
                QbRequestBase2.ConnectionGuids.l(text3, Connection.z());
            }
            Request.QT("connectionguid", text3);
            Records.Clear();
            ((EMO) context).MI(QbRequestBase2.Services.q(operation), Request, this, context.Fp());
            // LineKey is lower-cased after the service call and before it is passed to the writers
            // below.
            if (!StringHelper2.No(LineKey))
            {
                LineKey = LineKey.ToLower();
            }
            if (operation.Equals("qbGetCount"))
            {
                // The count is read from the first collected row's count column and written once,
                // through the count columns prepared in the CountOnly branch.
                var row = (DataRow) Records.f(0);
                ColumnFormatter.l(countColumns, row.h("count"), Context.Fy());
                Context.FI();
                return;
            }
            if (ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("KnownList") ||
                ObjectType.Equals("KnownTransaction"))
            {
                // When no line-item tables were requested, result rows are copied directly;
                // otherwise BuildRowsXml builds them.
                if (Tables.VX() < 1)
                {
                    this.CopyResultRows();
                    return;
                }
                this.BuildRowsXml();
                return;
            }
            if (ObjectType.Equals("LineItem"))
            {
                // Line-item results are paged. While StringHelper2.No is false for the token from
                // FindNextPageToken, the token is sent as rows@next, Records is cleared and the
                // same operation is called again through XQ.
                var text5 = FindNextPageToken(LineKey, false);
                while (!StringHelper2.No(text5))
                {
                    Request.QT("rows@next", text5);
                    Records.Clear();
                    ((EMO) context).XQ(QbRequestBase2.Services.q(operation), Request, this);
                    text5 = FindNextPageToken(LineKey, false);
                }
                return;
            }
            if (ObjectType.Equals("OtherCollection"))
            {
                WriteRowsFlat(LineKey);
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
