/*
 * Scans a DynamoDB table page by page and reports each distinct attribute path and type found in
 * the returned items as a columnname, xpath and type row. Run builds each Scan body, sends it and
 * feeds the response to a JsonParser that calls back into this object. The callbacks track the
 * current path, derive column entries from items under /json/Items, read ScannedCount, and rebuild
 * the LastEvaluatedKey object as JSON text in lastKey. Run sends that text back as
 * ExclusiveStartKey for the next page.
 */
using System;
using System.Xml.XPath;

namespace Records {
  internal class ListColumnsCommand : DynamoDbConnector, IQueryHandler, IResponseHandler {
    /// <summary>
    /// Every column seen on any page, keyed by xpath, an underscore and the type, e.g. id_S.
    /// </summary>
    private ColumnMap columns = new ColumnMap();
    /// <summary>
    /// Keys already emitted, so a column found again on a later page is not reported twice.
    /// </summary>
    private ColumnMap written = new ColumnMap();
    private SqlTextBuilder path = new SqlTextBuilder();
    /// <summary>
    /// The current page's LastEvaluatedKey rebuilt as text, beginning with its quoted name; empty
    /// means there is no further page.
    /// </summary>
    private SqlTextBuilder lastKey = new SqlTextBuilder();
    private String currentValue = "";
    private String itemsPath = "/json/Items";
    private String columnType = "";
    private String separator = "";
    /// <summary>
    /// Attribute names joined by the fixed marker string; columnName joins the same names with
    /// separator.
    /// </summary>
    private SqlTextBuilder xpath = new SqlTextBuilder();
    private SqlTextBuilder columnName = new SqlTextBuilder();
    /// <summary>
    /// Levels inside the current item attribute: odd levels are attribute names, even levels are
    /// type keys such as S.
    /// </summary>
    private int depth = 0;
    private int nesting = 0;
    private int scannedCount = 0;

    public String GetDescription() {
      return "<rsb:info desc='Lists columns available in a given table. DynamoDB is schemaless, so this operation just returns the available columns in the first number of rows returned.'>" + 
        DynamoDbConnector.NamespaceXml + 
				"<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' />" + 
        "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" + 
        "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
        DynamoDbConnector.RegionInputXml + 
        DynamoDbConnector.UrlInputXml + 
        "<input name=tablename           desc='The name of the table to return columns from. A minimum of 3 characters and maximum of 255 characters are allowed.' required='true' />" +
        "<input name=limit               desc='The maximum number of items to evaluate (not necessarily the number of matching items).' />" +
		"<input name=SeparatorCharacter               desc='A separator to use when distinguishing a heirarchy between different values.' />" +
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
        "<output name=columnname            desc='The name of a column in the table.' />" +
        "<output name=xpath                 desc='The xpath to the column. Mostly only neded for document paths.' />" +
        "<output name=type                  desc='The type of column in the table.' />" +
        "</rsb:info>"; }

    public void Run(ExecutionContext melmetroObject) {
    	Configure(melmetroObject);
      int limit = -1;

      if (!EncodingHelper.eV(melmetroObject.ST("limit"))) {
        limit = EncodingHelper.K(melmetroObject.ST("limit"), limit);
      }

      int i = 0;
      // The first pass always runs because lastKey starts empty. Later passes need a saved key and
      // fewer items counted than limit, so with limit -1 only one page is scanned; with limit 100
      // and 40 scanned on page one, a second Scan is sent.
      while (lastKey.b() == 0 || (lastKey.b() > 0 && i > 0 && limit > i)) {
			  SqlTextBuilder body = new SqlTextBuilder();
		    body.NQ("{\r\n");
        if (lastKey.b() > 0) {
          // Taking the text from the first { drops the quoted LastEvaluatedKey label written by
          // OnObjectStart, leaving only the key object.
          String s = TextUtil.A(this.lastKey, this.lastKey.s("{"));
          body.NQ("  \"ExclusiveStartKey\": " + s + ",\r\n");
        }
        if (limit > -1) {
          body.NQ("  \"Limit\": " + limit + ",\r\n");
        }          

        body.NQ("  \"Select\": \"ALL_ATTRIBUTES\",\r\n");
      	body.NQ("  \"TableName\": " + EncodingHelper.fS(melmetroObject.ST("tablename")) + "\r\n");
        body.NQ("}");

				// Clear out any existing buffers
				lastKey.r(0);
				scannedCount = 0;
      	Client.J(EncodingHelper.AK(body.ToString(), "utf-8"));
				SendRequest(body, "Scan");
				try {
					Client.E(Url);
				} catch (System.Exception e) {
					String responseerrmsg = ExtractErrorMessage(Client.K());
					if (!EncodingHelper.eV(responseerrmsg))
						throw new ConfigurationException(responseerrmsg);

					throw new ConfigurationException(EncodingHelper.jd(e));
				}

				String response = Client.K();

        separator = SettingsParser.P(melmetroObject.ST("SeparatorCharacter"));


				JsonParser j = new JsonParser(this);
				j.U(this);
				j.F(false);
				j.O(response);


				// Each collected column is checked against written, so only columns new on this
				// page are set as columnname, xpath and type, each followed by a call to Si on the
				// context.
				KeyEnumerator keys = columns.t();
				while (keys.Sa()) {
					ColumnInfo c = (ColumnInfo)keys.So();
					if (written.ContainsKey(c.XPath + "_" + c.ColumnType)) continue;
					written.O(c.XPath + "_" + c.ColumnType, c);
					melmetroObject.@if("columnname", c.ColumnName);
					melmetroObject.@if("xpath", c.XPath);
					melmetroObject.@if("type", c.ColumnType);
					melmetroObject.Si();
				}
        // Stops when the response gave no LastEvaluatedKey or scanned nothing, whatever limit
        // says.
        i += scannedCount;
        if (lastKey.b() == 0 || scannedCount == 0)
          break;
      }
    }

