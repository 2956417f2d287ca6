/*
 * Runs k on the statement and then W, which picks a CxW handler only when fej's "operationname" is
 * "odataSearch". When fej has a "sourcetable" value, W first stores an id from P under "id" in q,
 * then hands the handler, q and this to statement.IX.
 */
using System;
using System.Xml.XPath;
using System.CodeDom.Compiler;
using Microsoft.Win32;
namespace cao220y{
    //service operations
    internal class Cuf : CuD, tGa, tzy
    {
        public string bz(){
            string result = "";
            return result;
        }
        public void bG(sns statement){
            this.k(statement);
            W(statement);
        }
        public void W(sns statement){
            tGa handler = null;
            string operationName = fej.UV("operationname");
            // Any other operation name leaves handler null, and IX receives that null.
            if(operationName.Equals("odataSearch")){
                handler = new CxW();
            }
            string sourceTable = fej.UV("sourcetable");
            if(!tEv.Un(sourceTable)){
                q.eG("id" , this.P(null,sourceTable , D(),false,q,""));
            }
            statement.IX(handler,q,this);
        }
        public void bt(sQO row){
            fej.af();
        }
    }
}
