/*
 * Lists the columns of a DynamoDB table by running Scan requests and deriving column names and
 * value types from the items returned, since the table keeps no fixed schema. Execute builds each
 * request body, sends it and hands the response to a JSON schema parser, which calls back into
 * StartElementParsed, ElementDataParsed and EndElementParsed. Those callbacks share the path and
 * column buffers. They fill _schema with one TableSchemaRow per path and type, read ScannedCount,
 * and rebuild LastEvaluatedKey as JSON for the next page. Execute then outputs the rows not yet in
 * _written and repeats while another page is wanted.
 */
using System;

namespace dds150K {
  #region ListColumnsTable

  /// <summary>
  /// Parse state lives in instance fields, so the callbacks depend on Execute having set _sep,
  /// _nexttoken and _scannedCountFound for the current page before each parse.
  /// </summary>
  internal class ListColumnsTable : DynamoDBTable, ITableDefinition, ITableExecutor {

    /// <summary>
    /// The definition is six fragments joined in order. The three shared tags come from
    /// DynamoDBTable, and the last fragment declares tablename, limit, SeparatorCharacter, the
    /// connection inputs and the columnname, xpath and type outputs.
    /// </summary>
    public String GetTableDefinition() {
      string na = "";
      string[] nb = new string[6];
      nb[0] = "<rsb:info desc='Lists columns available in a given table. DynamoDB is schemaless, so this operation just returns the available columns in the first number of rows returned.'>";
      nb[1] = DynamoDBTable.OverviewTag;
      nb[2] = "<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />";
      nb[3] = DynamoDBTable.OAuthTags;
      nb[4] = DynamoDBTable.CustomEndpointTags;
      nb[5] = "<input name=tablename           desc='The name of the table to return columns from. A minimum of 3 characters and maximum of 255 characters are allowed.' required='true' /><input name=limit               desc='The maximum number of items to evaluate (not necessarily the number of matching items).' /><input name=SeparatorCharacter               desc='A separator to use when distinguishing a heirarchy between different values.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=columnname            desc='The name of a column in the table.' /><output name=xpath                 desc='The xpath to the column. Mostly only neded for document paths.' /><output name=type                  desc='The type of column in the table.' /></rsb:info>";
      return na + nb[0] + nb[1] + nb[2] + nb[3] + nb[4] + nb[5];
    }

