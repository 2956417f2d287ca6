/*
 * Answers a vendor search in one of two ways, chosen by namematchtype. EXACT makes one
 * VendorLookupQuery by name, writes its fields, and returns without storing anything. Any other
 * value builds a QueryBatch from date and balance filters and passes it to
 * BaseRequestBuilder.gig.l under connectionguid. It then runs the batch and writes one row per
 * record, setting rows@next while more rows are expected. A follow-up request with rows@next and a
 * known connectionguid gets the batch through gig.J and resumes from that row number; Hg is called
 * once the batch is done, at the row limit, or on any exception, which is rethrown as
 * ProcessingException.
 */
namespace QuickBooksAdapter
{
    using System;

    /// <summary>
    /// Class handling Vendor queries.
    /// </summary>
    internal class VendorSearch : VendorRequestBase, IRequestHandler
    {
        #region IDataServiceModel member
        /// <summary>
        /// The paging checks run before the name-match decision, so a bad pagesize or a conflicting
        /// connectionguid is rejected even for an EXACT lookup.
        /// </summary>
        public void ProcessRequest(RequestContext inValues)
        {
            Exception lastException = null;
            int rowCount = 0;
            String rowNext = inValues.DZ("rows@next");
            String clientID = inValues.DZ("connectionguid");

            QueryBatch qbMsgs = new QueryBatch();
            qbMsgs.pZ("WarningCodes=500");

            // Extract includeretelements from the request.
            String includeRetElements = inValues.DZ("includeretelements");
            // We need to parse out each element (delimited by whitespace) so we can ensure that
            // we don't fail if structural differences exist between 3.0 and the version we are using.
            StringSet<String> tokenizedIncludeRetElements = new StringSet<String>();
            // The filled set goes to WriteOutputFields on both paths, while the raw string is
            // added only to the paged batch.
            BaseRequestBuilder.VH(includeRetElements,
                                       tokenizedIncludeRetElements);
            // Every exception in here, whether raised on purpose or by a failed conversion, is
            // caught, followed by Hg and turned into a ProcessingException.
            try
            {
                int maxRecords = 0;
                int pageSize = 0;
                string searchnumber = inValues.DZ("");
                string maxResults = inValues.DZ("maxresults");
                string pageSizeStr = inValues.DZ("pagesize");

                //ページサイズ設定を取得する
                if (!StringHelper2.No(pageSizeStr))
                {
                    try
                    {
                        // A failed pagesize conversion becomes a bad-request error naming
                        // PageSize.
                        pageSize = (int)BoolFormatter.Y(pageSizeStr);
                    }
                    catch (Exception e)
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", "PageSize");
                    }
                }

                //既定のバージョンで継続できるかどうかを確認する。
                double currentVersion = g(searchnumber);
                // A value below 5 sets pageSize to 0, so q is never called and a continuation
                // request just calls Hg.
                if (currentVersion < 5)
                {
                    pageSize = 0;
                }

                if (pageSize > 0)
                {
                    if (!StringHelper2.No(maxResults))
                    {
                        maxRecords = (int)BoolFormatter.Y(maxResults);
                    }
                    // Example: pagesize 50 with maxresults 200 gives 200 > 50, so q(50) is called;
                    // maxresults 30 skips q and the limit alone caps output at 30 rows.
                    if (maxRecords <= 0 || maxRecords > pageSize)
                    {
                        qbMsgs.q(pageSize);
                    }
                }

                bool isNew = true;

                // A follow-up page requires rows@next, a connectionguid, and that connectionguid
                // already being a key in gig.
                if (!StringHelper2.No(rowNext) && !StringHelper2.No(clientID) && BaseRequestBuilder.gig.ContainsKey(clientID))
                {
                    isNew = false;
                }
                else
                {
                    if (!StringHelper2.No(rowNext))
                    {
                        // A resume token without a matching batch in gig is refused rather than
                        // restarting the search.
                        throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.");
                    }
                    else
                    {
                        if (!StringHelper2.No(clientID) && BaseRequestBuilder.gig.ContainsKey(clientID))
                        {
                            // A connectionguid that gig still holds, sent without rows@next, is
                            // refused, so no new batch replaces it.
                            throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.");
                        }
                    }
                }

                if (isNew)
                {
                    // Check if we are doing a name search!
                    String nameMatchType = StringHelper2.sl(inValues.DZ("namematchtype"), "");
                    // The comparison is exact and case-sensitive, so exact or Exact takes the
                    // batch path.
                    if (nameMatchType.Equals("EXACT"))
                    {
                        VendorLookupQuery vendorWrapper = new VendorLookupQuery();

                        // If we are performing a name search we just use a query instead!
                        String vendorName = inValues.DZ("name");
                        if (StringHelper2.No(vendorName))
                        {
                            // A missing name is raised inside the try, so Hg still runs before the
                            // ProcessingException reaches the caller.
                            throw QueryErrorFactory.CreateBadRequest("500", "Please enter the {0} fullname to search for in QuickBooks.", "Vendor");
                        }

                        // Run the method locally!
                        vendorWrapper.sm(@"WarningCodes=500");

                        //Create the request!
                        try
                        {
                            // Set the basics!
                            EO(inValues, vendorWrapper);
                            // The vendor name is applied after EO has set the basics on the same
                            // wrapper.
                            vendorWrapper.sq(vendorName);

                            // Commit this operation and check for errors!
                            Hz(vendorWrapper);
                        }
                        finally
                        {
                            // v sits in finally, so it receives the label and pL() even when EO,
                            // sq or Hz throws.
                            v(inValues, "Vendor Get Request:", vendorWrapper.pL());
                        }
                        WriteOutputFields(inValues, vendorWrapper, tokenizedIncludeRetElements);
                        // Returning here skips gig and paging entirely; the finally below sees no
                        // exception and does nothing, so an EXACT lookup leaves nothing to resume.
                        return;
                    }
                    else
                    {
                        // The same qbMsgs object is passed to gig.l and then filled and run, so
                        // the object held under clientID is the one that runs.
                        BaseRequestBuilder.gig.l(clientID, qbMsgs);
                        z(inValues, qbMsgs, clientID);

                        /* Begin assembling our QBXML request! */
                        qbMsgs.t(1);

                        string sStartDate = t(inValues.DZ("startdate"));
                        string sEndDate = t(inValues.DZ("enddate"));
                        // startmodifieddate and endmodifieddate replace the startdate and enddate
                        // values when present, and both feed the same two variables passed to W.
                        // Example: startdate=A with startmodifieddate=B leaves sStartDate as t(B).
                        if (!StringHelper2.No(inValues.DZ("startmodifieddate")))
                        {
                            sStartDate = t(inValues.DZ("startmodifieddate"));
                        }
                        if (!StringHelper2.No(inValues.DZ("endmodifieddate")))
                        {
                            sEndDate = t(inValues.DZ("endmodifieddate"));
                        }
                        String minbalance = inValues.DZ("minbalance");
                        String maxbalance = inValues.DZ("maxbalance");
                        String totalbalance = inValues.DZ("totalbalance");
                        // Each balance filter is added only when its request value passes
                        // StringHelper2.No; totalbalance goes in as a TotalBalance= setting, and
                        // maxbalance and minbalance go through pi and pC.
                        if (!StringHelper2.No(totalbalance)) qbMsgs.pZ("TotalBalance=" + totalbalance);
                        if (!StringHelper2.No(maxbalance)) qbMsgs.pi(maxbalance);
                        if (!StringHelper2.No(minbalance)) qbMsgs.pC(minbalance);

                        if (!StringHelper2.No(includeRetElements))
                        {
                            qbMsgs.pZ("IncludeRetElements=" + includeRetElements);
                        }

                        // Set any filters that were required!
                        W(inValues, qbMsgs, sStartDate, sEndDate, maxResults);

                        if (pageSize > 0)
                        {
                            if (maxRecords <= 0 || maxRecords > pageSize)
                            {
                                qbMsgs.q(pageSize);
                            }
                        }

                        fT(inValues, qbMsgs);
                        qbMsgs.wb();

                        /* Save the mesage set for our thread! */
                        m(qbMsgs);
                        // Commit this operation and check for errors!
                        Y(inValues, inValues.DZ("entityname") + "Query", null);
                        // Once rowCount reaches a positive maxRecords, later records are skipped,
                        // but the loop still runs up to d().
                        for (int i = 0; i < qbMsgs.d(); i++)
                        {
                            if (maxRecords <= 0 || rowCount < maxRecords)
                            {
                                VendorLookupQuery vendorWrapper = new VendorLookupQuery();
                                vendorWrapper.sm(@"EnforceMaxLength=False");
                                vendorWrapper.se(qbMsgs.i(i));

                                // Process the return XML!
                                inValues.bo(null);
                                // Counting before the write numbers rows from 1.
                                rowCount++;

                                // Link the next set if we have more rows!
                                if (maxRecords != rowCount && qbMsgs.u() != 0)
                                {
                                    inValues.yw("rows@next", rowCount.ToString());
                                }

                                WriteOutputFields(inValues, vendorWrapper, tokenizedIncludeRetElements);
                            }
                        }

                        // The following block of code removes an
                        // exhausted SearchIterator query set!
                        if ((maxRecords == rowCount && maxRecords != 0) || qbMsgs.u() == 0)
                        {
                            Hg(inValues, qbMsgs, clientID);
                        }
                    }
                }
                else
                {
                    // We need to grab our set from the pool!
                    qbMsgs = (QueryBatch)BaseRequestBuilder.gig.J(clientID);
                    // Only a paged request with u() > 0 continues; a missing pagesize, a version
                    // below 5, or u() of 0 all end in Hg with no rows.
                    if (pageSize > 0)
                    {
                        if (qbMsgs.u() > 0)
                        {
                            if (maxRecords > 0 && rowCount >= maxRecords)
                            {
                                Hg(inValues, qbMsgs, clientID);
                            }
                            else
                            {
                                String sRowCount = inValues.DZ("rows@next");
                                // A non-numeric rows@next makes int.Parse throw, which leads to Hg
                                // and a ProcessingException.
                                rowCount = int.Parse(sRowCount);
                                // Make sure we're back at the beginning!
                                qbMsgs.ww();
                                // Numbering resumes from the parsed value, so resuming from 50
                                // writes rows 51, 52 and so on, with the same rows@next rule as
                                // the first page.
                                for (int i = 0; i < qbMsgs.d(); i++)
                                {
                                    if (maxRecords <= 0 || rowCount < maxRecords)
                                    {
                                        VendorLookupQuery vendorWrapper = new VendorLookupQuery();
                                        vendorWrapper.sm(@"EnforceMaxLength=False");
                                        vendorWrapper.se(qbMsgs.i(i));

                                        // Process the return XML!
                                        inValues.bo(null);
                                        rowCount++;

                                        // Link the next set if we have more rows!
                                        if (maxRecords != rowCount && qbMsgs.u() != 0)
                                        {
                                            inValues.yw("rows@next", rowCount.ToString());
                                        }

                                        WriteOutputFields(inValues, vendorWrapper, tokenizedIncludeRetElements);
                                    }
                                }

                                // The following block of code removes an
                                // exhausted SearchIterator query set!
                                if ((maxRecords == rowCount && maxRecords != 0) || qbMsgs.u() == 0)
                                {
                                    Hg(inValues, qbMsgs, clientID);
                                }
                            }
                        }
                        else
                        {
                            Hg(inValues, qbMsgs, clientID);
                        }
                    }
                    else
                    {
                        Hg(inValues, qbMsgs, clientID);
                    }
                }
            }
            catch (Exception e)
            {
                // The catch only records the exception; finally then calls Hg and throws a
                // ProcessingException built from StringHelper2.gW(lastException).
                lastException = e;
            }
            finally
            {
                if (lastException != null)
                {
                    Hg(inValues, qbMsgs, clientID);
                    throw new ProcessingException(StringHelper2.gW(lastException));
                }
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public String GetDescription()
        {
            String ncTypeCheck = "";
            return ncTypeCheck;
        }
        #endregion
    }
}
