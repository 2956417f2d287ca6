/*
 * Base for entity operations against the Graph API. A subclass sets an entity type, and p builds a
 * URL for the requested operation and passes it to the inherited qNL.c. A usable URL input
 * overrides every builder; otherwise SEARCH, GET and GETUSER select F, i and J, and any other name
 * uses the "me" URL from k. The access token is appended last in every case. O() and c(string)
 * here read and set the entity type, while the inherited O(string) and c(qWW, string) set the data
 * path and run the request.
 */
using System;

using rsb;

namespace obrelio {
    abstract internal class qNV : qNL{
        private string entityType = "";
        public abstract string RV();	
        /// <summary>
        /// Returns the type set through c(string), or "" until it is set.
        /// </summary>
        public string O() {
            string type = entityType;
            return type;
        }	
        public void c(string type) {
            entityType = type;
        }	
        /// <summary>
        /// A single ID goes into the path, e.g. "42" gives v{Version}/42/?. A comma-separated list
        /// such as "1,2" uses the ids parameter instead and also switches the data path from
        /// /json/data to /json.
        /// </summary>
        public string i(qWW input) {
            string id = h("ID", input);
            string url = string.Format("https://graph.facebook.com/v{0}/", input.jg("Version"));
            if (id.IndexOf(",") == -1)
            {
                url = url + id + "/?";
            } else {
                // The version URL already ends in "/", so "?ids=" follows it directly.
                url = url + "?ids=" + qrM.lw(id) + "&";
                O("/json");
            }
            string fields = this.GetFields(input);
            // Fields is appended as given after the "?" or "&". With no Fields the URL ends in
            // that separator, and p later adds the token after "&".
            if (!qrM.lx(fields))
            {
                url = url + "fields=" + fields;
            }
            string result = url;
            return result;
        }	
        public string J(qWW input) {
            string userName = h("UserName", input);
            string url = string.Format("https://graph.facebook.com/v{0}/", input.jg("Version"));
            url = url + userName + "/?";
            string fields = this.GetFields(input);
            if (!qrM.lx(fields))
            {
                url = url + "fields=" + fields;
            }
            string result = url;
            return result;
        }	
        /// <summary>
        /// The parameters from AddSearchParameters are joined by BuildQuery and placed after
        /// search? on the versioned base.
        /// </summary>
        public string F(qWW input) {
            string query = "";
            qMi parameters = new qMi();
            this.AddSearchParameters(input, parameters);
            query = BuildQuery(parameters);
            string url = string.Format("https://graph.facebook.com/v{0}/search", input.jg("Version"));
            url = url + "?" + query;
            return url;
        }	
        public string k(qWW input) {
            string url = string.Format("https://graph.facebook.com/v{0}/me/", input.jg("Version"));
            return url;
        }	
        /// <summary>
        /// Operation names are matched exactly and case-sensitively, and any name that is not
        /// SEARCH, GET or GETUSER falls to the "me" URL.
        /// </summary>
        public void p(qWW input, string operation) {
            string url = input.jg("URL");
            if (qrM.lx(url))
            {
                if (operation.Equals("SEARCH"))
                {
                    url = this.F(input);
                } else {
                    if (operation.Equals("GET"))
                    {
                        url = this.i(input);
                    } else {
                        if (operation.Equals("GETUSER"))
                        {
                            url = J(input);
                        } else {
                            url = k(input);
                        }
                    }
                }
            }
            // Same rule as in the insight operation: the token is added only when the URL lacks
            // "access_token=" and qrM.lx doesn't hold for AccessToken, with "?" or "&" chosen by
            // whether a "?" is present.
            if (!(url.IndexOf("access_token=") >= 0 || qrM.lx(input.jg("AccessToken"))))
            {
                url += url.IndexOf("?") == -1 ? "?" : "&";
                url = url + "access_token=" + qrM.lw(input.jg("AccessToken"));
            }
            this.c(input, url);
        }	
        private void AddSearchParameters(qWW input, qMi parameters) {
            string searchTerms = h("searchterms", input);
            parameters.i("q", qrM.lw(searchTerms));
            string type = O().ToLower();
            // Only these five entity types, compared lower-case, add a type parameter; other types
            // search without one.
            if ((type.Equals("events") || (type.Equals("groups")) || (type.Equals("pages")) || (type.Equals("places")) || (type.Equals("users"))))
            {
                parameters.i("type", qcF.s(type, 0, type.Length - 1));
            }
            if (type.Equals("places"))
            {
                // center is sent only when qrM.lx holds for neither coordinate, as
                // "latitude,longitude", and distance is considered only in that case.
                if (!(qrM.lx(input.jg("LocationLatitude")) || qrM.lx(input.jg("LocationLongitude"))))
                {
                    parameters.i("center", input.jg("LocationLatitude") + "," + input.jg("LocationLongitude"));
                    if (!qrM.lx(input.jg("Distance")))
                    {
                        parameters.i("distance", input.jg("Distance"));
                    }
                }
            }
            string fields = this.GetFields(input);
            if (!qrM.lx(fields))
            {
                parameters.i("fields", fields);
            }
            if (!qrM.lx(input.jg("Fromdatetime")))
            {
                parameters.i("since", Q(input.jg("Fromdatetime")));
            }
            if (!qrM.lx(input.jg("ToDateTime")))
            {
                parameters.i("until", Q(input.jg("ToDateTime")));
            }
            if (!qrM.lx(input.jg("Offset")))
            {
                parameters.i("offset", Q(input.jg("Offset")));
            }
            // limit defaults to 100 and keeps that value when Limit fails to parse. Values of 100
            // or more are sent as "100", so "250" becomes "100" while "25" stays "25".
            int limit = 100;
            if (!qrM.lx(input.jg("Limit")))
            {
                try {
                    limit = int.Parse(input.jg("Limit"));
                } catch  (System.Exception ) {
                }
            }
            if (limit < 100)
            {
                parameters.i("limit", limit + "");
            } else {
                parameters.i("limit", "100");
            }
        }	
        private string GetFields(qWW input) {
            string fields = "";
            if (!qrM.lx(input.jg("Fields")))
            {
                fields = qrM.lw(input.jg("Fields"));
            }
            string result = fields;
            return result;
        }	
        private string BuildQuery(qMi parameters) {
            string query = JoinParameters("", parameters);
            return query;
        }	
        /// <summary>
        /// Skips any key whose "key=" already appears in existing. BuildQuery passes "", so every
        /// key is kept from there. The jq() &gt; 0 check returns "" instead of calling Substring
        /// with length -1 when jq() is 0.
        /// </summary>
        private string JoinParameters(string existing, qMi parameters) {
            qcA builder = new qcA();
            qML keys = parameters.W();
            while (keys.jS()) {
                string key = (string)keys.je();
                if (existing.Contains(key + "="))
                {
                    continue;
                }
                builder.fl(key);
                builder.fl("=");
                builder.fl(parameters.c(key));
                builder.fl("&");
            }
            string query = builder.jq() > 0 ? builder.ToString().Substring(0, builder.jq() - 1)  : "";
            return query;
        }
    }
}