    public void OnObjectEnd(String name) {

      // ScannedCount is read when its object ends, once its data sits in currentValue; a failed
      // conversion is ignored and leaves the 0 set by Run.
      if (TextUtil.A(path, 0).StartsWith("/json/ScannedCount")) {
        if (!name.Equals("")) {
          try {
            scannedCount = EncodingHelper.K(currentValue, 0);
          } catch (System.Exception) {
          }
        }
      }
      
      // The path is trimmed first, so the LastEvaluatedKey checks below see the parent's path.
      if (!name.Equals("")) {
        int i = path.b() - (name.Length + 1);
        path.r(i);
      } else if (nesting > 0) {
        nesting--;
      }

			if (nesting == 0) {
        if (!name.Equals("") && xpath.b() > 0) {

          // A type key has just ended: its xpath and type are recorded once, and columnType is
          // cleared so the enclosing attribute's end does not record again.
          if (!EncodingHelper.eV(columnType)) {
            if (!columns.ContainsKey(xpath.ToString() + "_" + columnType)) {
              ColumnInfo c = new ColumnInfo();
              c.ColumnName = columnName.ToString();
              c.XPath = xpath.ToString();
              c.ColumnType = columnType;
              this.columns.O(xpath.ToString() + "_" + columnType, c);
            }
            columnType = "";
          }
          


          // Ending an odd level removes the name OnObjectStart added, with the marker length from
          // xpath and the separator length from columnName; ending the top attribute, depth 1,
          // clears both.
          if (depth % 2 == 1) {
            if (depth > 1) {
              xpath.r(xpath.b() - (name.Length + "___melmetro___".Length));
              columnName.r(columnName.b() - (name.Length + separator.Length));
            } else {
              xpath.r(0);
              columnName.r(0);
            }
          }
          depth--;
          
			  }
			}

	  if (!name.Equals("")) {
        if (!name.Equals("{") && !name.Equals("[")) {

          // Handling LastEvaluatedKey
          if (TextUtil.A(path, 0).StartsWith("/json/LastEvaluatedKey") || (TextUtil.A(path, 0).Equals("/json") && name.Equals("LastEvaluatedKey"))) {
            // The last slash of the trimmed path shows what ended: at 0 the path is /json and
            // LastEvaluatedKey closes, at 5 one key attribute closes, and at 22, the length of
            // /json/LastEvaluatedKey, a set type closes its array.
            if (TextUtil.A(path, 0).LastIndexOf("/") == 0) {
              lastKey.NQ("\r\n  }");
            } else if (TextUtil.A(path, 0).LastIndexOf("/") == 5) {
              lastKey.NQ("}");
            } else if (TextUtil.A(path, 0).LastIndexOf("/") == 22) {
          		if (name.Equals("NS") || name.Equals("SS") || name.Equals("BS")) {
          		  lastKey.NQ("]");
      		  }
            }
          }
        }
      }

      currentValue = "";
    }

    public void OnObjectStart(String name) {
      currentValue = "";
      if (!name.Equals("")) {
				// Inside an attribute each further name raises depth; odd depths extend xpath and
				// columnName, even depths name the type.
				if (xpath.b() > 0 && nesting == 0) {
 					depth++;
					if (depth % 2 == 1) {
						xpath.NQ("___melmetro___" + name);
						columnName.NQ(separator + name); 
					} else {
						columnType = name;
					}
				} else if (path.ToString().Equals(itemsPath)) {
				  xpath.NQ(name);
				  columnName.NQ(name); 
				  depth++; 
				}
        path.NQ("/" + name);
			} else if (xpath.b() > 0) {
				nesting++;
			}

      // Handling LastEvaluatedKey
      if (TextUtil.A(path, 0).StartsWith("/json/LastEvaluatedKey") && !name.Equals("") && !name.Equals("}") && !name.Equals("]")) {
        // A member following a closed attribute object gets a comma and a new indented line first.
        if (lastKey.A("}") == lastKey.b() - 1) {
          lastKey.NQ(",\r\n    ");
        }

        if (lastKey.b() == 0) {
          lastKey.NQ("  ");
        }

        lastKey.NQ(EncodingHelper.fS(name) + ": ");

        // Slash position 5 opens the key object after its label, 22 opens one attribute's type
        // object, and deeper set types open an array.
        if (TextUtil.A(path, 0).LastIndexOf("/") == 5) {
          lastKey.NQ("{\r\n    ");
        } else if (TextUtil.A(path, 0).LastIndexOf("/") == 22) {
            lastKey.NQ(" {");
        } else if (TextUtil.A(path, 0).LastIndexOf("/") > 22) {
          if (name.Equals("NS") || name.Equals("SS") || name.Equals("BS")) {
            lastKey.NQ("[");
          }
        }
      }
    }

    public void OnData(byte[] data) {
      currentValue = EncodingHelper.fZ(data);

      // Handling LastEvaluatedKey
      if (TextUtil.A(path, 0).StartsWith("/json/LastEvaluatedKey")) {
          // A comma goes first when the previous value ended in a quote, so consecutive set
          // elements stay separated.
          if (lastKey.A("\"") == lastKey.b() - 1) {
            lastKey.NQ(",");
          }
          lastKey.NQ(currentValue);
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
  }



  /// <summary>
  /// One discovered column; XPath plus ColumnType also form its key in columns and written.
  /// </summary>
  internal sealed class ColumnInfo {
    public String ColumnName = "";
    public String XPath = "";
    public String ColumnType = "";
	}
}
