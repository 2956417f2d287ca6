/*
 * Runs a paged credit card credit query with a paid-status filter and writes one envelope per
 * selected record through WriteResponseEnvelope. A first call builds a fresh QueryBatch from
 * row.DZ values for reference, payee, account, date and paid-status keys, passes it to
 * BaseRequestBuilder.gig under the "connectionguid" value and processes the results. A call
 * carrying "rows@next" and a guid gig still reports takes a QueryBatch back from gig.J and
 * continues counting from that value. Hg gets the batch once the limit is met, once results.u()
 * returns 0, when a resumed call has no paging, or after an exception, which is rethrown as
 * ProcessingException.
 */
using System;
namespace QuickBooksAdapter
{
    /*QBXML version*/
    class CreditCardCreditQueryRunner : CheckRequestMapper, IRequestHandler
    {
        public void Execute(RequestContext row)
        {
            // The number of envelopes written so far, across pages when resuming; it is what the
            // loops compare with limit.
            int counter = 0;
            string next = row.DZ("rows@next");
            string connName = row.DZ("connectionguid");
            // "transaction" writes each entry, "lineitem" those with A() above 0, "expenseitem"
            // those with P() above 0; any other value selects nothing.
            string outputitem = StringHelper2.sl(row.DZ("outputitem"), "transaction");
            System.Exception ex = null;
            QueryBatch results = new QueryBatch();

            results.pZ("WarningCodes=500");

            string IncludeRetElements = row.DZ("includeretelements");
            StringSet<string> inElements = new StringSet<string>();
            BaseRequestBuilder.VH(IncludeRetElements, inElements);

            // Any failure inside, including the bad-request errors, is stored in ex and handled in
            // finally.
            try
            {
                int limit = 0;

                int pageSize = 0;

                string pagesize = row.DZ("");
                string maxresults = row.DZ("maxresults");

                string pagesize2 = row.DZ("pagesize");
                if (!StringHelper2.No(pagesize2))
                {
                    try
                    {
                        // Text that BoolFormatter.Y rejects is reported as a bad request for
                        // PageSize.
                        pageSize = (int)BoolFormatter.Y(pagesize2);
                    }
                    catch (System.Exception ex4)
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", new object[] { "PageSize" });
                    }
                }

                double qbversion = g(pagesize);
                // A value below 5.0 forces pageSize to 0, so limit stays 0, q is never called and
                // a resumed call goes straight to Hg.
                if (qbversion < 5.0)
                {
                    pageSize = 0;
                }

                // For pagesize 30, maxresults 12 gives limit 12 with no q call; an empty or larger
                // maxresults leads to q(30). Non-numeric maxresults goes to the outer catch.
                if (pageSize > 0)
                {
                    if (!StringHelper2.No(maxresults))
                    {
                        limit = (int)BoolFormatter.Y(maxresults);
                    }
                    if (limit <= 0 || limit > pageSize)
                    {
                        results.q(pageSize);
                    }
                }

                // Only "rows@next" together with a guid gig holds counts as a resume; either one
                // alone throws, and a call with neither starts fresh.
                bool new_connection = true;
                if (!StringHelper2.No(next) && !StringHelper2.No(connName) && BaseRequestBuilder.gig.ContainsKey(connName))
                {
                    new_connection = false;
                }
                else
                {
                    if (!StringHelper2.No(next))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.", new object[0]);
                    }
                    if (!StringHelper2.No(connName) && BaseRequestBuilder.gig.ContainsKey(connName))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.", new object[0]);
                    }
                }

