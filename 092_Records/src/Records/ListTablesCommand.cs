/*
 * Sends a DynamoDB ListTables request built from the optional tablestartname and limit inputs,
 * then turns the JSON reply into output values on the ExecutionContext. A JsonParser calls back
 * into this object: OnObjectStart and OnObjectEnd keep path in step with the open objects, and
 * OnData stores each value below /json under a name flattened from that path. context.Si() is
 * called when a new root json object starts and once more after parsing if values are waiting. Any
 * callback error is held in PendingException until Run rethrows it.
 */
using System;
using System.Xml.XPath;

namespace Records {
  internal class ListTablesCommand : DynamoDbConnector, IQueryHandler, IResponseHandler {
    private SqlTextBuilder path = new SqlTextBuilder();
    private String rootPath = "/json";
    private String rootName = "json";
    /// <summary>
    /// True once a value has been stored since the last context.Si() call.
    /// </summary>
    private bool hasRow = false;
    /// <summary>
    /// First callback error; it blocks further values and is rethrown by Run.
    /// </summary>
    internal System.Exception PendingException = null;

		private ExecutionContext context;

    public String GetDescription() {
      return "<rsb:info desc='Lists the available tables in a DynamoDB instance.'>" + 
        DynamoDbConnector.NamespaceXml + 
				"<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' />" + 
        "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" + 
        "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
        DynamoDbConnector.RegionInputXml + 
        DynamoDbConnector.UrlInputXml + 
        "<input name=tablestartname      desc='The table name to start listing tables at. Useful for paging.' />" +
        "<input name=limit               desc='The maximim number of tables to return.' />" +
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
        "<output name=lastevaluatedtablename       desc='The value of the last tablename that was returned if there are further Tables beyond this one.' />" +
        "<output name=tablenames#                  desc='The returned table names from dynamodb' />" +
        "</rsb:info>"; }

    public void Run(ExecutionContext melmetroObject) {
      // Assigned before parsing, since OnObjectStart and OnData write through context.
      context = melmetroObject;
			Configure(melmetroObject);
			SqlTextBuilder body = new SqlTextBuilder();
			body.NQ("{\r\n");

			// Limit is written last, so this member gets a comma only when a limit follows; with
			// neither input the body is just {}.
			if (!EncodingHelper.eV(melmetroObject.ST("tablestartname")))
        body.NQ("  \"ExclusiveStartTableName\": " + EncodingHelper.fS(melmetroObject.ST("tablestartname")) + (EncodingHelper.eV(melmetroObject.ST("limit")) ? "" : ",") + "\r\n");

			// The limit text goes into the body as given, without fS.
			if (!EncodingHelper.eV(melmetroObject.ST("limit")))
        body.NQ("  \"Limit\": " + melmetroObject.ST("limit") + "\r\n");

			body.NQ("}");

			SendRequest(body, "ListTables");
			try {
				Client.E(Url);
			} catch (System.Exception e) {
        String responseerrmsg = ExtractErrorMessage(Client.K());
				if (!EncodingHelper.eV(responseerrmsg))
					throw new ConfigurationException(responseerrmsg);

				throw new ConfigurationException(EncodingHelper.jd(e));
			}

      String response = Client.K();

			JsonParser j = new JsonParser(this);
			j.U(this);
			j.F(false);
			j.O(response);

			// The row still open when parsing ends is finished here, since OnObjectStart finishes
			// one only when the next root object starts.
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
		/// Removes the name and its slash from the end of path; unnamed objects added nothing and
		/// remove nothing.
		/// </summary>
		public void OnObjectEnd(String name) {
			if (!name.Equals("")) {
        int i = this.path.b() - (name.Length + 1);
        this.path.r(i);
			}
		}

    public void OnObjectStart(String name) {
      if (!name.Equals(""))
        this.path.NQ("/" + name);
      
      // A json object starting at /json after stored values marks a new row, so the previous one
      // is finished and hasRow cleared.
      if (TextUtil.A(this.path, 0).Equals(this.rootPath) && name.Equals(this.rootName) && hasRow) {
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
				  // Only values below /json are kept; each goes through Unquote and fN and is
				  // stored under the flattened name with # appended.
				  if (this.path.s(this.rootPath) > -1 && this.path.b() > this.rootPath.Length) {
  					String str = EncodingHelper.fZ(data);
					String str1 = GetCurrentName();

            context.@if(str1 + "#", EncodingHelper.fN(Unquote(str)));
            hasRow = true;
          }
				} catch (System.Exception e) {
					// Errors are stored instead of thrown, which stops later values from being
					// stored.
					PendingException = e;
				}
			}
		}
	
    public void OnNumberValue(int count, String path) { }
    public void OnNamedIntValue(String name, int ordinal, String xmlns) { }
    public void OnIntValue(int count, String path) { }
    public void OnLongValue(int count, String path) { }
    public void OnStringPair(String description, String path) { }
    public void OnNullValue(String datatype) { }
    public void OnBoolArray(String value, bool[] parent) { }
    public void OnFieldDetails(String name, String xmlns, String description, String required, String datatype, bool attribute) { }
    public void OnNamedValue(String xmlns, int type, String xpath) { }

    /// <summary>
    /// Skips /json/ and turns remaining slashes into underscores, so /json/LastEvaluatedTableName
    /// gives LastEvaluatedTableName and /json/a/b gives a_b.
    /// </summary>
    private String GetCurrentName() {
      String str = "";
      if (this.path.b() > this.rootPath.Length) {
        str = TextUtil.A(this.path, this.rootPath.Length + 1);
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
