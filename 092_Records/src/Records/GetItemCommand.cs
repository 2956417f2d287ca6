/*
 * Builds a DynamoDB GetItem request from the ExecutionContext inputs, sends it, and turns the JSON
 * reply into output values on the same context. Run writes the JSON body by hand and checks that
 * key names, values and types line up. It then hands the response to a JsonParser with this object
 * as handler. OnObjectStart and OnObjectEnd keep path as the chain of open object names, and
 * OnData stores each value below /json under a name flattened from that path. Callback errors wait
 * in PendingException until Run rethrows them.
 */
using System;
using System.Xml.XPath;

namespace Records {
  internal class GetItemCommand : DynamoDbConnector, IQueryHandler, IResponseHandler {
    /// <summary>
    /// Holds the open object names as /a/b; a named OnObjectStart adds a segment and the matching
    /// OnObjectEnd removes it again.
    /// </summary>
    private SqlTextBuilder path = new SqlTextBuilder();
    private String rootPath = "/json";
    private String rootName = "json";
    /// <summary>
    /// True once a value has been stored since the last context.Si() call; OnObjectStart and the
    /// end of Run use it to decide whether that call is still owed.
    /// </summary>
    private bool hasRow = false;
    /// <summary>
    /// The first error raised in a callback; once set, OnData stops storing values, and Run wraps
    /// it in a ConfigurationException after parsing.
    /// </summary>
    internal System.Exception PendingException = null;

		private ExecutionContext context;

    public String GetDescription() {
      return "<rsb:info desc='Gets an item into a table.'>" + 
        DynamoDbConnector.NamespaceXml + 
				"<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' />" + 
        "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" + 
        "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
        DynamoDbConnector.RegionInputXml + 
        DynamoDbConnector.UrlInputXml + 
        "<input name=tablename           desc='The name of the table to get items from. A minimum of 3 characters and maximum of 255 characters are allowed.' required='true' />" +
        "<input name=attributestoget#    desc='The attributes to return.' />" +
        "<input name=consistentread      desc='If set to true, then the operation uses strongly consistent reads; otherwise, eventually consistent reads are used. False by default.' />" +
        "<input name=key_name#           desc='The name of the primary key or keys to match against when retrieving the item.' />" +
        "<input name=key_value#          desc='The value of the primary key.' />" + 
        "<input name=key_valuetype#      desc='The type of the primary key. Required if expected_value is specified. Available values are: B, BS, N, NS, S, SS.' />" +
        "<input name=returnconsumedcapacity          desc='If set to TOTAL, the response includes ConsumedCapacity data for tables and indexes. If set to INDEXES, the response includes ConsumedCapacity for indexes. If set to NONE (the default), ConsumedCapacity is not included in the response.' values='INDEXES,TOTAL,NONE' />" +
        "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
        "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + 
        "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + 
        "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + 
        "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + 
        "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + 
        "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + 
        "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + 
        "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + 
        "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
        "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
        "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + 
        "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + 
        "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + 
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<output name=meta:itemname      desc='The name of the item.' />" +
        "<output name=meta:nexttoken     desc='The next token for the query.  Returned only in the last item if the query results exceed the limits imposed by Amazon.' />" +
        "<output name=*                  desc='Output varies depending on the &apos;query&apos; and the atttributes in the items retrieved.' />" +
        "</rsb:info>"; }

