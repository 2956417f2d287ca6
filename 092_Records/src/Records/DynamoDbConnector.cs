/*
 * Prepares and signs JSON requests for the DynamoDB HTTP API. Configure reads the credential,
 * region, domain, url, logfile and verbosity values from the execution context into fields and
 * creates Client; SendRequest later relies on Url, Region and the stored keys. SendRequest passes
 * the UTF-8 body bytes to Client and builds a header set. It fills the date and payload-hash
 * headers, then computes an AWS Signature Version 4 authorization string with ComputeSignature
 * before handing the header pairs to Client. ExtractErrorMessage, Unquote and LogMessage are small
 * helpers for response text and logging.
 */
using System;

namespace Records
{
    class DynamoDbConnector
    {
        /// <summary>
        /// Region starts as us-east-1 and keeps its current value when the configured region name
        /// matches none of the names Configure checks.
        /// </summary>
        protected internal string Region = "us-east-1";
        protected internal string Domain = "";
        protected internal string Url = "";
        protected internal string LogFile = "";
        protected internal string AccessKey = "";
        protected internal string SecretKey = "";
        protected internal int Verbosity = 0;
        internal ConnectionManager Client = null;

		public static string NamespaceXml = "<ns prefix='amz' name='http://www.melmetro.com/ns?DynamoDBOps/v1/'/>";
		/// <summary>
		/// Declares the region input with the ten names Configure maps to region codes; the default
		/// NORTHERNVIRGINIA maps to us-east-1.
		/// </summary>
		public static string RegionInputXml = "<input name=region desc='The region setting of Amazon DynamoDb.' source=dynamodb_region values='NORTHERNVIRGINIA,OREGON,NORTHERNCALIFORNIA,FRANKFURT,IRELAND,SINGAPORE,SYDNEY,TOKYO,SAOPAULO,BEIJING' default='NORTHERNVIRGINIA'/>";
		public static string UrlInputXml = "<input name=url desc='The url to submit requests to. If not set, the value will be calculated based on the domain and region.'/>";

		/// <summary>
		/// Must run before SendRequest, since it creates Client and sets the Url, Region and keys
		/// that signing uses.
		/// </summary>
		protected internal void Configure(ExecutionContext connection)
        {
			Client = new ConnectionManager(connection.RZ());
			Client.l("MaxTransferredData=0");
            AccessKey = connection.ST("accesskey");
            SecretKey = connection.ST("secretkey");
			Domain = EncodingHelper.eZ(connection.ST("domain"));
			string region = connection.ST("region");
			// Each region name maps to one region code. An unrecognised name leaves Region as it
			// was. The BEIJING case also changes Domain to amazonaws.com.cn, but only when Domain
			// is exactly amazonaws.com.
			if (!EncodingHelper.eV(region))
			{
				if (TextUtil.n(region, "NORTHERNVIRGINIA"))
				{
					Region = "us-east-1";
				}
				else if (TextUtil.n(region, "OREGON"))
				{
					Region = "us-west-2";
				}
				else if (TextUtil.n(region, "NORTHERNCALIFORNIA"))
				{
					Region = "us-west-1";
				}
				else if (TextUtil.n(region, "IRELAND"))
				{
					Region = "eu-west-1";
				}
				else if (TextUtil.n(region, "FRANKFURT"))
				{
					Region = "eu-central-1";
				}
				else if (TextUtil.n(region, "SINGAPORE"))
				{
					Region = "ap-southeast-1";
				}
				else if (TextUtil.n(region, "SYDNEY"))
				{
					Region = "ap-southeast-2";
				}
				else if (TextUtil.n(region, "TOKYO"))
				{
					Region = "ap-northeast-1";
				}
				else if (TextUtil.n(region, "SAOPAULO"))
				{
					Region = "sa-east-1";
				}
				else if (TextUtil.n(region, "BEIJING"))
				{
					Region = "cn-north-1";
					if (Domain.Equals("amazonaws.com")) { Domain = "amazonaws.com.cn"; }
				}
			}
			
			if (!EncodingHelper.eV(connection.ST("url")))
			{							  
				Url = connection.ST("url");
				if (Url.IndexOf("http://") == -1 && Url.IndexOf("https://") == -1)
				{
					Url = "https://" + Url;
				}
			}
			else
			{
				Url = "https://dynamodb." + Region + "." + Domain;
			}			

			Client.O("application/x-amz-json-1.0");
			LogFile = connection.ST("logfile");
			if (!EncodingHelper.eV(connection.ST("verbosity")))
			{
				Verbosity = EncodingHelper.eY(connection.ST("verbosity"));
			}
			// The RecordToFile option is set only at Verbosity 4 or above, and the LogFile path is
			// wrapped in double quotes inside the option string.
			if (Verbosity > 3 && !EncodingHelper.eV(LogFile))
			{
				Client.l("RecordToFile=\"" + LogFile + "\"");
			}
            Client.l("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");

			if (EncodingHelper.E())
			{
				EncodingHelper.AE(connection, null);
				Client.l("UsePlatformHTTPClient=true");
			}
        }

