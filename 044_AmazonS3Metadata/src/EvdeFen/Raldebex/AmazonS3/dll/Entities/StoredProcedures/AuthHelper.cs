/*
 * Builds AWS Signature Version 4 authorization values and request URLs for S3-style endpoints,
 * passing results back through a shared Config that callers read afterwards. GenerateFullURLObject
 * works out the region from the connection, asking the bucket for its location with a nested
 * GetLocationBucketDoc request when needed, and writes it to the config. It then calls
 * GenerateAuthTokenObject, which wraps GenerateSignature. GenerateSignature reads keys, bucket,
 * object and payload from the config, builds the URL through GenUrl and BucketRegion, stores it as
 * "url", and signs a GET request. UpdateSecurityToken either reuses a session token with a rebuilt
 * URL or signs again, and always stamps "x-amz-date".
 */
using System;
using System.Text;

namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    internal class AuthHelper
    {
        /// <summary>
        /// Provider codes are compared against the ServiceProvider config value. Any code other
        /// than these three makes BucketRegion return just "s3.".
        /// </summary>
        internal const int AmazonS3Provider = 0;
        internal const int WasabiProvider = 3;
        internal const int CustomEndpointProvider = 255;

        #region "V4 Authentication"

        /// <summary>
        /// Signs the request described by the config and returns the Authorization value. As a side
        /// effect it overwrites the config's "url" with the URL that was signed, and callers rely
        /// on that.
        /// </summary>
        private static string GenerateSignature(Config config, string url, DateValue now)
        {
            var serviceProvider = Util.ObjectToInt(config.GetValue("ServiceProvider"), 0);
            var region = config.GetValue("Region");
            // An empty Region falls back to us-east-1. A region that LookupRegion does not
            // recognise is kept unchanged.
            if (string.IsNullOrEmpty(config.GetValue("Region")))
                region = "us-east-1";
            else
                if (!string.IsNullOrEmpty(Utilities.LookupRegion(region)))
                region = Utilities.RestApiRegion(region);

            var bucket = config.GetValue("bucket");
            var obj = config.GetValue("object");
            var customURL = config.GetValue("CustomURL");
            var accessKey = config.GetValue("AccessKey");
            var secretKey = config.GetValue("SecretKey");
            var payload = config.GetValue("Payload");
            var securityToken = config.GetValue("SecurityToken");
            if (string.IsNullOrEmpty(payload))
                payload = string.Empty;

            string apiservicename;
            // "bucketslocation" selects the location subresource and drops the object, so the
            // signed URL addresses the bucket itself.
            if (Util.EqualsIgnoreCase(url, "bucketslocation"))
            {
                apiservicename = "location";
                obj = null;
            }
            else
            {
                apiservicename = config.GetValue("apiTableName");
            }

            var headers = new HttpHeaders();
            headers.Add("x-amz-date", now.Format("yyyyMMdd'T'HHmmss'Z'"));
            // An empty payload is hashed as the empty string. GetLocationBucketDoc sends the same
            // hash, and the two must match for the signature to verify.
            headers.Add("x-amz-content-sha256", Utilities.HexEncodedSha256(payload));
            if (!string.IsNullOrEmpty(securityToken))
                headers.Add("x-amz-security-token", securityToken);
            var useVirtualHosting = Util.ObjectToBool(config.GetValue("usevirtualhosting"), true);

            // The same URL is stored and signed. A different URL sent later would fail
            // verification.
            var fullurl = GenUrl(region, customURL, useVirtualHosting, obj, bucket, apiservicename, serviceProvider);

            config.SetValue("url", fullurl);
            // The request is always signed as a GET for the "s3" service, whatever the caller's
            // request type is.
            var authHeader = Utilities.Signature("s3", accessKey, secretKey, now, region, "get", fullurl, payload, headers);

            return authHeader;
        }

        internal static string GenUrl(string region, string customURL, bool useVirtualHosting, string obj, string bucket, string apiservicename, int serviceProvider)
        {
            string url;
            if (string.IsNullOrEmpty(obj))
                obj = "";
            else
                obj = UrlEncode(obj);
            // Unlike the object, the bucket is not checked for null, and Encoding.UTF8.GetBytes
            // throws on a null string.
            bucket = UrlEncode(bucket);
            if (string.IsNullOrEmpty(apiservicename))
                apiservicename = "";
            var bucketRegion = BucketRegion(region, customURL, serviceProvider);
            if (serviceProvider != CustomEndpointProvider)
            {
                if (useVirtualHosting)
                    bucketRegion = bucket + "." + bucketRegion;

                bucketRegion = string.Format("https://{0}", bucketRegion);
            }

            if (useVirtualHosting)
            {
                // An empty service name still produces a trailing "?=".
                url = string.Format("{0}{1}?{2}=", bucketRegion, obj, apiservicename);
            }
            else
            {
                url = string.Format("{0}{1}/{2}?{3}=", bucketRegion, bucket, obj, apiservicename);
            }

            return url;
        }

        /// <summary>
        /// Percent-encodes the UTF-8 bytes of s, keeping letters, digits and "!-_.*'/~" literal.
        /// "/" stays as is, so key path separators survive. Example: "a b" becomes "a%20b".
        /// </summary>
        private static string UrlEncode(string s)
        {
            byte[] bytes = null;
            bytes = Encoding.UTF8.GetBytes(s);
            var sb = new StringBuilder();
            if (bytes != null)
            {
                foreach (var b in bytes)
                {
                    var c = (char) b;
                    if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!-_.*'/~".IndexOf(c) >= 0)
                    {
                        sb.Append(c);
                    }
                    else
                    {
                        sb.Append("%" + Convert.ToString(b > 0 ? b : b + 256, 16).ToUpper());
                    }
                }
            }

            var st = sb.ToString();
            return st;
        }

        public static string BucketRegion(string region, string customURL, int serviceProvider)
        {
            var bucketRegion = new StringBuilder("s3.");
            if (serviceProvider == CustomEndpointProvider)
            {
                return customURL;
            }

            if (serviceProvider == AmazonS3Provider)
            {
                bucketRegion.Append(Utilities.RegionHost(region)).Append("/");
            }
            else if (serviceProvider == WasabiProvider)
            {
                bucketRegion.Append(region).Append(".wasabisys.com/");
            }

            return bucketRegion.ToString();
        }

        /// <summary>
        /// Any failure while signing becomes a generic 500 error, and the original exception is
        /// discarded.
        /// </summary>
        internal static string GenerateAuthTokenObject(Config config, string url, DateValue now)
        {
            string sigAuth;
            try
            {
                sigAuth = GenerateSignature(config, url, now);
            }
            catch (Exception)
            {
                throw ErrorFactory.Create("500", "Unable to generate signature for authentication.");
            }

            return sigAuth;
        }

        /// <summary>
        /// Defaults throwit to true, which allows the bucket-location lookup.
        /// </summary>
        public static string GenerateFullURLObject(ProcedureParameters args, Config config)
        {
            var fullurl = GenerateFullURLObject(args, config, true);
            return fullurl;
        }

        /// <summary>
        /// Returns the resolved region and leaves "Region", "authtoken" and the bucket-location
        /// "url" in the config. The region is taken from the connection's Region, or else
        /// AWSRegion. Only when Region is empty and AWSRegion is NORTHERNVIRGINIA
        /// (case-insensitive) does it ask the bucket for its location.
        /// </summary>
        public static string GenerateFullURLObject(ProcedureParameters args, Config config, bool throwit)
        {
            var GMTnow = DateValue.Now();
            var tmpconn = (Connection) args.GetProperty("connection");
            var coreregion = tmpconn.GetValue("Region");
            var awsregion = tmpconn.GetValue("AWSRegion");
            var region = Utilities.RestApiRegion(Util.GetFirst(coreregion, awsregion));
            var lookupRegion = string.IsNullOrEmpty(coreregion) && Util.EqualsIgnoreCase(awsregion, "NORTHERNVIRGINIA");

            if (throwit && lookupRegion)
            {
                config.SetValue("requesttype", "get");
                config.SetValue("repeatelementxpath", "/LocationConstraint");
                // The lookup request is signed first. Signing writes the location URL into "url",
                // which is read back here together with the same timestamp used for the signature.
                var auth = GenerateAuthTokenObject(config, "bucketslocation", GMTnow);
                config.SetValue("authtoken", auth);
                var fullurl = config.GetValue("url");
                config.SetValue("x-amz-date", GMTnow.Format("yyyyMMdd'T'HHmmss'Z'"));
                config.SetValue("url", fullurl);
                var xmlresponse = args.ExecNested(new GetLocationBucketDoc(), config);
                // The first row's "_" value holds the LocationConstraint text. No rows, or an
                // empty value, both mean us-east-1.
                region = xmlresponse.Length > 0 ? xmlresponse[0].GetValue("_") : "us-east-1";
                if (string.IsNullOrEmpty(region))
                {
                    region = "us-east-1";
                }
            }

            if (!string.IsNullOrEmpty(Utilities.LookupRegion(region)))
                region = Utilities.RestApiRegion(region);

            config.SetValue("Region", region);
            // Signing again with the final region keeps "authtoken" and "url" consistent with the
            // region returned to the caller.
            var authHeader = GenerateAuthTokenObject(config, "bucketslocation", GMTnow);
            config.SetValue("authtoken", authHeader);
            return region;
        }

        /// <summary>
        /// With a SecurityToken set and the connection not in live mode, the token is passed as a
        /// header and only the URL is rebuilt, with no new signature. Otherwise a fresh signature
        /// replaces "authtoken". In both cases "x-amz-date" is set to the current time.
        /// </summary>
        public static void UpdateSecurityToken(Connection connection, Config config, string url)
        {
            var now = DateValue.Now();
            var customURL = config.GetValue("CustomURL");
            var serviceProvider = Util.ObjectToInt(config.GetValue("ServiceProvider"), 0);
            var useVirtualHosting = Util.ObjectToBool(config.GetValue("usevirtualhosting"), true);
            var obj = config.GetValue("object");
            var bucket = config.GetValue("bucket");
            var apitableName = config.GetValue("apitablename");
            var region = config.GetValue("Region");
            if (!string.IsNullOrEmpty(Utilities.LookupRegion(region)))
                region = Utilities.RestApiRegion(region);

            config.SetValue("Region", region);
            if (!string.IsNullOrEmpty(config.GetValue("SecurityToken")) && !AuthUtilities.IsLiveMode(connection))
            {
                config.SetValue("x-amz-security-token", config.GetValue("SecurityToken"));
                config.SetValue("url", GenUrl(region, customURL, useVirtualHosting, obj, bucket, apitableName, serviceProvider));
            }
            else
            {
                var auth = GenerateAuthTokenObject(config, url, now);
                config.SetValue("authtoken", auth);
            }

            config.SetValue("x-amz-date", now.Format("yyyyMMdd'T'HHmmss'Z'"));
        }

        #endregion
    }

}
