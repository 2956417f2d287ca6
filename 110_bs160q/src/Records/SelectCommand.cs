/*
 * Turns a query into a GET request for PagedRequestHandler. The three-part value built by
 * QueryBuilder.BuildSelect, url|isById|subResource, supplies the path, the by-id flag and the
 * result path, unless a stored rows@next value supplies the URL. Columns carrying an
 * other:aggregate value add aggregate path and name pairs. Paging always starts at zero results
 * with no limit.
 */
using System;

namespace Records
{
  internal class SelectCommand : SmartsheetOperationBase
	, IOperation
  {
    public void ExecuteSelect(IOperationContext operationContext)
    {
      Initialize(operationContext);

      string table = query.GetAttr("Table");
      int limit = -1;
      if (!AttributeUtil.Sh(query.GetAttr("Limit")))
      {
        limit = int.Parse(query.GetAttr("Limit"));
      }

      string offset = "0";
      string url = "";
      // Split here so that parts 1 and 2 exist on both branches below. For a comments query the
      // value might be sheets/1/discussions/2?pageSize=100|false|comments.
      string[] selectParts = AttributeUtil.Ae(query.GetAttr("SMARTSHEET_SELECT"), "|");
      // A stored "rows@next" value means this call continues earlier paging, so the URL comes from
      // it instead of the select attribute.
      if (!AttributeUtil.Sh(context.qE("rows@next")))
      {
        string[] nextParts = AttributeUtil.Ae(context.qE("rows@next"), "|");
        offset = nextParts[1];
        // The stored URL is used as is, without BaseUrl, while the select path gets BaseUrl
        // prepended.
        url = nextParts[0];
      }
      else
      {
        selectParts = AttributeUtil.Ae(query.GetAttr("SMARTSHEET_SELECT"), "|");
        url = BaseUrl + selectParts[0];
      }

      requestAttributes.SetAttr("query:table", table);
      requestAttributes.SetAttr("sysresults", "TRUE");
      requestAttributes.SetAttr("connectionobject", connection.GetAttr("connectionobject"));

      IDataNode[] columns = context.wH(new QueryOperation(), requestAttributes);
      for (int i = 0; i < columns.Length; i++)
      {
        string aggregate = columns[i].GetAttr("other:aggregate");
        if (!AttributeUtil.Sh(aggregate))
        {
          requestAttributes.SetAttr("aggregatexpaths#", aggregate);
          // PagedRequestHandler pairs aggregatexpaths and aggregatenames by index, so each path is
          // set together with its column name.
          requestAttributes.SetAttr("aggregatenames#", columns[i].GetAttr("columnname"));
        }
      }

      if (selectParts[1].Equals("true"))
      {
        requestAttributes.SetAttr("isById", "true");
      }

      string selectPath = selectParts[2];
      string jsonPath = "";
      // A non-empty subResource from QueryBuilder overrides relativexpath, for example comments
      // for discussion comments.
      if (!AttributeUtil.Sh(selectPath))
      {
        jsonPath = selectPath;
      }
      else
      {
        jsonPath = context.qE("relativexpath");
      }

      string elementMap = context.qE("elementmap");
      requestAttributes.SetAttr("elementMap", elementMap);
      requestAttributes.SetAttr("jsonPath", jsonPath);
      requestAttributes.SetAttr("url", url);
      requestAttributes.SetAttr("resultsSoFar", "0");
      requestAttributes.SetAttr("limit", "-1");
      requestAttributes.SetAttr("requesttype", "GET");

      context.wM(new PagedRequestHandler(), requestAttributes);
    }
    public string DescribeSelect()
    {
      LineBuilder builder = new LineBuilder();
      builder.Mt("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.Mt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.Mt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.Mt("</rsb:info>");
      string description = builder.ToString();
      return description;
    }
  }
}
