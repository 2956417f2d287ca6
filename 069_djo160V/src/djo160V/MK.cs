/*
 * Fetches column metadata for one table over a connection set up from a connection id in the
 * input, then writes each column row back to the input. GetTableColumnsOp adds nothing and behaves
 * the same.
 */
using System;

namespace djo160V
{    
    internal class TableColumnsOp : My
    {
        /// <summary>
        /// Returns an empty description string.
        /// </summary>
        public string CJ()
        {
            string info = "";
            return info;
        }

        public void Ug(jij input)
        {
            gB connection = new gB();
            jXM<jwi> columns = null;
            
            try 
            {
                Boolean listPseudoColumns = false;
                Boolean sysResults = true;
                            
                // Both the connection id and the "query:table" input are required; a missing one
                // throws, and the catch below wraps that error.
                string connectionId = input.np(gB.axk);
				string table = input.np("query:table");
                
                if (connectionId == null) {
                    throw new Exception("Connection ID must be specified to get table columns.");
                }
                
                if (table == null) {
                    throw new Exception("The table must be specified to get table columns.");
                }
                
                connection.w( connectionId );

				// qq is called on the connection only when qG returns false.
				if (!connection.qG()) 
					connection.qq();
				
				if (input.np("listpseudocolumns") != null) {
					listPseudoColumns = jUd.a(input.np("listpseudocolumns"));
				}               

                // With pseudo-columns requested, pu supplies the list and sysresults is not read;
                // otherwise sysresults defaults to true, and a false value is refused as
                // deprecated.
                if (listPseudoColumns) {
                    columns = connection.pu(table);
                } else {    
                    if (input.np("sysresults") != null) {
                        sysResults = jUd.a(input.np("sysresults"));
                    }
                    if (sysResults) {
                        columns = connection.G(table, Fs.ey.Sk, true, false);
                    } else {
                        throw new djo160V.jii("getTableColumns", "The sysresults input is deprecated.");
                    }
                }
                
            }
            catch (Exception ex)
            {
                throw FT.l("adoGetTableColumns", "Unable to get table columns. {0}", jOQ.e(ex));
            }
            finally
            {
				// The close in finally runs after both success and failure; if it throws, its jii
				// error replaces any exception already on its way out.
				try 
				{
				    connection.qW();
				} 
				catch (Exception closeEx) 
				{
				    throw new jii("adoGetTableColumns", closeEx.Message);
				}
            }
            
            // Rows are written only after the close call, with one YZ call on the result of nC and
            // one nY call per row.
            if (columns!=null) {
                foreach (jwi row in columns)
                {
                    input.nC().YZ(row);
                    input.nY();
                }
            }
        }
    }
    
    internal class GetTableColumnsOp : TableColumnsOp
    {
        
    }
}
