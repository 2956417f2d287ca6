/*
 * Fetches table descriptors over a connection set up from the connection-id input, optionally
 * narrowed by a table name, and writes each row back to the input. CJ returns a description of
 * these inputs and outputs; GetTablesOp adds nothing.
 */
using System;

namespace djo160V
{    
    internal class TablesOp : My
    {
        public string CJ()
        {
            string info = "<rsb:info desc='Gets the table descriptors. Uses the internal cache if applicable.'><ns prefix='ado' name='http://www.melmetro.com/ns?AdoOps/'/><input name='" + gB.axk + "' desc='The connection string used to initialize a connection.' req='true'/><input name=sysresults desc='Should the listing be as exactly as it is from sys_tables scripts?' value='TRUE, FALSE' def='TRUE'/><input name='tablename' desc='The tablename used to narrow the results.'/><input name='includinghidden' desc='Determines whether to return the hidden tables.' def='true'/><output name='*:*' desc='The table descriptors.'/></rsb:info>";
            return info;
        }
        
        public void Ug(jij input)
        {
            gB connection = new gB();
            jXM<jwi> tables = null;

            try 
            {			                

                // Unlike the column operation there is no explicit null check; the id goes
                // straight to w.
                connection.w(input.np(gB.axk));

				if (!connection.qG()) 
					connection.qq();
                                							
                // Both flags go to jUd.a as given, even when the input is absent, so how a missing
                // value is read depends on jUd.a.
                Boolean sysResults = jUd.a(input.np("sysresults"));
                Boolean includeHidden = jUd.a(input.np("includinghidden"));
                
                tables = connection.t(EZ.Sk, input.np("tablename"), sysResults, includeHidden);
            }
            catch (Exception ex)
            {
                throw FT.l("adoGetTables", "Unable to get table metadata. Error: {0}", jOQ.u(ex));
            }
            finally
            {
				// A failing close throws its own error, replacing any error already being thrown
				// from the try block.
				try 
				{
				    connection.qW();
				} 
				catch (Exception closeEx) 
				{
				    throw new jii("adoGetTables", closeEx.Message);
				}
            }
            // Output happens after the close, one row at a time.
            if (tables!=null) {
				foreach (jwi row in tables)
				{
				    input.nC().YZ(row);
				    input.nY();
				}
            }
        }
    }
    
    internal class GetTablesOp : TablesOp
    {
        
    }
}
