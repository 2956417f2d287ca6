/*
 * Runs an operation chosen by operationname and turns each response row into one output row.
 * Execute builds the operation with CreateOperation, clears QueryResults and runs it, then
 * PublishOutputs reads the rows that ReceiveRow collected.
 */
namespace NetSuiteConnector
{
  internal class StoredProcedureCommand : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler
  {
    public void Execute(RequestContext request)
    {
      this.Initialize(request);
      IConnectorCommand operation = this.CreateOperation(request.oS("operationname"));
      this.QueryResults.Clear();
      this.Execute(operation, request, this.RequestRecord, this);
      this.PublishOutputs();
    }

    public void PublishOutputs()
    {
      for (int i = 0; i < this.QueryResults.I(); i++)
      {
        // ReceiveRow stores the RowStore behind each record, so every item cast here is a
        // RowStore.
        RowStore row = (RowStore)this.QueryResults.j(i);
        ColumnList attributes = row.v("netsuite:*");
        for (int j = 0; j < attributes.I(); j++)
        {
          // Each netsuite attribute is output without its nine-character prefix and with a 1-based
          // position suffix: two values of netsuite:amount become amount#1 and amount#2.
          string name = ((string)attributes.P(j)).Substring(9);
          string attribute = (string)attributes.P(j);
          for (int k = 0; k < row.C(attribute); k++)
          {
            this.Session.MM(name + "#" + (k + 1), row.q(attribute, k + 1));
          }
        }
        // Session.oM runs once per response row, after all of that row's attributes are set.
        this.Session.oM();
      }
    }

    public string GetDescription()
    {
      XmlStringBuilder builder = new XmlStringBuilder();
      builder.Gu("<rsb:info                     desc='Executes a stored procedure.'>");
      builder.Gu("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      builder.Gu("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.Gu("<output name='*'              desc='Outputs may be returned with many values.' />");
      builder.Gu("</rsb:info>");
      string result = builder.ToString();
      return result;
    }

    public void ReceiveRow(SearchRecord record)
    {
      RowStore value = ((IRecordMarker)record).s();
      this.QueryResults.Add(value);
    }
  }
}