    public void Execute(ProviderConnection connection) {
      this.Init(connection);

      // -1 stands for no limit. The value changes only when a limit input is given, and Limit is
      // written into the request only when the value is above -1.
      int limit = -1;
      if(!iJM.IT(connection.nA("limit"))) {
        limit = iJM.J(connection.nA("limit"), limit);
      }
      // linesRead adds up ScannedCount over pages. For a limit of 100 and a first page reporting
      // 40, linesRead becomes 40 and the loop test compares 100 against it.
      int linesRead = 0;

      // keeps scanning while a LastEvaluatedKey is returned and the limit has not been reached
      do {
        iEu postString = new iEu();

        // The literals give each Scan body its shape: an optional ExclusiveStartKey and Limit,
        // then Select, then TableName last. Every earlier member therefore ends with a comma and
        // TableName does not.
        postString.pd("{\r\n");
        // From the second page on, _nexttoken holds the LastEvaluatedKey text rebuilt by the
        // callbacks. That text begins with the quoted name, so only the slice starting at its
        // first "{" is sent as the value.
        if(this._nexttoken.K() > 0) {
          string lastEvaluatedKey = iEc.X(this._nexttoken, this._nexttoken.R("{"));
          postString.pd("  \"ExclusiveStartKey\": " + lastEvaluatedKey + ",\r\n");
        }
        if(limit > -1)
        postString.pd("  \"Limit\": " + limit + ",\r\n");
        postString.pd("  \"Select\": \"ALL_ATTRIBUTES\",\r\n");
        postString.pd("  \"TableName\": " + iJM.ID(connection.nA("tablename")) + "\r\n");
        postString.pd("}");

        // This must come after _nexttoken was written into this page's body and before the
        // response is parsed. The callbacks write the next page's key into _nexttoken, and the
        // loop test reads it.
        this._nexttoken.b(0);

        // Zeroed so that a response without a usable ScannedCount leaves 0, which ends the loop.
        _scannedCountFound = 0;

        m_HttpRequest.PostData = iJM.UV(postString.ToString(), "utf-8");
        // -- set request headers
        this.SetRequestHeaders(postString, "Scan");

        try {
          m_HttpRequest.ProcessRequest(mTimeout);
        } catch(Exception ex) {
          string responseMessage = this.GetErrorMessage(m_HttpRequest.ResponseBody);
          if(!iJM.IT(responseMessage)) {
            throw new iJT(responseMessage);
          } else {
            throw new iJT(iJM.CC(ex));
          }
        }
        string response = m_HttpRequest.ResponseBody;
        // Read before parsing because the callbacks join and trim the display column names by _sep
        // and its length.
        _sep = iTk.t(connection.nA("SeparatorCharacter"));
        TableSchemaFromJSON.Constructor cons = new TableSchemaFromJSON.Constructor(this);
        cons.SetExecuteOptions(this);
        cons.SetStrict(false);
        cons.PopulateFromMemory(response);

        // _schema is never cleared between pages, so rows already written on earlier pages are
        // skipped through _written.
        for(iEi x=_schema.J(); x.nk();) {
          TableSchemaRow rrow = (TableSchemaRow)x.no();
          // The key is built like the _schema key, XPath plus "_" plus type, so one path seen with
          // two types gives two rows, for example id_S and id_N.
          if(_written.ContainsKey(rrow.XPath + "_" + rrow.Type)) continue;
          _written.f(rrow.XPath + "_" + rrow.Type, rrow);
          connection.Qv("columnname", rrow.ColumnName);
          connection.Qv("xpath", rrow.XPath);
          connection.Qv("type", rrow.Type);
          connection.nQ();
        }

        linesRead += _scannedCountFound;

      } while(_nexttoken.K() != 0 && _scannedCountFound != 0 && (_nexttoken.K() > 0 && linesRead > 0 && limit > linesRead));
    }

