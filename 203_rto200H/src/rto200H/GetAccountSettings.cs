/*
 * Fetches account settings with a GET to account/settings and an empty parameter set. No input is
 * required, and the JSON reply is parsed into rows under /json using the table name from http.K().
 */
using System;

namespace rto200H{
    internal class GetAccountSettings : TwitterOperationBase, TK{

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
            string url = "https://api.twitter.com/1.1/account/settings.json";
            JW request = new JW(input);
            dh http = new dh(request);
            string response = SendRequest(http, request, input, "GET", url, new dBA(), null);
            ParseResponse(response, "/json", http.K());
        }

        public string PG(){
            string result = "";
            return result;
        }
    }
}//End of namespace
