/*
 * Answers an item search either by an exact-name lookup or by a paged query, and writes the
 * results into the request context. The exact path fills one ResponseBuilder for
 * WriteItemResponse. The query path configures a QueryBatch from request values, walks its results
 * and passes each accepted row to WriteResponseRows with a running count. Paging spans calls: a
 * new query hands its batch and connection id to BaseRequestBuilder.gig.l, and a later call with
 * rows@next and the same id casts what gig.J returns back to QueryBatch and resumes the count from
 * rows@next. Failures in the main try are rethrown as ProcessingException after Hg runs.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
namespace QuickBooksAdapter
{
    /// <summary>
    /// Declares no fields; state shared between paging calls goes through the static
    /// BaseRequestBuilder.gig, keyed by connection id.
    /// </summary>
    internal class EntitySearchRequest : QbItemMapper, IRequestHandler
    {
        // Methods
        public void Process(RequestContext akComms)
        {
            // Counts rows accepted in this call; in the resume path it is first replaced by the
            // number parsed from rows@next, so numbering carries on across pages.
            int intRetrievedResults = 0;
            // A non-empty rows@next asks for the next page; it is accepted only together with a
            // connection id that gig reports through ContainsKey, otherwise the checks below
            // reject it.
            string intNextIterator = akComms.DZ("rows@next");
            string strConnectionGuid = akComms.DZ("connectionguid");
            // strOutput is compared below only with "entity" and "lineitem"; any other value makes
            // the loop write no rows and never sends rows@next back.
            string strOutput = StringHelper2.sl(akComms.DZ("outputitem"), "entity");
            // Stays null on success, so the finally then does nothing.
            Exception exToRethrow = null;
            // Built before the try so the finally has a batch to pass to Hg even when the failure
            // comes from the first validation step.
            QueryBatch querySearch = new QueryBatch();
            querySearch.pZ("WarningCodes=500");
            try
            {
                int maxResults = 0;
                int pageSize = 0;
                string strLookupValue = akComms.DZ("");
                string strMaxResults = akComms.DZ("maxresults");
                string strPageSize = akComms.DZ("pagesize");
                // An empty pagesize leaves pageSize at 0, which turns paging off; any exception
                // while converting a given value is replaced by a bad-request error naming
                // PageSize, which the outer catch then wraps like every other failure.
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
                // pageSize is forced to 0 whenever g returns less than 5.0, whatever pagesize
                // said; for example pagesize 100 with a result of 4.0 gives pageSize 0, so
                // maxresults is never read, maxResults stays 0 and every result row is written.
                if (g(strLookupValue) < 5.0)
                {
                    pageSize = 0;
                }
                if (pageSize > 0)
                {
                    if (!StringHelper2.No(strMaxResults))
                    {
                        // This conversion has no catch of its own, so bad text here reaches the
                        // outer catch and becomes a ProcessingException without the PageSize
                        // wording.
                        maxResults = (int)BoolFormatter.Y(strMaxResults);
                    }
                    // q receives pageSize only when maxResults lies between 1 and pageSize:
                    // pageSize 50 with maxresults 20 calls q(50), while maxresults 0 or 80 skips
                    // the call.
                    if ((maxResults > 0) && (maxResults <= pageSize))
                    {
                        querySearch.q(pageSize);
                    }
                }
                // Four cases: rows@next with a connection id gig contains resumes; rows@next
                // without such an id is rejected as a closed connection; such an id without
                // rows@next is rejected as lacking a starting point; neither runs a new query,
                // whether the id is empty or unknown.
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
                    // The match type is compared case-sensitively with "EXACT"; any other value,
                    // including an empty one, takes the QueryBatch path.
                    string strType = StringHelper2.sl(akComms.DZ("namematchtype"), "");
                    if (strType.Equals("EXACT"))
                    {
                        ResponseBuilder queryExactItem = new ResponseBuilder();
                        queryExactItem.Ys("WarningCodes=500");
                        string strName = akComms.DZ("name");
                        // An exact lookup needs a name; an empty one is rejected before Eq is
                        // called.
                        if (StringHelper2.No(strName))
                        {
                            throw QueryErrorFactory.CreateBadRequest("500", "Please enter the {0} fullname to search for in QuickBooks.", new object[] { "Item" });
                        }
                        // Eq gets the context before the name goes to Ym and Hq runs; the finally
                        // hands the label and dq() to v even when one of these throws, before the
                        // failure reaches the outer catch.
                        try
                        {
                            this.Eq(akComms, queryExactItem);
                            queryExactItem.Ym(strName);
                            this.Hq(queryExactItem);
                        }
                        finally
                        {
                            this.v(akComms, "Item Get Request:", queryExactItem.dq());
                        }
                        // On success this path writes one response and never calls Hg or touches
                        // gig, so no paging state is involved.
                        this.WriteItemResponse(akComms, queryExactItem);
                    }
                    else
                    {
                        // The batch is handed to gig.l with the connection id before any filter is
                        // set; the resume path gets it back through gig.J with the same id.
                        BaseRequestBuilder.gig.l(strConnectionGuid, querySearch);
                        this.z(akComms, querySearch, strConnectionGuid);
                        querySearch.t(18);
                        // startdate and enddate each pass through fr; a non-empty
                        // startmodifieddate or endmodifieddate replaces the matching value, so
                        // when both kinds are sent only the modified dates reach W.
                        string strUnfilteredStartDateLike = this.fr(akComms, akComms.DZ("startdate"));
                        string strUnfilteredEndDateLike = this.fr(akComms, akComms.DZ("enddate"));
                        if (!StringHelper2.No(akComms.DZ("startmodifieddate")))
                        {
                            strUnfilteredStartDateLike = this.fr(akComms, akComms.DZ("startmodifieddate"));
                        }
                        if (!StringHelper2.No(akComms.DZ("endmodifieddate")))
                        {
                            strUnfilteredEndDateLike = this.fr(akComms, akComms.DZ("endmodifieddate"));
                        }
                        // Added as "IncludeRetElements=" followed by the raw request text, and
                        // only when that text is non-empty.
                        string strIncludeRetElements = akComms.DZ("includeretelements");
                        if (!StringHelper2.No(strIncludeRetElements))
                        {
                            querySearch.pZ("IncludeRetElements=" + strIncludeRetElements);
                        }
                        // W receives the raw maxresults text even when paging is off and
                        // maxResults stayed 0.
                        this.W(akComms, querySearch, strUnfilteredStartDateLike, strUnfilteredEndDateLike, strMaxResults);
                        // The type is lower-cased before matching, so "Inventory" and "inventory"
                        // pick the same pa value; each of the twelve names gives a distinct
                        // number, and an unknown name leaves pa uncalled.
                        string strItemType = StringHelper2.sl(akComms.DZ("type"), "all").ToLower();
                        if (strItemType.Equals("all"))
                        {
                            querySearch.pa(0);
                        }
                        else if (strItemType.Equals("discount"))
                        {
                            querySearch.pa(5);
                        }
                        else if (strItemType.Equals("group"))
                        {
                            querySearch.pa(10);
                        }
                        else if (strItemType.Equals("inventory"))
                        {
                            querySearch.pa(2);
                        }
                        else if (strItemType.Equals("inventoryassembly"))
                        {
                            querySearch.pa(9);
                        }
                        else if (strItemType.Equals("noninventory"))
                        {
                            querySearch.pa(3);
                        }
                        else if (strItemType.Equals("othercharge"))
                        {
                            querySearch.pa(8);
                        }
                        else if (strItemType.Equals("payment"))
                        {
                            querySearch.pa(4);
                        }
                        else if (strItemType.Equals("salestax"))
                        {
                            querySearch.pa(6);
                        }
                        else if (strItemType.Equals("salestaxgroup"))
                        {
                            querySearch.pa(11);
                        }
                        else if (strItemType.Equals("service"))
                        {
                            querySearch.pa(1);
                        }
                        else if (strItemType.Equals("subtotal"))
                        {
                            querySearch.pa(7);
                        }
                        // Applies the page-size rule again once the filters are set: q(pageSize)
                        // only when maxResults is between 1 and pageSize.
                        if ((pageSize > 0) && ((maxResults > 0) && (maxResults <= pageSize)))
                        {
                            querySearch.q(pageSize);
                        }
                        // fT, wb, m and the Y call run in this order after all filters are set and
                        // before the loop reads d() and i().
                        this.fT(akComms, querySearch);
                        querySearch.wb();
                        this.m(querySearch);
                        // The label is entityname followed by "Query", for example "Item" gives
                        // "ItemQuery".
                        this.Y(akComms, akComms.DZ("entityname") + "Query", null);
                        for (int i = 0; i < querySearch.d(); i++)
                        {
                            // Once the count reaches maxResults the remaining indices are passed
                            // over without output; maxResults 0 means no limit.
                            if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                            {
                                // Each result gets a fresh ResponseBuilder with
                                // "EnforceMaxLength=False" set before i(i) is passed to Yj, and
                                // bo(null) is called on the context before the row is judged.
                                ResponseBuilder qrsp = new ResponseBuilder();
                                qrsp.Ys("EnforceMaxLength=False");
                                qrsp.Yj(querySearch.i(i));
                                akComms.bo(null);
                                // With "entity" every row counts; with "lineitem" only rows whose
                                // kq() is above zero do.
                                if (strOutput.Equals("entity") || (strOutput.Equals("lineitem") && (qrsp.kq() > 0)))
                                {
                                    intRetrievedResults++;
                                    // The third argument is the count as text while more rows may
                                    // follow and empty for the last one: with maxResults 3 and u()
                                    // nonzero the rows get "1", "2", ""; when u() is zero every
                                    // row gets "".
                                    if ((maxResults != intRetrievedResults) && (querySearch.u() != 0L))
                                    {
                                        this.WriteResponseRows(akComms, qrsp, Conversions.ToString(intRetrievedResults));
                                    }
                                    else
                                    {
                                        this.WriteResponseRows(akComms, qrsp, "");
                                    }
                                }
                                else if ((querySearch.u() > 0L) && strOutput.Equals("lineitem"))
                                {
                                    // A lineitem row with no kq() entries is not counted; while
                                    // u() is positive the current count is stored under rows@next
                                    // through yw and FI is called.
                                    akComms.yw("rows@next", Conversions.ToString(intRetrievedResults));
                                    akComms.FI();
                                }
                            }
                        }
                        // Reads as (maxResults reached and nonzero) or u() is zero: maxResults 3
                        // with three rows calls Hg, while maxResults 0, five rows and u() of 2
                        // leaves Hg uncalled, so a later rows@next request can use the id.
                        if ((maxResults == intRetrievedResults) && (maxResults != 0) || (querySearch.u() == 0L))
                        {
                            this.Hg(akComms, querySearch, strConnectionGuid);
                        }
                    }
                }
                else
                {
                    // A stored object that is not a QueryBatch makes this cast throw, and the
                    // outer catch wraps it.
                    querySearch = (QueryBatch) BaseRequestBuilder.gig.J(strConnectionGuid);
                    // Rows are resumed only when pageSize is positive in this request too and u()
                    // is above zero; otherwise Hg is called and nothing is written.
                    if ((pageSize > 0) && (querySearch.u() > 0L))
                    {
                        if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                        {
                            string intIteratorResumeResult = akComms.DZ("rows@next");
                            // int.Parse throws FormatException on non-numeric rows@next text,
                            // which is reported as ProcessingException; "20" makes the next
                            // written row number 21.
                            intRetrievedResults = int.Parse(intIteratorResumeResult);
                            // ww is called on the restored batch before d() is read again.
                            querySearch.ww();
                            for (int i = 0; i < querySearch.d(); i++)
                            {
                                if ((maxResults <= 0) || (intRetrievedResults < maxResults))
                                {
                                    ResponseBuilder qrsp = new ResponseBuilder();
                                    qrsp.Ys("EnforceMaxLength=False");
                                    qrsp.Yj(querySearch.i(i));
                                    akComms.bo(null);
                                    if (strOutput.Equals("entity") || (strOutput.Equals("lineitem") && (qrsp.kq() > 0)))
                                    {
                                        intRetrievedResults++;
                                        if ((maxResults != intRetrievedResults) && (querySearch.u() != 0L))
                                        {
                                            this.WriteResponseRows(akComms, qrsp, Conversions.ToString(intRetrievedResults));
                                        }
                                        else
                                        {
                                            this.WriteResponseRows(akComms, qrsp, "");
                                        }
                                    }
                                    else if ((querySearch.u() > 0L) && strOutput.Equals("lineitem"))
                                    {
                                        akComms.yw("rows@next", Conversions.ToString(intRetrievedResults));
                                        akComms.FI();
                                    }
                                }
                            }
                            // Same finishing rule as for a new query: maximum reached and nonzero,
                            // or u() at zero.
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
                        // Resuming with paging off or with u() at zero only calls Hg.
                        this.Hg(akComms, querySearch, strConnectionGuid);
                    }
                }
            }
            catch (Exception ex3)
            {
                // Held instead of thrown so the finally can call Hg first.
                Exception exError = ex3;
                exToRethrow = exError;
            }
            finally
            {
                // Hg runs before the ProcessingException, built from gW of the caught exception,
                // leaves the method; the caught exception's own type does not reach the caller.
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
