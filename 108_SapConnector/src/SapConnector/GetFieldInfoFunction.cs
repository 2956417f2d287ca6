/*
 * Looks up field metadata for each name in the Tables input by running DDIF_FIELDINFO_GET through
 * the inherited ParamWriter, once per table. Invoke configures the call from the context and
 * locates the TABNAME and optional ALL_TYPES positions by index. For each table it fills those
 * positions, calls ParamWriter.s() and walks the DFIES_TAB result row by row. For each row it
 * passes Row, Column#, Name#, Value# and Tables to context.au, then calls context.HS(). An
 * RfcException becomes a status-based exception when HasStatus is set and RFCUrl is present, and
 * ParamWriter.T() runs in finally in every case.
 */
using System;

namespace SapConnector 
{ 
    internal class GetFieldInfoFunction : RfcConnector, IOperation
    {
        public string GetFieldInfoDescription()
        {
            string info = "<rsb:info desc='Calls the specified RFC function.'>" + ConnectorBase.M 
             + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='Tables#' desc='The specific tables to get field info about.' default=''/><output name='Tables#' desc='A comma separated list to get field info about.'/><output name='Row' desc='The row index of the current output.'/><output name='Column' desc='The column index of the current output.'/><output name='Name' desc='The name of the current output column.'/><output name='Value' desc='The value of the current output item in the table.'/></rsb:info>";  
        return info;
        } // public string GetFieldInfoDescription()

        public void Invoke(ActionContext context)
        {
             string tableName = "";  // The table name
             try
             {
                Configure(context);
	            ParamWriter.h("DDIF_FIELDINFO_GET");
	            ParamWriter.B();
                // -1 means not found. If TABNAME is not found the check below throws, while an
                // unfound ALL_TYPES only skips writing "T" for each table.
                int allTypesIndex = -1;
                int tableNameIndex = -1;
	            // The names are compared case-sensitively, and each match overwrites the variable,
	            // so if a name appears twice the later index wins.
	            for(int i=0;i<ParamWriter.d();i++)
	            {
		            if ("ALL_TYPES".Equals(ParamWriter.L(i)))
		            {
		                allTypesIndex = i;
		            } 
		            else if ("TABNAME".Equals(ParamWriter.L(i)))
		            {
		                tableNameIndex = i;
		            }
                }
                if (tableNameIndex == -1) 
                {
                    throw MessageCatalog.CreateException("GetFieldInfo", "Unable to find the parameter {0} on function module {1}.", new object[2] {"TABNAME", "DDIF_FIELDINFO_GET"});	
                }
		    
                // Entries for which HttpUtil.AK is true are skipped, so such an item in Tables
                // produces no call and no rows.
                for(int i=0;i<context.Sj("Tables");i++) 
                 {
                    tableName = context.at("Tables",i);
		            if (!(HttpUtil.AK(tableName))) 
                    {
			            if (allTypesIndex != -1) 
                        {
			                ParamWriter.U(allTypesIndex,"T");
			            }
			            ParamWriter.U(tableNameIndex,tableName);
				        ParamWriter.s();
                        // Only the entry whose Y() equals exactly "DFIES_TAB" is read, and case
                        // matters here.
                        for (int j=0;j<ParamWriter.F();j++) 
                        {
		                  ParamWriter.ES(j);
		                  if ("DFIES_TAB".Equals(ParamWriter.Y())) 
                          {
                             for (int k=0;k<ParamWriter.J();k++) 
                             {
			                     ParamWriter.Eo(k);
			                     // Row restarts at 0 for every table, so rows from different
			                     // tables are told apart only by the Tables value passed after the
			                     // columns.
			                     context.au("Row", k.ToString());  
			                     for (int m=0;m<ParamWriter.w();m++) 
                                {
			                       context.au("Column#",m.ToString());
			                       context.au("Name#",ParamWriter.Q(m));		     
			                       // When Charset is set, the raw value goes through HttpUtil.YA
			                       // with that charset; otherwise HttpUtil.AD is used.
			                       if (!(HttpUtil.AK(this.Charset))) 
                                  {
			                         context.au("Value#",HttpUtil.YA(ParamWriter.x(m), this.Charset));
			                       } 
                                  else 
                                  {
			                         context.au("Value#",HttpUtil.AD(ParamWriter.x(m)));
			                       }
			                   } // for (int m=0;m<ParamWriter.w();m++)
			                   context.au("Tables",tableName);
			                   context.HS();
                            } // for (int k=0;k<ParamWriter.J();k++)
                         } // if ("DFIES_TAB".Equals(ParamWriter.Y()))
			          } // for (int j=0;j<ParamWriter.F();j++) 
			        } // if (!(HttpUtil.AK(tableName))) 
	              } // for(int i=0;i<context.Sj("Tables");i++) 
                 } // try
            catch(RfcException ex) 
            {
              // Only RfcException is caught here, so other exceptions pass through unmapped. The
              // status form needs HasStatus true and HttpUtil.AK false for RFCUrl; otherwise the
              // same exception object is rethrown.
              if (HasStatus && !(HttpUtil.AK(context.Sr("RFCUrl"))) ) 
              {
	            throw MessageCatalog.CreateException("GetFieldInfo", "ERROR: {0}. Message: {1}", new object[2] {StatusCode,StatusText});
		      } 
              else 
              {
                 throw ex;
              }
           } // catch(RfcException ex)
           finally
           {
              // Runs after success and failure alike, including when the TABNAME check throws.
              ParamWriter.T();
           }
        } // public void Invoke(ActionContext context)
    } // internal class GetFieldInfoFunction : RfcConnector, IOperation
} /// namespace SapConnector
