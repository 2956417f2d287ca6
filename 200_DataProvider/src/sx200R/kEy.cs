/*
 * Builds storage-service endpoint URLs, computes request signatures and resolves a bucket's
 * region. Host names come from v and full object URLs from B with percent-encoded bucket and
 * object names. CreateSignature signs a GET through kdd.i and writes the signed URL into the
 * settings. Q wraps that signing step, and callers such as kdQ and B(evt, ...) read the url,
 * authtoken and Region values it leaves in the shared settings object.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Net.Sockets;
using System.Text;
namespace sx200R {
    internal  class kEy {
        /// <summary>
        /// Signs a GET for the bucket or object URL and, as a side effect, stores that URL in
        /// settings["url"].
        /// </summary>
        private static string CreateSignature(FTQ settings, string operation, pm date) {
            int serviceProvider = nS.KJ(settings.Ap("ServiceProvider"), 0);
            string region = settings.Ap("Region");
            // With no Region the region defaults to us-east-1; otherwise kdd.wu maps it when
            // kdd.wq returns empty.
            if(nS.Qh(settings.Ap("Region"))) {
                region = "us-east-1";
            }
            else if(nS.Qh(kdd.wq(region))) {
                region = kdd.wu(region);
            }
            string bucket = settings.Ap("bucket"),
                objectName = settings.Ap("object"),
                customUrl = settings.Ap("CustomURL"),
                accessKey = settings.Ap("AccessKey"),
                secretKey = settings.Ap("SecretKey"),
                payload = settings.Ap("Payload"),
                securityToken = settings.Ap("SecurityToken");
            if(nS.Qh(payload)) {
                payload = "";
            }
            string queryName;
            // A location query targets the bucket itself, so the object name is dropped and the
            // query is "location".
            if(nS.KR(operation, "bucketslocation")) {
                queryName = "location";
                objectName = null;
            }
            else {
                queryName = settings.Ap("apiTableName");
            }
            Fvu headers = new Fvu();
            headers.i("x-amz-date", date.lE(""));
            // The same headers must be sent with the request (kdF.yG), or the signature will not
            // match.
            headers.i("x-amz-content-sha256", kdd.ys(payload));
            if(!nS.Qh(securityToken)) {
                headers.i("x-amz-security-token", securityToken);
            }
            bool useVirtualHosting = nS.Kd(settings.Ap("usevirtualhosting"), true);
            string url = B(region, customUrl, useVirtualHosting, objectName, bucket, queryName, serviceProvider);
            settings.nd("url", url);
            string signature = kdd.i("s3", accessKey, secretKey, date, region, "get", url, payload, headers);
            return signature;
        }
        internal static string B(string region, string customUrl, bool useVirtualHosting, string objectName, string bucket, string queryName, int serviceProvider) {
            if(nS.Qh(objectName)) {
                objectName = "";
            }
            else {
                objectName = EncodeUriPart(objectName);
            }
            bucket = EncodeUriPart(bucket);
            if(nS.Qh(queryName)) {
                queryName = "";
            }
            string host = v(region, customUrl, serviceProvider), url;
            if(serviceProvider != 255) {
                if(useVirtualHosting) {
                    host = bucket + "." + host;
                }
                host = "https://" + host;
            }
            if(!useVirtualHosting) {
                url = host + bucket + "/" + objectName + "?" + queryName + "=";
            }
            else {
                url = host + objectName + "?" + queryName + "=";
            }
            return url;
        }
        /// <summary>
        /// Percent-encodes the UTF-8 bytes of a value, keeping letters, digits and !-_.*'/~ as they
        /// are, so "/" separators in object names stay intact.
        /// </summary>
        private static string EncodeUriPart(string value) {
            byte[] bytes = null;
            bytes = System.Text.Encoding.UTF8.GetBytes(value);
            Fvy encoded = new Fvy();
            if(bytes != null) {
                foreach(byte _byte in bytes) {
                    char character = (char)_byte;
                    if("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!-_.*'/~".IndexOf(character) >= 0) {
                        encoded.Co(character);
                    }
                    else {
                        // Other bytes are written as "%" plus uppercase hex, e.g. a space becomes
                        // "%20" and "é" becomes "%C3%A9".
                        encoded.Co("%" + System.Convert.ToString(_byte > 0 ? _byte : _byte + 256, 16).ToUpper());
                    }
                }
            }
            return encoded.ToString();
        }
        /// <summary>
        /// Returns the host with a trailing "/": provider 0 uses "s3." plus kdd.wR(region),
        /// provider 3 uses "s3." plus the region and that provider's domain, any other provider
        /// gets just "s3.", and 255 returns customUrl.
        /// </summary>
        public static string v(string region, string customUrl, int serviceProvider) {
            Fvy host = new Fvy("s3.");
            string url;
            if(serviceProvider == 255) {
                url = customUrl;
                return url;
            }
            if(serviceProvider == 0) {
                host.Co(kdd.wR(region)).Co("/");
            }
            else if(serviceProvider == 3) {
                host.Co(region).Co(".wasabisys.com/");
            }
            url = host.ToString();
            return url;
        }
        /// <summary>
        /// Any failure while signing becomes a 500 error with a fixed message.
        /// </summary>
        internal static string Q(FTQ settings, string operation, pm date) {
            string s3Sign = null;
            try {
                s3Sign = CreateSignature(settings, operation, date);
            }
            catch(Exception) {
                throw kEw.h("500", "Unable to generate signature for authentication.");
            }
            return s3Sign;
        }
        public static string a(FJw evt, FTQ settings) {
            return B(evt, settings, true);
        }
        public static string B(FJw evt, FTQ settings, bool lookupRegion) {
            pm date = pm.g();
            TQ connection = (TQ)evt.Ab("connection");
            string configuredRegion = connection.oT("Region");
            string awsRegion = connection.oT("AWSRegion");
            // The connection's Region and AWSRegion are passed to nS.Kx, and the result is
            // normalized by kdd.wu.
            string region = kdd.wu(nS.Kx(configuredRegion, awsRegion));
            // A live lookup runs only when no explicit Region is set, AWSRegion is
            // NORTHERNVIRGINIA and lookupRegion is true.
            if(nS.Qh(configuredRegion) && nS.KR(awsRegion, "NORTHERNVIRGINIA") && lookupRegion) {
                settings.nd("requesttype", "get");
                settings.nd("repeatelementxpath", "/LocationConstraint");
                string locationSignature = Q(settings, "bucketslocation", date);
                settings.nd("authtoken", locationSignature);
                // Q has just stored the location URL, which is read here for the request.
                string url = settings.Ap("url");
                settings.nd("x-amz-date", date.lE(""));
                settings.nd("url", url);
                FTQ[] results = evt.fz(new kdF(), settings);
                // The region is the "_" value of the first result; no results or an empty value
                // fall back to us-east-1.
                region = results.Length > 0 ? results[0].Ap("_") : "us-east-1";
                if(nS.Qh(region)) {
                    region = "us-east-1";
                }
            }
            if(nS.Qh(kdd.wq(region))) {
                region = kdd.wu(region);
            }
            settings.nd("Region", region);
            // A fresh signature is made with the resolved region and stored as authtoken.
            string signature = Q(settings, "bucketslocation", date);
            settings.nd("authtoken", signature);
            return region;
        }
        public static void P(TQ connection, FTQ settings, string operation) {
            pm date = pm.g();
            string customUrl = settings.Ap("CustomURL");
            int serviceProvider = nS.KJ(settings.Ap("ServiceProvider"), 0);
            bool useVirtualHosting = nS.Kd(settings.Ap("usevirtualhosting"), true);
            string objectName = settings.Ap("object");
            string bucket = settings.Ap("bucket");
            string apiTableName = settings.Ap("apitablename");
            // With a session token, and unless kEO.e(connection) is true, the URL is built
            // directly and no signature is made; otherwise Q signs and stores the URL.
            if(!nS.Qh(settings.Ap("SecurityToken")) && !kEO.e(connection)) {
                settings.nd("x-amz-security-token", settings.Ap("SecurityToken"));
                string region = settings.Ap("Region");
                if(nS.Qh(kdd.wq(region))) {
                    region = kdd.wu(region);
                }
                settings.nd("Region", region);
                settings.nd("url", B(region, customUrl, useVirtualHosting, objectName, bucket, apiTableName, serviceProvider));
            }
            else {
                string signature = Q(settings, operation, date);
                settings.nd("authtoken", signature);
            }
            // x-amz-date is set in both branches and uses the same date that was signed.
            settings.nd("x-amz-date", date.lE(""));
        }
    }
}
