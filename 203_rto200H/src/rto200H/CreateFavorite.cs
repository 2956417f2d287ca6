/*
 * Favorites a tweet. PY stores the context and runs Execute, which requires the id input, POSTs it
 * as the id parameter to the favorites/create endpoint, and parses the JSON reply into rows under
 * /json. Any exception on the way is rethrown as an oS.
 */
using System;

namespace rto200H{
    internal class CreateFavorite: TwitterOperationBase, TK{
        public void PY(drp context){
            this.Context = context;
            try{
                Execute(this.Context.dB());
            }catch(Exception ex){
                throw new oS(oA.ah(ex));
            }
        }

        private void Execute(dYB input){
            dBA parameters = new dBA();
            Initialize();
            RequireInput("id");
            string url = "https://api.twitter.com/1.1/favorites/create.json";
            parameters.x("id", GetInput("id"));
            JW request = new JW(input);
            dh http = new dh(request);
            string response = SendRequest(http, request, input, "POST", url, parameters, null);
            ParseResponse(response, "/json", http.K());
        }

        public string PG(){
            string result = "";
            return result;
        }
    }
}//End of namespace
