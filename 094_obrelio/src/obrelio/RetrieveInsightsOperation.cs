/*
 * Retrieves insight data and flattens it into output rows. dC checks app credentials, captures Q
 * from f, and classifies the request as type 0, 1 or 2 through GetOperationType. That type then
 * drives three later steps in order. ConfigureRequest sets attributes on X. SelectParser picks the
 * parser stored in G, which J uses to send. WriteResults turns each row that dR queued on C into
 * one output row. All three must see the same type, since each branches on it independently.
 */
using System;
using System.Web;

namespace obrelio{
  internal class RetrieveInsightsOperation : qHN, oH, HL
  {

    public string RV(){
      
      qcA sb = new qcA();
      sb.fl("<rsb:info                     desc='Performs a FacebookOps operation.'>") ;
      sb.fl("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.fl("<input name='ID'        desc='An Id representing insight to retrieve.' />");
      sb.fl("<input name='Target'          desc='An Id representing the target you would like to retrieve insights for. This must be the Id of a Domain, an Application, or a Post made by a Page.' />");
      sb.fl("<input name='Period'    desc='Length of the period during which the insights were collected.'/> ");
      sb.fl("<input name='Fromdatetime'    desc='The earliest time for insight data to have been collected.' />");
      sb.fl("<input name='ToDateTime'      desc='The latest time for insight data to have been collected.' />");
      sb.fl("<output name='ID'            desc='The unique identifier of the insight.' other:appwizard='true' /> ");
      sb.fl("<output name='Target'              desc='An Id representing the target you would like to retrieve insights for. This must be the Id of a Domain, an Application, or a Post made by a Page.' />");
      sb.fl("<output name='Name'          desc='The name of the metric.'/> ");
      sb.fl("<output name='Period'        desc='Length of the period during which the insights were collected.'/> ");
      sb.fl("<output name='Description'   desc='Full description of the metric.'/> ");
      sb.fl("<output name='Values'         desc='Individual data points for the insight returned in an XML aggregate. Only returned when not specifying an Id.'    columnsize='5000'/> ");
      sb.fl("<output name='EndTime'        desc='The end time associated with the specific value for the insight. Only returned when specifying an Id.'/>");
      sb.fl("<output name='RowNumber'      desc='The row number of the result.'/>");
      sb.fl("<output name='Value'          desc='The value valid for the given time.'/>");
      sb.fl("<output name='Time'           desc='The most recent date this insight data is relevant for.'/>");
      sb.fl("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.fl("</rsb:info>");

      String info = sb.ToString();

      return info;
    }


    public void dC(qWW creq){
      
      k(creq);
      // This runs before the type is chosen, so a missing OAuthClientId or OAuthClientSecret fails
      // before any request is configured.
      this.CheckAppCredentials(f, cfh);
      Q = f.jj();

      // Only a PseudoColumns value containing '*' triggers qHN.B. An empty value skips the IndexOf
      // call.
      bool yH = !qrM.lx(creq.jg("PseudoColumns")) && creq.jg("PseudoColumns").IndexOf('*') != -1;
      if (yH)
      {
        qHN.B(Q, f);
      }

      var op_type = this.GetOperationType(cfi, f);
      ConfigureRequest(op_type, cfh, X);
      this.SelectParser(op_type);
      
    	try{
        J(this.G, X, this);
      } catch (qrW e){
        throw new qrW((Exception)e);
      }

      this.WriteResults(op_type);
    }

    private void CheckAppCredentials(qWW creq, qAM user){
      // Credentials matter only when IsApp is present and parses as true. In that case both
      // OAuthClientId and OAuthClientSecret must be non-empty.
      bool yH = !qrM.lx(creq.jg("IsApp")) && qrM.J(creq.jg("IsApp"), false);
      if (yH)
      {
        yH = qrM.lx(user.GetAttr("OAuthClientId")) || qrM.lx(user.GetAttr("OAuthClientSecret"));
      	if (yH)
			{
      		throw qNs.k("RetrieveInsightsException", "You must be using your own Facebook App to create and retrieve App Insights. Specify the OAuthClientId and OAuthClientSecret connection properties.");
    		}
      }
    }
    
	/// <summary>
	/// Returns 0 when the table is not Insights. For Insights it returns 2 when an ID input is
	/// given, otherwise 1 when N is set. When both are empty it throws. ID wins over target when
	/// both are present.
	/// </summary>
	private int GetOperationType(qAM table, qWW rs){
      string type_of_table = table.GetAttr("Table");
	  int type_of_op = 0;

      bool yH = qcF.F(type_of_table, "Insights");
      if (yH)
	  {
        yH = !qrM.lx(rs.jg("ID"));
        if (yH)
        {
          type_of_op = 2;
        }
        else
        {
          yH = !qrM.lx(this.N);
          if (yH)
          {
            type_of_op = 1;
		  }
          else
          {
            throw qNs.k("RetrieveInsightsException", "Either an Id or a target must be specified to retrieve Insights.");
          }
        }
      }
        
      return type_of_op;
    }
    
    private void ConfigureRequest(int type_of_op, qAM table, qAM user_copy){
      bool yH = type_of_op == 2 || type_of_op == 1;
      if (yH)
      {
        // Types 1 and 2 both send Target from N and force IsApp to false, whatever the input said.
        user_copy.SetAttr("Target", this.N);
        user_copy.SetAttr("IsApp", "false");

        yH = type_of_op == 1;
        if (yH)
        {
          // The aggregate format defaults to xml, and any table-supplied value is lowercased, e.g.
          // "JSON" becomes "json".
          string aggregate_format = "xml";

          yH = !qrM.lx(table.GetAttr("AggregateFormat"));
          if (yH)
          {
            aggregate_format = table.GetAttr("AggregateFormat").ToLower();
          }

          user_copy.SetAttr("RelationType", "insights");    
          user_copy.SetAttr("AggregateFormat", aggregate_format);
          // These map the response's values element to the Values output column that WriteResults
          // reads for type 1.
          user_copy.SetAttr("RelativeAggregateXPaths#", "values");
          user_copy.SetAttr("RelativeAggregateXPathName#", "Values");
        }
      }
    }

    private void SelectParser(int type_of_op){
      // Types 0 and 2 parse with qNH and type 1 with qNN.
      bool yH = type_of_op == 2 || type_of_op == 0;
      if (yH)
      {
        G = new qNH();
      } else {
        yH = type_of_op == 1;
        if (yH)
        {
          this.G = new qNN();
	    }
	    else
	    {
          yH = this.G == null;
          if (yH)
          {
            this.G = new qNH();
          }
     	}
	  }
    }
    
    private void WriteResults(int operation_type){
      int row_number = 0;
      // known_dps lives outside the row loop, so a value_ key keeps the same DataPoint column
      // across all rows.
      qMj<string, string> known_dps = new qMj<string, string>();
      int data_point_count = 0;
      int j = 0;
      // Each queued row ends in one f.jf call, after RowNumber is set starting from 1.
      while(j < C.k()){
        qWj sr = (qWj)C.D(j);

        // Attributes captured in Q before the request are repeated on every output row.
        foreach (string attr in Q.ListAttrs()){
          f.Hd(attr, Q.GetAttr(attr));
        }

        bool yH = !qrM.lx(this.N);
        if (yH)
        {
          f.Hd("Target", this.N);
        }

        yH = !qrM.lx(sr.L("end_time"));
        if (yH)
        {
          f.Hd("EndTime", sr.L("end_time"));
        }

        yH = operation_type == 2 || operation_type == 0;
        if (yH)
        {
          // Each entry is used as a key name and its value is read with sr.L.
          qMu value_data_points = sr.X("value_*");
          yH = value_data_points.k() > 0;
          if (yH)
          {
            for (int i = 0; i < value_data_points.k(); i++){
              string output_key = "";

              yH = operation_type == 2;
              if (yH)
              {
                // For type 2, keys are numbered in first-seen order. For example, row 1 with
                // value_a and value_b gives DataPoint1 and DataPoint2. Row 2 with value_b and
                // value_c then reuses DataPoint2 and adds DataPoint3.
                yH = known_dps.ContainsKey((string)value_data_points.J(i));
                if (yH)
                {
                  output_key = known_dps.O((string)value_data_points.J(i));
                } else {
                  data_point_count++;
                  output_key = "DataPoint" + data_point_count;
                  known_dps.N((string)value_data_points.J(i), output_key);
                }
              } else {
                // For type 0 the prefix is stripped, so value_likes is written as likes.
                output_key = ((string)value_data_points.J(i)).Substring("value_".Length);
              }
              f.Hd(output_key, sr.L((string)value_data_points.J(i)));
            }
          }
          else
          {
            yH = operation_type == 2;
            if (yH)
            {
              // A type 2 row with no value_ keys but a single value field writes it as DataPoint1.
              yH = sr.s("value") == 1;
              if (yH)
              {
                f.Hd("DataPoint1", sr.L("value"));
              }
            }
          }

          yH = operation_type == 0;
          if (yH)
          {
            yH = sr.s("time") == 1;
            if (yH)
            {
              f.Hd("Time", sr.L("time"));
            }

            yH = sr.s("value") == 1;
            if (yH)
            {
              f.Hd("Value", sr.L("value"));
            }
          }
        }
        else
        {
          yH = operation_type == 1;
          if (yH)
          {
            // Type 1 writes the whole values aggregate into one Values column instead of splitting
            // data points.
            yH = sr.s("values") == 1;
            if (yH)
            {
              f.Hd("Values", sr.L("values"));
            }
          }
        }

        // ID, Name, Period and Description are copied only for Insights requests, type 1 or 2.
        yH = operation_type == 1 || operation_type == 2;
        if (yH)
        {
          yH = sr.s("id") == 1;
          if (yH)
          {
            f.Hd("ID", sr.L("ID"));
          }
          yH = sr.s("Name") == 1;
          if (yH)
          {
            f.Hd("Name", sr.L("Name"));
          }
          yH = sr.s("Period") == 1;
          if (yH)
          {
            f.Hd("Period", sr.L("Period"));
          }
          yH = sr.s("Description") == 1;
          if (yH)
          {
            f.Hd("Description", sr.L("Description"));
          }         
        }

        row_number++;
        f.Hd("RowNumber", "" + row_number);
        f.jf();

        // Writing stops once row_number reaches L, provided L is positive. With L = 3 and five
        // queued rows, rows 1 to 3 are written. L of zero or less writes every row.
        bool shouldBreak = row_number >= L && L > 0;
        if (shouldBreak) { break; }

        j++;
      }
    }

    /// <summary>
    /// Converts the incoming row to a qWj and appends it to C for WriteResults.
    /// </summary>
    public void dR(qAM rs){
      qWj sr = ((qAc)(object)rs).k();
      C.Add(sr);
    }
  }
}
