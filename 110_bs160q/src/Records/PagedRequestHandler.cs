/*
 * Sends one REST request described by context inputs, with a Bearer value taken from the
 * connection, and hands the response to a ResultStreamWriter. The requesttype input picks GET,
 * POST, PUT or DELETE. Only GET reads limit, resultsSoFar and aggregates, passes this handler to
 * Writer.n and sets up paging. Output then goes through the paging map and prefixed paths, or
 * through the single jsonPath when isById is set.
 */
using System;
using System.Runtime.CompilerServices;

namespace Records
{
  internal class PagedRequestHandler : IOperation
	, IResultListener
	, IInputReceiver
  {
    public static string JsonContentType = "application/json";
    /**
    * Max number of rows asked
    */
    internal int Limit = -1;

    internal int PagesFetched = 0;
    internal int ResultsSoFar = 0;

    internal RestClient Client = null;
    internal ResultStreamWriter Writer;

    /// <summary>
    /// PagesFetched counts calls here and is added to ResultsSoFar before the Limit check.
    /// context.qM is reached only while that sum stays within Limit or Limit is -1, so with Limit 3
    /// and ResultsSoFar 0 the first three calls pass and the fourth does not.
    /// </summary>
    public void CheckPageLimit(IOperationContext context)
    {
      PagesFetched++;
      if (PagesFetched + ResultsSoFar <= Limit || Limit == -1)
      {
        context.qM();
      }
    }
    public void ExecuteRequest(IOperationContext context)
    {
      ILanguageService languageService = (ILanguageService)context.qf("language.service");
      IDataNode connection = languageService.qq("_connection");
      Client = new RestClient(context.qw());
      Client.Y(JsonContentType);
      // The Bearer value comes from the oauthaccesstoken attribute of the _connection node held by
      // the language service.
      Client.R("Bearer " + connection.GetAttr("oauthaccesstoken"));

      string url = context.qE("url");
      string requestType = context.qE("requesttype");
      string response = "";

      // Any isById input that Sh does not flag turns on by-id output, whatever its text;
      // SelectCommand only ever sets it to true.
      bool isById = false;
      if (!AttributeUtil.Sh(context.qE("isById")))
      {
        isById = true;
      }
      Writer = new ResultStreamWriter(context);
      ParamMap pagingMap = new ParamMap();
      // These defaults stay in place for POST, PUT, DELETE and by-id GET: an empty paging map, no
      // elementMap prefix and the /json path.
      string jsonPath = "/json";
      string elementMap = "";
      if (requestType.Equals("GET"))         // Get
      {
        if (!AttributeUtil.Sh(context.qE("limit")))
        {
          Limit = (int.Parse(context.qE("limit")));
        }

        if (!AttributeUtil.Sh(context.qE("resultsSoFar")))
        {
          ResultsSoFar = (int.Parse(context.qE("resultsSoFar")));
        }

        response = Client.Q(url);

        // A reply that is a single object is wrapped as a one-element array, so {"a":1} becomes
        // [{"a":1}] and is handled like a list reply.
        if (response.Trim()[0] == '{')
        {
          response = "[" + response + "]";
        }

        Writer.n((IResultListener)this);
        Writer.d(false);
        Writer.cic = true;
        Writer.O("json");

        ParamMap aggregates = new ParamMap();
        // Paths and names are paired by index, so the i-th aggregatexpaths entry is stored under
        // the i-th aggregatenames entry.
        for (int i = 0; i < context.qu("aggregatexpaths"); i++)
        {
          aggregates.L(context.wb("aggregatexpaths", i), context.wb("aggregatenames", i));
        }
        Writer.F(aggregates);

        if (!isById)
        {
          elementMap = context.qE("elementMap");
          pagingMap.L(elementMap + "pageNumber", "__pageNumber__");
          pagingMap.L(elementMap + "pageSize", "__pageSize__");
          pagingMap.L(elementMap + "totalCount", "__totalCount__");
          pagingMap.L(elementMap + "totalPages", "__totalPages__");
          jsonPath = context.qE("jsonPath");
        }
      }
      else if (requestType.Equals("POST"))
      {
        Client.p(JsonContentType);
        Client.e(context.qE("postdata"));

        response = Client.S(url);
      }
      // PUT
      else if (requestType.Equals("PUT"))
      {
        Client.p(JsonContentType);
        Client.e(context.qE("postdata"));
        Client.K(url);

        response = Client.U();
      }
      // DELETE
      else if (requestType.Equals("DELETE"))
      {
        response = Client.d(url);
      }

      // Each ';'-separated piece of jsonPath gets the elementMap prefix. With jsonPath a;b and an
      // empty prefix, the writer gets paths a and b.
      if (!isById)
      {
        ValueList<string> paths = new ValueList<string>();
        foreach (string path in AttributeUtil.Ae(jsonPath, ";"))
        {
          paths.Add(elementMap + path);
        }
        Writer.n(response, pagingMap, paths, true);
      }
      else
      {
        Writer.n(response, jsonPath);
      }
    }
    public string DescribeRequest()
    {
      LineBuilder builder = new LineBuilder();
      builder.Mt("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.Mt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.Mt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.Mt("</rsb:info>");
      string description = builder.ToString();
      return description;
    }
    public void OnRowReceived(IDataNode row)
    {
    }
  }
}
