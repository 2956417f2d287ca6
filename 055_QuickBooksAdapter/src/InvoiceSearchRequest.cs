/*
 * Runs an invoice search as a paged QueryBatch query and passes each accepted result to
 * ProcessResponse together with a culture and a set prepared from includeretelements. A new query
 * filters by reference number, customer, account, transaction dates, modified dates and paid
 * status. A later call with rows@next and a connection id held in BaseRequestBuilder.gig instead
 * resumes the stored batch and continues numbering from rows@next. Hg is called with the batch and
 * connection id when the maximum is reached, when u() is zero, and before any failure in the main
 * try is rethrown as ProcessingException.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
namespace QuickBooksAdapter
{
    using System.Globalization;
    internal class InvoiceSearchRequest : InvoiceQbxmlMapper, IRequestHandler
    {
        private static string requestName = "searchinvoices";
        // Methods
        public void Process(RequestContext akComms)
        {
            // Counts accepted results; the resume path replaces it with the number parsed from
            // rows@next.
            int intRetrievedResults = 0;
            // The culture stays CurrentCulture unless rcculture is non-empty, in which case W's
            // result is used; the same culture goes to every ProcessResponse call.
            CultureInfo loc = CultureInfo.CurrentCulture;
            if (!StringHelper2.No(akComms.DZ("rcculture")))
            {
                loc = BaseRequestBuilder.W(akComms.DZ("rcculture"));
            }
            // rows@next and connectionguid together decide below between a new query, a resume and
            // a rejection.
            string intNextIterator = akComms.DZ("rows@next");
            string strConnectionGuid = akComms.DZ("connectionguid");
            // Compared below with "transaction", "lineitem" and "linkedtxn"; rows matching none of
            // the accepted cases are not counted.
            string strOutput = StringHelper2.sl(akComms.DZ("outputitem"), "transaction");
            Exception exToRethrow = null;
            QueryBatch querySearch = new QueryBatch();
            querySearch.pZ("WarningCodes=500");
            // VH receives the includeretelements text and the new set before the try, so a failure
            // here is neither wrapped nor followed by Hg; the same set is passed with every row.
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
                // Any exception from converting pagesize is replaced by a bad request naming
                // PageSize.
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
                // When g returns below 5.0 pageSize becomes 0, so maxresults is never read and
                // maxResults stays 0, meaning no row limit.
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
                    // Example: pageSize 25 with maxresults 10 calls q(25); maxresults 40 or empty
                    // does not.
                    if ((maxResults > 0) && (maxResults <= pageSize))
                    {
                        querySearch.q(pageSize);
                    }
                }
                // rows@next with a known connection id resumes; rows@next alone, or a known id
                // without rows@next, is rejected; otherwise a new query runs.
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
                    // The batch goes to gig.l under the connection id before filters are set; the
                    // resume branch reads it back through gig.J.
                    BaseRequestBuilder.gig.l(strConnectionGuid, querySearch);
                    this.z(akComms, querySearch, strConnectionGuid);
                    querySearch.t(4);
                    string strRefNumber = akComms.DZ("referencenumber");
                    string strCustomerName = akComms.DZ("customername");
                    string strCustomerId = akComms.DZ("customerid");
                    string strAccount = akComms.DZ("account");
                    string strAccountId = akComms.DZ("accountid");
                    // Transaction dates from startdate and enddate each pass through
                    // BaseRequestBuilder.s.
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
                    // When date is given and neither bound produced a value, both start and end
                    // receive the same converted date; an explicit startdate or enddate keeps date
                    // from being used.
                    if (!StringHelper2.No(akComms.DZ("date")) && (StringHelper2.No(strUnfilteredStartDate) && StringHelper2.No(strUnfilteredEndDate)))
                    {
                        strUnfilteredStartDate = BaseRequestBuilder.s(akComms.DZ("date"));
                        strUnfilteredEndDate = BaseRequestBuilder.s(akComms.DZ("date"));
                    }
                    // Modified dates pass through fr and reach g as their own arguments alongside
                    // the transaction dates, not in place of them.
                    string strUnfilteredModifiedStart = this.fr(akComms, akComms.DZ("startmodifieddate"));
                    string strUnfilteredModifiedEnd = this.fr(akComms, akComms.DZ("endmodifieddate"));
                    if (!StringHelper2.No(strIncludeRetItemLines))
                    {
                        // The raw includeretelements text is appended only when non-empty.
                        querySearch.pZ("IncludeRetElements=" + strIncludeRetItemLines);
                    }
                    // g receives every filter plus the raw maxresults text.
                    this.g(akComms, querySearch, strRefNumber, strCustomerName, strCustomerId, strAccount, strAccountId, strUnfilteredStartDate, strUnfilteredEndDate, strUnfilteredModifiedStart, strUnfilteredModifiedEnd, strMaxResults);
                    // paidstatus is lower-cased: "all" gives pb(1), "paid" pb(2), "unpaid" pb(3),
                    // and an empty or unknown value pb(0).
                    string strUserPaidStatus = akComms.DZ("paidstatus").ToLower();
                    if (strUserPaidStatus.Equals("all"))
                    {
                        querySearch.pb(1);
                    }
                    else if (strUserPaidStatus.Equals("paid"))
                    {
                        querySearch.pb(2);
                    }
                    else if (strUserPaidStatus.Equals("unpaid"))
                    {
                        querySearch.pb(3);
                    }
                    else
                    {
                        querySearch.pb(0);
                    }
                    // ispaid is checked afterwards and case-sensitively: "true", "t" or "1" lead
                    // to pb(2), "false", "f" or "0" to pb(3); paidstatus "unpaid" with ispaid "1"
                    // ends with pb(2), while "TRUE" or "yes" add no call.
                    if (!StringHelper2.No(akComms.DZ("ispaid")))
                    {
                        string strIsPaid = akComms.DZ("ispaid");
                        if ((strIsPaid.Equals("true") || strIsPaid.Equals("t")) || strIsPaid.Equals("1"))
                        {
                            querySearch.pb(2);
                        }
                        else if ((strIsPaid.Equals("false") || strIsPaid.Equals("f")) || strIsPaid.Equals("0"))
                        {
                            querySearch.pb(3);
                        }
                    }
                    // The page-size rule is applied once more after the filters: q(pageSize) only
                    // when maxResults is between 1 and pageSize.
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
                        // After maxResults rows have been accepted the rest are skipped; 0 means
                        // unlimited.
                        if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                        {
                            // A fresh QbxmlMessage per result gets "EnforceMaxLength=False"
                            // through fW before fH receives i(i), and bo(null) runs before the row
                            // is judged.
                            QbxmlMessage qrsp = new QbxmlMessage();
                            qrsp.fW("EnforceMaxLength=False");
                            qrsp.fH(querySearch.i(i));
                            akComms.bo(null);
                            // "transaction" accepts every row, "lineitem" only rows with mU()
                            // above zero, "linkedtxn" only rows with ml() above zero.
                            if (strOutput.Equals("transaction") || (strOutput.Equals("lineitem") && (qrsp.mU() > 0)) || (strOutput.Equals("linkedtxn") && (qrsp.ml() > 0)))
                            {
                                intRetrievedResults++;
                                // The count goes to ProcessResponse as text while more rows may
                                // follow; the last row gets "": maxResults 2 with u() nonzero
                                // gives "1" then "".
                                if ((maxResults != intRetrievedResults) && (querySearch.u() != 0L))
                                {
                                    this.ProcessResponse(akComms, qrsp, Conversions.ToString(intRetrievedResults), retItemElements, loc);
                                }
                                else
                                {
                                    this.ProcessResponse(akComms, qrsp, "", retItemElements, loc);
                                }
                            }
                            else if (querySearch.u() > 0L)
                            {
                                // Any unaccepted row, whatever the output value, stores the
                                // current count under rows@next through yw and calls FI while u()
                                // is positive.
                                akComms.yw("rows@next", Conversions.ToString(intRetrievedResults));
                                akComms.FI();
                            }
                        }
                    }
                    // (maxResults reached and nonzero) or u() zero calls Hg; maxResults 0 with u()
                    // of 3 does not.
                    if ((maxResults == intRetrievedResults) && (maxResults != 0) || (querySearch.u() == 0L))
                    {
                        this.Hg(akComms, querySearch, strConnectionGuid);
                    }
                }
                else
                {
                    // The cast throws if gig.J returns something other than a QueryBatch, and the
                    // outer catch wraps that.
                    querySearch = (QueryBatch) BaseRequestBuilder.gig.J(strConnectionGuid);
                    // A resume needs a positive pageSize in this request and u() above zero;
                    // otherwise only Hg runs.
                    if ((pageSize > 0) && (querySearch.u() > 0L))
                    {
                        if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                        {
                            string intIteratorResumeResult = akComms.DZ("rows@next");
                            // rows@next "10" restarts numbering so the next accepted row is 11;
                            // non-numeric text makes int.Parse throw FormatException, reported as
                            // ProcessingException.
                            intRetrievedResults = int.Parse(intIteratorResumeResult);
                            // ww is called on the restored batch before d() is read again.
                            querySearch.ww();
                            for (int i = 0; i < querySearch.d(); i++)
                            {
                                if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                                {
                                    QbxmlMessage qrsp = new QbxmlMessage();
                                    qrsp.fW("EnforceMaxLength=False");
                                    qrsp.fH(querySearch.i(i));
                                    akComms.bo(null);
                                    if (strOutput.Equals("transaction") || (strOutput.Equals("lineitem") && (qrsp.mU() > 0)) || (strOutput.Equals("linkedtxn") && (qrsp.ml() > 0)))
                                    {
                                        intRetrievedResults++;
                                        if ((maxResults != intRetrievedResults) && (querySearch.u() != 0L))
                                        {
                                            this.ProcessResponse(akComms, qrsp, Conversions.ToString(intRetrievedResults), retItemElements, loc);
                                        }
                                        else
                                        {
                                            this.ProcessResponse(akComms, qrsp, "", retItemElements, loc);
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
                        // With paging off or u() at zero, a resume writes nothing and only calls
                        // Hg.
                        this.Hg(akComms, querySearch, strConnectionGuid);
                    }
                }
            }
            catch (Exception ex3)
            {
                // Kept so the finally can call Hg before rethrowing.
                Exception exError = ex3;
                exToRethrow = exError;
            }
            finally
            {
                // Hg runs first, then a ProcessingException built from gW of the caught exception
                // replaces it.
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