    // -- called when the parser leaves a node: reads the scanned count, records completed columns
    // and closes the json of the LastEvaluatedKey.
    public void EndElementParsed(string name) {
      // When a node under /json/ScannedCount ends, _aliasString still holds that node's data,
      // since it is cleared only at the end of this method. A failed conversion is swallowed and
      // keeps the earlier count.
      if(iEc.X(_currentPath, 0).StartsWith("/json/ScannedCount") && !name.Equals(""))
      {
        try
        {
          _scannedCountFound = iJM.J(_aliasString, 0);
        }
        catch (Exception)
        {
        }
      }

      // name.Length + 1 matches the "/" + name added on entry, for example 6 for "Items". Nodes
      // with empty names never touched the path and only step _curlevel back.
      if(!name.Equals("")) {
        _currentPath.b(_currentPath.K() - (name.Length + 1));
      } else {
        if(_curlevel > 0) {
          _curlevel--;
        }
      }

      // At _curlevel 0, leaving a named node closes one column step. For
      // {"a":{"M":{"b":{"S":"x"}}}} in an item, entering a, M, b and S takes _colname_posns from 1
      // to 4, with _sa set to "M" and then to "S". Leaving S records column a<sep>b with type S
      // and clears _sa, so M itself yields no row. Leaving b trims the b part, and leaving a
      // empties both names.
      if(_curlevel == 0 && !name.Equals("") && _colname.K() > 0) {
        if(!iJM.IT(_sa)) {
          if(!_schema.ContainsKey(_colname.ToString() + "_" + _sa))
          {
            TableSchemaRow trow = new TableSchemaRow();
            trow.ColumnName = _colnameforxpath.ToString();
            trow.XPath = _colname.ToString();
            trow.Type = _sa;
            _schema.f(_colname.ToString() + "_" + _sa, trow);
          }
          _sa = "";
        }

        // Odd counts are attribute names and even counts are type descriptors, so only odd counts
        // carry a name part to trim. Count 1 is the top attribute, and leaving it empties both
        // buffers.
        if(_colname_posns % 2 == 1) {
          if(_colname_posns > 1) {
            _colname.b(_colname.K() - (name.Length + "___melmetro___".Length));
            _colnameforxpath.b(_colnameforxpath.K() - (name.Length + _sep.Length));
          } else {
            _colname.b(0);
            _colnameforxpath.b(0);
          }
        }
        _colname_posns--;
      }

      // Closes the LastEvaluatedKey copy according to the path depth left after removal. Leaving
      // LastEvaluatedKey leaves "/json" (last "/" at 0) and closes the outer brace. Leaving an
      // attribute leaves "/json/LastEvaluatedKey" (last "/" at 5) and closes that attribute's
      // brace. Leaving NS, SS or BS closes the set's bracket.
      if(!name.Equals("") && !name.Equals("{") && !name.Equals("[") && (iEc.X(_currentPath, 0).StartsWith("/json/LastEvaluatedKey") || ( iEc.X(_currentPath, 0).Equals("/json") && name.Equals("LastEvaluatedKey") ) ) ) {
        if(iEc.X(_currentPath, 0).LastIndexOf("/") == 0) {
          _nexttoken.pd("\r\n  }");
        } else if(iEc.X(_currentPath, 0).LastIndexOf("/") == "/json".Length) {
          _nexttoken.pd("}");
        } else if(iEc.X(_currentPath, 0).LastIndexOf("/") == "/json/LastEvaluatedKey".Length) {
          if(name.Equals("NS") || name.Equals("SS") || name.Equals("BS")) {
            _nexttoken.pd("]");
          }
        }
      }
      
      // Cleared so that one node's data is never read as ScannedCount when a later node ends.
      _aliasString = "";
    }

    // -- called when the parser enters a node: builds the column name of the item attributes
    // and copies the LastEvaluatedKey as json for the next request.
    public void StartElementParsed(string name) {
      

      // Cleared on each entry so that ScannedCount reads only data that arrived after its node
      // started.
      _aliasString = "";
      
      if(!name.Equals("")) {
        // Within an open column, each named node raises _colname_posns. Odd counts are nested
        // attribute names added to both names, and even counts are type descriptors such as S, N
        // or M, which are held in _sa.
        if(_colname.K() > 0 && _curlevel == 0) {
          _colname_posns++;
          if(_colname_posns % 2 == 1) {
            // "___melmetro___" joins path parts inside the schema key, and _sep joins them in the
            // displayed column name; both lengths are subtracted again on exit.
            _colname.pd("___melmetro___" + name);
            _colnameforxpath.pd(_sep + name);
          } else {
            _sa = name;
          }
        } else {
          // A column opens only for a named node entered directly under /json/Items, which is a
          // top-level attribute of an item.
          if(_currentPath.ToString().Equals(ColNameWord)) {
            _colname.pd(name);
            _colnameforxpath.pd(name);
            _colname_posns++;
          }
        }
        _currentPath.pd("/" + name);
      } else {
        // Unnamed nodes entered while a column is open raise _curlevel. While _curlevel is above
        // 0, named nodes neither extend the column nor record types.
        if(_colname.K() > 0) _curlevel++;
      }


      // Copies LastEvaluatedKey as JSON by depth. Entering it (last "/" at 5) writes its quoted
      // name and a brace, an attribute (last "/" at 22) writes its name and " {", and a type below
      // an attribute writes its name, plus "[" for NS, SS or BS. The two checks before this place
      // the comma between attributes and the indent of the first entry.
      if(iEc.X(_currentPath, 0).StartsWith("/json/LastEvaluatedKey") && !name.Equals("") && !name.Equals("}") && !name.Equals("]")) {
        if(_nexttoken.f("}") == _nexttoken.K()-1) {
          _nexttoken.pd(",\r\n    ");
        }
        if(_nexttoken.K() == 0) {
          _nexttoken.pd("  ");
        }
        _nexttoken.pd(iJM.ID(name) + ": ");
        if(iEc.X(_currentPath, 0).LastIndexOf("/") == "/json".Length) {
          _nexttoken.pd("{\r\n    ");
        } else if(iEc.X(_currentPath, 0).LastIndexOf("/") == "/json/LastEvaluatedKey".Length) {
          _nexttoken.pd(" {");
        } else if(iEc.X(_currentPath, 0).LastIndexOf("/") > "/json/LastEvaluatedKey".Length) {
          if(name.Equals("NS") || name.Equals("SS") || name.Equals("BS")) {
            _nexttoken.pd("[");
          }
        }
      }
      
    }

