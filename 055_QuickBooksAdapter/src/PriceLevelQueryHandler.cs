/*
 * Answers price level lookups in one of two ways. With namematchtype "EXACT" it builds a single
 * PriceLevelBuilder for the given name, logs the request through v even if building fails, and
 * writes one response with an empty prefix. Otherwise it fills a QueryBatch with date and
 * maxresults criteria and writes each returned item with its running number. Neither branch pages,
 * reads connectionguid or filters by outputItem, and exceptions reach the caller unwrapped.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.Xml.Schema;

namespace QuickBooksAdapter
{
  class PriceLevelQueryHandler : PriceLevelBase, IRequestHandler
  {

    // Query QuickBooks for PriceLevels
    public void Execute(RequestContext context)
    {
      QueryBatch msgSetReq = new QueryBatch();
      msgSetReq.pZ("WarningCodes=500");

      string nameMatch = StringHelper2.sl(context.DZ("namematchtype"), "");
      PriceLevelBuilder priceLevelRet = new PriceLevelBuilder();

      string includeRetElements = context.DZ("includeretelements");

      StringSet<string> includeRetElementList = new StringSet<string>();
      BaseRequestBuilder.VH(includeRetElements, includeRetElementList);

      // The comparison is exact and case-sensitive, so a value such as "exact" takes the query
      // branch.
      if (nameMatch.Equals("EXACT"))
      {
        // Building PriceLevelGetRequest

        string name = context.DZ("name");
        // A missing name is rejected before any builder call is made.
        if (StringHelper2.No(name))
        {
          throw QueryErrorFactory.CreateBadRequest("500", "Please enter the {0} fullname to search for in QuickBooks.", "PriceLevel");
        }

        try
        {
          Vn(context, priceLevelRet);
          priceLevelRet.i(name);
          db(priceLevelRet);
        }
        finally
        {
          // Runs whether or not Vn, i or db throws, so the request text is logged on both
          // outcomes.
          v(context, "PriceLevel Get Request:", priceLevelRet.v());
        }

        // Process PriceLevel Get Response
        WriteResponse(context, priceLevelRet, "", includeRetElementList);
      }
      else
      {
        // Building PriceLevelQueryRequest
        msgSetReq.t(22);

        string myStartDate = fr(context, context.DZ("startdate"));
        string myEndDate = fr(context, context.DZ("enddate"));

        // When StringHelper2.No is false for startmodifieddate, that value replaces startdate; the
        // end date works the same way.
        if (!StringHelper2.No(context.DZ("startmodifieddate")))
        {
          myStartDate = fr(context, context.DZ("startmodifieddate"));
        }

        if (!StringHelper2.No(context.DZ("endmodifieddate")))
        {
          myEndDate = fr(context, context.DZ("endmodifieddate"));
        }

        if (!StringHelper2.No(includeRetElements))
        {
          msgSetReq.pZ("IncludeRetElements=" + includeRetElements);
        }

        string maxResults = context.DZ("maxresults");

        W(context, msgSetReq, myStartDate, myEndDate, maxResults);

        Eg(context, msgSetReq);

        int maxReturned = 0;
        int numReturned = 0;

        // Handle max results
        if (!StringHelper2.No(maxResults))
        {
          // Unlike the paged handlers, this reads maxresults regardless of any page size.
          maxReturned = (int)BoolFormatter.Y(maxResults);
        }

        fT(context, msgSetReq);
        msgSetReq.wb();
        m(msgSetReq);

        Y(context, context.DZ("entityname") + "Query", null);

        for (int i = 0; i < msgSetReq.d(); i++)
        {
          // Example: maxresults 2 writes items numbered "1" and "2" and then stops the walk.
          if (maxReturned > 0 && numReturned >= maxReturned)
          {
            break;
          }

          // Each item gets a fresh builder, so nothing carries over from one item to the next.
          priceLevelRet = new PriceLevelBuilder();
          priceLevelRet.Y("EnforceMaxLength=False");
          priceLevelRet.l(msgSetReq.i(i));

          context.bo(null);

          numReturned++;

          // Process PriceLevel Query Response
          WriteResponse(context, priceLevelRet, Convert.ToString(numReturned), includeRetElementList);
        }
      }
    }


    public string GetName()
    {
      string name = "";

      return name;
    }
  }
}
