/*
 * Deletes one direct message event. The required id input is trimmed, passed through oA.Gp, and
 * sent with a DELETE request to the events/destroy endpoint.
 */
using System;

namespace rto200H{
    internal class DeleteDirectMessage : TwitterOperationBase, TK{

        public void PY(drp context){
            this.Context = context;
            try{
                Execute(this.Context.dB());
            }catch(Exception ex){
                throw new oS(oA.ah(ex));
            }
        }

        private void Execute(dYB input){
            Initialize();
            RequireInput("id");
            string id = oA.Gp(GetInput("id").Trim());
            string url = "https://api.twitter.com/1.1/direct_messages/events/destroy.json";
            dBA parameters = new dBA();
            parameters.x("id", id);
            JW request = new JW(input);
            dh http = new dh(request);
            SendRequest(http, request, input, "DELETE", url, parameters, null);
            // The reply is not parsed; one affected row is reported once SendRequest returns
            // without throwing.
            this.Context.TS("@affectedrows", "1");
            this.Context.du();
        }

        public string PG(){
            string result = "";
            return result;
        }
    }
}//End of namespace