    // -- called with the character data of a node; keeps it and copies LastEvaluatedKey values.
    public void ElementDataParsed(byte[] data) {
      

      _aliasString = iJM.Cp(data);

      // Values under LastEvaluatedKey go straight into _nexttoken, and the check on "\"" decides
      // whether a comma must separate the value from the one before it.
      if(iEc.X(_currentPath, 0).StartsWith("/json/LastEvaluatedKey")) {
        if(_nexttoken.f("\"") == _nexttoken.K() - 1) {
          _nexttoken.pd(",");
        }
        _nexttoken.pd(_aliasString);
      }
    }

    /// <summary>
    /// These overloads are left empty; only the three single-argument callbacks above build the
    /// schema and the next key.
    /// </summary>
    public void AttributeParsed(int level, string xpath) { }
    public void StartElementParsed(string name, int level, string context) { }
    public void ArrayStartParsed(int level, string xpath) { }
    public void ArrayEndParsed(int level, string xpath) { }
    public void ElementParsed(string name, string data) { }
    public void ObjectEndParsed(string xpath) { }
    public void AttributesParsed(string xpath, bool[] attribs) { }
    public void AttributeParsed(string xpath, string name, string val, string tag, string nsPrefix, bool nsActive) { }
    public void EndElementParsed(string name, int level, string context) { }

    /// <summary>
    /// Every column found on any page, keyed by XPath + "_" + type; it is deduplicated within a
    /// page and never emptied.
    /// </summary>
    private iEl _schema = new iEl();
    /// <summary>
    /// Keys of rows already output, so later pages only output new columns.
    /// </summary>
    private iEl _written = new iEl();

    private iEu _currentPath = new iEu();
    /// <summary>
    /// LastEvaluatedKey rebuilt as JSON text during parsing and read by Execute for the next
    /// request.
    /// </summary>
    private iEu _nexttoken = new iEu();
    private string _aliasString = "";

    private string ColNameWord = "/json/Items";
    /// <summary>
    /// Type descriptor waiting to be recorded; it is stored with the column when a named node ends
    /// at _curlevel 0, then cleared.
    /// </summary>
    private string _sa = "";
    private string _sep = "";

    private iEu _colname = new iEu();
    private iEu _colnameforxpath = new iEu();
    /// <summary>
    /// Depth counter inside a column, whose parity separates attribute names (odd) from type
    /// descriptors (even).
    /// </summary>
    private int _colname_posns = 0;
    private int _curlevel = 0;
    private int _scannedCountFound = 0;
  }
  /// <summary>
  /// One discovered column: ColumnName joins path parts with the SeparatorCharacter input, while
  /// XPath joins them with the internal separator literal.
  /// </summary>
  internal sealed class TableSchemaRow
      {
      public string ColumnName = "";
      public string XPath = "";
      public string Type = "";
      }
  #endregion
}
