/*
 * Turns a latitude and longitude into nearby places. After RequireInput confirms both, Execute
 * reads them and the optional granularity, accuracy and MaxResults settings from the context. It
 * GETs geo/reverse_geocode and parses the places under /json/result/places with the table name
 * "json". FC then copies three snake_case fields of each place into CamelCase columns before
 * passing the row on.
 */
using System;

namespace rto200H{
    internal class ReverseGeocode : TwitterOperationBase, TK, JC{
        private string latitude;
        private string longitude;

        public void PY(drp context){
            this.Context = context;
            try{
                Execute(context.dB());
            }catch(Exception ex){
                throw new oS(oA.ah(ex));
            }
        }

        private void Execute(dYB input){
            Initialize();
            // RequireInput resolves through GetInput, but the values sent below are taken straight
            // from Context.Ak.
            RequireInput("Latitude");
            RequireInput("Longitude");
            latitude = this.Context.Ak("Latitude");
            longitude = this.Context.Ak("Longitude");
            string granularity = this.Context.Ak("granularity");
            string accuracy = this.Context.Ak("accuracy");
            string maxResults = this.Context.Ak("MaxResults");
            string url = "https://api.twitter.com/1.1/geo/reverse_geocode.json";
            dBA parameters = new dBA();

            if(!(oA.GK(latitude))){
                parameters.x("lat", latitude);
            }
            if(!(oA.GK(longitude))){
                parameters.x("long", longitude);
            }
            if(!(oA.GK(granularity))){
                parameters.x("granularity", granularity);
            }
            if(!(oA.GK(accuracy))){
                parameters.x("accuracy", accuracy);
            }
            if(!(oA.GK(maxResults))){
                parameters.x("max_results", maxResults);
            }
            
            JW request = new JW(input);
            dh http = new dh(request);
            string response = SendRequest(http, request, input, "GET", url, parameters, null);
            ParseResponse(response, "/json/result/places", "json", this);
        }

        public string PG(){
            string result = "";
            return result;
        }

        public void FC(drp context){
            dYB row = context.dY();
            row.uq("CountryCode", row.IB("country_code"));
            row.uq("FullName", row.IB("full_name"));
            row.uq("PlaceType", row.IB("place_type"));
            context.du();
        }

        public void FB(ENX<dYB> rows){
        }
    }
}//End of namespace
