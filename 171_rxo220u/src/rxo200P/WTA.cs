/*
 * Turns connection metadata into one HTTP request and shows its response as a single table. iE
 * reads the method, content type, version and data settings and builds URL parameters or a body
 * depending on the method. It signs the request when version is 1.0 or 2.0, or when an AccessKey
 * and SecretKey are both given, and only then creates the iP connection and hands it the listener,
 * body and method. iq makes no request; it wraps readTable.X() in one streamed WPB. OO and Ov
 * notify the listener first and then reach the connection, which exists only after iE has run.
 */
using System;
using System.Runtime.CompilerServices;
using rxo200P;


namespace rxo200P {
    internal class WTA : WMc{
        /// <summary>
        /// Null until iE runs; OO and Ov check for that.
        /// </summary>
        private iP http;
        private WPX xmlGetMetaConnInfo;
        private WPg statusListener;

        public WTA(WPX xmlGetMetaConnInfo, WPg statusListener){
            this.xmlGetMetaConnInfo = xmlGetMetaConnInfo;
            this.statusListener = statusListener;
        }

        public void iE(WPB writeTable) {
            string body = null;
            // Upper-casing lets "post" match as well as "POST"; a method other than GET, DELETE,
            // POST, PUT or PATCH gets neither URL parameters nor a body.
            string httpMethod = xmlGetMetaConnInfo.g("method", "GET").ToUpper();
            string contentType = xmlGetMetaConnInfo.U("contenttype");
            string version = xmlGetMetaConnInfo.g("version", "Disabled");
            string data = xmlGetMetaConnInfo.U("data");
            bool encodePostData = LF.Cf(xmlGetMetaConnInfo.U("encodepostdata"), true);
            string url = writeTable.X();

            //Create the connection info object.
            Wi httpConnInfo = new Wi(xmlGetMetaConnInfo.p());
            httpConnInfo.Ap(10000000);
            httpConnInfo.lo(true);
            httpConnInfo.Av(url);
            httpConnInfo.n(xmlGetMetaConnInfo.g("accept", ""));
            httpConnInfo.lp(xmlGetMetaConnInfo.e("errormsgxpath", 0));

            //Parse custom url params.
            iPT customParams = new iPT();

            if (LF.Sk(data)){
                //Add custom url params if present.
                if (!LF.Sk(xmlGetMetaConnInfo.U("customurlparams"))) {
                    customParams.bz(xmlGetMetaConnInfo.U("customurlparams"));
                }

                //Add param.
                if (xmlGetMetaConnInfo.Y("paramname") > 0 ) {
                    // The paramname and paramvalue counts must match, since pairs are joined by
                    // index: names a, b with values 1, 2 give a=1&b=2. Each value goes through
                    // LF.SS unless version is exactly "1.0", where LF.Se is used.
                    int numParams = xmlGetMetaConnInfo.Y("paramname");
                    int numVals = xmlGetMetaConnInfo.Y("paramvalue");

                    if (numParams != numVals) {
                        throw new OB("Mismatch between paramname and paramvalue parameters.");
                    }

                    for(int n = 0; n < numParams; ++n){
                        string param = xmlGetMetaConnInfo.e("paramname", n);
                        string value = xmlGetMetaConnInfo.e("paramvalue", n);

                        // The & separator is added once customParams.r() is positive, which also
                        // separates the first pair from any customurlparams text added above.
                        if (customParams.r() > 0) {
                            customParams.bz("&");
                        }

                        customParams.bz(param);
                        customParams.bz("=");
                        if (LF.Sk(version) || !version.Equals("1.0")) {
                            customParams.bz(LF.SS(value));
                        } else {
                            customParams.bz(LF.Se(value));
                        }
                    }
                }
            }

            //Determine if params should be added to body or URI and add.
            if (httpMethod.Equals("GET") || httpMethod.Equals("DELETE")){//Params must be in a uri params when GET or DELETE.
                if (customParams.r() > 0) {
                    if (url.IndexOf('?') > 0) {
                        url += "&" + customParams.ToString();
                    } else {
                        url += "?" + customParams.ToString();
                    }
                }

                // Set again because the parameters may have lengthened the URL given at the start.
                httpConnInfo.Av(url);
            } else if (httpMethod.Equals("POST") || httpMethod.Equals("PUT") || httpMethod.Equals("PATCH")) {//Params must be in the post body when POST.
                //Set the default content type for POST if not set.
                if (LF.Sk(contentType)) {
                    contentType = "application/x-www-form-urlencoded";
                }

                if (!LF.Sk(data)){
                    // Encoding applies only to form bodies when encodePostData is true; any other
                    // content type gets data unchanged.
                    if (encodePostData && contentType.Equals("application/x-www-form-urlencoded")) {
                        if (LF.Sk(version) || !version.Equals("1.0")) {
                            customParams.bz(LF.SS(data));
                        } else {
                            customParams.bz(LF.Se(data));
                        }
                    } else {//Probably a json or XML body.
                        customParams.bz(data);
                    }
                }

                // body is set only on this branch, so for GET and DELETE it stays null and no post
                // data reaches the connection.
                body = customParams.ToString();
            }

            httpConnInfo.ld(contentType);

            // Signing comes after the URL and body are final because both go to the signer; the
            // OAuth branch wins when a key pair is also configured.
            if (!LF.Sk(version) && (version.Equals("1.0") || version.Equals("2.0"))) {//OAuth signing.
                WLq requestInfo = WLq.AA(xmlGetMetaConnInfo.n());
                requestInfo.HY(contentType);
                requestInfo.m(LF.Cp(xmlGetMetaConnInfo.U("sign_method"), "HMAC-SHA1"));
                requestInfo.HY(contentType);
                if (customParams.r() > 0)
                    requestInfo.HA(body);

                httpConnInfo.k(WLj.c(requestInfo, httpMethod, url));
            } else if (!LF.Sk(xmlGetMetaConnInfo.U("AccessKey")) && !LF.Sk(xmlGetMetaConnInfo.U("SecretKey"))) {//Sigv4 signing
                // With no body, an empty string is signed in its place.
                if (body != null) {
                    Wqk.i(httpConnInfo, xmlGetMetaConnInfo.U("AccessKey"), xmlGetMetaConnInfo.U("SecretKey"), url, httpMethod, body);
                } else {
                    Wqk.i(httpConnInfo, xmlGetMetaConnInfo.U("AccessKey"), xmlGetMetaConnInfo.U("SecretKey"), url, httpMethod, "");
                }
            }

            //Create a connection to make the request.
            http = new iP(httpConnInfo);

            //Add connection listeners
            http.p(statusListener);

            //Add post data.
            if (body != null)
                http.t(body);

            //Add request method.
            http.s(httpMethod);
        }

        public WPB[] iq(WPB readTable) {
            //Wrap in array and return HTTP contents as single result table.
            WPB[] resultList = new WPB[] { new WPB(xmlGetMetaConnInfo.Y(), readTable.X(), "streamedtable", true) };
            return resultList;
        }

        /// <summary>
        /// The listener is told first, then the connection if iE created one.
        /// </summary>
        public void OO() {
            statusListener.F();

            if (http != null) {
                http.X();
            }
        }

        public void Ov() {
            statusListener.r();

            if (http != null) {
                http.g();
            }
        }

        /// <summary>
        /// A new array is built on every call, so a caller's changes don't carry over.
        /// </summary>
        public static int[] g() {
            int[] result = new int[] {11, 12};
            return result;
        }
    }
}
