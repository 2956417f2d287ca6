/*
 * Runs an item receipt search as a paged QueryBatch query filtered by reference number, vendor,
 * accounts payable account, transaction dates and modified dates. Each accepted result goes to
 * ReadOutputByType with a running count and a set prepared from includeretelements. A call
 * carrying rows@next and a connection id known to BaseRequestBuilder.gig resumes the batch stored
 * by an earlier call and continues numbering from rows@next. Hg receives the batch and connection
 * id when the maximum is reached, when u() is zero, or before a failure in the main try is
 * rethrown as ProcessingException.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
namespace QuickBooksAdapter
{
    internal class ItemReceiptSearchRequest : ItemReceiptXmlBuilder, IRequestHandler
    {
        private static string requestName = "searchitemreceipt";
        // Methods
        public void Process(RequestContext akComms)
        {
            // Counts accepted results; the resume path restarts it from the number in rows@next.
            int intRetrievedResults = 0;
            string intNextIterator = akComms.DZ("rows@next");
            string strConnectionGuid = akComms.DZ("connectionguid");
            // Compared below with "transaction", "lineitem", "expenseitem" and "linkedtxn"; other
            // values accept no rows.
            string strOutput = StringHelper2.sl(akComms.DZ("outputitem"), "transaction");
            Exception exToRethrow = null;
            QueryBatch querySearch = new QueryBatch();
            querySearch.pZ("WarningCodes=500");
            // VH gets the includeretelements text and the new set outside the try, so failures
            // here are not wrapped and Hg is not called.
            string strIncludeRetItemLines = akComms.DZ("includeretelements");
            StringSet<string> retItemElements = new StringSet<string>();
            BaseRequestBuilder.VH(strIncludeRetItemLines, retItemElements);
            try
            {
                int maxResults = 0;
                int pageSize = 0;
                string strLookupValue = akComms.DZ("");
                string strMaxResults = akComms.DZ("maxresults");
                string strPageSize = akComms.DZ("pagesize");
                // An empty pagesize leaves paging off; a conversion failure becomes a bad request
                // naming PageSize.
                if (!StringHelper2.No(strPageSize))
                {
                    try
                    {
                        pageSize = (int)BoolFormatter.Y(strPageSize);
                    }
                    catch (Exception)
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", new object[] { "PageSize" });
                    }
                }
                // A result below 5.0 from g zeroes pageSize, which also leaves maxresults unread
                // and maxResults at 0.
                if (g(strLookupValue) < 5.0)
                {
                    pageSize = 0;
                }
                if (pageSize > 0)
                {
                    if (!StringHelper2.No(strMaxResults))
                    {
                        maxResults = (int)BoolFormatter.Y(strMaxResults);
                    }
                    // q(pageSize) is called only for maxResults from 1 to pageSize, e.g. pageSize
                    // 30 and maxresults 30 call q(30).
                    if ((maxResults > 0) && (maxResults <= pageSize))
                    {
                        querySearch.q(pageSize);
                    }
                }
                // A resume needs both rows@next and a connection id gig contains; either one alone
                // is rejected, and neither starts a new query.
                bool boolRunNewQuery = true;
                if (!StringHelper2.No(intNextIterator) && (!StringHelper2.No(strConnectionGuid) && BaseRequestBuilder.gig.ContainsKey(strConnectionGuid)))
                {
                    boolRunNewQuery = false;
                }
                else
                {
                    if (!StringHelper2.No(intNextIterator))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.", new object[0]);
                    }
                    if (!StringHelper2.No(strConnectionGuid) && BaseRequestBuilder.gig.ContainsKey(strConnectionGuid))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.", new object[0]);
                    }
                }
                if (boolRunNewQuery)
                {
                    // Stored under the connection id before filters are set; the resume branch
                    // reads it back through gig.J.
                    BaseRequestBuilder.gig.l(strConnectionGuid, querySearch);
                    this.z(akComms, querySearch, strConnectionGuid);
                    querySearch.t(39);
                    string strRefNumber = akComms.DZ("referencenumber");
                    string strVendorName = akComms.DZ("vendorname");
                    string strVendorId = akComms.DZ("vendorid");
                    string strAccountsPayable = akComms.DZ("accountspayable");
                    string strAccountsPayableId = akComms.DZ("accountspayableid");
                    // Transaction dates pass through BaseRequestBuilder.s; this search has no
                    // single date fallback.
                    string strUnfilteredStartDate = BaseRequestBuilder.s(akComms.DZ("startdate"));
                    string strUnfilteredEndDate = BaseRequestBuilder.s(akComms.DZ("enddate"));
                    if (!StringHelper2.No(akComms.DZ("")))
                    {
                        strUnfilteredStartDate = BaseRequestBuilder.s(akComms.DZ(""));
                    }
                    if (!StringHelper2.No(akComms.DZ("")))
                    {
                        strUnfilteredEndDate = BaseRequestBuilder.s(akComms.DZ(""));
                    }
                    // Modified dates pass through fr and reach g separately from the transaction
                    // dates.
                    string strUnfilteredModifiedStart = this.fr(akComms, akComms.DZ("startmodifieddate"));
                    string strUnfilteredModifiedEnd = this.fr(akComms, akComms.DZ("endmodifieddate"));
                    if (!StringHelper2.No(strIncludeRetItemLines))
                    {
                        // Appended only when includeretelements is non-empty, using its raw text.
                        querySearch.pZ("IncludeRetElements=" + strIncludeRetItemLines);
                    }
                    // g receives the vendor and accounts payable filters, all dates and the raw
                    // maxresults text.
                    this.g(akComms, querySearch, strRefNumber, strVendorName, strVendorId, strAccountsPayable, strAccountsPayableId, strUnfilteredStartDate, strUnfilteredEndDate, strUnfilteredModifiedStart, strUnfilteredModifiedEnd, strMaxResults);
                    // The page-size rule is applied again after the filters.
                    if ((pageSize > 0) && ((maxResults > 0) && (maxResults <= pageSize)))
                    {
                        querySearch.q(pageSize);
                    }
                    // fT, wb, m and Y run in this order before the loop reads d() and i().
                    this.fT(akComms, querySearch);
                    querySearch.wb();
                    this.m(querySearch);
                    this.Y(akComms, akComms.DZ("entityname") + "Query", null);
                    for (int i = 0; i < querySearch.d(); i++)
                    {
                        // Rows past maxResults are skipped; maxResults 0 sets no limit.
                        if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                        {
                            // Each result loads into a fresh RequestMessage after
                            // "EnforceMaxLength=False" is set with eA, and bo(null) runs on the
                            // context first.
                            RequestMessage qrsp = new RequestMessage();
                            qrsp.eA("EnforceMaxLength=False");
                            qrsp.eI(querySearch.i(i));
                            akComms.bo(null);
                            // "transaction" accepts every row; "lineitem" needs v() above zero,
                            // "expenseitem" Y() above zero and "linkedtxn" J() above zero.
                            if (strOutput.Equals("transaction") || ((strOutput.Equals("lineitem") && (qrsp.v() > 0)) || ((strOutput.Equals("expenseitem") && (qrsp.Y() > 0)) || (strOutput.Equals("linkedtxn") && (qrsp.J() > 0)))))
                            {
                                intRetrievedResults++;
                                // The count goes along as text except for the last row, which gets
                                // "": maxResults 4 with u() nonzero gives "1", "2", "3", "".
                                if ((maxResults != intRetrievedResults) && (querySearch.u() != 0L))
                                {
                                    this.ReadOutputByType(akComms, qrsp, Conversions.ToString(intRetrievedResults), retItemElements);
                                }
                                else
                                {
                                    this.ReadOutputByType(akComms, qrsp, "", retItemElements);
                                }
                            }
                            else if (querySearch.u() > 0L)
                            {
                                // Any unaccepted row stores the current count under rows@next
                                // through yw and calls FI while u() is positive.
                                akComms.yw("rows@next", Conversions.ToString(intRetrievedResults));
                                akComms.FI();
                            }
                        }
                    }
                    // Hg runs when a nonzero maxResults has been reached or u() is zero; otherwise
                    // the connection id stays usable for rows@next.
                    if ((maxResults == intRetrievedResults) && (maxResults != 0) || (querySearch.u() == 0L))
                    {
                        this.Hg(akComms, querySearch, strConnectionGuid);
                    }
                }
                else
                {
                    // A stored object of another type makes this cast throw, which the outer catch
                    // wraps.
                    querySearch = (QueryBatch) BaseRequestBuilder.gig.J(strConnectionGuid);
                    // Resuming requires a positive pageSize in this request and u() above zero;
                    // otherwise only Hg runs.
                    if ((pageSize > 0) && (querySearch.u() > 0L))
                    {
                        if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                        {
                            string intIteratorResumeResult = akComms.DZ("rows@next");
                            // Non-numeric rows@next text makes int.Parse throw FormatException,
                            // reported as ProcessingException; "5" makes the next accepted row
                            // number 6.
                            intRetrievedResults = int.Parse(intIteratorResumeResult);
                            // ww is called on the restored batch before d() is read again.
                            querySearch.ww();
                            for (int i = 0; i < querySearch.d(); i++)
                            {
                                if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                                {
                                    RequestMessage qrsp = new RequestMessage();
                                    qrsp.eA("EnforceMaxLength=False");
                                    qrsp.eI(querySearch.i(i));
                                    akComms.bo(null);
                                    if (strOutput.Equals("transaction") || ((strOutput.Equals("lineitem") && (qrsp.v() > 0)) || ((strOutput.Equals("expenseitem") && (qrsp.Y() > 0)) || (strOutput.Equals("linkedtxn") && (qrsp.J() > 0)))))
                                    {
                                        intRetrievedResults++;
                                        if ((maxResults != intRetrievedResults) && (querySearch.u() != 0L))
                                        {
                                            this.ReadOutputByType(akComms, qrsp, Conversions.ToString(intRetrievedResults), retItemElements);
                                        }
                                        else
                                        {
                                            this.ReadOutputByType(akComms, qrsp, "", retItemElements);
                                        }
                                    }
                                    else if (querySearch.u() > 0L)
                                    {
                                        akComms.yw("rows@next", Conversions.ToString(intRetrievedResults));
                                        akComms.FI();
                                    }
                                }
                            }
                            // Same finishing rule as for a new query.
                            if ((maxResults == intRetrievedResults) && (maxResults != 0) || (querySearch.u() == 0L))
                            {
                                this.Hg(akComms, querySearch, strConnectionGuid);
                            }
                        }
                        else
                        {
                            this.Hg(akComms, querySearch, strConnectionGuid);
                        }
                    }
                    else
                    {
                        // Nothing is written here; the batch and id only go to Hg.
                        this.Hg(akComms, querySearch, strConnectionGuid);
                    }
                }
            }
            catch (Exception ex3)
            {
                // Held so the finally can call Hg before rethrowing.
                Exception exError = ex3;
                exToRethrow = exError;
            }
            finally
            {
                // Hg runs, then a ProcessingException built from gW of the caught exception is
                // thrown in its place.
                if (exToRethrow != null)
                {
                    this.Hg(akComms, querySearch, strConnectionGuid);
                    throw new ProcessingException(StringHelper2.gW(exToRethrow));
                }
            }
        }
        // End of method Process

        public string GetRequestPrefix()
        {
            return "";
        }


    }
}
