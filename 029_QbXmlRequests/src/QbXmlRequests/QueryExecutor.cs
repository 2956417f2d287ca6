/*
 * Runs a query against QuickBooks entities. Execute calls the base-class Initialize, applies the
 * qbXML version to Message, then calls this class's Initialize. Initialize uses a
 * QueryRequestBuilder to pull return columns and WHERE-style filters out of the parsed query. It
 * chooses a request name from the count mode, ObjectType and whether an id was found, fills
 * Message with status, date, balance and name-style parameters, and sends the request with this
 * object as the response sink. AddResponseItem appends each delivered row to Records. Initialize
 * then reads Records to report a count, build result rows, page through line items, or add row
 * fields.
 */
using System;
using System.Management;
using System.Security;
using System.Windows.Forms;

namespace QbXmlRequests
{
    /// <summary>
    /// The query operation for QuickBooks entities.
    /// </summary>
    internal class QueryExecutor : QbRequestBuilder, IRequestProcessor, IResponseSink
    {
        /// <summary>
        /// The order matters: the base Initialize runs first, then the qbXML version goes onto
        /// Message, and only then does this class's Initialize add the query-specific parameters.
        /// </summary>
        public void Execute(RequestContext a)
        {
            // Entity Metadata Retrieval
            base.Initialize(a);
            ConnectionSettingsBuilder.ApplyQbxmlVersion(a, Message);
            // Entity Call Processing
            Initialize(a);
        }

