using System;

namespace dds150K {
  #region ListTablesTable

  /// <summary>
  /// Runs ListTables and outputs the returned table names and the last evaluated table name as a
  /// single row.
  /// </summary>
  internal class ListTablesTable : DynamoDBTable, ITableDefinition, ITableExecutor {
    public String GetTableDefinition() {
      string na = "";
      string[] nb = new string[6];
      nb[0] = "<rsb:info desc='Lists the available tables in a DynamoDB instance.'>";
      nb[1] = DynamoDBTable.OverviewTag;
      nb[2] = "<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />";
      nb[3] = DynamoDBTable.OAuthTags;
      nb[4] = DynamoDBTable.CustomEndpointTags;
      nb[5] = "<input name=tablestartname      desc='The table name to start listing tables at. Useful for paging.' /><input name=limit               desc='The maximim number of tables to return.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=lastevaluatedtablename       desc='The value of the last tablename that was returned if there are further Tables beyond this one.' /><output name=tablenames#                  desc='The returned table names from dynamodb' /></rsb:info>";
      return na + nb[0] + nb[1] + nb[2] + nb[3] + nb[4] + nb[5];
    }

    ProviderConnection _connection;

    public void Execute(ProviderConnection connection) {
      // set the connection as a field so the parser callbacks can add rows to it
      this._connection = connection;
      this.Init(connection);

      iEu postString = new iEu();

      postString.pd("{\r\n");
      if(!iJM.IT(connection.nA("tablestartname")))
      {
        postString.pd("  \"ExclusiveStartTableName\": " + iJM.ID(connection.nA("tablestartname")) + (iJM.IT(connection.nA("limit")) ? "" : ",") + "\r\n");
      }
      // Limit is inserted without quotes, so it must be a number; when it is given it is the last
      // field and has no trailing comma.
      if(!iJM.IT(connection.nA("limit")))
      {
      // If only tablestartname is given, it is the last field and has no trailing comma.
      postString.pd("  \"Limit\": " + connection.nA("limit") + "\r\n");
      }
      postString.pd("}");

      // -- set request headers
      this.SetRequestHeaders(postString, "ListTables");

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

      // -- the parser callbacks set the returned values as outputs of the connection
      TableSchemaFromJSON.Constructor cons = new TableSchemaFromJSON.Constructor(this);
      cons.SetExecuteOptions(this);
      cons.SetStrict(false);
      cons.PopulateFromMemory(response);
      
      // The pending row is appended after parsing; a saved callback error is rethrown only when no
      // row is pending.
      if(_secondTimeExecuting == null && _winAppendCalled) {
        try {
          this._connection.nQ();
        } catch(ivM ex2) {
          throw new iJT(iJM.CC(ex2));
        }
      } else {
        if(_secondTimeExecuting != null) {
          throw new iJT(iJM.CC(_secondTimeExecuting));
        }
      }

    }

    // -- called when the parser leaves a node; removes the node from the current path.
    public void EndElementParsed(string name) {
      int curPosition;
      

      if(!iJM.IT(name)) {
        // Removes "/name" from the end of the path; unnamed nodes were never added, so they are
        // skipped.
        curPosition = this._currentPath.K() - (name.Length + 1);
        this._currentPath.b(curPosition);
      }
    }

    // -- called when the parser enters a node; adds the node to the current path and appends
    // the collected row when the next top-level object starts.
    public void StartElementParsed(string name) {
      

      if(!name.Equals("")) {
        this._currentPath.pd("/" + name);
      }

      // A root-level "json" node starts a new object, so the row collected so far is appended
      // then.
      if(iEc.X(_currentPath, 0).Equals(BaseURL)) {
        if(name.Equals(EndPath) && _winAppendCalled) {
          try {
            _connection.nQ();
          } catch(ivM ex) {
            _secondTimeExecuting = ex;
          }
          _winAppendCalled = false;
        }
      }
      
    }

    // -- called with the character data of a node; sets it as an output named after the current path.
    public void ElementDataParsed(byte[] data) {
      if(_secondTimeExecuting == null) {
        try {
          // Values directly at /json are skipped because they would give an empty column name.
          if(_currentPath.R(BaseURL) > -1 && _currentPath.K() > BaseURL.Length) {
            string value = iJM.Cp(data);
            string column = GetStringStream();
            _connection.Qv(column + "#", iJM.IV(this.DecodeValue(value)));
            _winAppendCalled = true;
          }
        } catch(Exception ex) {
          _secondTimeExecuting = ex;
        }
      }
    }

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
    /// Joins the path below /json with "_"; "/json/TableNames" becomes "TableNames".
    /// </summary>
    private String GetStringStream() {
      string tmp = "";
      
      if(_currentPath.K() > BaseURL.Length) {
        tmp = iEc.X(_currentPath, BaseURL.Length+1);
        if(tmp.IndexOf('/') != -1) {
          string[] ab = iEc.J(tmp, "/");
          tmp = ab[0];
          for(int ac=1; ac<ab.Length; ac++) {
            tmp += "_" + ab[ac];
          }
        }
      }
      
      return tmp;
    }

    private iEu _currentPath = new iEu();
    /// <summary>
    /// Start of the json path: /json
    /// </summary>
    private string BaseURL = "/json";
    /// <summary>
    /// Node name at which the collected row is appended
    /// </summary>
    private string EndPath = "json";
    /// <summary>
    /// Set when values were added to the current row and it has not been appended yet
    /// </summary>
    private bool _winAppendCalled = false;
    /// <summary>
    /// Exception raised while adding a row from a parser callback; re-thrown after parsing is complete
    /// </summary>
    internal Exception _secondTimeExecuting = null;
  }
  #endregion
}
