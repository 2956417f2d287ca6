/*
 * Searches places by coordinates, IP, free-text query or containing place. Execute reads eight
 * settings from the context, rejects some combinations up front, and adds each usable one as a
 * geo/search parameter under its request name. It then GETs the endpoint and parses
 * /json/result/places. FC reshapes each place row the same way ReverseGeocode does, adding
 * CountryCode, FullName and PlaceType.
 */
using System;

namespace rto200H{
    internal class SearchGeo : TwitterOperationBase, TK, JC{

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
            string latitude = this.Context.Ak("Latitude");
            string longitude = this.Context.Ak("Longitude");
            string query = this.Context.Ak("query");
            string ip = this.Context.Ak("ip");
            string granularity = this.Context.Ak("granularity");
            string accuracy = this.Context.Ak("accuracy");
            string maxResults = this.Context.Ak("MaxResults");
            string containedWithin = this.Context.Ak("ContainedWithin");
            // The error is thrown only when oA.GK returns true for ip, for query, and for latitude
            // or longitude. For instance, a query alone or both coordinates alone avoid it, while
            // a lone latitude with no ip or query does not.
            if(oA.GK(ip) && oA.GK(query) && (oA.GK(latitude) || oA.GK(longitude))){
                throw JNA.s("Geo Search", "You must provide valid coordinates, IP address, query, or attributes.", new object[0]);
            }
            dBA parameters = new dBA();
            string url = "https://api.twitter.com/1.1/geo/search.json";
            if(!(oA.GK(latitude))){
                parameters.x("lat", latitude);
            }
            if(!(oA.GK(longitude))){
                parameters.x("long", longitude);
            }
            if(!(oA.GK(query))){
                parameters.x("query", query);
            }
            if(!(oA.GK(ip))){
                parameters.x("ip", ip);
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
            // ContainedWithin becomes contained_within, the one parameter ReverseGeocode never
            // sends.
            if(!(oA.GK(containedWithin))){
                parameters.x("contained_within", containedWithin);
            }
            JW request = new JW(input);
            dh http = new dh(request);
            // Parameters go as a GET query, and the table name "json" is fixed here instead of
            // coming from http.K().
            string response = SendRequest(http, request, input, "GET", url, parameters, null);
            ParseResponse(response, "/json/result/places", "json", this);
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

        public string PG(){
            string result = "";
            return result;
        }
    }
}//End of namespace
