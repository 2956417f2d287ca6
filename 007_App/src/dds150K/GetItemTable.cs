/*
 * Fetches one item by primary key with DynamoDB GetItem and returns its attributes as outputs.
 * Execute checks the key inputs, builds the JSON body, sends it and passes the response to a JSON
 * parser. The parser's callbacks record each value as a connection output named after its path
 * below /json. _connection.nQ is called when a new root "json" node starts after values were
 * recorded, and once more after parsing if values are still pending. Failures inside callbacks are
 * stored in _secondTimeExecuting and rethrown by Execute once parsing ends.
 */
using System;

namespace dds150K {
  #region GetItemTable

  internal class GetItemTable : DynamoDBTable, ITableDefinition, ITableExecutor {

    /// <summary>
    /// Kept from Execute so that the parser callbacks, which receive no connection argument, can
    /// set outputs and call nQ.
    /// </summary>
    ProviderConnection _connection;

    /// <summary>
    /// Six fragments joined in order. The last one declares tablename, attributestoget#,
    /// consistentread, the key_name, key_value and key_valuetype lists, the connection inputs and
    /// the outputs.
    /// </summary>
    public String GetTableDefinition() {
      string na = "";
      string[] nb = new string[6];
      nb[0] = "<rsb:info desc='Gets an item into a table.'>";
      nb[1] = DynamoDBTable.OverviewTag;
      nb[2] = "<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />";
      nb[3] = DynamoDBTable.OAuthTags;
      nb[4] = DynamoDBTable.CustomEndpointTags;
      nb[5] = "<input name=tablename           desc='The name of the table to get items from. A minimum of 3 characters and maximum of 255 characters are allowed.' required='true' /><input name=attributestoget#    desc='The attributes to return.' /><input name=consistentread      desc='If set to true, then the operation uses strongly consistent reads; otherwise, eventually consistent reads are used. False by default.' /><input name=key_name#           desc='The name of the primary key or keys to match against when retrieving the item.' /><input name=key_value#          desc='The value of the primary key.' /><input name=key_valuetype#      desc='The type of the primary key. Required if expected_value is specified. Available values are: B, BS, N, NS, S, SS.' /><input name=returnconsumedcapacity          desc='If set to TOTAL, the response includes ConsumedCapacity data for tables and indexes. If set to INDEXES, the response includes ConsumedCapacity for indexes. If set to NONE (the default), ConsumedCapacity is not included in the response.' values='INDEXES,TOTAL,NONE' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=meta:itemname      desc='The name of the item.' /><output name=meta:nexttoken     desc='The next token for the query.  Returned only in the last item if the query results exceed the limits imposed by Amazon.' /><output name=*                  desc='Output varies depending on the &apos;query&apos; and the atttributes in the items retrieved.' /></rsb:info>";
      return na + nb[0] + nb[1] + nb[2] + nb[3] + nb[4] + nb[5];
    }