        /// <summary>
        /// Builds the message from the __type and message members of a JSON error body, e.g. __type
        /// "T" and message "M" give "T M". A missing member adds nothing. Parse failures are
        /// swallowed, so whatever text was gathered before the failure, possibly empty, is
        /// returned.
        /// </summary>
        public string ExtractErrorMessage(string str)
        {
            string msg = "";
            try
            {
                JsonParser jsonerror = new JsonParser();
                jsonerror.O(str);
                if (jsonerror.t("/json/__type"))
                {
                    jsonerror.w("/json/__type");
                    msg += jsonerror.h() + " ";
                }
                if (jsonerror.t("/json/message"))
                {
                    jsonerror.w("/json/message");
                    msg += jsonerror.h();
                }
            }
            catch (Exception)
            {
            }
            return msg;
        }

        /// <summary>
        /// Strips one pair of surrounding double quotes, e.g. "\"abc\"" gives abc. A lone quote
        /// character, or a string that does not both start and end with a quote, is returned as is.
        /// ret must not be null, since StartsWith is called on it.
        /// </summary>
        public string Unquote(string ret)
        {
            string str = null; ;
            if (!ret.StartsWith("\"") || !ret.EndsWith("\"") || ret.Length <= 1)
            {
                str = ret;
            }
            else
            {
                str = TextUtil.A(ret, 1, ret.Length - 1);
            }

            return str;
        }

        /// <summary>
        /// Nothing is written when storage fails the eV check; otherwise the text is the function
        /// name in brackets followed directly by msg, e.g. "[Put]failed".
        /// </summary>
        public void LogMessage(ExecutionContext connection, string function, string msg, string storage)
        {
			if (!EncodingHelper.eV(storage))
			{
				LogManager li = LogManager.r(storage);
				li.q(2, "["+ function + "]" + msg);
			}
        }


        /// <summary>
        /// The same UTF-8 bytes are passed to Client and hashed for signing, so the body sent and
        /// the signed payload hash agree.
        /// </summary>
        protected internal void SendRequest(SqlTextBuilder json, string operation)
        {
            byte[] buf = EncodingHelper.AK(json.ToString(), "utf-8");
            Client.J(buf);

            // Sign Request
            ColumnMap headers = new ColumnMap();
            headers.O("content-type", "application/x-amz-json-1.0");
            // The target names the API version and the operation, e.g. DynamoDB_20120810.GetItem
            // for operation GetItem.
            headers.O("x-amz-target", "DynamoDB_20120810." + operation);
            SetVersionHeader("dynamodb", "2012-08-10", headers);
            SetHostHeader(Url, headers);
            // SetDateHeaders must run before ComputeSignature, which reads x-amz-date and
            // x-amz-content-sha256 from headers. The host entry set just above is also part of the
            // signed set.
            SetDateHeaders("dynamodb", buf, headers);
            string signature = "";

            try
            {
                signature = ComputeSignature(SecretKey, AccessKey, "POST", Url, "dynamodb", Region, buf, headers);
            }
            catch (Exception e)
            {
                // Any signing failure is rethrown as a CryptoException tagged SignError.
                throw new CryptoException("SignError", EncodingHelper.jd(e));
            }

            Client.P(signature);
            headers.w("content-type");
            headers.w("host");

            // The remaining header pairs are passed to Client one at a time.
            KeyEnumerator keys = headers.l();
            while (keys.Sa())
            {
                string key = (string)keys.So();

                Client.r(key, (string)headers.M(key));
            }
        }

