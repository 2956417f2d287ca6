/*
 * Sends an operation that starts from one source entity. BuildSourceId works out the source entity
 * URL from the table, its first key column and the fromid attribute. It then sets the OData
 * version and the destination navigation property. Finally it invokes the procedure with this
 * object as the response sink, and Finish pushes each result.
 */
using System;

namespace Compression
{
	internal class SourceTableOp : ODataRequestWriter, IRequestPart, IResponseSink
	{
    protected internal bool UseOriginalUrl = false;

    public string GetDescription()
    {
      string description = "";
      return description;
    }

    public void Run(IRequestContext context)
    {
      this.ConfigureRequest(context);
      this.BuildSourceId(context);
    }

    public void BuildSourceId(IRequestContext context)
    {
      string table = this.Context.GetAttribute("fromtable");
      ColumnInfo[] columns = UriFormatter.GetColumns((ServiceContext) this.Connection, table);
      string keyType = "";
      string href;
      int index;
      bool convertToGmt;
      double version;
      bool flag = !StringUtil.IsEmpty(this.ServiceUrl);
      // ServiceUrl falls back to the url parameter when not configured.
      if (!flag)
      {
        this.ServiceUrl = this.Parameters.GetValue("url");
      }
      href = ODataRequestWriter.BuildTableHref(this.ServiceUrl, table, context, this.UseOriginalUrl);
      index = 0;
      // Only the first key column's internal data type is used, so a composite key is formatted
      // with that one type.
      while (index < columns.Length)
      {
        flag = !columns[index].IsKey();
        if (!flag)
        {
          keyType = columns[index].GetAttribute("other:internaldatatype");
          break;
        }
        index++;
      }
      // convertdatetimetogmt wins when true; otherwise ConvertToGMT decides.
      convertToGmt = this.Connection.GetBoolProperty("convertdatetimetogmt", false) ? this.Connection.GetBoolProperty("convertdatetimetogmt", false) : this.Connection.GetBoolProperty("ConvertToGMT", false);
      version = this.GetNumericVersion();
      // Commas become dots, so locales with a comma decimal separator still send a value like
      // 4.01.
      this.Parameters.SetValue("odataversion", string.Concat((object) this.GetNumericVersion()).Replace(',', '.'));
      // A UrlId attribute is used as it stands. Otherwise the id is href plus the formatted key,
      // e.g. Orders with key 5 gives Orders(5)/.
      flag = StringUtil.IsEmpty(context.GetAttribute("UrlId"));
      if (!flag)
      {
        this.Parameters.SetValue("sourceid", context.GetAttribute("UrlId"));
      }
      else
      {
        this.Parameters.SetValue("sourceid", href + "(" + this.BuildKeyExpression(keyType, context.GetAttribute("fromid"), version, "", convertToGmt, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")/");
      }
      this.Parameters.SetValue("destinationentityset", context.GetAttribute("navigationproperty"));
      context.InvokeWithSink(new ConnectionSyncProcedure(), this.Parameters, this);
    }

    public string BuildKeyExpression(string type, string value, double version, string prefix, bool convertToGmt, string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, string timeFormat, bool quote)
    {
      string expression = ODataFormatter.FormatLiteralWithOptions(type, value, version, prefix, convertToGmt, dateFormat, dateTimeFormat, dateTimeOffsetFormat, timeFormat, quote);
      return expression;
    }

    public void Finish(BatchResponse response)
    {
      this.Context.Push();
    }
	}
}
