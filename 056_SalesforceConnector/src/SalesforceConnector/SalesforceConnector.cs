/*
 * Sends SOAP and async-job requests to Salesforce for a connector: it logs in, builds create,
 * update, upsert, delete, undelete, query and getDeleted envelopes, and turns the replies into
 * output rows. SalesforceSoapClient holds the session (SessionId, ServerUrl) and one reusable
 * SoapRequestBuilder shared by every call. EnsureSession must run before a request is built,
 * because it fills the session and resets the builder. RunOperation writes the body through
 * WriteObjectFields or WriteUpdateRows, adds the session headers, sends the request and passes the
 * reply to a SoapResponseReader with this instance as its listener. AbortJobStep and AddRecordStep
 * are thin steps that check their inputs and then call this shared machinery.
 */
using System;


namespace SalesforceConnector {
  internal class SalesforceSoapClient : ConnectorOperation, IBulkResultListener {
    
    /// <summary>
    /// Created on demand by Login or EnsureSession and reused for every request; each exchange ends
    /// with Reset so the next request starts from the builder's reset state.
    /// </summary>
    internal SoapRequestBuilder EnvelopeWriter = null;
    internal string ResponseXml = "";
    /// <summary>
    /// SessionId and ServerUrl are filled either by Login or directly from the 'sessionid' and
    /// 'serverurl' context values; EnsureSession logs in only while either one is still unset.
    /// </summary>
    internal string SessionId = "";
    internal string ServerUrl = "";
    internal string MetadataServerUrl = "";
    /// <summary>
    /// Replaced at the start of every RunOperation, so it only holds the record errors of the
    /// latest response.
    /// </summary>
    internal QueryTextBuilder ErrorMessages = new QueryTextBuilder();
    /// <summary>
    /// Set again on every RunOperation from 'throwsoaperrors', with true as the fallback argument
    /// to yH; HandleResponseRecord and RunOperation both read it.
    /// </summary>
    internal bool ThrowsSoapErrors = false;
    internal bool HasSoapError = false;
    private bool skipBatchContent = false;
    
    public SalesforceSoapClient() {
      SslOutputDefinitions = "";
      this.t(false);
    }
    
    /// <summary>
    /// Builds a SOAP login request, sends it to 'loginurl' and reads sessionId, serverUrl and
    /// metadataServerUrl from the reply; every failure path sets error and ends in one
    /// LoginException thrown at the bottom.
    /// </summary>
    internal void Login(IExecutionContext context) {
      string error = null;
      bool flag = (this.EnvelopeWriter == null);
      if (flag) {
        this.EnvelopeWriter = new SoapRequestBuilder(context);
      }
      string user = context.AX("user");
      string password = context.AX("password");
      // The access token, when present, is appended to the password, so the login call sends the
      // password and token joined as a single string.
      flag = SafeStringUtil.Pd(context.AX("accesstoken"));
      if (!flag) {
        password += context.AX("accesstoken");
      }
      string authScheme = context.AX("");
      // Login goes ahead only when the scheme passes the Pd test or matches 'auto' or 'basic'
      // through yA; any other scheme ends in the "authentication failed" error that names it.
      flag = !SafeStringUtil.Pd(authScheme) && !SafeStringUtil.yA("auto", authScheme) && !SafeStringUtil.yA("basic", authScheme);
      if (!flag) {
        flag = SafeStringUtil.Pd(user) || SafeStringUtil.Pd(password);
        if (!flag) {
          string loginPassword = password;
          this.EnvelopeWriter.AddElement("username", user);
          this.EnvelopeWriter.AddElement("password", loginPassword);
          this.EnvelopeWriter.SetCompressRequest(true);
          this.EnvelopeWriter.SetOperationName("login");
          this.EnvelopeWriter.SetNamespaceUri(GetNamespaceUri(context));
          this.EnvelopeWriter.SetEndpointUrl(context.AX("loginurl"));
          WriteCallOptions(context, this.EnvelopeWriter, context.AX("calloptionsclient"));
          // Buffering is switched on only around SendDefault so GetResponseText can return the
          // whole reply, then switched back off before parsing.
          this.EnvelopeWriter.SetBufferResponse(true);
          this.EnvelopeWriter.SendDefault();
          string response = this.EnvelopeWriter.GetResponseText();
          this.EnvelopeWriter.SetBufferResponse(false);
          
          SoapResponseReader reader = new SoapResponseReader(context);
          reader.U("text/xml; charset=utf-8");
          // Maps XPaths in the reply to column names; the fault paths let a SOAP fault come back
          // as a row with errorcode and exceptionMessage instead of failing to parse.
          ColumnDictionary paths = new ColumnDictionary();
          paths.d((object)"/soapenv:Envelope/soapenv:Body/loginResponse/result/sessionId", (object)"sessionid");
          paths.d((object)"/soapenv:Envelope/soapenv:Body/loginResponse/result/serverUrl", (object)"serverUrl");
          paths.d((object)"/soapenv:Envelope/soapenv:Body/loginResponse/result/metadataServerUrl", (object)"metadataServerUrl");
          paths.d((object)"/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", (object)"errorcode");
          paths.d((object)"/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", (object)"exceptionMessage");
          reader.R(paths, new ItemList<string>(), false);
          reader.t(response);
          ItemList<IOptionBag> results = reader.b();
          // An empty result list means the reply had none of the mapped paths, which is reported
          // as a bad login URL.
          flag = results.Pk() <= 0;
          if (!flag) {
            IOptionBag result = results.lM(0);
            flag = result.Gk("errorcode") != null;
            if (!flag) {
              this.ServerUrl = result.Gk("serverurl");
              this.SessionId = result.Gk("sessionid");
              // When the reply has no metadata URL, yi is handed a URL derived from the server URL
              // by BuildServiceUrl.
              this.MetadataServerUrl = SafeStringUtil.yi(result.Gk("metadataServerUrl"), BuildServiceUrl(context, this.ServerUrl));
            } else {
              error = result.Gk("exceptionMessage");
            }
          } else {
            error = "Unable to login. Please check the Login Url.";
          }
          // Response parts and binary response are read before Reset so they come from this login
          // exchange.
          this.G = this.EnvelopeWriter.GetResponseParts();
          base.D = this.EnvelopeWriter.GetBinaryResponse();
          this.EnvelopeWriter.Reset();
        } else {
          error = "Login failed: You must provide a user and password to login.";
        }
      } else {
        error = SafeStringUtil.kP("Login failed: {0} authentication failed.", authScheme);
      }
      flag = error != null;
      if (flag) {
        throw SalesforceConnector.ErrorMessages.CreateException("LoginException", error, new object[0]);
      }
    }
    
