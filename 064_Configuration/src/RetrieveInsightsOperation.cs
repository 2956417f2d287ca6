/*
 * Retrieves insight data and turns each returned entry into an output row. Execute first checks
 * app credentials and reads x from c.LL(). DetermineMode then picks a mode from the table name and
 * inputs: 0 for a table other than Insights, 1 for Insights with only a target, and 2 for Insights
 * with an ID. That mode drives PrepareInputs, SelectRowSource and WriteResults. M runs with the
 * chosen row source and sends each row to CollectResult, which fills N. WriteResults then reads N
 * to write output rows through c, up to the limit D.
 */
using System;

namespace Configuration {
internal class RetrieveInsightsOperation : BaseOperation, IOperation, IOperationHandler {

  // Gets program metadata information.
  public string GetDescription() {
    DescriptionBuilder stringBuilder = new DescriptionBuilder();
    stringBuilder.FL("<rsb:info                     desc='Performs a FacebookOps operation.'>");
    stringBuilder.FL("<input name='*'               desc='Inputs may vary for various operations.' />");
    stringBuilder.FL("<input name='ID'        desc='An Id representing insight to retrieve.' />");
    stringBuilder.FL("<input name='Target'          desc='An Id representing the target you would like to retrieve insights for. This must be the Id of a Domain, an Application, or a Post made by a Page.' />");
    stringBuilder.FL("<input name='Period'    desc='Length of the period during which the insights were collected.'/> ");
    stringBuilder.FL("<input name='Fromdatetime'    desc='The earliest time for insight data to have been collected.' />");
    stringBuilder.FL("<input name='ToDateTime'      desc='The latest time for insight data to have been collected.' />");
    stringBuilder.FL("<output name='ID'            desc='The unique identifier of the insight.' other:appwizard='true' /> ");
    stringBuilder.FL("<output name='Target'              desc='An Id representing the target you would like to retrieve insights for. This must be the Id of a Domain, an Application, or a Post made by a Page.' />");
    stringBuilder.FL("<output name='Name'          desc='The name of the metric.'/> ");
    stringBuilder.FL("<output name='Period'        desc='Length of the period during which the insights were collected.'/> ");
    stringBuilder.FL("<output name='Description'   desc='Full description of the metric.'/> ");
    stringBuilder.FL("<output name='Values'         desc='Individual data points for the insight returned in an XML aggregate. Only returned when not specifying an Id.'    columnsize='5000'/> ");
    stringBuilder.FL("<output name='EndTime'        desc='The end time associated with the specific value for the insight. Only returned when specifying an Id.'/>");
    stringBuilder.FL("<output name='RowNumber'      desc='The row number of the result.'/>");
    stringBuilder.FL("<output name='Value'          desc='The value valid for the given time.'/>");
    stringBuilder.FL("<output name='Time'           desc='The most recent date this insight data is relevant for.'/>");
    stringBuilder.FL("<output name='*'              desc='Entities may be returned with many values.' />");
    stringBuilder.FL("</rsb:info>");
    string ret = stringBuilder.ToString();
    return ret;
  }
  
  // Executes the request.
  public void Execute(OperationRequest request) {
    
    a(request);

    ValidateAppCredentials(c, this.p);

    this.x = c.LL();

    // The call to BaseOperation.l happens only when PseudoColumns is non-empty and contains a '*'
    // character.
    if (!StringHelper.PW(request.Ls("PseudoColumns")) && request.Ls("PseudoColumns").IndexOf('*') != -1) BaseOperation.l(this.x, c);
    int i = DetermineMode(this.y, c);

    PrepareInputs(i, this.p, this.U);
    SelectRowSource(i);

    try { M(this.I, this.U, this); }
    catch (OperationException ex) { throw new OperationException(ex); }
    WriteResults(i);
  }

  private void ValidateAppCredentials(OperationRequest request, OperationContext context) {
      // Credentials are checked only when IsApp is present and parses as true. A missing or
      // unparsable IsApp skips the check.
      if (!StringHelper.PW(request.Ls("IsApp")) && StringHelper.K(request.Ls("IsApp"), false)) {
          //app insights require the connection to provide its own ClientId and ClientSecret
          if (StringHelper.PW(context.Xv("OAuthClientId")) || StringHelper.PW(context.Xv("OAuthClientSecret"))) {
              throw ErrorFactory.f("RetrieveInsightsException", "You must be using your own Facebook App to create and retrieve App Insights. Specify the OAuthClientId and OAuthClientSecret connection properties.");
          }
      }
  }

    // Integrates the Id and Target based selects into a single codepath.
  private int DetermineMode(OperationContext data, OperationRequest request) {
    string tableName = data.Xv("Table");
    int retVal = 0;
    if (StringUtil.y(tableName, "Insights")) {
      if (!StringHelper.PW(request.Ls("ID"))) { //Fetch Insights with Id set 
        retVal = 2;
      } else if (!StringHelper.PW(m)) {  //Fetch Insights with Target set 
        retVal = 1;
      } else { //Fetch Insight without either targets or id
        throw ErrorFactory.f("RetrieveInsightsException", "Either an Id or a target must be specified to retrieve Insights.");    
      }
    }
    return retVal;
  }

