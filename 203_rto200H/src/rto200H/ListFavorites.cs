/*
 * Lists favorited tweets, optionally for the From_User screen name, by GETting favorites/list with
 * up to 200 rows per call in extended tweet mode. Paging runs on tweet ids rather than a cursor.
 * FC stamps every row with a nextpage id, and a nextpagetoken input is sent back as max_id.
 */
using System;

namespace rto200H{
    internal class ListFavorites : TwitterOperationBase, TK, JC{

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
            string url = "https://api.twitter.com/1.1/favorites/list.json";
            bool includeEntities = oA.PP(GetInput("include_entities"), false);
            dBA parameters = new dBA();
            if(!(oA.GK(GetInput("min_id")))){
                parameters.x("since_id", GetInput("min_id"));
            }
            // nextpagetoken wins over max_id; both end up in the max_id parameter.
            if(!(oA.GK(GetInput("nextpagetoken")))){
                parameters.x("max_id", GetInput("nextpagetoken"));
            }else if(!(oA.GK(GetInput("max_id")))){
                parameters.x("max_id", GetInput("max_id"));
            }
            if(!(oA.GK(GetInput("From_User")))){
                parameters.x("user_screen_name", GetInput("From_User"));
            }
            // Concatenating a bool yields "True" or "False", so that is the literal text sent.
            parameters.x("include_entities", "" + includeEntities);
            parameters.x("tweet_mode", "extended");
            parameters.x("count", "200");
            JW request = new JW(input);
            dh http = new dh(request);
            string response = SendRequest(http, request, input, "GET", url, parameters, null);
            ParseResponse(response, "/json", http.K(), this);
        }

        public string PG(){
            string result = "";
            return result;
        }

        public void FC(drp context){
            // nextpage is the row's id, as read by oA.Z, minus one; for example, id 1000 gives
            // "999".
            context.dY().uq("nextpage", "" + (oA.Z(context.dY().IB("id"), 0L) - 1L));
            context.du();
        }

        public void FB(ENX<dYB> rows){
        }
    }
}//End of namespace