                if (new_connection)
                {
                    // The batch is passed to gig.l before it is filled, so a later call can find
                    // the guid with gig.ContainsKey.
                    BaseRequestBuilder.gig.l(connName, results);
                    z(row, results, connName);

                    results.t(10);

                    string referencenumber = row.DZ("referencenumber");
                    string payeename = row.DZ("payeename");
                    string payeeid = row.DZ("payeeid");
                    string accountname = row.DZ("accountname");
                    string accountid = row.DZ("accountid");
                    string startdate = BaseRequestBuilder.s(row.DZ("startdate"));
                    string enddate = BaseRequestBuilder.s(row.DZ("enddate"));
                    if (!StringHelper2.No(row.DZ("")))
                    {
                        startdate = BaseRequestBuilder.s(row.DZ(""));
                    }
                    if (!StringHelper2.No(row.DZ(""))) enddate = BaseRequestBuilder.s(row.DZ(""));

                    // "date" supplies both range ends only when startdate and enddate are both
                    // empty.
                    if (!StringHelper2.No(row.DZ("date")) && StringHelper2.No(startdate) && StringHelper2.No(enddate))
                    {
                        startdate = BaseRequestBuilder.s(row.DZ("date"));
                        enddate = BaseRequestBuilder.s(row.DZ("date"));
                    }

                    string modfrom = fr(row, row.DZ("startmodifieddate"));
                    string modto = fr(row, row.DZ("endmodifieddate"));

                    // Only a first call adds IncludeRetElements; resumed calls reuse the stored
                    // batch.
                    if (!StringHelper2.No(IncludeRetElements))
                        results.pZ("IncludeRetElements=" + IncludeRetElements);

                    {
                        // maxresults is passed to g even when paging is off.
                        g(row, results, referencenumber, payeename, payeeid, accountname, accountid, startdate, enddate, modfrom, modto, maxresults);
                    }

                    // W(false) runs after g and before the paid-status calls and the second q
                    // check.
                    results.W(false);


                    // pb(paidindex) passes 0 first, before the paidstatus value is mapped.
                    int paidindex = 0;
                    string paidstatus = row.DZ("paidstatus").ToLower();
                    results.pb(paidindex);
                    // After lowercasing, "all" passes 1, "paid" 2, "unpaid" 3, and any other text,
                    // the empty string included, 0.
                    if (paidstatus.Equals("all"))
                    {
                        results.pb(1);
                    }
                    else if (paidstatus.Equals("paid"))
                    {
                        results.pb(2);
                    }
                    else if (paidstatus.Equals("unpaid"))
                    {
                        results.pb(3);
                    }
                    else
                    {
                        results.pb(0);
                    }

                    // A nonempty "ispaid" adds another pb call after the paidstatus one;
                    // paidstatus "unpaid" with ispaid "1" passes 3 and then 2.
                    if (!StringHelper2.No(row.DZ("ispaid")))
                    {
                        string isPaid = row.DZ("ispaid");
                        // ispaid is matched case-sensitively: "TRUE" or "No" makes no further pb
                        // call.
                        if (isPaid.Equals("true") || isPaid.Equals("t") || isPaid.Equals("1"))
                        {
                            results.pb(2);
                        }
                        else if (isPaid.Equals("false") || isPaid.Equals("f") || isPaid.Equals("0"))
                        {
                            results.pb(3);
                        }
                    }

                    // Repeats the earlier test, so q(pageSize) is called again after the filters
                    // when paging is on without a smaller limit.
                    if (pageSize > 0)
                    {
                        if (limit <= 0 || limit > pageSize)
                        {
                            results.q(pageSize);
                        }
                    }

                    // fT, wb and m run only on a first call; a resumed one calls results.ww()
                    // before looping.
                    fT(row, results);
                    results.wb();
                    m(results);

                    Y(row, "CreditCardCreditQuery", null);

                    // The loop breaks when counter reaches a positive limit; limit 8 with 20
                    // entries writes at most 8.
                    for (int row_index = 0; (row_index < results.d()); row_index++)
                    {

                        if (limit > 0 && (counter >= limit))
                        {
                            break;
                        }

                        // A new CreditCardCreditFilter per entry, set with
                        // "EnforceMaxLength=False" before results.i(row_index) is passed to le.
                        CreditCardCreditFilter current_row = new CreditCardCreditFilter();
                        current_row.lM("EnforceMaxLength=False");
                        current_row.le(results.i(row_index));
                        row.bo(null);
                        if (outputitem.Equals("transaction") || (outputitem.Equals("lineitem") && current_row.A() > 0) || (outputitem.Equals("expenseitem") && current_row.P() > 0))
                        {
                            counter++;
                            // The count string is passed unless this envelope reaches the limit or
                            // results.u() is 0, which pass ""; limit 2 yields "1" then "".
                            if (limit != counter && results.u() != 0)
                            {
                                WriteResponseEnvelope(row, current_row, ((counter)).ToString(), inElements);
                            }
                            else
                            {
                                WriteResponseEnvelope(row, current_row, "", inElements);
                            }
                        }
                        else if (results.u() > 0)
                        {
                            // When an entry is skipped and results.u() is above 0, the current
                            // counter goes under "rows@next" for the next call's int.Parse.
                            row.yw("rows@next", counter.ToString());
                            row.FI();
                        }
                    }

                    // Hg runs only when exactly limit envelopes were written or results.u() is 0;
                    // with limit 0 it hinges on results.u() alone.
                    if ((limit == counter && limit != 0) || (results.u() == 0))
                    {
                        Hg(row, results, connName);
                    }
                }
                else
                {
                    // The batch from the top is dropped for the one gig.J returns; pageSize and
                    // limit come from this call.
                    results = (QueryBatch)BaseRequestBuilder.gig.J(connName);
                    if (pageSize > 0 && results.u() > 0)
                    {
                        if (limit > 0 && counter >= limit)
                        {
                            Hg(row, results, connName);
                        }
                        else
                        {
                            // "rows@next" of "10" with limit 25 permits 15 more envelopes; a
                            // non-integer makes int.Parse throw into finally.
                            string newcounter = row.DZ("rows@next");
                            counter = int.Parse(newcounter);
                            results.ww();

                            for (int row_index = 0; (row_index < results.d()); row_index++)
                            {

                                if (limit > 0 && counter >= limit)
                                {
                                    break;
                                }

                                CreditCardCreditFilter current_row = new CreditCardCreditFilter();
                                current_row.lM("EnforceMaxLength=False");
                                current_row.le(results.i(row_index));
                                row.bo(null);
                                if (outputitem.Equals("transaction") || (outputitem.Equals("lineitem") && current_row.A() > 0) || (outputitem.Equals("expenseitem") && current_row.P() > 0))
                                {
                                    counter++;
                                    if (limit != counter && results.u() != 0)
                                    {
                                        WriteResponseEnvelope(row, current_row, ((counter)).ToString(), inElements);
                                    }
                                    else
                                    {
                                        WriteResponseEnvelope(row, current_row, "", inElements);
                                    }
                                }
                                else if (results.u() > 0)
                                {
                                    row.yw("rows@next", counter.ToString());
                                    row.FI();
                                }
                            }

                            if ((limit == counter && limit != 0) || (results.u() == 0))
                            {
                                Hg(row, results, connName);
                            }
                        }
                    }
                    else {
                        // Paging off or results.u() at 0 means the resumed call writes nothing and
                        // passes the stored batch to Hg.
                        Hg(row, results, connName);
                    }
                }

            }
            catch (System.Exception ex2)
            {
                ex = ex2;
            }

            finally
            {
                if (ex != null)
                {
                    // Hg receives the batch first, then a ProcessingException made from gW(ex) is
                    // thrown instead of the original.
                    Hg(row, results, connName);
                    throw new ProcessingException(StringHelper2.gW(ex));
                }
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public string GetPrefix()
        {
            string result = "";

            return result;
        }
    }
}
