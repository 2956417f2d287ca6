/*
 * Runs one sales order search, either fresh or as the next page of a QueryBatch kept in
 * BaseRequestBuilder.gig under connectionguid. Execute sets the page size and result cap, chooses
 * a path, and rejects rows@next or connectionguid values that do not form a valid continuation.
 * The fresh path stores a new batch, adds customer and date criteria and walks its items. The
 * continuation path reloads that batch, calls ww and resumes counting from rows@next. Each counted
 * item goes to WriteResponseCore, and failures inside the main try block pass through Hg before
 * becoming a ProcessingException.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.Xml.Schema;

namespace QuickBooksAdapter
{
  class SalesOrderQueryHandler : SalesOrderAdapter, IRequestHandler
  {
    private static string searchName = "searchsalesorders";

    // Query QuickBooks for Transactions
    public void Execute(RequestContext context)
    {
      // Only items that pass the outputItem filter raise this count. It is reset from rows@next
      // when a page is resumed.
      int numReturned = 0;

      string rowsAfterKey = context.DZ("rows@next");

      string connectionguid = context.DZ("connectionguid");

      string outputItem = StringHelper2.sl(context.DZ("outputitem"), "transaction");

      Exception excThrown = null;

      QueryBatch msgSetReq = new QueryBatch();
      msgSetReq.pZ("WarningCodes=500");

      string includeRetElements = context.DZ("includeretelements");

      StringSet<string> includeRetElementList = new StringSet<string>();
      // Called outside the try block, so an exception from VH skips Hg and the ProcessingException
      // wrapper.
      BaseRequestBuilder.VH(includeRetElements, includeRetElementList);

      try
      {
        int maxReturned = 0;
        int maxPerPage = 0;
        string nameMatch = context.DZ("");
        string maxResults = context.DZ("maxresults");
        string iterMaxReturned = context.DZ("pagesize");
        if (!StringHelper2.No(iterMaxReturned))
        {
          try
          {
            // An exception from BoolFormatter.Y or the cast is turned into a bad-request error.
            // The outer catch then wraps it like every other failure.
            maxPerPage = (int)BoolFormatter.Y(iterMaxReturned);
          }
          catch (Exception exc)
          {
            throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", "PageSize");
          }
        }
        // Below 5, maxPerPage becomes 0. With that, q is not called, maxReturned stays 0 so the
        // loops have no cap, and a continuation request only reaches Hg.
        if (g(nameMatch) < 5)
        {
          // For versions less than 5.0, pageSize is ignored
          maxPerPage = 0;
        }
        if (maxPerPage > 0)
        {
          // Handle max results
          if (!StringHelper2.No(maxResults))
          {
            maxReturned = (int)BoolFormatter.Y(maxResults);
          }
          // Example: pagesize 100 with maxresults 250, or with none, calls q(100). Maxresults 40
          // is within one page, so q is skipped.
          if (maxReturned <= 0 || maxReturned > maxPerPage)
          {
            // Must use iterator with maxPerPage
            msgSetReq.q(maxPerPage);
          }
        }

        bool useIterator = true;

        // The continuation path needs rows@next, connectionguid and a stored batch under that key.
        // The else branch throws for the two partial combinations.
        if (!StringHelper2.No(rowsAfterKey) && !StringHelper2.No(connectionguid) && BaseRequestBuilder.gig.ContainsKey(connectionguid))
        {
          // Reuse existing iterator and get the next page of results
          useIterator = false;
        }
        else
        {
          if (!StringHelper2.No(rowsAfterKey))
          {
            throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.");
          }
          if (!StringHelper2.No(connectionguid) && BaseRequestBuilder.gig.ContainsKey(connectionguid))
          {
            throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.");
          }
        }

        if (useIterator)
        {
          // store the iterator for subsequent requests
          BaseRequestBuilder.gig.l(connectionguid, msgSetReq);

          z(context, msgSetReq, connectionguid);

          msgSetReq.t(14);

          // Building Search Criteria
          string refNumber = context.DZ("referencenumber");
          string customerName = context.DZ("customername");
          string customerId = context.DZ("customerid");

          string startDate = BaseRequestBuilder.s(context.DZ("startdate"));
          string endDate = BaseRequestBuilder.s(context.DZ("enddate"));

          if (!StringHelper2.No(context.DZ("")))
          {
            startDate = BaseRequestBuilder.s(context.DZ(""));
          }
          if (!StringHelper2.No(context.DZ("")))
          {
            endDate = BaseRequestBuilder.s(context.DZ(""));
          }

          // date sets both bounds only when StringHelper2.No is true for both startDate and
          // endDate, so it never combines with one bound already given.
          if (!StringHelper2.No(context.DZ("date")))
          {
            if (StringHelper2.No(startDate) && StringHelper2.No(endDate))
            {
              startDate = BaseRequestBuilder.s(context.DZ("date"));
              endDate = BaseRequestBuilder.s(context.DZ("date"));
            }
          }

          string startModifiedDate = fr(context, context.DZ("startmodifieddate"));
          string endModifiedDate = fr(context, context.DZ("endmodifieddate"));

          if (!StringHelper2.No(includeRetElements))
          {
            msgSetReq.pZ("IncludeRetElements=" + includeRetElements);
          }

          // The empty strings occupy the deposit account slots that the payment and receipt
          // handlers fill.
          g(context, msgSetReq, refNumber, customerName, customerId, "", "", startDate, endDate, startModifiedDate, endModifiedDate, maxResults);

          // Handle max results
          if (maxPerPage > 0)
          {
            if (maxReturned <= 0 || maxReturned > maxPerPage)
            {
              // Must use iterator with maxPerPage
              msgSetReq.q(maxPerPage);
            }
          }

          fT(context, msgSetReq);

          msgSetReq.wb();
          m(msgSetReq);

          Y(context, context.DZ("entityname") + "Query", null);

          for (int i = 0; i < msgSetReq.d(); i++)
          {
            // The cap is tested before each item is built, so no item past maxReturned is read.
            if (maxReturned > 0 && numReturned >= maxReturned)
            {
              break;
            }

            SalesOrderRequestBuilder msgSetRet = new SalesOrderRequestBuilder();
            msgSetRet.QL("EnforceMaxLength=False");
            msgSetRet.QG(msgSetReq.i(i));

            context.bo(null);

            // transaction mode writes every item. lineitem and linkedtxn write only items whose
            // z() or Ni() is above zero.
            if (outputItem.Equals("transaction") || (outputItem.Equals("lineitem") && msgSetRet.z() > 0) || (outputItem.Equals("linkedtxn") && msgSetRet.Ni() > 0))
            {
              numReturned++;

              // Items get their running number while u() is non-zero and the cap is not yet met.
              // Example: maxresults 2 numbers the first item "1" and writes the second with an
              // empty number.
              if (maxReturned != numReturned && msgSetReq.u() != 0)
              {
                WriteResponseCore(context, msgSetRet, Convert.ToString(numReturned), includeRetElementList);
              }
              else
              {
                WriteResponseCore(context, msgSetRet, "", includeRetElementList);
              }
            }
            else if (msgSetReq.u() > 0)
            {
              // A skipped item stores the count so far in rows@next. The next page parses this
              // value to continue numbering.
              context.yw("rows@next", Convert.ToString(numReturned));

              context.FI();
            }
          }

          // When neither condition holds, the batch stays stored under connectionguid for the next
          // request.
          if ((maxReturned == numReturned && maxReturned != 0) || msgSetReq.u() == 0)
          {
            Hg(context, msgSetReq, connectionguid);
          }
        }
        else
        {
          // Get the iterator from where we left off
          msgSetReq = (QueryBatch)BaseRequestBuilder.gig.J(connectionguid);

          if (maxPerPage > 0 && msgSetReq.u() > 0)
          {
            // numReturned is still 0 here because it is set from rows@next only in the else
            // branch.
            if (maxReturned > 0 && numReturned >= maxReturned)
            {
              Hg(context, msgSetReq, connectionguid);
            }
            else
            {
              string rowCount = context.DZ("rows@next");

              // A non-numeric rows@next makes Int32.Parse throw, ending in Hg and
              // ProcessingException. Example: "100" numbers the first item written on this page
              // "101".
              numReturned = System.Int32.Parse(rowCount);

              msgSetReq.ww();

              for (int i = 0; i < msgSetReq.d(); i++)
              {
                if (maxReturned > 0 && numReturned >= maxReturned)
                {
                  break;
                }

                SalesOrderRequestBuilder msgSetRet = new SalesOrderRequestBuilder();
                msgSetRet.QL("EnforceMaxLength=False");
                msgSetRet.QG(msgSetReq.i(i));

                context.bo(null);

                if (outputItem.Equals("transaction") || (outputItem.Equals("lineitem") && msgSetRet.z() > 0) || (outputItem.Equals("linkedtxn") && msgSetRet.Ni() > 0))
                {
                  numReturned++;

                  if (maxReturned != numReturned && msgSetReq.u() != 0)
                  {
                    WriteResponseCore(context, msgSetRet, Convert.ToString(numReturned), includeRetElementList);
                  }
                  else
                  {
                    WriteResponseCore(context, msgSetRet, "", includeRetElementList);
                  }
                }
                else if (msgSetReq.u() > 0)
                {
                  context.yw("rows@next", Convert.ToString(numReturned));

                  context.FI();
                }
              }

              if ((maxReturned == numReturned && maxReturned != 0) || msgSetReq.u() == 0)
              {
                Hg(context, msgSetReq, connectionguid);
              }
            }
          }
          else
          {
            // Runs when paging is off or u() is zero, leaving nothing to resume.
            Hg(context, msgSetReq, connectionguid);
          }
        }
      }
      catch (Exception exc)
      {
        excThrown = exc;
      }
      finally
      {
        // Hg runs first, then the exception is rethrown as a ProcessingException built from
        // StringHelper2.gW.
        if (excThrown != null)
        {
          Hg(context, msgSetReq, connectionguid);
          throw new ProcessingException(StringHelper2.gW(excThrown));
        }
      }
    }

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string GetName()
    {
      string name = "";

      return name;
    }
  }
}
