/*
 * Lists direct message events a page at a time. Execute builds the since_id, cursor or max_id,
 * include_entities and count parameters, GETs events/list, and parses rows under /json/events. It
 * passes this object as the JC callback, and its FC hands each row on through context.du()
 * unchanged.
 */
using System;

namespace rto200H{
    internal class ListDirectMessages : TwitterOperationBase, TK, JC{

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
            string url = "https://api.twitter.com/1.1/direct_messages/events/list.json";
            dBA parameters = new dBA();
            if(!(oA.GK(GetInput("min_id")))){
                parameters.x("since_id", GetInput("min_id"));
            }
            // When nextpagetoken is used it is sent as cursor and max_id is dropped; max_id
            // applies only to requests without a token.
            if(!(oA.GK(GetInput("nextpagetoken")))){
                parameters.x("cursor", GetInput("nextpagetoken"));
            }else if(!(oA.GK(GetInput("max_id")))){
                parameters.x("max_id", GetInput("max_id"));
            }
            if(!(oA.GK(GetInput("include_entities")))){
                parameters.x("include_entities", GetInput("include_entities"));
            }
            // Page size is fixed at 50.
            parameters.x("count", "50");
            JW request = new JW(input);
            dh http = new dh(request);
            string response = SendRequest(http, request, input, "GET", url, parameters, null);
            ParseResponse(response, "/json/events", http.K(), this);
        }

        public string PG(){
            string result = "";
            return result;
        }

        public void FC(drp context){
            context.du();
        }

        public void FB(ENX<dYB> rows){
        }
    }
}//End of namespace