    public void Run(ExecutionContext melmetroObject) {
      // Must be assigned before parsing starts, because OnObjectStart and OnData write through
      // context.
      context = melmetroObject;
			Configure(melmetroObject);
			SqlTextBuilder body = new SqlTextBuilder();
			// Each optional member below ends with a comma and TableName is written last without
			// one, so the object is well formed whatever subset of inputs is present.
			body.NQ("{\r\n");

			int index = 0;
			// The first attributestoget entry opens the AttributesToGet array and each later entry
			// is preceded by a comma, one entry per line.
			while (index < melmetroObject.Su("attributestoget")) {
			  if (index == 0)
			    body.NQ("  \"AttributesToGet\": [\r\n");
        else
          body.NQ(",\r\n");
          
				body.NQ("    " + EncodingHelper.fS(melmetroObject.ie("attributestoget", index)));
				++index;
			}

			if (melmetroObject.Su("attributestoget") > 0)
				body.NQ("\r\n  ],\r\n");

			if (!EncodingHelper.eV(melmetroObject.ST("consistentread")))
        body.NQ("  \"ConsistentRead\": " + EncodingHelper.fS(melmetroObject.ST("consistentread")) + ",\r\n");

      // Checked before any request: key_name must give a nonzero Su result, and key_value and
      // key_valuetype must give the same one, so two names, two values and one type throw.
      if (melmetroObject.Su("key_name") == 0 
			 || melmetroObject.Su("key_name") != melmetroObject.Su("key_value") 
			 || melmetroObject.Su("key_name") != melmetroObject.Su("key_valuetype"))
				throw SqlExceptionFactory.M("GetItemException", "At least one attribute must be specified. A value and value type must be specified for each input attribute.");
			
			index = 0;
			while (index < melmetroObject.Su("key_name")) {
			  if (index == 0)
			    body.NQ("  \"Key\": {\r\n");
			  else
			    body.NQ(",\r\n");
				body.NQ("    " + EncodingHelper.fS(melmetroObject.ie("key_name", index)) + ": {\r\n");

				// Upper-casing makes the type letters case-insensitive, so s and S both take the
				// string branch.
				String valuetype = melmetroObject.ie("key_valuetype", index).ToUpper();
				// Set types put key_value between brackets as given, without fS, so the caller's
				// text must already be the list contents.
				if (valuetype.Equals("BS") || valuetype.Equals("NS") || valuetype.Equals("SS")) {
					body.NQ("      " + EncodingHelper.fS(valuetype) + ": [\r\n");
					body.NQ("        " + melmetroObject.ie("key_value", index) + "\r\n");
					body.NQ("      ]\r\n");
				} else if (valuetype.Equals("B") || valuetype.Equals("S")) {
					body.NQ("      " + EncodingHelper.fS(valuetype) + ": " + EncodingHelper.fS(melmetroObject.ie("key_value", index)) + "\r\n");
				} else if (valuetype.Equals("N")) {
					body.NQ("      " + EncodingHelper.fS(valuetype) + ": " + melmetroObject.ie("key_value", index) + "\r\n");
				} else {
					// Any other type, an empty one included, stops the run with the offending type
					// in the message.
					throw SqlExceptionFactory.M("GetItemException", "The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", melmetroObject.ie("key_valuetype", index));
				}

				body.NQ("    }");
				++index;
			}
			if (melmetroObject.Su("key_name") > 0)
				body.NQ("\r\n  },\r\n");

      if (!EncodingHelper.eV(melmetroObject.ST("ReturnConsumedCapacity")))
        body.NQ("  \"ReturnConsumedCapacity\": " + EncodingHelper.fS(melmetroObject.ST("ReturnConsumedCapacity")) + ",\r\n");
				
      body.NQ("  \"TableName\": " + EncodingHelper.fS(melmetroObject.ST("tablename")) + "\r\n");
			body.NQ("}");

			// The operation name GetItem goes to SendRequest with the body, and the same text,
			// encoded as utf-8, goes to Client before the call to Url.
			SendRequest(body, "GetItem");
			Client.J(EncodingHelper.AK(body.ToString(), "utf-8"));
			try {
				Client.E(Url);
			} catch (System.Exception e) {
        String responseerrmsg = ExtractErrorMessage(Client.K());
				if (!EncodingHelper.eV(responseerrmsg))
					throw new ConfigurationException(responseerrmsg);

				throw new ConfigurationException(EncodingHelper.jd(e));
			}

      String response = Client.K();
			if (Verbosity >= 3)
				LogMessage(melmetroObject, "RESPONSE", "\r\n" + response, LogFile);

			// This instance is the handler, so parsing runs the callbacks below and updates path,
			// hasRow and PendingException for this response.
			JsonParser j = new JsonParser(this);
			j.U(this);
			j.F(false);
			j.O(response);

			// OnObjectStart finishes a row only when another root json object starts, so the last
			// row is finished here; a CryptoException is kept like callback errors.
			if (PendingException == null && this.hasRow) {
				try {
					context.Si();
				} catch (CryptoException e) {
					PendingException = e;
				}
			}
			if (PendingException != null) {
				throw new ConfigurationException(EncodingHelper.jd(PendingException));
			}
		}

		/// <summary>
		/// Subtracts the name's length plus one for its slash, undoing what OnObjectStart added;
		/// unnamed objects added nothing, so they remove nothing.
		/// </summary>
		public void OnObjectEnd(String name) {
			if (!name.Equals("")) {
        int i = path.b() - (name.Length + 1);
        path.r(i);
			}
		}

    public void OnObjectStart(String name) {
      if (!name.Equals(""))
        path.NQ("/" + name);

      // A json object starting at /json after values were stored marks a new row, so the previous
      // one is finished first and hasRow cleared.
      if (TextUtil.A(path, 0).Equals(this.rootPath) && name.Equals(rootName) && hasRow) {
				try {
					context.Si();
				} catch (CryptoException e) {
					PendingException = e;
				}

				hasRow = false;
			}
    }

		public void OnData(byte[] data) {
			if (PendingException == null) {
        try {
          // Only values below /json are kept, since path must contain rootPath and be longer than
          // it; the text goes through Unquote and fN and is stored under the flattened name plus
          // #.
          if (path.s(this.rootPath) > -1 && path.b() > this.rootPath.Length) {
            String str = EncodingHelper.fZ(data);
            String str1 = GetCurrentName();
            context.@if(str1 + "#", EncodingHelper.fN(Unquote(str)));
            hasRow = true;
          }
        }
        catch (System.Exception e) {
          // Errors are stored rather than thrown, which also stops later values from being stored.
          PendingException = e;
        }
			}
		}

    public void OnNumberValue(int count, String path) { }
    public void OnNamedIntValue(String name, int ordinal, String xmlns) { }
    public void OnIntValue(int count, String path) { }
    public void OnLongValue(int count,String path) { }
    public void OnStringPair(String description, String path) { }
    public void OnNullValue(String datatype) { }
    public void OnBoolArray(String value, bool[] parent) { }
    public void OnFieldDetails(String name, String xmlns, String description, String required, String datatype, bool attribute) { }
    public void OnNamedValue(String xmlns, int type, String xpath) { }

    /// <summary>
    /// rootPath.Length + 1 skips /json/ and remaining slashes become underscores, so segments Item,
    /// id and S give Item_id_S; a path no longer than /json gives an empty name.
    /// </summary>
    private String GetCurrentName() {
      String str = "";
      if (path.b() > this.rootPath.Length) {
        str = TextUtil.A(path, this.rootPath.Length + 1);
        if (str.IndexOf('/') != -1) {
          String[] strArray = TextUtil.w(str, "/");
          str = strArray[0];
          for (int i = 1; i < strArray.Length; i++)
            str = str + "_" + strArray[i];
        }
      }

      return str;
    }
  }
}