        public static void SetVersionHeader(string product, string version, ColumnMap headers)
        {
            headers.O("x-amz-" + product + "-version", version);
        }

        public static void SetHostHeader(string endpoint, ColumnMap headers)
        {
            UriBuilder endpointURL = new UriBuilder();
            endpointURL.J(endpoint);
            string hostName = endpointURL.q();
            headers.O("host", hostName);
        }

        /// <summary>
        /// Keeps any Date or x-amz-date value already present in headers, so a caller can fix the
        /// timestamps. With a null buf no payload hash is added.
        /// </summary>
        public static void SetDateHeaders(string product, byte[] buf, ColumnMap headers)
        {
			try
			{
				Clock gc = Clock.A();

				string date = "";
				string amzDate = "";
				if (!headers.ContainsKey("Date"))
				{
					date = gc.X("r", true, System.Globalization.CultureInfo.InvariantCulture);
					headers.O("Date", date);
				}

				if (!headers.ContainsKey("x-amz-date"))
				{
					amzDate = gc.X("yyyyMMddTHHmmssZ", true, System.Globalization.CultureInfo.InvariantCulture);
					headers.O("x-amz-date", amzDate);
				}

				if (buf != null)
				{
					headers.O("x-amz-content-sha256", EncodingHelper.fm(ByteEncoder.r(CryptoHelper.ComputeSha256(buf), 8)));
				}
			}
			catch (Exception ex)
			{
				throw new CryptoException("SigningError", EncodingHelper.jd(ex));
			}
        }