  //Sets the request inputs for the Id or Target based selects.
  private void PrepareInputs(int y, OperationContext data, OperationContext inputs) {
    // Mode 0 sets no inputs here. Modes 1 and 2 both set Target from m and force IsApp to "false".
    if (y == 2 || y == 1) {
      inputs.YT("Target", m);
      inputs.YT("IsApp", "false");
      
      if (y == 1) {
        string temp = "xml";
        // AggregateFormat defaults to "xml", and a given value is lower-cased, so "JSON" becomes
        // "json".
        if (!StringHelper.PW(data.Xv("AggregateFormat"))) {
          temp = data.Xv("AggregateFormat").ToLower();
        }        
        inputs.YT("RelationType", "insights" );
        inputs.YT("AggregateFormat", temp );
        // Mode 1 gathers the "values" part of each entry into a single "Values" column instead of
        // splitting it into data points.
        inputs.YT("RelativeAggregateXPaths#", "values" );
        inputs.YT("RelativeAggregateXPathName#", "Values" );
      }
    }
  }

  private void SelectRowSource(int y) {
    if (y == 2 || y == 0) {
      this.I = new BasicRowSource();
    } else if (y == 1) {
      this.I = new AggregateRowSource();
    } else { 
      if (this.I == null) {
        this.I = new BasicRowSource();
      }      
    }
  }

  private void WriteResults(int y) {
    //Adding the results to the datatable.    
    int num = 0;
    // namedict lives for the whole loop, so a source name keeps the same DataPoint column in every
    // row. For example, row one with value_a and value_b gives DataPoint1 and DataPoint2, and a
    // later row with only value_b still writes DataPoint2.
    KeyValueMap<string, string> namedict = new KeyValueMap<string, string>();
    int namecount = 0;
    int result;
    for (result = 0; result < this.N.f(); result++) {
      ResultRow resultrow = (ResultRow) this.N.I(result);

      // Pseudo-column values and Target are written again for every row, so each output row
      // carries them.
      string[] pseudonames = this.x.Xe();
      for (int index = 0; index < pseudonames.Length; index++) {
        this.c.Th(pseudonames[index], this.x.Xv(pseudonames[index]));
      }

      if (!StringHelper.PW(m)) {
        this.c.Th("Target", m);
      }

      if (!StringHelper.PW(resultrow.C("end_time"))) {
        this.c.Th("EndTime", resultrow.C("end_time"));
      }

      // Modes 0 and 2 expand the value_* fields, while mode 1 writes only the aggregated Values
      // column.
      if (y == 2 || y == 0) {
        ValueCollection datapointnames = resultrow.r("value_*");
        if (datapointnames.f() > 0) {
          for (int datapoint = 0; datapoint < datapointnames.f(); datapoint++) {
            string dPoint = "";
            if (y == 2) {
              if (namedict.ContainsKey((string) datapointnames.y(datapoint))) {
                dPoint = namedict.B((string) datapointnames.y(datapoint));
              } else {
                namecount++;
                dPoint = "DataPoint" + namecount;
                namedict.I((string) datapointnames.y(datapoint), dPoint);
              }
            } else {
              // Mode 0 drops the six-character "value_" prefix, so "value_count" becomes the
              // column "count".
              dPoint = ((string) datapointnames.y(datapoint)).Substring(6);
            }
            this.c.Th(dPoint, resultrow.C((string) datapointnames.y(datapoint)));            
          }
        } else if (y == 2 && resultrow.B("value") == 1) {          
          this.c.Th("DataPoint1", resultrow.C("value"));
        }

        if (y == 0) {
          if (resultrow.B("time") == 1) {
            this.c.Th("Time", resultrow.C("time"));
          }
          if (resultrow.B("value") == 1) {
            this.c.Th("Value", resultrow.C("value"));
          }          
        }
      } else if (y == 1) {
        if (resultrow.B("values") == 1) {       
          this.c.Th("Values", resultrow.C("values"));
        }
      }

      // ID, Name, Period and Description are written only for the Insights modes, and only when
      // the row has the field.
      if (y == 1 || y == 2) {
        if (resultrow.B("id") == 1) {          
          this.c.Th("ID", resultrow.C("ID"));
        }
        if (resultrow.B("Name") == 1) {          
          this.c.Th("Name", resultrow.C("Name"));
        }
        if (resultrow.B("Period") == 1) {          
          this.c.Th("Period", resultrow.C("Period"));
        }
        if (resultrow.B("Description") == 1) {          
          this.c.Th("Description", resultrow.C("Description"));
        }
      }

      num++;
      // RowNumber starts at 1 and counts only rows that are actually written.
      this.c.Th("RowNumber", "" + num);
      this.c.LX();
      // A D of zero or less means no limit. With D = 5, the loop stops after writing the fifth row
      // even if N holds more.
      if (num >= this.D && this.D > 0) break;
    }
  }
  
  // Adds a row to the results.
  public void CollectResult(OperationContext row) {
    // Rows are only gathered here. They are written out later, in WriteResults, after M returns.
    ResultRow drpResult = ((ResultRowAccessor)row).r();
    this.N.Add(drpResult);
  }

}
}
