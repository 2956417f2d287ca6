/*
 * Answers a time-tracking search from a RequestContext and writes one row per returned record,
 * paging across calls through a QueryBatch held in BaseRequestBuilder.gig. A new request builds
 * the batch from the employee, date and modified-date filters, passes it to gig.l under the
 * connectionguid value, runs it, and writes rows with WriteFields. A later request that carries
 * rows@next and a known connectionguid gets the batch through gig.J and continues numbering from
 * rows@next. Every record counts as a row here, and Hg is called on exhaustion, on reaching the
 * limit, when paging does not apply, and on any exception, which is rethrown as
 * ProcessingException.
 */
namespace QuickBooksAdapter
{
    using System;

    /// <summary>
    /// Class handling time tracking searches.
    /// </summary>
    internal class TimeTrackingSearch : TimeTrackingMapper, IRequestHandler
    {
        #region 変数宣言
        private static String ENTITY_NAME = "searchtimetrackings";
        #endregion

        #region IDataServiceModel member
        /// <summary>
        /// rowCount is the row number shared by both branches. Unlike the statement-charge search,
        /// no record is filtered out, so every record that is read adds one row.
        /// </summary>
        public void ProcessRequest(RequestContext inValues)
        {
            int rowCount = 0;
            String rowNext = inValues.DZ("rows@next");
            String clientID = inValues.DZ("connectionguid");

            Exception lastException = null;
            QueryBatch qbMsgs = new QueryBatch();
            qbMsgs.pZ("WarningCodes=500");

            // Extract includeretelements from the request.
            String includeRetElements = inValues.DZ("includeretelements");
            // We need to parse out each element (delimited by whitespace) so we can ensure that
            // we don't fail if structural differences exist between 3.0 and the version we are using.
            StringSet<String> tokenizedIncludeRetElements = new StringSet<String>();
            // The filled set is what WriteFields receives for every row; the raw
            // includeretelements string is added to the batch separately.
            BaseRequestBuilder.VH(includeRetElements,
                                       tokenizedIncludeRetElements);

            // Exceptions raised in here, including the deliberate bad-request errors, are caught
            // below, so Hg runs and the caller sees a ProcessingException.
            try
            {
                int maxRecords = 0;
                int pageSize = 0;
                String searchnumber = inValues.DZ("");
                String maxResults = inValues.DZ("maxresults");
                String pageSizeStr = inValues.DZ("pagesize");

                //ページサイズ設定を取得する
                if (!StringHelper2.No(pageSizeStr))
                {
                    try
                    {
                        // A pagesize that fails to convert turns into a bad-request error naming
                        // PageSize; maxresults is converted later without such a wrapper.
                        pageSize = (int)BoolFormatter.Y(pageSizeStr);
                    }
                    catch (Exception e)
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", "PageSize");
                    }
                }

                //既定のバージョンで継続できるかどうかを確認する。
                double currentVersion = g(searchnumber);
                // Below 5, pageSize becomes 0, which turns off the q(pageSize) calls and makes any
                // continuation request end in Hg without rows.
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
                    // Example: pagesize 25 with no maxresults leaves maxRecords at 0, so q(25) is
                    // called; pagesize 25 with maxresults 10 skips q and relies on the limit of
                    // 10.
                    if (maxRecords <= 0 || maxRecords > pageSize)
                    {
                        qbMsgs.q(pageSize);
                    }
                }

                bool isNew = true;

                // A continuation needs rows@next, a connectionguid, and that connectionguid
                // already present as a key in gig.
                if (!StringHelper2.No(rowNext) && !StringHelper2.No(clientID) && BaseRequestBuilder.gig.ContainsKey(clientID))
                {
                    isNew = false;
                }
                else
                {
                    if (!StringHelper2.No(rowNext))
                    {
                        // rows@next with no matching key in gig cannot be resumed, so the request
                        // is refused.
                        throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.");
                    }
                    else
                    {
                        if (!StringHelper2.No(clientID) && BaseRequestBuilder.gig.ContainsKey(clientID))
                        {
                            // A connectionguid still held in gig without rows@next is refused, so
                            // a running batch is never replaced by a new one under the same key.
                            throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.");
                        }
                    }
                }

