/*
 * Counts the rows of a table by running RFC_READ_TABLE, or the function named in
 * ReadTableFunction, and returns the TABLE_ROWS value as Count. Invoke either reuses a call cached
 * in RfcConnector.ConnectionCache under ConnectionGuid or configures a new call. A new call gets
 * its fields, options, QUERY_TABLE and NO_DATA values and is cached when a guid is given. RowCount
 * and RowIndex are then applied on every invocation before ParamWriter.s(). The catch maps
 * failures, ParamWriter.T() runs in finally, and only a completed call reaches the TABLE_ROWS
 * scan.
 */
using System;

namespace SapConnector 
{ 
    internal class GetRowCountFunction : RfcConnector, IOperation
    {
        public string GetRowCountDescription()
        {
            string info = "<rsb:info desc='Get columns and data from a table.'>" + ConnectorBase.M 
             + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='Table' desc='The table to retrieve from SAP.' required='true'/><input name='RowCount' desc='The number of rows to return.'/><input name='RowIndex' desc='The index of the row to start returning data.'/><input name='NoData' desc='Return only the column schema of the table.' values='true, false' default='false'/><input name='Cols' desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/><input name='Query' desc='The query string used to filter rows.'/><input name='ReadTableFunction' desc='The get table function to use in case the user wants to replace RFC_READ_TABLE.' default='RFC_READ_TABLE'/><input name='ConnectionGuid' desc='Optional guid that can be passed in to preserve the connection.'/><output name='Count' desc='The number of rows.'/></rsb:info>";
            return info;
        } // public string GetRowCountDescription()
        public void Invoke(ActionContext context)
        {
          bool noData = false;
          try
          {
             // If we preserve the connection
             if (!(HttpUtil.AK(context.Sr("ConnectionGuid"))) && RfcConnector.ConnectionCache.ContainsKey(context.Sr("ConnectionGuid"))) 
             {
                // A reused call keeps the Table, Cols, Query and NoData values from the invocation
                // that cached it, because this branch does not apply them again.
                ParamWriter = (RfcFunctionCall) RfcConnector.ConnectionCache.w(context.Sr("ConnectionGuid"));
                if (!ParamWriter.m()) 
                {
                   ParamWriter.h();
                }
                // The loop stops at the first entry whose Y() is "data" in any case, so any later
                // such entry is left untouched.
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
	
                // ReadTableFunction replaces the default name unless HttpUtil.AK holds for it.
                if(!(HttpUtil.AK(context.Sr("ReadTableFunction")))) 
                {
                    functionName = context.Sr("ReadTableFunction");
                 }
	
	
                ParamWriter.h(functionName);
                // HasStatus is cleared before the call. If the catch then sees it true after a
                // failure here, the call itself set it, not an earlier step.
                HasStatus = false;
	            ParamWriter.B();
                HasStatus = false;
	
	            // A single "*" becomes null, and an empty input becomes a zero-length array. Both
	            // skip the block below that writes column names.
	            String[] columns = this.ParseListParameter(context,"cols");
	            if (columns != null && columns.Length == 1 && columns[0].Equals("*"))
	            {
	                columns = null;
	            }
	            String query = context.Sr("Query");
	            // Entry names are lower-cased before comparing, so "FIELDS" and "fields" both
	            // match.
	            for (int i=0;i< ParamWriter.F();i++) 
                {
	                ParamWriter.ES(i);
	                if (ParamWriter.Y().ToLower().Equals("fields")) 
                    {
		                if (columns != null && columns.Length > 0) 
                        {
		                    // For Cols "A,B", this calls Ea(2). It then writes "A" at row 0 and
		                    // "B" at row 1 into the slot whose Q(k) is "fieldname" ignoring case.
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
		                    // Each pass looks for the first space in the remaining query.
		                    // Upper-casing does not move spaces, so it affects only the search.
		                    // While a space sits after index 0, StringUtil.A(query, 0, spaceIndex
		                    // + 1) is added as a condition and query becomes StringUtil.m(query,
		                    // spaceIndex + 1). For "F EQ 1" the first pass finds index 1 and uses
		                    // bound 2. A space at index 0 ends the loop.
		                    bool moreWords = true;
		                    CookieList conditions = new CookieList();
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
		                    // Whatever text remains after the last cut is added as the final
		                    // condition, so a query with no spaces gives exactly one condition.
		                    conditions.Add(query);
		                    ParamWriter.Ea(conditions.m());
		                    for (int j=0;j<conditions.m();j++) 
                            {
			                   ParamWriter.Eo(j);
			                   for (int k=0;k<ParamWriter.w();k++) 
                               {
			                      if (ParamWriter.Q(k).ToLower().Equals("text")) 
                                  {
			                         // HasStatus is true only around the write on the next lines,
			                         // with StatusCode 500 and a message naming the condition. If
			                         // the write throws, the catch reports that message when
			                         // RFCUrl is non-empty; a successful write clears the flag
			                         // again.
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
                } // for (int i=0;i< ParamWriter.F();i++)
                // Table is passed as entered, with no change of case.
                ParamWriter.T("QUERY_TABLE",context.Sr("Table"));
		            // NO_DATA is set only when HttpUtil.i reads NoData as true, with false as the
		            // default. The raw input text, not the parsed bool, is what gets passed.
		            noData = HttpUtil.i(context.Sr("NoData"), false);
		            if (noData) 
                    {
		               ParamWriter.T("NO_DATA",context.Sr("NoData"));
		            }
                   // The call is cached only after every parameter above is set, so a later
                   // invocation with the same guid takes the reuse branch.
                   if (!(HttpUtil.AK(context.Sr("ConnectionGuid")))) 
                   {
                     RfcConnector.ConnectionCache.J(context.Sr("ConnectionGuid"), ParamWriter);
                   }
		    } // else    
            // Both branches reach these two steps, so a reused call can be paged by changing only
            // RowCount and RowIndex.
            if (!(HttpUtil.AK(context.Sr("RowCount")))) 
            {
	            ParamWriter.T("ROWCOUNT",context.Sr("RowCount"));
	        }
            if (!(HttpUtil.AK(context.Sr("RowIndex")))) 
            {
                ParamWriter.T("ROWSKIPS",context.Sr("RowIndex"));
            }
	        HasStatus = false;
	        ParamWriter.s();
            HasStatus = false;
          } 
          catch (System.Exception ex) 
            {
                String message = ex.Message;
                // The hint added for DATA_BUFFER_EXCEEDED reaches the caller only through the
                // TestFailureException branch, because the status branch uses StatusText instead.
                if (message.IndexOf("DATA_BUFFER_EXCEEDED") != -1) 
               {
	                 message = MessageCatalog.FormatMessage("{0} SAP row buffer exceeded. Fewer columns must be selected.", new object[] { message });
               }
                // The status form needs HasStatus true and an RFCUrl for which HttpUtil.AK is
                // false.
                if ( HasStatus && !(HttpUtil.AK(context.Sr("RFCUrl"))) )
              {
                 throw MessageCatalog.CreateException("Get Row Count", "ERROR: {0}. Message: {1}", new object[2] {StatusCode,StatusText});
              } 
               else 
              {
                 throw new TestFailureException(message);
              }
            } // catch (System.Exception ex) 
           finally
         {
           // Runs on success and failure alike. On failure, the catch has already chosen which
           // exception leaves the method.
           ParamWriter.T();
        } // finally
        // Reached only after the try completed, since each catch path throws. The scan compares
        // names in upper case and stops at the first TABLE_ROWS; with no match, the error below is
        // thrown and no Count is produced.
        bool found = false;
        for (int i=0;i< ParamWriter.Q();i++) 
        {
	        String name = ParamWriter.V(i).ToUpper();
	        if (name.Equals("TABLE_ROWS")) 
            {
	            context.au("Count",HttpUtil.OS(ParamWriter.ED(i)));
	            context.HS();
	            found = true;
	            break;
	        }
        }
        if (!(found)) 
        {
            throw MessageCatalog.CreateException("Get Row Count", "The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", new object[0]);
        }
      } // public void Invoke(ActionContext context)
      /// <summary>
      /// Returns an empty array for null or "". Otherwise it passes the value and "," to
      /// HttpUtil.Yp and trims each piece Yp returns.
      /// </summary>
      protected internal String[] ParseListParameter(ActionContext context, String name)
       {
            String value = context.Sr(name);
            if (value == null) 
                return new String[0];
            if ("".Equals(value)) 
                return new String[0];
            String[] parts = HttpUtil.Yp(value, ",");
            String[] result = new String[parts.Length];
            for (int i=0;i<result.Length;i++) 
            {
                result[i] = parts[i].Trim();
            }
            return result;
        } // protected internal string[] ParseListParameter(ActionContext context, string name)
    } // internal class GetRowCountFunction : RfcConnector, IOperation
} /// namespace SapConnector