    /// <summary>
    /// Dispatches on action: each branch names the SOAP operation, writes its body (unless a raw
    /// 'soapbody' is supplied) and picks the XPath of the result records; after that, the shared
    /// headers are added, the request is sent and the reply is parsed record by record.
    /// </summary>
    public void RunOperation(IExecutionContext context, string action, string objectName) {
      // Must come first: it fills SessionId and ServerUrl, logging in if needed, and resets the
      // builder before the endpoint is set.
      EnsureSession(context);
      this.EnvelopeWriter.SetNamespaceUri(GetNamespaceUri(context));
      this.EnvelopeWriter.SetLocation("");
      this.EnvelopeWriter.SetEndpointUrl(this.ServerUrl);
      string header;
      string resultPath = null;
      bool hasMultipleRows = false;
      bool hasSoapBody = false;
      // A 'soapbody' value replaces the generated body; every branch then skips its own body
      // writing but still sets resultPath.
      bool flag = SafeStringUtil.Pd(context.AX("soapbody"));
      if (!flag) {
        this.EnvelopeWriter.SetRawBody(context.AX("soapbody"));
        hasSoapBody = true;
      }
      flag = !action.Equals("add");
      if (!flag) {
        flag = hasSoapBody;
        if (!flag) {
          // Multi-row mode is chosen as soon as any 'new:*' column gives Au greater than zero;
          // otherwise the single-record writer or the raw XMLBatchContent is used.
          string[] columns = context.IY().GJ("new:*");
          for (int i = 0; i < columns.Length; i++) {
            flag = context.Au(columns[i]) > 0;
            if (flag) {
              hasMultipleRows = true;
              break;
            }
          }
          this.EnvelopeWriter.SetOperationName("create");
          flag = !hasMultipleRows;
          if (!flag) {
            WriteUpdateRows(context, objectName);
          } else {
            flag = SafeStringUtil.Pd(context.AX("XMLBatchContent")) || this.skipBatchContent;
            if (!flag) {
              this.EnvelopeWriter.AddRawContent(context.AX("XMLBatchContent"));
            } else {
              WriteObjectFields(context, objectName);
            }
          }
        }
        resultPath = "/soapenv:Envelope/soapenv:Body/createResponse/result";
      } else {
        flag = !action.Equals("update");
        if (!flag) {
          flag = hasSoapBody;
          if (!flag) {
            this.EnvelopeWriter.SetOperationName("update");
            // Exactly one id takes the single-record path with an explicit Id element; zero or
            // several ids go to WriteUpdateRows, which checks that the id count matches the row
            // count.
            flag = !(context.Au("id") == 1);
            if (!flag) {
              this.EnvelopeWriter.AddRawContent("<ns:Id>" + SafeStringUtil.PS(context.AX("id")) + "</ns:Id>");
              WriteObjectFields(context, objectName);
            } else {
              hasMultipleRows = true;
              WriteUpdateRows(context, objectName);
            }
          }
          resultPath = "/soapenv:Envelope/soapenv:Body/updateResponse/result";
        } else {
          flag = !action.Equals("upsert");
          if (!flag) {
            flag = hasSoapBody;
            if (!flag) {
              string[] columns = context.IY().GJ("new:*");
              for (int i = 0; i < columns.Length; i++) {
                flag = context.Au(columns[i]) > 0;
                if (flag) {
                  hasMultipleRows = true;
                  break;
                }
              }
              this.EnvelopeWriter.SetOperationName("upsert");
              // upsert also sends the name of the external ID field taken from 'externalidcolumn'.
              this.EnvelopeWriter.AddParameter("externalIDFieldName", context.AX("externalidcolumn"));
              flag = !hasMultipleRows;
              if (!flag) {
                WriteUpdateRows(context, objectName);
              } else {
                WriteObjectFields(context, objectName);
              }
            }
            resultPath = "/soapenv:Envelope/soapenv:Body/upsertResponse/result";
          } else {
            flag = !action.Equals("delete");
            if (!flag) {
              // isUndelete changes both the operation name and the result path, while reusing the
              // same list of ids.
              bool isUndelete = SafeStringUtil.yH(context.AX("isUndelete"), false);
              flag = hasSoapBody;
              if (!flag) {
                this.EnvelopeWriter.SetOperationName(isUndelete ? "undelete" : "delete");
                // One 'ids' element is written per id value, so several ids are deleted in one
                // call.
                for (int i = 0; i < context.Au("id"); i++) {
                  this.EnvelopeWriter.AddElement("ids", context.sV("id", i));
                }
                flag = context.Au("id") <= 1;
                if (!flag) {
                  hasMultipleRows = true;
                }
              }
              resultPath = "/soapenv:Envelope/soapenv:Body/deleteResponse/result";
              flag = !isUndelete;
              if (!flag) {
                resultPath = "/soapenv:Envelope/soapenv:Body/undeleteResponse/result";
              }
            } else {
              flag = !action.Equals("query");
              if (!flag) {
                flag = hasSoapBody;
                if (!flag) {
                  this.EnvelopeWriter.SetOperationName("query");
                  flag = SafeStringUtil.Pd(context.AX("batchsize"));
                  if (!flag) {
                    // QueryOptions is added to the header here, and the header is read back again
                    // below, so the batch size survives when the session and call-option headers
                    // are appended.
                    header = this.EnvelopeWriter.GetHeaderXml();
                    header = header + "<QueryOptions><batchSize>" + SafeStringUtil.PS(context.AX("batchsize")) + "</batchSize></QueryOptions>";
                    this.EnvelopeWriter.SetHeaderXml(header);
                  }
                  this.EnvelopeWriter.AddElement("queryString", context.AX("query"));
                }
                resultPath = "/soapenv:Envelope/soapenv:Body/queryResponse/result/records";
              } else {
                flag = !action.Equals("getDeleted");
                if (!flag) {
                  flag = hasSoapBody;
                  if (!flag) {
                    this.EnvelopeWriter.SetOperationName("getDeleted");
                    this.EnvelopeWriter.AddElement("sObjectType", objectName);
                    this.EnvelopeWriter.AddElement("startDate", context.AX("startdate"));
                    this.EnvelopeWriter.AddElement("endDate", context.AX("enddate"));
                  }
                  resultPath = "/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords";
                } else {
                  throw SalesforceConnector.ErrorMessages.CreateException("SoapException", "Invalid action type.", new object[0]);
                }
              }
            }
          }
        }
      }
      // Common part for every action: namespace, session header, the optional AllOrNone and
      // CallOptions headers, then the send.
      this.EnvelopeWriter.AddDefaultNamespace(GetNamespaceUri(context));
      header = this.EnvelopeWriter.GetHeaderXml();
      header += this.BuildSessionHeader(context, this.SessionId);
      // The AllOrNone header is added only when the value passes both the Pd and yH checks;
      // otherwise no header is sent at all.
      flag = SafeStringUtil.Pd(context.AX("AllOrNone")) || !SafeStringUtil.yH(context.AX("AllOrNone"), false);
      if (!flag) {
        header = header + "<AllOrNoneHeader><allOrNone>" + SafeStringUtil.yH(context.AX("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
      }
      flag = SafeStringUtil.Pd(context.AX("calloptionsclient"));
      if (!flag) {
        header += this.BuildCallOptions(context, context.AX("calloptionsclient"));
      }
      this.EnvelopeWriter.SetHeaderXml(header);
      this.EnvelopeWriter.SetBufferResponse(true);
      this.EnvelopeWriter.SendDefault();
      string response = this.EnvelopeWriter.GetResponseText();
      this.EnvelopeWriter.SetBufferResponse(false);
      // Error state is cleared before parsing so HandleResponseRecord starts fresh for this
      // response.
      this.ErrorMessages = new QueryTextBuilder();
      this.HasSoapError = false;
      this.ThrowsSoapErrors = SafeStringUtil.yH(context.AX("throwsoaperrors"), true);
      
      SoapResponseReader reader = new SoapResponseReader(context);
      reader.U("text/xml; charset=utf-8");
      // Passes this instance to the reader as its IBulkResultListener before the records at
      // resultPath are read.
      reader.v((IBulkResultListener)this);
      reader.U(response, (ColumnDictionary)null, resultPath, true);
      // One exception holding every collected message is thrown, and only when some record failed
      // and ThrowsSoapErrors is true; otherwise the failed records remain in the results.
      flag = !this.HasSoapError || !this.ThrowsSoapErrors;
      if (!flag) {
        throw new SalesforceJobException(this.ErrorMessages.ToString());
      }
      this.G = this.EnvelopeWriter.GetResponseParts();
      base.D = this.EnvelopeWriter.GetBinaryResponse();
      this.EnvelopeWriter.Reset();
    }
    
    public void OnResultsReceived(ItemList<IOptionBag> results) {
    }

    /// <summary>
    /// Handles one parsed result record: a failed record (status code present, success not true)
    /// adds its text to ErrorMessages and is not passed to IM, while every other record, or every
    /// record when ThrowsSoapErrors is false, goes to context.IM.
    /// </summary>
    public void HandleResponseRecord(IExecutionContext context) {
      IOptionBag record = context.IN();
      string statusCode = record.Gk("errors_statuscode");
      bool flag = statusCode == null || !this.ThrowsSoapErrors;
      if (!flag) {
        flag = SafeStringUtil.yH(record.Gk("success"), false);
        if (!flag) {
          this.HasSoapError = true;
          // For status code "INVALID_FIELD" and message "bad field" the pieces passed are
          // "INVALID_FIELD", ":", "bad field", ". ", so several failures read as one sentence
          // each.
          this.ErrorMessages.GD(statusCode);
          string message = record.Gk("errors_message");
          flag = SafeStringUtil.Pd(message);
          if (!flag) {
            this.ErrorMessages.GD(":").GD(message);
          }
          this.ErrorMessages.GD(". ");
        } else {
          context.IM();
        }
      } else {
        context.IM();
      }
    }

    /// <summary>
    /// Writes one sObject for a single record: an sObjects wrapper typed with the object name, one
    /// element per 'new:*' column, then polymorphic relationship elements and an optional Body.
    /// </summary>
    public void WriteObjectFields(IExecutionContext context, string objectName) {
      this.EnvelopeWriter.AddWrapperElement("sObjects", "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + SafeStringUtil.PX(objectName) + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'");
      string[] columns = context.IY().GJ("new:*");
      columns = SafeStringUtil.Gk(columns);
      for (int i = 0; i < columns.Length; i++) {
        string column = columns[i];
        bool hasValue = !SafeStringUtil.Pd(context.AX(column));
        // A column with no value is written as fieldsToNull, so the field is cleared rather than
        // left out; TP is given 4, the length of the 'new:' prefix.
        if (!hasValue) {
          this.EnvelopeWriter.AddRawContent("<ns:fieldsToNull>" + SafeStringUtil.PX(ColumnPathHelper.TP(column, 4)) + "</ns:fieldsToNull>");
        } else {
          // Values of columns ending in "__r" are inserted without PS, so a relationship column
          // can carry nested XML; all other values go through PS.
          this.EnvelopeWriter.AddRawContent("<ns:" + SafeStringUtil.PX(ColumnPathHelper.TP(column, 4)) + ">" + ((!column.EndsWith("__r")) ? SafeStringUtil.PS(context.AX(column)) : context.AX(column)) + "</ns:" + SafeStringUtil.PX(ColumnPathHelper.TP(column, 4)) + ">");
        }
      }
      // Each index of the polymorphic settings becomes an element typed with polymorphicFieldType
      // that wraps the external-ID field and its value.
      int polymorphicCount = context.IY().Gw("polymorphicRelationshipName");
      for (int i = 0; i < polymorphicCount; i++) {
        string relationName = context.IY().TM("polymorphicRelationshipName", i);
        string fieldValue = context.IY().TM("polymorphicFieldValue", i);
        string fieldType = context.IY().TM("polymorphicFieldType", i);
        string externalFieldName = context.IY().TM("polymorphicExternalFieldName", i);
        this.EnvelopeWriter.AddRawContent("<ns:" + SafeStringUtil.PX(relationName) + " xsi:type='ns:" + SafeStringUtil.PX(fieldType) + "'> <ns:" + SafeStringUtil.PX(externalFieldName) + ">" + SafeStringUtil.PS(fieldValue) + "</ns:" + SafeStringUtil.PX(externalFieldName) + "></ns:" + SafeStringUtil.PX(relationName) + ">");
      }
      // fileData is placed in Body as given and takes precedence; only when it is absent is 'file'
      // read and base64-encoded by EncodeFileContent.
      bool flag = !SafeStringUtil.Pd(context.AX("fileData"));
      if (!flag) {
        flag = SafeStringUtil.Pd(context.AX("file"));
        if (!flag) {
          this.EnvelopeWriter.AddRawContent("<ns:Body>" + this.EncodeFileContent(context, context.AX("file")) + "</ns:Body>");
        }
      } else {
        this.EnvelopeWriter.AddRawContent("<ns:Body>" + context.AX("fileData") + "</ns:Body>");
      }
    }
    
    /// <summary>
    /// Writes one sObjects element per row for a multi-row create, update or upsert; the row count
    /// is the largest Au over the 'new:*' columns, and shorter columns are simply skipped for the
    /// later rows.
    /// </summary>
    public void WriteUpdateRows(IExecutionContext context, string objectName) {
      string[] columns = context.IY().GJ("new:*");
      bool[] isRelation = new bool[columns.Length];
      int rowCount = 0;
      int row;
      string column;
      string value;
      int polymorphicCount;
      string relationName;
      string fieldValue;
      string fieldType;
      string externalFieldName;
      bool flag;
      for (int i = 0; i < columns.Length; i++) {
        flag = context.Au(columns[i]) <= rowCount;
        if (!flag) {
          rowCount = context.Au(columns[i]);
        }
        // Relation columns end in "__r" or "@evdefen_relation" and are written without PS; the
        // second suffix is also cut from the element name.
        isRelation[i] = (columns[i].EndsWith("__r") || columns[i].EndsWith("@evdefen_relation"));
      }
      
      bool useIds = false;
      // Ids are written per row only when there are more than one and their count equals rowCount;
      // for example, 3 rows with 2 ids throw the QueryException, while 3 rows with 1 id write no
      // Id elements.
      flag = !(context.Au("id") > 1 && context.Au("id") == rowCount);
      if (!flag) {
        useIds = true;
      } else {
        flag = (context.Au("id") <= 1 || context.Au("id") == rowCount);
        if (!flag) {
          throw SalesforceConnector.ErrorMessages.CreateException("QueryException", "The number of input rows does not match the number of input id's! Please make sure that there is an id for each updated row.", new object[0]);
        }
      }
      for (row = 0; row < rowCount; row++) {
        this.EnvelopeWriter.AddRawContent("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + SafeStringUtil.PX(objectName) + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");
        flag = !useIds;
        if (!flag) {
          this.EnvelopeWriter.AddRawContent("<ns:Id>" + SafeStringUtil.PS(context.sV("id", row)) + "</ns:Id>");
        }
        for (int i = 0; i < columns.Length; i++) {
          flag = context.Au(columns[i]) > row;
          if (!flag) {
          } else {
            column = columns[i];
            value = context.sV(column, row);
            flag = !SafeStringUtil.Pd(value);
            if (!flag) {
              // An empty value becomes fieldsToNull only when the matching 'null:' column has
              // "true" for this row; without that flag the field is left out.
              flag = !(context.Au("null:" + ColumnPathHelper.TP(column, 4)) > row && !SafeStringUtil.Pd(context.sV("null:" + ColumnPathHelper.TP(column, 4), row)) && context.sV("null:" + ColumnPathHelper.TP(column, 4), row).Equals("true"));
              if (!flag) {
                this.EnvelopeWriter.AddRawContent("<ns:fieldsToNull>" + SafeStringUtil.PX(ColumnPathHelper.TP(column, 4)) + "</ns:fieldsToNull>");
              }
            } else {
              flag = !(isRelation[i] && columns[i].EndsWith("@evdefen_relation"));
              if (!flag) {
                column = columns[i].Substring(0, columns[i].IndexOf("@evdefen_relation"));
              }
              this.EnvelopeWriter.AddRawContent("<ns:" + SafeStringUtil.PX(ColumnPathHelper.TP(column, 4)) + ">" + ((!isRelation[i]) ? SafeStringUtil.PS(value) : value) + "</ns:" + SafeStringUtil.PX(ColumnPathHelper.TP(column, 4)) + ">");
            }
          }
        }
        
        // The polymorphic relationship elements are not indexed by row, so the same ones are
        // repeated inside every sObjects element.
        polymorphicCount = context.IY().Gw("polymorphicRelationshipName");
        for (int index = 0; index < polymorphicCount; index++) {
          relationName = context.IY().TM("polymorphicRelationshipName", index);
          fieldValue = context.IY().TM("polymorphicFieldValue", index);
          fieldType = context.IY().TM("polymorphicFieldType", index);
          externalFieldName = context.IY().TM("polymorphicExternalFieldName", index);
          this.EnvelopeWriter.AddRawContent("<ns:" + SafeStringUtil.PX(relationName) + " xsi:type='ns:" + SafeStringUtil.PX(fieldType) + "'> <ns:" + SafeStringUtil.PX(externalFieldName) + ">" + SafeStringUtil.PS(fieldValue) + "</ns:" + SafeStringUtil.PX(externalFieldName) + "></ns:" + SafeStringUtil.PX(relationName) + ">");
        }
        
        // Every row but the last is closed here; the last stays open so the Body element below
        // lands inside it, and it is closed at the end.
        if (row < rowCount - 1) {
          this.EnvelopeWriter.AddRawContent("</sObjects>");
        }
      }
      
      flag = !SafeStringUtil.Pd(context.AX("fileData"));
      if (!flag) {
        flag = SafeStringUtil.Pd(context.AX("file"));
        if (!flag) {
          this.EnvelopeWriter.AddRawContent("<ns:Body>" + this.EncodeFileContent(context, context.AX("file")) + "</ns:Body>");
        }
      } else {
        this.EnvelopeWriter.AddRawContent("<ns:Body>" + context.AX("fileData") + "</ns:Body>");
      }
      // With no rows, no sObjects element was opened, so none is closed, though a Body may still
      // have been written.
      if (rowCount > 0) {
        this.EnvelopeWriter.AddRawContent("</sObjects>");
      }
    }
    
    /// <summary>
    /// Adds the CallOptions header to the builder only when a client name is given; Login uses it
    /// because its request is built on the shared builder without RunOperation's header step.
    /// </summary>
    public void WriteCallOptions(IExecutionContext context, SoapRequestBuilder builder, string client) {
      bool flag = SafeStringUtil.Pd(client);
      if (!flag) {
        string header = builder.GetHeaderXml();
        header += this.BuildCallOptions(context, client);
        builder.SetHeaderXml(header);
      }
    }
    
    /// <summary>
    /// Tooling API requests and enterprise API requests use different SOAP namespaces; this flag is
    /// the only thing that decides which one is used.
    /// </summary>
    public static string GetApiNamespace(bool useToolingApi) {
      string ns = useToolingApi ? "urn:tooling.soap.sforce.com" : "urn:enterprise.soap.sforce.com";
      return ns;
    }
    
    /// <summary>
    /// The choice comes from the connection's 'usetoolingapi' setting through Yh, with false as its
    /// second argument.
    /// </summary>
    public string GetNamespaceUri(IExecutionContext context) {
      string ns = SalesforceSoapClient.GetApiNamespace(((ConfigProvider)context.Ar("connection")).Yh("usetoolingapi", false));
      return ns;
    }
    
    /// <summary>
    /// The session id is placed between the tags exactly as given, inside the API namespace chosen
    /// for this connection.
    /// </summary>
    public string BuildSessionHeader(IExecutionContext context, string sessionId) {
      string header = "<SessionHeader xmlns=\"" + this.GetNamespaceUri(context) + "\"><sessionId>" + sessionId + "</sessionId></SessionHeader>";
      return header;
    }
    
    public string BuildCallOptions(IExecutionContext context, string client) {
      string header = "<CallOptions xmlns=\"" + this.GetNamespaceUri(context) + "\"><client>" + client + "</client></CallOptions>";
      return header;
    }
    
    /// <summary>
    /// Passes '/T/' for the tooling API or '/c/' for the enterprise API, together with '/m/', to yi
    /// along with the server URL; Login uses the result when no metadata URL is returned.
    /// </summary>
    public static string BuildServiceUrl(IExecutionContext context, string serverUrl) {
      string url = ((ConfigProvider)context.Ar("connection")).Yh("usetoolingapi", false) ? SafeStringUtil.yi(serverUrl, "/T/", "/m/") : SafeStringUtil.yi(serverUrl, "/c/", "/m/");
      return url;
    }
    
    /// <summary>
    /// Any exception while reading 'decoderReplacementString' is swallowed, and null is returned.
    /// </summary>
    public static string GetDecoderReplacement(IExecutionContext context) {
      try {
        return context.AX("decoderReplacementString");
      } catch (Exception) {
      }
      return null;
    }
    
    /// <summary>
    /// Reports MFA as required only for a connection whose sG("") value matches "okta" by yA and
    /// which has SSOProperties, and only when some parsed attribute's B matches "mfatype".
    /// </summary>
    public static bool IsMfaRequired(IConnection connection) {
      bool flag = !SafeStringUtil.yA(connection.sG(""), "okta") || SafeStringUtil.Pd(connection.sG("SSOProperties"));
      if (!flag) {
        string properties = connection.sG("SSOProperties");
        bool required = false;
        try {
          SsoPropertyReader reader = new SsoPropertyReader(properties);
          
          SsoAttribute attribute;
          // Reads attributes until XY returns null; if parsing throws, the result keeps whatever
          // was found before the exception.
          while ((attribute = reader.XY()) != null) {
            flag = (attribute.B == null || !SafeStringUtil.yA(attribute.B, "mfatype"));
            if (!flag) {
              required = true;
            }
          }
          
        } catch (Exception) {
        }
        return required;
      }
      return false;
    }
    
    public string EncodeFileContent(IExecutionContext context, string file) {
      // The file's bytes are returned as base64 text so they can be placed inside the XML Body
      // element.
      byte[] data = FileBytes.U(context, file, 2);
      string encoded = "";
      encoded = Convert.ToBase64String(data);
      return encoded;
    }
    
    /// <summary>
    /// Keeps calling S with 50 until SystemClock.U reaches the start value plus the requested
    /// milliseconds; zero or negative values end after the first check.
    /// </summary>
    public void WaitMilliseconds(int milliseconds) {
      long end = SystemClock.U() + milliseconds;
      while (SystemClock.U() < end) {
        SafeStringUtil.S((object)this, 50, true);
      }
      
    }
    
    /// <summary>
    /// Marks a Bulk API job as Closed by sending a jobInfo document to the job's async URL with the
    /// session in the X-SFDC-Session header; it uses the context stored in m, so m must be set
    /// first.
    /// </summary>
    public string CloseJob(string jobId) {
      this.EnsureSession(this.m);
      HttpRequest request = new HttpRequest(this.m.IY());
      string url = SalesforceSoapClient.BuildAsyncJobUrl(this.ServerUrl) + jobId;
      request.Ib("application/xml; charset=UTF-8");
      request.E("X-SFDC-Session", this.SessionId);
      request.XN(url);
      HttpBodyWriter writer = new HttpBodyWriter(request);
      string body = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>";
      string response = null;
      try {
        writer.a(body);
        response = new ISamlHttpClient().O(writer);
      } finally {
        // writer.O runs in finally, even when sending or reading the reply throws.
        writer.O();
      }
      return response;
    }

    protected internal static void ConfigureSessionHeaders(HttpRequest request, bool enable) {
      bool flag = !enable;
      if (!flag) {
        request.IL(true);
      }
      request.IV(true);
      request.LX().Add("SessionId");
      request.Lq().Add("SessionId");
      request.Lq().Add("access_token");
      request.Lq().Add("refresh_token");
    }
    
    /// <summary>
    /// Explicit 'serverurl' and 'sessionid' context values both take precedence over the stored
    /// session; without them, Login runs only when the stored session or server URL is still unset.
    /// </summary>
    protected internal void EnsureSession(IExecutionContext context) {
      bool flag = this.EnvelopeWriter == null;
      if (flag) {
        this.EnvelopeWriter = new SoapRequestBuilder(context);
      }
      flag = (SafeStringUtil.Pd(context.AX("serverurl")) || SafeStringUtil.Pd(context.AX("sessionid")));
      if (!flag) {
        this.ServerUrl = context.AX("serverurl");
        this.SessionId = context.AX("sessionid");
      } else {
        flag = (!SafeStringUtil.Pd(this.SessionId) && !SafeStringUtil.Pd(this.ServerUrl));
        if (!flag) {
          this.Login(context);
        }
      }
      // Reset always runs, even right after Login, so callers always start building on a builder
      // that has been reset.
      this.EnvelopeWriter.Reset();
    }

    /// <summary>
    /// With 'passthroughbasiccount' set, j is called; otherwise the listed 'passthroughoutputcols'
    /// values are passed to U in input order.
    /// </summary>
    protected internal OutputColumnBuilder CreatePassthroughOutput() {
      OutputColumnBuilder output = new OutputColumnBuilder(this.m);
      bool basicCount = SafeStringUtil.yH(this.m.AX("passthroughbasiccount"), false);
      if (!basicCount) {
        string[] columns = new string[this.m.Au("passthroughoutputcols")];
        for (int i = 0; i < columns.Length; i++) {
          columns[i] = this.m.sV("passthroughoutputcols", i);
        }
        
        output.U(columns);
      } else {
        output.j();
      }
      return output;
    }
    
    protected internal static string BuildAsyncJobUrl(string serverUrl) {
      bool hasTrailingSegment = serverUrl.IndexOf("/c/") + 3 < serverUrl.LastIndexOf("/");
      string url = ColumnPathHelper.d(serverUrl, 0, serverUrl.IndexOf("/Soap/")) + "/async/" + ((!hasTrailingSegment) ? ColumnPathHelper.TP(serverUrl, serverUrl.IndexOf("/c/") + 3) : ColumnPathHelper.d(serverUrl, serverUrl.IndexOf("/c/") + 3, serverUrl.LastIndexOf("/"))) + "/job/";
      return url;
    }
    
    protected internal void ParseRecords(IExecutionContext context, BatchPayload payload, string path) {
      this.ParseRecordTree(context, payload, path, path, "", true, "");
    }
    
    protected internal void ParseSuccessRecords(IExecutionContext context, BatchPayload payload, string path, bool outputRecord, string procedureName) {
      this.ParseRecordTree(context, payload, path, path, "", outputRecord, procedureName);
    }
    
    /// <summary>
    /// Walks the payload tree below path: child paths are path + "/[n]" with n counting from 1, and
    /// nn(path) is called again after each child so the next child starts from the parent.
    /// </summary>
    protected internal void ParseRecordTree(IExecutionContext context, BatchPayload payload, string path, string rootPath, string prefix, bool outputRecord, string procedureName) {
      payload.nn(path);
      bool usePrefix = false;
      // Compares the positions of the last slash in the current path and in rootPath to decide
      // whether nested names get a prefix; the first call, where both are the same path, does use
      // prefixes.
      bool flag = payload.R().LastIndexOf("/") < rootPath.LastIndexOf("/");
      if (!flag) {
        usePrefix = true;
      }
      int childCount = payload.x();
      for (int i = 0; i < childCount; i++) {
        payload.nn(path + "/[" + (i + 1) + "]");
        flag = payload.x() > 0;
        if (!flag) {
          // A node with no children is written to the context under prefix + y(); for prefix
          // "Owner_" and y() "Name" the name is "Owner_Name".
          context.su(prefix + payload.y(), payload.Q());
        } else {
          string childPrefix = prefix;
          flag = !usePrefix;
          if (!flag) {
            childPrefix = prefix + payload.y() + "_";
          }
          this.ParseRecordTree(context, payload, path + "/[" + (i + 1) + "]", rootPath, childPrefix, outputRecord, procedureName);
        }
        payload.nn(path);
      }
      
      flag = SafeStringUtil.Pd(procedureName);
      if (!flag) {
        this.LoadProcedureParameters(context, (ConfigProvider)null, procedureName);
      }
      // A record is emitted only when the current path's last slash matches rootPath's, so the
      // recursive calls on children never emit one, and only when outputRecord is true.
      flag = (payload.R().LastIndexOf("/") != rootPath.LastIndexOf("/") || !outputRecord);
      if (!flag) {
        context.IM();
      }
    }
    /// <summary>
    /// Rebuilds the current row as stored-procedure parameters: the row is copied to input, cleared
    /// with Ge("*"), and refilled only for parameters whose g() is 6, with names made lower case.
    /// </summary>
    protected internal void LoadProcedureParameters(IExecutionContext context, ConfigProvider connection, string procedureName) {
      try {
        bool flag = connection != null;
        if (!flag) {
          connection = (ConfigProvider)context.Ar("connection");
        }
        IOptionBag input = context.Ih();
        SafeStringUtil.yz(context.IN(), input, false);
        GroupInfo[] parameters = connection.j(connection.TY(), connection.TN(), procedureName).L();
        context.IN().Ge("*");
        for (int i = 0; i < parameters.Length; i++) {
          flag = !(parameters[i].g() == 6);
          if (!flag) {
            string name = parameters[i].b().ToLower();
            string internalName = parameters[i].FM("other:internalname");
            // The value stored under the parameter's internal name is used when it exists;
            // otherwise the parameter's own name is looked up.
            flag = (SafeStringUtil.Pd(internalName) || SafeStringUtil.Pd(input.Gk(internalName)));
            if (!flag) {
              context.su(name, input.Gk(internalName));
            } else {
              context.su(name, input.Gk(name));
            }
          }
        }
      } catch (Exception) {
        connection.YN("Error when listing stored procedure parameters", 1);
      }
    }

    /// <summary>
    /// Stores the session id and server URL as the seventh and eighth of nine values in the
    /// IBulkSession.o entry, reusing that entry through R when b finds it and calling W otherwise;
    /// any exception is swallowed.
    /// </summary>
    protected internal void SaveSessionState(ConfigProvider config, string sessionId, string serverUrl) {
      try {
        IBulkSession session = config.Vw();
        bool flag = !session.b(IBulkSession.o);
        if (!flag) {
          session.R(IBulkSession.o);
        } else {
          session.W();
        }
        ResultList row = new ResultList();
        row.Add((object)"true");
        row.Add((object)null);
        row.Add((object)null);
        row.Add((object)null);
        row.Add((object)"0");
        row.Add((object)null);
        row.Add((object)sessionId);
        row.Add((object)serverUrl);
        row.Add((object)null);
        session.S(IBulkSession.o, row);
      } catch (Exception) {
      }
    }
    
    /// <summary>
    /// Checks the 'isdeleted' node first and 'isarchived' only when that is not true; if both are
    /// false or the lookup throws, the ArchiveMode option decides.
    /// </summary>
    protected internal bool IsDeletedOrArchived(IOptionBag options, ExecutionResult result) {
      bool deleted = false;
      bool flag = (result == null || result.L().Ph() == null);
      if (!flag) {
        try {
          IReportFilterNode node = MetadataHelper.L(result.L().Ph(), "isdeleted", false);
          flag = node == null;
          if (!flag) {
            deleted = node.PX().n(false);
          }
          flag = deleted;
          if (!flag) {
            node = MetadataHelper.L(result.L().Ph(), "isarchived", false);
            deleted = node.PX().n(false);
          }
        } catch (Exception) {
        }
      }
      flag = deleted;
      if (!flag) {
        deleted = SafeStringUtil.yH(options.Gk("ArchiveMode"), false);
      }
      bool isDeleted = deleted;
      return isDeleted;
    }

    /// <summary>
    /// Shared by every instance because it is static; each constructor call assigns it again.
    /// </summary>
    public static string SslOutputDefinitions = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";

  }

  /// <summary>
  /// Job step that sets a Bulk API job's state to Aborted and writes the returned jobInfo fields as
  /// one output record.
  /// </summary>
  internal class AbortJobStep : SalesforceSoapClient, IOperation {
    public string GetErrorMessage() {
      string message = null;
      return message;
    }
    
    public void ExecuteAbortJob(IExecutionContext context) {
      this.m = context;
      // The job id comes from the 'id' attribute; without it an error with code "300" naming Id
      // and AbortJob is thrown before any request is built.
      string jobId = this.m.AX("id");
      bool flag = !SafeStringUtil.Pd(jobId);
      if (!flag) {
        string code = "300";
        string format = "The attribute {0} is required by {1}.";
        object[] args = new object[2];
        args[0] = "Id";
        args[1] = "AbortJob";
        throw SalesforceConnector.ErrorMessages.CreateException(code, format, args);
      }
      this.EnsureSession(context);
      string body = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Aborted</state></jobInfo>";
      string url = SalesforceSoapClient.BuildAsyncJobUrl(this.ServerUrl) + jobId;
      HttpRequest request = new HttpRequest(this.m.IY());
      request.XN(url);
      request.Ib("application/xml; charset=UTF-8");
      request.E("X-SFDC-Session", this.SessionId);
      ISamlHttpClient client = new ISamlHttpClient();
      HttpBodyWriter writer = new HttpBodyWriter(request);
      try {
        writer.d((IBulkResponseListener)client);
        writer.a(body);
        writer.L();
        string response = client.g();
        BatchPayload payload = new BatchPayload();
        payload.ni(response);
        // The reply is parsed from /jobInfo as one record and also passed through
        // LoadProcedureParameters for the "AbortJob" procedure.
        this.ParseSuccessRecords(context, payload, "/jobInfo", true, "AbortJob");
      } finally {
        writer.O();
      }
    }
  }

  /// <summary>
  /// Step that creates one or more records of the object named by 'objectname' through
  /// RunOperation's add branch.
  /// </summary>
  internal class AddRecordStep : SalesforceSoapClient, IOperation {
    public string GetErrorMessage() {
      string message = null;
      return message;
    }
    
    public void ExecuteAddRecord(IExecutionContext context) {
      bool flag = !SafeStringUtil.Pd(context.AX("objectname"));
      if (!flag) {
        throw SalesforceConnector.ErrorMessages.CreateException("QueryException", "The 'objectname' input attribute must be specified.", new object[0]);
      }
      // m is set before RunOperation so members that use the stored context, such as CloseJob and
      // CreatePassthroughOutput, see this call's context.
      this.m = context;
      this.RunOperation(context, "add", context.AX("objectname"));
    }
  }
}