                if (isNew)
                {
                    // The object passed to gig.l here is the same one that is filled and run
                    // below, so a later gig.J for this clientID refers to this batch.
                    BaseRequestBuilder.gig.l(clientID, qbMsgs);
                    z(inValues, qbMsgs, clientID);

                    /* Begin assembling our QBXML request! */
                    TimeTrackingRequestBuilder timeTrackingWrapper = new TimeTrackingRequestBuilder();

                    qbMsgs.t(15);
                    string sEmployeeName = inValues.DZ("employee");
                    string sEmployeeId = inValues.DZ("employeeid");
                    string sStartDate = BaseRequestBuilder.s(inValues.DZ("startdate"));
                    string sEndDate = BaseRequestBuilder.s(inValues.DZ("enddate"));
                    if (!StringHelper2.No(inValues.DZ("date")))
                    {
                        sStartDate = BaseRequestBuilder.s(inValues.DZ(""));
                    }
                    if (!StringHelper2.No(inValues.DZ("date")))
                    {
                        sEndDate = BaseRequestBuilder.s(inValues.DZ(""));
                    }
                    // date fills both ends of the range only when neither end has a value at this
                    // point. Example: date=X with empty start and end gives start = end = X.
                    if (!StringHelper2.No(inValues.DZ("date")) && StringHelper2.No(sStartDate) && StringHelper2.No(sEndDate))
                    {
                        sStartDate = BaseRequestBuilder.s(inValues.DZ("date"));
                        sEndDate = BaseRequestBuilder.s(inValues.DZ("date"));
                    }
                    string sStartModifiedDate = fr(inValues, inValues.DZ("startmodifieddate"));
                    string sEndModifiedDate = fr(inValues, inValues.DZ("endmodifieddate"));

                    if (!StringHelper2.No(includeRetElements))
                    {
                        qbMsgs.pZ("IncludeRetElements=" + includeRetElements);
                    }

                    // The employee name and ID take the slots that the statement-charge search
                    // uses for customer name and ID; the reference number is null and both account
                    // values are empty strings.
                    g(inValues, qbMsgs, null, sEmployeeName, sEmployeeId, "", "", sStartDate, sEndDate, sStartModifiedDate, sEndModifiedDate, maxResults);

                    // The same rule as above: q(pageSize) is called only when there is no limit or
                    // the limit exceeds the page size.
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
                    // Records after a positive maxRecords is reached are skipped, though the loop
                    // still runs up to d(); a fresh TimeTrackingRequestBuilder is made for each
                    // record that is written.
                    for (int i = 0; i < qbMsgs.d(); i++)
                    {
                        if (maxRecords <= 0 || rowCount < maxRecords)
                        {
                            timeTrackingWrapper = new TimeTrackingRequestBuilder();
                            timeTrackingWrapper.pa("EnforceMaxLength=False");
                            timeTrackingWrapper.R(qbMsgs.i(i));

                            // Process the return XML!
                            inValues.bo(null);
                            // Counting before the write numbers rows from 1.
                            rowCount++;

                            // Link the next set if we have more rows!
                            if (maxRecords != rowCount && qbMsgs.u() != 0)
                            {
                                inValues.yw("rows@next", rowCount.ToString());
                            }

                            WriteFields(inValues, timeTrackingWrapper, tokenizedIncludeRetElements);
                        }
                    }

                    // The following block of code removes an
                    // exhausted SearchIterator query set!
                    if ((maxRecords == rowCount && maxRecords != 0) || qbMsgs.u() == 0)
                    {
                        Hg(inValues, qbMsgs, clientID);
                    }
                }
                else
                {
                    // We need to grab our set from the pool!
                    qbMsgs = (QueryBatch)BaseRequestBuilder.gig.J(clientID);
                    // Only a paged request with u() > 0 continues; every other case calls Hg and
                    // writes nothing.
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
                                // A non-numeric rows@next makes int.Parse throw, which ends in Hg
                                // and a ProcessingException.
                                rowCount = int.Parse(sRowCount);
                                // Make sure we're back at the beginning!
                                qbMsgs.ww();
                                // Numbering picks up from the parsed value, so resuming from 40
                                // writes rows 41, 42 and so on, with the same rows@next rule as
                                // the first page.
                                for (int i = 0; i < qbMsgs.d(); i++)
                                {
                                    if (maxRecords <= 0 || rowCount < maxRecords)
                                    {
                                        TimeTrackingRequestBuilder timeTrackingWrapper = new TimeTrackingRequestBuilder();
                                        timeTrackingWrapper.pa("EnforceMaxLength=False");
                                        timeTrackingWrapper.R(qbMsgs.i(i));

                                        // Process the return XML!
                                        inValues.bo(null);
                                        rowCount++;

                                        // Link the next set if we have more rows!
                                        if (maxRecords != rowCount && qbMsgs.u() != 0)
                                        {
                                            inValues.yw("rows@next", rowCount.ToString());
                                        }

                                        // Process the statement!!
                                        WriteFields(inValues, timeTrackingWrapper, tokenizedIncludeRetElements);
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
