/*
 * Reads the rows of a table through RFC_READ_TABLE, or the function named in ReadTableFunction,
 * and cuts each fixed-width data line into columns. A call cached under ConnectionGuid is reused;
 * otherwise fields, options, an upper-cased QUERY_TABLE and NO_DATA are set and the call is
 * cached. RowCount and RowIndex are then applied, and ParamWriter.s() runs between two
 * IncludeColumnStr setting strings passed to ParamWriter.EL. Afterwards the fields entry supplies
 * each column's name, offset and length. A name-to-position key index is given to the row from
 * context.Hq(), and each data row's ColumnStr[0] text is sliced into values for SetValues.
 */
using System;

namespace SapConnector 
{ 
    internal class GetTableFunction : RfcConnector, IOperation
    {
        public string GetTableDescription()
        {
            string info = "<rsb:info desc='Get columns and data from a table.'>" + ConnectorBase.M 
             + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='Table' desc='The table to retrieve from SAP.' required='true'/><input name='RowCount' desc='The number of rows to return.'/><input name='RowIndex' desc='The index of the row to start returning data.'/><input name='NoData' desc='Return only the column schema of the table.' values='true, false' default='false'/><input name='Cols' desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/><input name='Query' desc='The query string used to filter rows.'/><input name='ReadTableFunction' desc='The get table function to use in case the user wants to replace RFC_READ_TABLE.' default='RFC_READ_TABLE'/><input name='ConnectionGuid' desc='Optional guid that can be passed in to preserve the connection.'/></rsb:info>";
            return info;
        } // public string GetTableDescription()
        public void Invoke(ActionContext context)
        {
          bool noData = false;
          try
          {
           // If we preserve the connection
           if (!(HttpUtil.AK(context.Sr("ConnectionGuid"))) && RfcConnector.ConnectionCache.ContainsKey(context.Sr("ConnectionGuid"))) 
           {
                // noData stays false in this branch, so a reused call always goes on to emit data
                // rows even if it was first cached with NoData true.
                ParamWriter = (RfcFunctionCall) RfcConnector.ConnectionCache.w(context.Sr("ConnectionGuid"));
                if (!ParamWriter.m()) 
                {
                   ParamWriter.h();
                }
                for (int i=0;i< ParamWriter.F();i++) 
                {
	               ParamWriter.ES(i);
	               if (ParamWriter.Y().ToLower().Equals("data")) 
                    {
		                 ParamWriter.Ea(0); //clear data
		                 break;
	                 }  
                }
            }  
            else
            {		
		      // First create a function to call
	           this.Configure(context);
	          // Add the parameters
	          string functionName = "RFC_READ_TABLE";
	         // The default name is replaced only when HttpUtil.AK is false for ReadTableFunction.
	         if(!(HttpUtil.AK(context.Sr("ReadTableFunction")))) 
             {
                functionName = context.Sr("ReadTableFunction");
             }
	         ParamWriter.h(functionName);
             // HasStatus is cleared around the setup call, so a true value seen by the catch after
             // a failure here comes from that call.
             HasStatus = false;
	         ParamWriter.B();
             HasStatus = false;
	         // A single "*" becomes null, meaning no names are written. An empty Cols gives a
	         // zero-length array with the same effect.
	         String[] columns = this.ParseListParameter(context,"Cols");
	         if (columns != null && columns.Length == 1 && columns[0].Equals("*"))
	         {
	            columns = null;
	         }
	         String query = context.Sr("Query");
	         for (int i=0;i< ParamWriter.F();i++) 
             {
	            ParamWriter.ES(i);
	            // Entry names are compared in lower case.
	            if (ParamWriter.Y().ToLower().Equals("fields")) 
                {
		          if (columns != null && columns.Length > 0) 
                  {
		            // For Cols "X,Y,Z", this calls Ea(3) and writes X, Y and Z at rows 0 to 2 into
		            // the slot whose Q(k) is "fieldname".
		            ParamWriter.Ea(columns.Length);
		            for (int j=0;j<columns.Length;j++) 
                    {
			           ParamWriter.Eo(j);
			           for (int k=0;k<ParamWriter.w();k++) 
                      {
			             if (ParamWriter.Q(k).ToLower().Equals("fieldname")) 
                         {
			                 ParamWriter.e(k,columns[j]);
				         }
			                   } 
			                }    
		              }
	                } 
                    else if (ParamWriter.Y().ToLower().Equals("options")) 
                    {
		              if (query != null && query.Length > 0) 
                      {
		                  bool moreWords = true;
		                 CookieList conditions = new CookieList();
		                 // Each pass finds the first space in the remaining query. While one sits
		                 // after index 0, the text up to and including it becomes a condition
		                 // through StringUtil.A, and StringUtil.m gives the remainder. For "F EQ
		                 // 1" the first cut uses bounds 0 and 2.
		                 do 
                         {
		                   string upperQuery = query.ToUpper();
		                  int spaceIndex = upperQuery.IndexOf(" ");
		                   if (spaceIndex > 0) 
                           {
		                          conditions.Add(StringUtil.A(query,0,(spaceIndex + 1)));
		                          query = StringUtil.m(query,(spaceIndex + 1));
		                          continue;
		                   }
		                    moreWords = false;
		                    }
		                    while (moreWords);
		                    // The text left after the last cut is always added, so a query without
		                    // spaces yields one condition.
		                    conditions.Add(query);
		                    ParamWriter.Ea(conditions.m());
		                    for (int j=0;j<conditions.m();j++) 
                            {
			                   ParamWriter.Eo(j);
			                   for (int k=0;k<ParamWriter.w();k++) 
                               {
			                      if (ParamWriter.Q(k).ToLower().Equals("text")) 
                                  {
			                         // HasStatus is true only while the condition is written. If
			                         // that write throws, the catch reports the length message
			                         // with code 500 when RFCUrl is non-empty.
			                         HasStatus = true;
			                         this.StatusText = "Failed on condition \"" + (String)conditions.x(j) + "\". The entered condition exceeds the maximum length allowed by SAP. Please enter a shorter condition. The allowed length is: " + ParamWriter.J(0) + ", the entered length is: " + HttpUtil.OQ(query).Length + ".";
			                         StatusCode = 500;
			                         ParamWriter.e(k,(String)conditions.x(j));
			                         HasStatus = false;
				                  }
			                   }
			            }
		           }
                    } // else if (ParamWriter.Y().ToLower().Equals("options"))		
                }	
                // The table name is upper-cased, so "abc" is sent as "ABC".
                ParamWriter.T("QUERY_TABLE",context.Sr("Table").ToUpper());	
		        // NO_DATA is passed the raw NoData text, and only when HttpUtil.i reads it as
		        // true.
		        noData = HttpUtil.i(context.Sr("NoData"), false);
                if (noData) 
                {
		               ParamWriter.T("NO_DATA",context.Sr("NoData"));
		        }
                // Caching happens after all setup, so the next call with this guid skips straight
                // to paging.
                if (!(HttpUtil.AK(context.Sr("ConnectionGuid")))) 
                {
                       RfcConnector.ConnectionCache.J(context.Sr("ConnectionGuid"), ParamWriter); 
                }
		    } // else
            // These two apply to new and reused calls alike.
            if (!(HttpUtil.AK(context.Sr("RowCount")))) 
            {
	           ParamWriter.T("ROWCOUNT",context.Sr("RowCount"));
	        }
            if (!(HttpUtil.AK(context.Sr("RowIndex")))) 
            {
               ParamWriter.T("ROWSKIPS",context.Sr("RowIndex"));
            }
	        HasStatus = false;
	        // This is paired with the "IncludeColumnStr=False" string in finally, so the pair is
	        // completed whether s() succeeds or throws. The data loop later reads each row's text
	        // by passing "ColumnStr[0]" to the same EL method.
	        ParamWriter.EL("IncludeColumnStr=True");
            ParamWriter.s();
            HasStatus = false;
           } //try
        catch (System.Exception ex) 
          {
             String message = ex.Message;
             // Here the hint is appended straight to the message. It is seen only when the catch
             // takes the TestFailureException branch.
             if (message.IndexOf("DATA_BUFFER_EXCEEDED") != -1) 
             {
	             message = message + " You may only select limited columns at a time to avoid exceeding the SAP row buffer. Please select fewer columns and try again.";
             }
             // The status form needs HasStatus true and an RFCUrl for which HttpUtil.AK is false.
             if ( HasStatus && !(HttpUtil.AK(context.Sr("RFCUrl"))) )
             {
                throw MessageCatalog.CreateException("GetTable", "ERROR: {0}. Message: {1}", new object[2] {StatusCode,StatusText});
              } 
            else 
              {
                 throw new TestFailureException(message);
              }
          } // catch (System.Exception ex) 
           finally
         {
            // Runs before the parsing below, on both success and failure.
            ParamWriter.EL("IncludeColumnStr=False");
            ParamWriter.T();
        } 
        // Runs only after a completed call. columnNames, offsets and lengths line up by position:
        // fields row j supplies entry j of each, as long as that row has one fieldname value.
        CookieList columnNames = new CookieList();
        int []offsets = new int[0];
        int []lengths = new int[0];
        String fieldName = "";
        for (int i=0;i< ParamWriter.F();i++) 
        {
	         ParamWriter.ES(i);
	         if (ParamWriter.Y().ToLower().Equals("fields")) 
             {
	            // Both arrays are sized to the row count J() of the fields entry. Without such an
	            // entry they stay at length 0.
	            offsets = new int[ParamWriter.J()];
	            lengths = new int[ParamWriter.J()];
	                for (int row=0;row<ParamWriter.J();row++) 
                    {
			            ParamWriter.Eo(row);
			            for (int col=0;col<ParamWriter.w();col++) 
                        {
			              fieldName = ParamWriter.Q(col).ToLower();
			              if (fieldName.Equals("fieldname")) 
                          {
			                // When Charset is set, each raw value is converted with HttpUtil.YA
			                // using it; otherwise HttpUtil.AD is used, and the result is trimmed.
			                if (!(HttpUtil.AK(this.Charset))) 
                            {
			                   columnNames.Add(HttpUtil.YA(ParamWriter.x(col), this.Charset).Trim());
			                } 
                            else 
                            {
			                   columnNames.Add(HttpUtil.AD(ParamWriter.x(col)).Trim());
			                }
			              } 
                          else if (fieldName.Equals("length")) 
                          {
			                if (!(HttpUtil.AK(this.Charset))) 
                            {
			                   // int.Parse throws FormatException on non-numeric text. Because
			                   // this runs after the try, such an error leaves Invoke unmapped.
			                   lengths[row] = int.Parse(HttpUtil.YA(ParamWriter.x(col), this.Charset).Trim());
			                } 
                            else 
                            {
			                   lengths[row] = int.Parse(HttpUtil.AD(ParamWriter.x(col)).Trim());
			                }
			              } 
                                   else if (fieldName.Equals("offset")) 
                                   {
			                          if (!(HttpUtil.AK(this.Charset))) 
                                      {
			                             offsets[row] = int.Parse(HttpUtil.YA(ParamWriter.x(col), this.Charset).Trim());
			                          } 
                                      else 
                                      {
			                             offsets[row] = int.Parse(HttpUtil.AD(ParamWriter.x(col)).Trim());
			                          }
			                   }     
		                 }
		        } // for (int row=0;row<ParamWriter.J();row++) 
	        } // if (ParamWriter.Y().ToLower().Equals("fields")) 
        } // for (int i=0;i< ParamWriter.F();i++)
        // keyIndex maps each column name to its position, and the row from context.Hq() gets it
        // before any values are set.
        IAttributeRow attributeRow = context.Hq();
        NameValueStore keyIndex = new NameValueStore();
        for (int col=0;col<columnNames.m();col++)
        {
            keyIndex.J(columnNames.e(col), col);
        }
        attributeRow.UseVectorItem(true);
	    attributeRow.SetKeyIndex(keyIndex);
		// With NoData true, only the key index is set and no data rows are produced.
		if (noData) 
        {
		return;
	    }
        for (int i=0;i< ParamWriter.F();i++) 
        {
	        ParamWriter.ES(i);
	        if (ParamWriter.Y().ToLower().Equals("data")) 
            {
		      for (int row=0;row<ParamWriter.J();row++) 
              {
		          CookieList values = new CookieList(columnNames.m());
		          ParamWriter.Eo(row);
                
		          // The row text is the string ParamWriter.EL returns for "ColumnStr[0]".
		          String columnStr = ParamWriter.EL("ColumnStr[0]");
		          for (int col=0;col<columnNames.m();col++) 
                  {
			           int offset = offsets[col];
			           int length = lengths[col];
			           String value = "";
			           // With offset 3 and length 4, a 10-character line gives bounds 3 to 7. A
			           // 7-character line fails the first test (7 > 7) but passes the second,
			           // which gives the same bounds 3 to 7. A line of 3 or fewer characters
			           // yields "".
			           if (columnStr.Length > offset + length) 
                       {
			              value = StringUtil.A(columnStr,offset,(offset + length));
			           } 
                       else if (columnStr.Length > offset) 
                         {
			                     value = StringUtil.A(columnStr,offset,columnStr.Length);
			            }
		               values.Add(value); 
		               // On the first data row only, the key index is rebuilt from columnNames and
		               // set again before that row's values.
		               if (row == 0) 
                       {
			              keyIndex.J(columnNames.e(col), col);
			           }
			          } // for (int col=0;col<columnNames.m();col++) 
			          if (row == 0) 
                      {
		              attributeRow.SetKeyIndex(keyIndex);
			        }
		            // One SetValues and one context.HS() run per data row, with values in the
		            // order of columnNames.
		            attributeRow.SetValues(values);
		            context.HS();
		        } // for (int row=0;row<ParamWriter.J();row++) 	
		      } // if (ParamWriter.Y().ToLower().Equals("data")) 	
		} // for (int i=0;i< ParamWriter.F();i++) 	
    } // public void Invoke(ActionContext context)
        /// <summary>
        /// Returns an empty array for null or "". Otherwise each piece that HttpUtil.Yp returns for
        /// the "," separator is trimmed.
        /// </summary>
        protected internal string[] ParseListParameter(ActionContext context, string name)
        {
            string value = context.Sr(name);
            if (value == null) 
                return new String[0];
            if ("".Equals(value)) 
                return new String[0];
            string[] parts = HttpUtil.Yp(value, ",");
            string[] result = new String[parts.Length];
            for (int i=0;i<result.Length;i++) 
            {
                result[i] = parts[i].Trim();
            }
            return result;
        } // protected internal string[] ParseListParameter(ActionContext context, string name)
    } // internal class GetTableFunction : RfcConnector, IOperation
} /// namespace SapConnector
