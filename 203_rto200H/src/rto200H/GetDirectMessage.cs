/*
 * Fetches a single direct message event by its required id, which is trimmed and passed through
 * oA.Gp before a GET to events/show. The reply is parsed with /json/event as the repeat path.
 */
using System;

namespace rto200H{
    internal class GetDirectMessage : TwitterOperationBase, TK{

        public void PY(drp context){
            this.Context = context;
            try{
                Execute(this.Context.dB());
            }catch(Exception ex){
                throw new oS(oA.ah(ex));
            }
        }

        private void Execute(dYB input) {
            Initialize();
            RequireInput("id");
			string id = oA.Gp(GetInput("id").Trim());
			string url = "https://api.twitter.com/1.1/direct_messages/events/show.json";
            dBA parameters = new dBA();
            parameters.x("id", id);
            // include_entities is sent only when oA.GK returns false for the resolved input;
            // otherwise the parameter is left out.
            if(!(oA.GK(GetInput("include_entities")))){
			    parameters.x("include_entities", GetInput("include_entities"));
            }
            JW request = new JW(input);
            dh http = new dh(request);
            string response = SendRequest(http, request, input, "GET", url, parameters, null);
            ParseResponse(response, "/json/event", http.K());
        }

        public string PG(){
            string result = "";
            return result;
        }
    }
}//End of namespace