        public void Initialize(RequestContext a)
        {
            // t holds the request name that is later looked up in KeyCache. It stays empty when no
            // branch below assigns it, and the check near the end then throws.
            string t = "";

            // If the "query" value is not null and not a QueryRequest, this cast throws
            // InvalidCastException.
            QueryRequest l = (QueryRequest)a.TC("query");


            QueryRequestBuilder v = new QueryRequestBuilder();


            // These column definitions must reach the builder before ApplyQuery. The
            // include-columns text is computed from them, and it comes out empty when none are
            // set.
            ColumnCollection p = QbRequestBuilder.GetChildDefinition(a, l.i().xg().N());

            v.SetResultColumns(p);
            v.SetNormalizeSchema(Connection.c("normalizeschema", false));
            // SetRowLimit stores this parsed value as the builder's minimum field version.
            // addSelectColumns compares it with the version each column requires, so it decides
            // which columns are requested.
            v.SetRowLimit(QbRequestBuilder.ParseDecimal(Connection.lW("")));
            v.SetStarSelectMode(Connection.lW("starselectmode"));
            v.SetObjectPrefix(this.GetEntityPrefix());
            // ApplyQuery comes after every setter because it reads the prefix, the star-select
            // mode, the normalize flag and the version while it computes columns, filters and
            // count mode.
            v.ApplyQuery(l.i());


            // "CountOnly" comes back only when the query's top-level elements are all count
            // groups. A mix of count and other elements gives "InlineCount", which is not handled
            // here and falls through to the ObjectType branches.
            string queryMode = v.GetCountModeName();

            StringSet<string> includeSet = new StringSet<string>();

            string includeColumns = v.GetSelectedColumns();
            string idText = v.GetIdValue();

            // A count-only query always uses qbGetCount, whatever the ObjectType. querytype takes
            // the context's value unless rW is true for it; in that case EntityName is used.
            if (queryMode.Equals("CountOnly"))
            {
                t = "qbGetCount";
                // Special query type.
                Message.EB("specialquerytype", EntityName);
                Message.EB("objectname", EntityName);
                if (!FlagHelper.rW(Context.TF("querytype")))
                {
                    Message.EB("querytype", Context.TF("querytype"));
                }
                else
                {
                    Message.EB("querytype", EntityName);
                }
                if (l != null && l.i() != null)
                {
                    // includeSet is kept so the count can be reported against it after the
                    // response arrives.
                    includeSet = QueryHelpers.X("count", l.i());
                }
            }
            #region List Operations

            else if (ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction"))
            {
                // Company is always fetched with a get. For other entities the choice depends on
                // the id. For example, with EntityName "Customer", an id for which rW is false
                // gives "qbGetCustomer". Otherwise the name is "qbSearchCustomer", and the "id"
                // key is passed to Message.MI.
                if (EntityName.Equals("Company") || !FlagHelper.rW(idText))
                {
                    t = "qbGet" + EntityName;
                }
                else
                {
                    t = "qbSearch" + EntityName;
                    Message.MI("id");
                }
            }
            else if (ObjectType.Equals("List") || ObjectType.Equals("Transaction"))
            {
                // The generic List and Transaction types use fixed request names, qbSearchEntities
                // or qbGet. The concrete entity travels in objectname and specialquerytype instead
                // of in the request name.
                if (FlagHelper.rW(idText))
                {
                    t = "qbSearchEntities";
                    Message.MI("id");
                }
                else
                {
                    t = "qbGet";
                }

                // List and Txn operation way.
                if (ObjectType.Equals("Transaction"))
                {
                    // Transactions are tagged "Txn" and lists "List", so one generic request can
                    // serve both kinds.
                    Message.EB("objecttype", "Txn");
                }
                else
                {
                    Message.EB("objecttype", "List");
                }

                // Special query type.
                Message.EB("specialquerytype", EntityName);
                Message.EB("objectname", EntityName);

                // Required querytype.
                if (FlagHelper.rW(Context.TF("querytype")))
                {
                    // Without a querytype the generic request cannot be completed, so an error
                    // with code "500" is raised, naming the ObjectType.
                    string cC = "500";
                    string cD = "A querytype must be specified if the object type is {0}.";
                    throw ErrorFactory.b(cC, cD, ObjectType);
                }
                Message.EB("querytype", Context.TF("querytype"));
            }
            #endregion
            #region Row Operations                
            else if (ObjectType.Equals("LineItem"))
            {
                // Line items default to a search. When an id is present, the request switches to
                // qbGet plus EntityName.
                t = "qbSearch" + EntityName;

                if (!FlagHelper.rW(idText))
                {
                    t = "qbGet" + EntityName;
                    // The first element that tl returns for idText with "|" is used as the entity
                    // id. A second element, when present, is kept in FilterValue as the line key.
                    string[] idComponents = FlagHelper.tl(idText, "|");
                    string entityId = idComponents[0];
                    Message.EB("id", entityId);
                    if (idComponents.Length > 1)
                    {
                        // Obtain the lineKey passed.
                        string lineKey = idComponents[1];
                        FilterValue = lineKey;
                    }
                }
                else
                {
                    Message.MI("id");
                }
            }
            else if (ObjectType.Equals("OtherCollection"))
            {
                // Like List and Transaction, OtherCollection uses the generic request names, and
                // it also requires a querytype. Its objecttype comes from the context's "listtype"
                // value instead of being fixed.
                t = "qbSearchEntities";

                // Special query type.
                Message.EB("specialquerytype", EntityName);
                Message.EB("objectname", EntityName);

                // Required querytype.
                if (FlagHelper.rW(Context.TF("querytype")))
                {
                    string cE = "500";
                    string cF = "A querytype must be specified if the object type is {0}.";
                    throw ErrorFactory.b(cE, cF, ObjectType);
                }
                Message.EB("querytype", Context.TF("querytype"));

                Message.EB("objecttype", Context.TF("listtype"));

                string listType = this.GetEntityPrefix();
                // The raw-XML get is used only when rW is false for both the context "id" and the
                // id found in the query.
                if (!FlagHelper.rW(a.TF("id")) && !FlagHelper.rW(idText))
                {
                    t = "qbGet";
                    string[] idComponents = FlagHelper.tl(idText, "|");
                    string entityId = idComponents[0];
                    Message.EB("id", entityId);

                    if (idComponents.Length > 1)
                    {
                        // Obtain the lineKey passed.
                        string lineKey = idComponents[1];
                        FilterValue = lineKey;
                    }

                    string r = Message.TK("");
                    // The raw qbXML wraps the id in an element named after the TK value for
                    // "listtype" plus "ID", inside an EntityName + "QueryRq" element. For example,
                    // EntityName "Customer" and a listtype value of "List" produce
                    // <CustomerQueryRq><ListID>…</ListID></CustomerQueryRq>.
                    // SecurityElement.Escape keeps characters such as <, & and quotes in the id
                    // from breaking the XML.
                    string qbXmlEntity = "<?xml version=\"1.0\" ?><?qbxml version=\"" + r + "\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><" +
                        EntityName + "QueryRq><" + Message.TK("listtype") + "ID>" + SecurityElement.Escape(entityId) + "</" + Message.TK("listtype") + "ID></" + EntityName + "QueryRq></QBXMLMsgsRq></QBXML>";
                    Message.EB("rawxml", qbXmlEntity);
                }
                else if (!FlagHelper.rW(a.TF(listType + "id")) && !FlagHelper.rW(idText))
                {
                    t = "qbGet";
                    // This branch checks the context value named by the entity prefix plus "id".
                    // It passes the id on directly, without raw XML or a line-key split.
                    Message.EB("id", a.TF(idText));
                }
                else
                {
                    Message.MI("id");
                }
            }
            #endregion

            #region Paid/Active
            // Determine the paid and active status filters.

            Message.EB("PaidStatus", "ALL");
            // PaidStatus stays "ALL" unless ispaid is recognised. After lowercasing, "1", "t" or
            // "true" gives "PAID" and "0", "f" or "false" gives "UNPAID". For example, "TRUE"
            // becomes "PAID", while "yes" leaves "ALL".
            if (!FlagHelper.rW(a.TF("ispaid")))
            {
                string ispaidText = a.TF("ispaid").ToLower();
                if (ispaidText.Equals("1") || ispaidText.Equals("t") || ispaidText.Equals("true"))
                {
                    Message.EB("PaidStatus", "PAID");
                }
                else if (ispaidText.Equals("0") || ispaidText.Equals("f") || ispaidText.Equals("false"))
                {
                    Message.EB("PaidStatus", "UNPAID");
                }
            }

            Message.EB("ActiveStatus", "ALL");
            // ActiveStatus is decoded the same way as PaidStatus, mapping to "ACTIVE" or
            // "INACTIVE", with "ALL" for anything unrecognised.
            if (!FlagHelper.rW(a.TF("isactive")))
            {
                string isactiveText = a.TF("isactive").ToLower();
                if (isactiveText.Equals("1") || isactiveText.Equals("t") || isactiveText.Equals("true"))
                {
                    Message.EB("ActiveStatus", "ACTIVE");
                }
                else if (isactiveText.Equals("0") || isactiveText.Equals("f") || isactiveText.Equals("false"))
                {
                    Message.EB("ActiveStatus", "INACTIVE");
                }
            }
            #endregion

            #region Query Setup
            // If we have a :limit argument, use it as an attribute rather than SQL.
            if (!(Connection.c("supportenhancedsql", true) && l.i().xr() != null) && l.e() == ResultMode.LIMIT && l.q().y() > 0)
            {
                // maxresults is sent only when the result mode is LIMIT with a positive count. It
                // is also skipped when supportenhancedsql is on and the query carries an aggregate
                // expression.
                Message.EB("maxresults", "" + l.q().y());
            }

            // Set the include ret elts.
            Message.EB("includeretelements", includeColumns);
            // The custom field mode is taken from the connection setting named by
            // ConnectionSettingsBuilder.CustomFieldMode.
            Message.EB("customFieldMode", Connection.lW(ConnectionSettingsBuilder.CustomFieldMode));

            // Set the date ranges.            
            string startModifiedDate = v.GetStartModifiedDate();
            string endModifiedDate = v.GetEndModifiedDate();
            string txndate = v.GetStartTxnDate();
            string endTxndate = v.GetEndTxnDate();
            // The two date ranges are exclusive. If either modified-date bound is present, the
            // transaction dates are not sent at all. For example, TimeModified > X combined with
            // TxnDate < Y sends only the modified range, and Y is dropped.
            if (!FlagHelper.rW(startModifiedDate) || !FlagHelper.rW(endModifiedDate))
            {
                // If we have a modified date range, use the modified date.
                Message.EB("startmodifieddate", startModifiedDate);
                Message.EB("endmodifieddate", endModifiedDate);
            }
            else
            {
                // Otherwise fallback to the txn date.
                Message.EB("starttxndate", txndate);
                Message.EB("endtxndate", endTxndate);
            }

            // Set the balances.
            if (!FlagHelper.rW(v.GetTotalBalance()))
            {
                // Only one balance parameter is sent, with priority total, then max, then min.
                // minbalance is passed even when the builder holds nothing for it.
                Message.EB("totalbalance", v.GetTotalBalance());
            }
            else if (!FlagHelper.rW(v.GetMaxBalance()))
            {
                Message.EB("maxbalance", v.GetMaxBalance());
            }
            else
            {
                Message.EB("minbalance", v.GetMinBalance());
            }

            // Each filter below either passes its value or hands its key to Message.MI. The match
            // types are only added when the builder captured one.
            if (!FlagHelper.rW(v.GetNameFilter()))
            {
                Message.EB("name", v.GetNameFilter());
            }
            else
            {
                Message.MI("name");
            }
            if (!FlagHelper.rW(v.GetNameMatchType()))
            {
                Message.EB("namematchtype", v.GetNameMatchType());
            }

            if (!FlagHelper.rW(v.GetReferenceNumberFilter()))
            {
                Message.EB("referencenumber", v.GetReferenceNumberFilter());
            }
            else
            {
                Message.MI("referencenumber");
            }

            if (!FlagHelper.rW(v.GetReferenceNumberMatchType()))
            {
                Message.EB("referencenumbermatchtype", v.GetReferenceNumberMatchType());
            }

            // Set the entities.
            if (!FlagHelper.rW(v.GetEntityFilter()))
            {
                Message.EB("entity", v.GetEntityFilter());
            }
            else
            {
                Message.MI("entity");
            }

            if (!FlagHelper.rW(v.GetEntityIdFilter()))
            {
                Message.EB("entitytype", v.GetEntityIdFilter());
            }

            // Set the items.
            if (!FlagHelper.rW(v.GetItemFilter()))
            {
                Message.EB("item", v.GetItemFilter());
            }
            else
            {
                Message.MI("item");
            }

            if (!FlagHelper.rW(v.GetItemIdFilter()))
            {
                Message.EB("itemtype", v.GetItemIdFilter());
            }

            // Set the accounts.
            if (!FlagHelper.rW(v.GetAccountFilter()))
            {
                Message.EB("account", v.GetAccountFilter());
            }
            else
            {
                Message.MI("account");
            }

            if (!FlagHelper.rW(v.GetAccountIdFilter()))
            {
                Message.EB("accounttype", v.GetAccountIdFilter());
            }

            // Set the classes.
            if (!FlagHelper.rW(v.GetClassFilter()))
            {
                Message.EB("class", v.GetClassFilter());
            }
            else
            {
                Message.MI("class");
            }

            if (!FlagHelper.rW(v.GetClassIdFilter()))
            {
                Message.EB("classtype", v.GetClassIdFilter());
            }

            // The template check runs after the name and date parameters are set, so the keys it
            // passes to Message.MI come after those earlier settings.
            string lowerTable = l.i().U();
            // Remove the filters that do not apply to templates.
            if (StringHelpers.w(lowerTable, "templates"))
            {
                Message.MI("isactive");
                Message.MI("name");
                Message.MI("startmodifieddate");
                Message.MI("endmodifieddate");
            }

            // When the TK value for "entityname" is "transaction" in any case, includelineitems is
            // forced to "false".
            if (Message.TK("entityname").ToLower().Equals("transaction"))
            {
                // Filter out line items if so.
                Message.EB("includelineitems", "false");
            }

            // t is still empty only when the query is not count-only and ObjectType matched no
            // branch above.
            if (FlagHelper.rW(t))
            {
                string ck = "500";
                string cl = "Unknown {0}. Please set one of the following: {1}.";
                throw ErrorFactory.b(ck, cl, "ObjectType", "KnownList, KnownTransaction, LineItem, List, or Transaction");
            }
            #endregion

            AddTxnDateFilters(Message);

            // Add the child tables.
            this.AddChildTables(this);

            // Register the connection for this query.
            if (!QbRequestBuilder.NameIndex.ContainsKey(l.GetHashCode()))
            {
                // The query object's hash code is the key, so only the first registration for a
                // given query is stored. The same hash goes out as connectionguid, which ties this
                // request to that NameIndex entry.
                QbRequestBuilder.NameIndex.N(l.GetHashCode(), Connection.Hc());
            }
            Message.EB("connectionguid", "" + l.GetHashCode());

            // Records is cleared just before the request so that AddResponseItem fills it only
            // with rows from this response.
            Records.Clear();
            ((RequestProcessor)a).n(QbRequestBuilder.KeyCache.G(t), Message, this, a.MB());

            // Ensure the lowercase representation.
            if (!FlagHelper.rW(LineKey))
            {
                // LineKey is lowercased after the request, before GetNextPageToken or AddRowFields
                // use it.
                LineKey = LineKey.ToLower();
            }

            // If we are doing a CountOnly query, report the Count.
            if (t.Equals("qbGetCount"))
            {
                // The response is given in the first row, first column.
                ResponseRow dropHandle = (ResponseRow)Records.A(0);

                // Report the result and return control.
                QueryHelpers.X(includeSet, dropHandle.p("count"), Context.Mn());
                // The count is read from the "count" value of the first row in Records.
                Context.MK();
            }
            // If we're doing a Transaction query and we're returning zero rows, break out.
            else if (ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction"))
            {
                // When ChildTables.L() is below one, only renamed outputs are applied and no
                // result rows are built.
                if (ChildTables.L() < 1)
                {
                    ApplyRenamedOutputs();
                    return;
                }

                // Otherwise, we have rows to return.
                this.BuildResultRows();
            }
            // Handle LineItem rollup support.            
            else if (ObjectType.Equals("LineItem"))
            {
                // Line items are paged. Each page token is passed as "rows@next", Records is
                // cleared, and the request is resent through Iu. The loop ends when rW is true for
                // the next token.
                string next = GetNextPageToken(LineKey, false);
                while (!FlagHelper.rW(next))
                {
                    Message.EB("rows@next", next);
                    Records.Clear();
                    ((RequestProcessor)a).Iu(QbRequestBuilder.KeyCache.G(t), Message, this);

                    next = GetNextPageToken(LineKey, false);
                }
            }
            else if (ObjectType.Equals("OtherCollection"))
            {
                // OtherCollection rows are handed to AddRowFields with the lowercased LineKey.
                AddRowFields(LineKey);
            }
        }

        /// <summary>
        /// Returns rsb:info markup listing the inputs and outputs; entityname and objecttype are
        /// marked required.
        /// </summary>
        public string GetRequestDescription()
        {
            InfoBuilder g = new InfoBuilder();
            g.MP("<rsb:info                     desc='Searches for an entity in QuickBooks given an objecttype, entityname, and .'>");
            g.MP("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
            g.MP("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection, IPPTransaction, IPPEntity' required='true' />");
            g.MP("<input name='id'              desc='The Id of the object if performing a get operation.' />");
            g.MP("<input name='linekey'         desc='The line item key if the object type requires it.' />");
            g.MP("<input name='querytype'       desc='The type of query to use. Required if the object type is List or Transaction.' />");
            g.MP("<input name='conn'            desc='The connection property.' />");
            g.MP("<input name='*'               desc='Inputs may vary for various operations.' />");
            g.MP("<output name='id'             desc='Id of the returned entity.' />");
            g.MP("<output name='*'              desc='Entities may be returned with many values.' />");
            g.MP("</rsb:info>");

            string string_Retur = g.ToString();
            return string_Retur;
        }

        /// <summary>
        /// This object is passed as the sink when the request is sent, so the row data it receives
        /// lands in the Records list that Initialize reads after the call. A handle that is not a
        /// ResponseAccessor throws InvalidCastException at the cast.
        /// </summary>
        public void AddResponseItem(ResponseData handle)
        {
            ResponseRow cyHandle = ((ResponseAccessor)handle).y();
            Records.Add(cyHandle);
        }
    }
}
