/*
 * Looks up one native table by name, fetches its column metadata and outputs one row for each
 * column that carries enumeration values. Execute runs two requests in sequence, CustomFieldSearch
 * and then QueryRequest. Both deliver rows through ReceiveRow into the shared QueryResults list,
 * which is cleared before each request so the second pass sees only column rows. Zero matches,
 * multiple matches and custom tables each raise an error before the column query runs.
 */
namespace NetSuiteConnector
{
  internal class EnumerationValuesCommand : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler
  {
    public void Execute(RequestContext request)
    {
      this.Initialize(request);
      string tableName = request.oS("tablename");
      // The whole lookup runs only when ValueHelper.sR(tableName) is false; otherwise Execute
      // returns without producing output or raising an error.
      if (!ValueHelper.sR(tableName))
      {
        this.RequestRecord.bu("tablename", tableName);
        this.RequestRecord.bu("connectionobject", ConnectionFactory.I(request));
        this.QueryResults.Clear();
        request.un(new CustomFieldSearch(), this.RequestRecord, this);
        if (this.QueryResults.I() == 0)
        {
          throw ErrorFactory.I("EnumerationValues", "A table could not be found that matches {0}.", new object[]
          {
            request.oS("tablename")
          });
        }
        if (this.QueryResults.I() > 1)
        {
          throw ErrorFactory.I("EnumerationValues", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]
          {
            request.oS("tablename")
          });
        }
        // The single remaining row is the table description, reused below for the custom check and
        // for the tablename output.
        SearchRecord tableInfo = (SearchRecord)this.QueryResults.P(0);
        // Enumeration data is read only for native tables, so a custom table stops here before the
        // column query is sent.
        if (ValueHelper.I(tableInfo.nQ("iscustomtable"), false))
        {
          throw ErrorFactory.I("EnumerationValues", "Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.");
        }
        this.RequestRecord.bu("query:table", tableName);
        this.QueryResults.Clear();
        request.un(new QueryRequest(), this.RequestRecord, this);
        for (int i = 0; i < this.QueryResults.I(); i++)
        {
          SearchRecord column = (SearchRecord)this.QueryResults.P(i);
          // Columns whose values pass the sR check produce no output row, so a table with no
          // enumerated columns yields an empty result rather than an error.
          if (!ValueHelper.sR(column.nQ("values")))
          {
            this.Session.MM("values", column.nQ("values"));
            // tablename comes from the resolved table record rather than the raw input, so the
            // output carries the name as the lookup returned it.
            this.Session.MM("tablename", tableInfo.nQ("tablename"));
            this.Session.MM("columnname", column.nQ("columnname"));
            this.Session.oM();
          }
        }
      }
    }

    public string GetDescription()
    {
      XmlStringBuilder builder = new XmlStringBuilder();
      builder.Gu("<rsb:info                     desc='Retrieves enumeration values from a given table.'>");
      builder.Gu("<input name='tablename'       desc='The name of the table to retrieve enumeration value information from.' />");
      builder.Gu("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.Gu("<output name='*'              desc='Outputs may be returned with many values.' />");
      builder.Gu("</rsb:info>");
      string result = builder.ToString();
      return result;
    }

    public void ReceiveRow(SearchRecord record)
    {
      this.QueryResults.Add(record);
    }
  }
}