        /// <summary>
        /// Builds the Signature Version 4 Authorization value. The canonical request is made of the
        /// method, path, query, sorted lowercase headers, signed header list and payload hash. Its
        /// SHA-256 is then signed with a key derived from the secret key, date, region and service.
        /// </summary>
        public static string ComputeSignature(string secretKey, string accessID, string method, string endpoint, string service, string region, byte[] buf, ColumnMap headers)
        {
            string authorization = "";
            ItemList<HeaderEntry> headerValuesArray = new ItemList<HeaderEntry>();
            string strSignedHeaders = "";

            UriBuilder endpointURL = new UriBuilder();
            endpointURL.J(endpoint);
            string hostName = endpointURL.q();
            string canonicalizedResource = endpointURL.r();
            string queryString = "";

            int queryStringIdx = canonicalizedResource.IndexOf('?');
            // A query string is split off only when at least one character follows the '?'; for
            // "/a?x=1" the query is x=1 and the path is /a.
            if (queryStringIdx != -1 && queryStringIdx + 1 < canonicalizedResource.Length)
            {
                queryString = TextUtil.U(canonicalizedResource, queryStringIdx + 1);
                canonicalizedResource = TextUtil.A(canonicalizedResource, 0, queryStringIdx);
            }
            // One leading slash is dropped because "\n/" is written before the path, so /a is
            // emitted once as /a.
            if (canonicalizedResource.IndexOf('/') == 0)
            {
                canonicalizedResource = TextUtil.U(canonicalizedResource, 1);
            }

            SqlTextBuilder req = new SqlTextBuilder();
            req.NQ(method);
            req.NQ("\n/");
            req.NQ(canonicalizedResource);
            req.NQ("\n");
            req.NQ(queryString);
            req.NQ("\n");

            KeyEnumerator headerNames = headers.l();
            while (headerNames.Sa())
            {
                string key = (string)headerNames.So();

                int j = 0;
                HeaderEntry header = new HeaderEntry(key.ToLower(), (string)headers.M(key));
                // Insertion sort: each header goes before the first entry that compares equal or
                // greater, ignoring case, so the list ends up in name order. For the header set
                // SendRequest builds, the order is content-type, date, host, x-amz-content-sha256,
                // x-amz-date, x-amz-dynamodb-version, x-amz-target.
                for (; j < headerValuesArray.r(); j++)
                    if (string.Compare(key, headerValuesArray.Nx(j).V, true) <= 0)
                    {
                        headerValuesArray.I(j, header);
                        break;
                    }
                if (j == headerValuesArray.r()) headerValuesArray.Add(header);
            }

            SqlTextBuilder signedHeaders = new SqlTextBuilder();

            for (int i = 0; i < headerValuesArray.r(); i++)
            {
                HeaderEntry header = (HeaderEntry)headerValuesArray.NY(i);

                req.NQ(header.V);
                req.NQ(":");
                req.NQ(header.b);
                req.NQ("\n");

                // Names are joined with ';' and no leading separator, e.g. content-type;date;host.
                if (signedHeaders.b() > 0) signedHeaders.NQ(";");
                signedHeaders.NQ(header.V);
            }

            // The blank line after the last header line is part of the canonical request format.
            req.NQ("\n");
            req.NQ(signedHeaders.ToString());
            req.NQ("\n");
            req.NQ((string)headers.M("x-amz-content-sha256"));

            string amzDate = (string)headers.M("x-amz-date");
            // The first eight characters of x-amz-date are its yyyyMMdd part, which starts the
            // credential scope, e.g. yyyyMMdd/us-east-1/dynamodb/aws4_request.
            string datestamp = TextUtil.A(amzDate, 0, 8);
            string credentialScope = datestamp + "/" + region + "/" + service + "/" + "aws4_request";

            string stringToSign = "AWS4-HMAC-SHA256" + "\n" +
                             amzDate + "\n" +
                             credentialScope + "\n" +
                             EncodingHelper.fZ(ByteEncoder.r(CryptoHelper.ComputeSha256(EncodingHelper.fB(req.ToString())), 8));


            // The signing key is an HMAC-SHA256 chain. It starts from "AWS4" plus the secret key
            // and folds in the date, region, service and aws4_request in that order; the last step
            // signs stringToSign.
            string signatureInput = "AWS4" + secretKey;

            signatureInput = CryptoHelper.ComputeHmac(signatureInput, datestamp, "SHA-256");
            signatureInput = CryptoHelper.ComputeHmac(signatureInput, region, "SHA-256");
            signatureInput = CryptoHelper.ComputeHmac(signatureInput, service, "SHA-256");
            signatureInput = CryptoHelper.ComputeHmac(signatureInput, "aws4_request", "SHA-256");
            signatureInput = CryptoHelper.ComputeHmac(signatureInput, stringToSign.ToString(), "SHA-256");

            string signature = EncodingHelper.fZ(ByteEncoder.r(EncodingHelper.fV(signatureInput), 8));

            // Result shape: AWS4-HMAC-SHA256 Credential=<access
            // id>/<scope>,SignedHeaders=<list>,Signature=<signature>.
            authorization = "AWS4-HMAC-SHA256 " +
                            "Credential=" + accessID + "/" + credentialScope + "," +
                            "SignedHeaders=" + signedHeaders.ToString() + "," +
                            "Signature=" + signature;

            return authorization;
        }
    } // class DynamoDbConnector
}