    public void Execute(ProviderConnection connection) {
      // set the connection as a field so the parser callbacks can add rows to it
      this._connection = connection;
      this.Init(connection);

      iEu postString = new iEu();

      postString.pd("{\r\n");
      // The first attribute opens the AttributesToGet array and later ones are preceded by
      // ",\r\n". The closing "]," is written only when at least one attribute was given. Two
      // attributes a and b give "AttributesToGet": [ "a", "b" ],.
      int i = 0;
for(;i<connection.nj("attributestoget");) {
        if(i == 0) 
        postString.pd("  \"AttributesToGet\": [\r\n");
        else 
        postString.pd(",\r\n");
        postString.pd("    " + iJM.ID(connection.Ql("attributestoget", i)));
        
       i++;
      } 
      if(connection.nj("attributestoget") > 0)
      postString.pd("\r\n  ],\r\n");
      if(!iJM.IT(connection.nA("consistentread")))
      {
        postString.pd("  \"ConsistentRead\": " + iJM.ID(connection.nA("consistentread")) + ",\r\n");
      }

      // The three key lists must be non-empty and equally long. With key_name given twice and
      // key_value once, the call fails here before any request is sent.
      if(!(connection.nj("key_name") != 0 && connection.nj("key_name") == connection.nj("key_value") && connection.nj("key_name") == connection.nj("key_valuetype")))
      {
        throw DynamoDBException.Exception("GetItemException", "At least one attribute must be specified. A value and value type must be specified for each input attribute.");
      }

      i = 0;
// Writes the Key object with one member per key name. Entries after the first are preceded by
// ",\r\n", and each member is a nested object holding the type and the value.
for(;i<connection.nj("key_name");) {
        if(i == 0)
        postString.pd("  \"Key\": {\r\n");
        else
        postString.pd(",\r\n");
        postString.pd("    " + iJM.ID(connection.Ql("key_name", i)) + ": {\r\n");

        // The type is upper-cased, so "s" behaves as "S". For BS, NS and SS the value is inserted
        // verbatim inside brackets and must already be the comma-separated JSON list contents. B
        // and S pass through iJM.ID, and N is written unquoted as a number.
        string mytype = connection.Ql("key_valuetype", i).ToUpper();
        if(mytype.Equals("BS") || mytype.Equals("NS") || mytype.Equals("SS"))
        {
          postString.pd("      " + iJM.ID(mytype) + ": [\r\n");
          postString.pd("        " + connection.Ql("key_value", i) + "\r\n");
          postString.pd("      ]\r\n");
        }
        else if(mytype.Equals("B") || mytype.Equals("S"))
        {
          postString.pd("      " + iJM.ID(mytype) + ": " + iJM.ID(connection.Ql("key_value", i)) + "\r\n");
        }
        else if(mytype.Equals("N"))
        {
          postString.pd("      " + iJM.ID(mytype) + ": " + connection.Ql("key_value", i) + "\r\n");
        }
        else {
          // Any other type stops the call before the request is sent.
          throw DynamoDBException.Exception("GetItemException", "The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", connection.Ql("key_valuetype", i));
        }

        postString.pd("    }");
        
       i++;
      } 
      if(connection.nj("key_name") > 0)
      postString.pd("\r\n  },\r\n");
      if(!iJM.IT(connection.nA("ReturnConsumedCapacity")))
      {
        postString.pd("  \"ReturnConsumedCapacity\": " + iJM.ID(connection.nA("ReturnConsumedCapacity")) + ",\r\n");
      }
      // TableName is written last, without a trailing comma, to close the body.
      postString.pd("  \"TableName\": " + iJM.ID(connection.nA("tablename")) + "\r\n");
      postString.pd("}");

      // -- set request headers
      this.SetRequestHeaders(postString, "GetItem");

      m_HttpRequest.PostData = iJM.UV(postString.ToString(), "utf-8");
      // A failed request throws iJT, using the message from GetErrorMessage when it yields text
      // and the exception's text otherwise.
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
      
      // The raw response is logged only at verbosity 3 or higher.
      if(VerbosityLevel >= 3) Log(connection, "RESPONSE", "\r\n" + response, mLogType);
      TableSchemaFromJSON.Constructor cons = new TableSchemaFromJSON.Constructor(this);
      cons.SetExecuteOptions(this);
      cons.SetStrict(false);
      cons.PopulateFromMemory(response);

      // After parsing, if no callback failed and values are pending, nQ is called once more for
      // the last row, and an ivM from it is rethrown as iJT. A stored callback failure is rethrown
      // instead. With neither, nothing further happens.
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
      

      // name.Length + 1 matches the "/" + name added on entry, for example 5 for "Item". Empty
      // names never changed the path, so nothing is removed for them.
      if(!iJM.IT(name)) {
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

      // Entering a root "json" node while values are pending calls nQ for them. A failure is
      // stored rather than thrown because parsing is still running, and _winAppendCalled is reset
      // either way.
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
      // Once a callback has failed, later data is ignored, so the first failure is the one
      // rethrown.
      if(_secondTimeExecuting == null) {
        try {
          // Only data on a path containing /json and longer than it becomes an output; data at
          // /json itself is skipped.
          if(_currentPath.R(BaseURL) > -1 && _currentPath.K() > BaseURL.Length) {
            string value = iJM.Cp(data);
            string column = GetStringStream();
            // The output name is the path flattened by GetStringStream with "#" added. The value
            // passes through DecodeValue and then iJM.IV.
            _connection.Qv(column + "#", iJM.IV(this.DecodeValue(value)));
            _winAppendCalled = true;
          }
        } catch(Exception ex) {
          _secondTimeExecuting = ex;
        }
      }
    }

    /// <summary>
    /// These overloads are left empty; only the three single-argument callbacks above handle the
    /// response.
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
    /// Drops the leading "/json/" and joins the remaining parts with "_". A value at
    /// /json/Item/id/S becomes "Item_id_S", which yields the output Item_id_S#. A path no longer
    /// than /json gives an empty name.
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

    /// <summary>
    /// Path of the node being parsed, extended by "/" + name on entry and cut back by the same
    /// length on exit.
    /// </summary>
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
