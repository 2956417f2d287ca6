/*
 * Sends a direct message. Every column of the bound query becomes a lower-cased parameter, and
 * recipient_id is required. An optional mediafilepath is first uploaded through a nested JKE
 * operation, and its MediaId is attached. A JSON message_create event is built from these values,
 * POSTed to events/new, and the reply is parsed under /json/event.
 */
using System;

namespace rto200H{
    internal class SendDirectMessage : TwitterOperationBase, TK{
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
            dYB mediaInput = this.Context.dT();
            oA.Cu(input, mediaInput, true);
            RequireInput("text");
            string url = "https://api.twitter.com/1.1/direct_messages/events/new.json";
            dBA parameters = new dBA();
            EqX<Eqv> columns = Query.m().JS().U();
            try{
                while(columns.MoveNext()){
                    Eqv column = columns.Current;
                    EGN columnInfo = TableInfo.x(column.f());
                    // Keys are lower-cased, so "Recipient_Id" becomes "recipient_id", the form the
                    // checks and BuildMessageBody look up.
                    parameters.x(columnInfo.w().ToLower(), column.LB().LF().j(""));
                }
            }finally{
                if(columns != null){
                    ((IDisposable)columns).Dispose();
                }
            }
            // Only the recipient_id key is checked; a recipient_screen_name column produces a
            // different key and does not satisfy it.
            if(!(parameters.ContainsKey("recipient_id"))){
                throw JNA.s("Direct Message Send", "Either a recipient_id or recipient_screen_name must be specified when sending a direct message.", new object[0]);
            }
            if(parameters.ContainsKey("mediafilepath")){
                mediaInput.uq("mediafilepath", (string)parameters.m("mediafilepath"));
                dYB[] uploaded = this.Context.Bd(new JKE(), mediaInput, null);
                // mediaid is added only when oA.GK returns false for the first upload result's
                // MediaId; otherwise BuildMessageBody leaves out the attachment.
                if(!(oA.GK(uploaded[0].IB("MediaId")))){
                    parameters.x("mediaid", uploaded[0].IB("MediaId"));
                }
            }
            JW request = new JW(input);
            dh http = new dh(request);
            string body = BuildMessageBody(parameters);
            string response = SendRequest(http, request, input, "POST", url, parameters, body);
            ParseResponse(response, "/json/event", http.K());
        }

        private string BuildMessageBody(dBA parameters){
            string path = "/json/event";
            Nd json = new Nd();
            // Each write appends segments to path. The attachment keys land under
            // /json/event/message_create/message_data/attachment because path is extended before
            // they are written.
            json.w(path + "/type", "\"message_create\"");
            path += "/message_create";
            json.w(path + "/target/recipient_id", "\"" + parameters.m("recipient_id") + "\"");
            json.w(path + "/message_data/text", "\"" + parameters.m("text") + "\"");
            if(!(oA.GK((String)parameters.m("mediaid")))){
                path += "/message_data/attachment";
                json.w(path + "/type", "\"media\"");
                json.w(path + "/media/id", "\"" + parameters.m("mediaid") + "\"");
            }
            string body = json.ToString();
            return body;
        }

        public string PG(){
            string result = "";
            return result;
        }
    }
}//End of namespace
