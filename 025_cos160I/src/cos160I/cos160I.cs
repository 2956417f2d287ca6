/*
 * Implements provider commands that read named inputs from an IRequest, work through a Connection,
 * and emit the result rows back onto the request. TableColumnsCommand and TablesCommand configure
 * and prepare a Connection, fetch metadata, call d.se() in a finally block, and only then write
 * out each record. The query and statement commands delegate straight to QueryRunner and
 * StatementRunner. ScriptRegistry serves script texts that are built once per process in its
 * static constructor, keyed first by upper-cased product name and then by upper-cased script file
 * name. ProviderCapabilities lazily builds and caches a feature-name set and an operator list that
 * all callers share.
 */
namespace cos160I {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  
  using System.Xml.Serialization;
  
  
  using System.Windows.Forms.Design;
  using System.Windows.Forms;
  
  
  
  
  /// <summary>
  /// Lists the columns of one table. It returns an empty description string, unlike the other
  /// commands, which return an info XML block.
  /// </summary>
  internal class TableColumnsCommand : ICommand {
    
    public string  GetDescription() {
      string c = "";
      return c;
    }
    
    public void  Execute(IRequest c) {
      // The Connection is created outside the try so that the finally block can reach it even when
      // input checks fail.
      Connection d = new Connection();
      NameCollection<DataRecord> e = null;
      bool f;
      bool g;
      
      string h;
      string i;
      
      try {
        // Defaults: pseudocolumn listing is off and sysresults is on, so only an explicit false
        // sysresults input reaches the deprecation error.
        f = false;
        g = true;
        
        h = c.sj(Connection.i);
        i = c.sj("query:table");
        
        // This and the table check throw inside the try, so the caller sees them wrapped by
        // ErrorFactory.U with the "Unable to get table columns." prefix.
        if ((h == null)) {
          throw new System.Exception("Connection ID must be specified to get table columns.");
        }
        
        if ((i == null)) {
          throw new System.Exception("The table must be specified to get table columns.");
        }
        
        // The connection is set up from the connection ID before the prepare step below runs.
        d.iw(h);
        
        if (!d.sZ()) {
          d.si();
        }
        
        // An absent listpseudocolumns input keeps the false default; only a present value is
        // converted by ValueConverter.U.
        if ((c.sj("listpseudocolumns") != null)) {
          f = ValueConverter.U(c.sj("listpseudocolumns"));
        }
        
        // Pseudocolumn listing takes a separate call, d.sw, and ignores sysresults entirely.
        if (f) {
          e = d.sw(i);
        }
        else {
          if ((c.sj("sysresults") != null)) {
            g = ValueConverter.U(c.sj("sysresults"));
          }
          
          if (g) {
            // The standard listing passes the table name, ListMode.Standard, true and false to
            // d.y.
            e = d.y(i, ProviderFacade.ListMode.Standard, true, false);
          }
          else {
            // An explicit false sysresults lands here; the CommandException is then caught and
            // rewrapped by the catch below.
            throw new CommandException("getTableColumns", "The sysresults input is deprecated.");
          }
        }
      }
      catch (System.Exception j) {
        // Every failure in the try, including the input checks above, becomes one error with code
        // adoGetTableColumns; the inner text comes from ExceptionFormatter.c.
        throw ErrorFactory.U("adoGetTableColumns", "Unable to get table columns. {0}", new object[] { ExceptionFormatter.c(j) });
      }
      finally {
        try {
          // Runs on success and on failure. If it throws, its CommandException replaces any error
          // already leaving the try, so the original message is lost in that case.
          d.se();
        }
        catch (System.Exception j) {
          throw new CommandException("adoGetTableColumns", j.Message);
        }
      }
      
      // Rows are emitted only after the finally step has run, and only when the fetch succeeded; a
      // null result emits nothing.
      if ((e != null)) {
        using (RowEnumerator<DataRecord> n = e.W()) {
          while (n.MoveNext()) {
            DataRecord k = n.Current;
            // For each record, c.si().uB(k) is called and then c.sR(), once per row, in
            // enumeration order.
            c.si().uB(k);
            c.sR();
          }
        }
      }
      
    }
    
    public TableColumnsCommand() {
    }
  }
  
  /// <summary>
  /// Adds nothing to TableColumnsCommand; it exists as a separately named command type with the
  /// same behaviour.
  /// </summary>
  internal class TableColumnsCommandExtended : TableColumnsCommand {
    
    public TableColumnsCommandExtended() {
    }
  }
  
  /// <summary>
  /// Lists table descriptors for one connection, optionally narrowed by table name.
  /// </summary>
  internal class TablesCommand : ICommand {
    
    public string  GetDescription() {
      // The info block declares the connection input as required and lists tablename and
      // includinghidden as optional; includinghidden is given a default of true.
      string c = "<rsb:info desc='Gets the table descriptors. Uses the internal cache if applicable.'><ns prefix=" +
      "'ado' name='http://www.scripts.example/ns?AdoOps/'/><input name='" + Connection.i + "' desc='The connection string used to" +
      " initialize a connection.' req='true'/><input name=sysresults desc='Should the listing be as exactly as it" +
      " is from sys_tables scripts?' value='TRUE, FALSE' def='TRUE'/><input name='tablename' desc='The tablename" +
      " used to narrow the results.'/><input name='includinghidden' desc='Determines whether to return the hidden" +
      " tables.' def='true'/><output name='*:*' desc='The table descriptors.'/></rsb:info>";
      return c;
    }
    
    public void  Execute(IRequest c) {
      Connection d = new Connection();
      NameCollection<DataRecord> e = null;
      bool f;
      bool g;
      
      try {
        // Unlike TableColumnsCommand, there is no null check on the connection input; whatever
        // d.iw does with a missing value surfaces through the catch below.
        d.iw(c.sj(Connection.i));
        
        if (!d.sZ()) {
          d.si();
        }
        
        // Both flags are converted even when the input is absent, so the outcome for a missing
        // sysresults or includinghidden depends on what ValueConverter.U returns for null.
        f = ValueConverter.U(c.sj("sysresults"));
        g = ValueConverter.U(c.sj("includinghidden"));
        
        // Asks only for TableKind.Table entries; a null tablename is passed through as is.
        e = d.O(TableKind.Table, c.sj("tablename"), f, g);
      }
      catch (System.Exception h) {
        // Wrapped with code adoGetTables, formatted with ExceptionFormatter.U rather than the .c
        // variant used for table columns.
        throw ErrorFactory.U("adoGetTables", "Unable to get table metadata. Error: {0}", new object[] { ExceptionFormatter.U(h) });
      }
      finally {
        try {
          // As with table columns, an exception here replaces any error thrown from the try.
          d.se();
        }
        catch (System.Exception h) {
          throw new CommandException("adoGetTables", h.Message);
        }
      }
      
      // Records are written with the same per-row c.si().uB / c.sR pair, after the finally step
      // has completed.
      if ((e != null)) {
        using (RowEnumerator<DataRecord> l = e.W()) {
          while (l.MoveNext()) {
            DataRecord i = l.Current;
            c.si().uB(i);
            c.sR();
          }
        }
      }
      
    }
    
    public TablesCommand() {
    }
  }
  
  /// <summary>
  /// Adds nothing to TablesCommand beyond a distinct type name.
  /// </summary>
  internal class TablesCommandExtended : TablesCommand {
    
    public TablesCommandExtended() {
    }
  }
  
  /// <summary>
  /// Base for commands that run SQL text; Initialize does nothing by default and can be overridden
  /// by a subclass.
  /// </summary>
  internal class CommandBase {
    
    public virtual void  Initialize(Connection c) {
    }
    
    public CommandBase() {
    }
  }
  
  /// <summary>
  /// Runs a SELECT through QueryRunner.
  /// </summary>
  internal class ExecuteQueryCommand : CommandBase, ICommand {
    
    public string  GetDescription() {
      // Declares connection and query as required inputs; parameters can be given either as
      // param:* entries or as numbered paramname#, paramvalue# and paramtype# triples.
      string c = "<rsb:info desc='Executes a SELECT query.'><input name='connection' desc='The connection string" +
      " to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' sourc" +
      "e='provider_conn'/><input name='query' desc='The query to be executed.' req='true'/><input name='param:*'" +
      " desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n" +
      "<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The va" +
      "lue of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name=" +
      "'*:*' desc='The results of the query.'/></rsb:info>";
      return c;
    }
    
    public void  Execute(IRequest c) {
      // Passes itself, the whole request and the raw connection input to QueryRunner.Q; no input
      // checking happens here.
      QueryRunner.Q(this, c, c.sj("connection"));
    }
    
    public ExecuteQueryCommand() {
    }
  }
  
  internal class ExecuteQueryCommandExtended : ExecuteQueryCommand {
    
    public ExecuteQueryCommandExtended() {
    }
  }
  
  /// <summary>
  /// Runs INSERT, UPDATE or DELETE through StatementRunner; the info block declares a rows output
  /// plus any other returned values.
  /// </summary>
  internal class ExecuteStatementCommand : CommandBase, ICommand {
    
    public string  GetDescription() {
      string c = "<rsb:info desc='Execute a statement - INSERT, UPDATE or DELETE.'><input name='connection' desc=" +
      "'The connection string to connect to the data source. This syntax of the connection string is same as the SQL" +
      " syntax.' req='true' source='provider_conn'/><input name='query' desc='The statement to be executed.'" +
      " req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this s" +
      "tyle of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> " +
      "\r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  des" +
      "c='The type of the parameter.'/><output name='rows' desc='The number of rows affected by the statement.'" +
      "/><output name='*' desc='The other values returned by the statement. E.g. the Id in case of an insert.'/></" +
      "rsb:info>";
      return c;
    }
    
    public void  Execute(IRequest c) {
      // Mirrors ExecuteQueryCommand.Execute, but hands off to StatementRunner.k.
      StatementRunner.k(this, c, c.sj("connection"));
    }
    
    public ExecuteStatementCommand() {
    }
  }
  
  internal class ExecuteStatementCommandExtended : ExecuteStatementCommand {
    
    public ExecuteStatementCommandExtended() {
    }
  }
  
  /// <summary>
  /// Each instance looks up script text in its own store c; instances are created only through
  /// ForProduct, since the constructor is private.
  /// </summary>
  internal class ScriptRegistry {
    
    /// <summary>
    /// Shared per-process table from upper-cased product name to that product's script store; it is
    /// filled once by the static constructor.
    /// </summary>
    private static KeyedStore<string, KeyedStore<string, string>> awx;
    
    /// <summary>
    /// Starts as an empty store, so a registry for an unknown product finds no scripts.
    /// </summary>
    private KeyedStore<string, string> c = new KeyedStore<string, string>();
    
    private ScriptRegistry() {
    }
    
    /// <summary>
    /// Runs once, before first use. It registers one product, "MSPROJECT", whose store d is filled
    /// below. The script names are upper case because GetScript upper-cases every lookup.
    /// </summary>
    static ScriptRegistry() {
      awx = new KeyedStore<string, KeyedStore<string, string>>();
      KeyedStore<string, string> d = new KeyedStore<string, string>();
      awx.A("MSProject".ToUpper(), d);
      // The connection-test table sets the input prefix to odata and then calls the test
      // operation.
      d.A("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">" +
      "  </rsb:info>    <rsb:set attr=\"_input.prefix\" value=\"odata\"/>" +
      "  <rsb:call op=\"msprojectadoTestConnection\"  in=\"_input\">  </rsb:call></rsb:script>");
      // Dispatches by HTTP-style method: GET to search, MERGE to update, POST to insert, DELETE to
      // delete, each pushing its results.
      d.A("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service." +
      " Normally you do not use this table directly. It is used when you access data from custom lists.\">" +
      "    <attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" />" +
      "    <input name=\"*\" desc=\"Input varies depending on the table.\" />" +
      "    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />" +
      "    <input name=\"Filter\" desc=\"An optional custom filter that can be used instead of the one generated from the query.\"/>" +
      "    <input name=\"QueryOptions\" desc=\"\"/>" +
      "    <input name=\"InlineColumns\" desc=\"In-line columns to return. In-line columns are entities associated with the row.\"/>" +
      "    <input name=\"InlineData\" desc=\"The content of the in-line data. If this parameter is set, the product will parse this data" +
      " instead of getting data from the source.\"/>" +
      "    <input name=\"DirectUrl\" desc=\"A direct URL to get data from. Overrides all other inputs other than InlineData and gets data" +
      " from this URL.\"/>" +
      "  </rsb:info>  <rsb:script method=\"GET\">    <rsb:call op=\"msprojectadoExecuteSearch\" in=\"_input\">" +
      "      <rsb:push/>    </rsb:call>  </rsb:script>" +
      "  <rsb:script method=\"MERGE\">    <rsb:call op=\"msprojectadoExecuteUpdate\" input=\"_input\">" +
      "      <rsb:push />    </rsb:call>  </rsb:script>" +
      "  <rsb:script method=\"POST\">    <rsb:call op=\"msprojectadoExecuteInsert\" input=\"_input\">" +
      "     <rsb:push />    </rsb:call>  </rsb:script>" +
      "  <rsb:script method=\"DELETE\">    <rsb:call op=\"msprojectadoExecuteDelete\" input=\"_input\">" +
      "      <rsb:push />    </rsb:call>    </rsb:script></rsb:script>");
      // Copies the TableName input into global before calling the column operation, and reports a
      // data-source type of Edm.Time as SystemDataType "time".
      d.A("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\">" +
      "      <attr name=\"ColumnName\" desc=\"The name of the column.\" />" +
      "    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />" +
      "    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />" +
      "    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />" +
      "    <attr name=\"Description\" desc=\"The description of the column.\" />" +
      "    <input name=\"TableName\" desc=\"The name of the table to describe.\" />" +
      "  </rsb:info>  <rsb:set attr=\"global.TableName\" value=\"[_input.TableName]\" />" +
      "  <rsb:call op=\"msprojectadoGetColumns\" in=\"global\" output=\"column\" >" +
      "    <rsb:equals attr=\"column.other:DataSourceDataType\" value=\"Edm.Time\">" +
      "      <rsb:set attr=\"column.SystemDataType\" value=\"time\"/>    </rsb:equals>" +
      "    <rsb:push item=column />  </rsb:call></rsb:script>");
      // If the connection's Tables attribute is set, the script enumerates its comma-separated
      // names and skips the entity-listing call entirely.
      d.A("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"sys_tables\" description=\"This lists the available tables.\">" +
      "  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />" +
      "  <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>" +
      "    <rsb:check attr=\"_connection.Tables\">    <rsb:enum list=\"[_connection.Tables]\" sep=\",\">" +
      "      <rsb:set attr=\"table.TableName\" value=\"[_value]\" />      <rsb:push item=\"table\" />    </rsb:enum>" +
      "    <rsb:else>      <rsb:call op=\"msprojectadoListEntities\"  in=\"_input\">" +
      "        <rsb:set attr=\"table.TableName\" value=\"[name]\" />" +
      "        <rsb:set attr=\"table.TableHref\" value=\"[href]\" />" +
      "        <rsb:set attr=\"table.TableKind\" value=\"[kind]\" />" +
      "        <rsb:push item=\"table\" />      </rsb:call>    </rsb:else>  </rsb:check></rsb:script>");
      // Declares the view listing's columns but contains no call, so it produces no rows.
      d.A("SYS_VIEWS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"sys_views\" description=\"This lists the views (called TableName) available.\">" +
      "    <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info></rsb:script>");
      // Copies SourceTable and DestinationTable into the EntitySet inputs when present, then runs
      // the create-association operation.
      d.A("CREATEASSOCIATION.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"CreateAssociation\" description=\"Creates an association between two entities." +
      " This will only work for tables that have in-line columns.\">" +
      "    <input name=\"SourceId\" description=\"The Id of the entity you are listing associations for.\" required=\"true\"/>" +
      "\t\t<input name=\"DestinationId\" description=\"The Id of the entity you are associating with the SourceId.\" required=\"true\"/>" +
      "    <input name=\"SourceTable\" description=\"The table where the SourceId is listed. For example, if the SourceId was" +
      " from a table called Customers, enter: Customers.\" />" +
      "    <input name=\"DestinationTable\" description=\"The table where the DestinationId is listed. For example, if the" +
      " DestinationId comes from a table called Orders, enter: Orders.\" required=\"true\"/>" +
      "\t\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>" +
      "\t\t<rsb:check attr=_input.SourceTable>    <rsb:set attr=_input.SourceEntitySet  value=\"[_input.SourceTable]\" />\t</rsb:check>" +
      "\t<rsb:check attr=_input.DestinationTable>    <rsb:set attr=_input.DestinationEntitySet  value=\"[_input.DestinationTable]\" />\t</rsb:check>" +
      "    <rsb:set attr=\"_input.operationname\" value=\"odataCreateAssociation\"/>" +
      "\t  <rsb:call op=\"msprojectadoExecuteOperation\" input=_input output=\"out\">    <rsb:push item=out />  </rsb:call></rsb:script>");
      // Renames token and token_secret to OAuthAccessToken and OAuthAccessTokenSecret, using ''
      // when missing, and removes the original names before pushing.
      d.A("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "\t<rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the auth token used to authenticate to the service.\">" +
      "\t\t<input name=\"AuthMode\"           description=\"The type of authentication you are attempting. Use App for a Windows" +
      " application, or Web for Web-based applications.\" default=\"APP\" />" +
      "     <input name=\"Verifier\"           description=\"A verifier returned by the service that must be input to return the" +
      " access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" />" +
      "     <input name=\"CallbackUrl\"        description=\"The URL the user will be redirected to after authorizing your application.\"" +
      "  default=\"http://127.0.0.1/\" />" +
      "     <input name=\"Other_Options\"      description=\"Other options to control behavior of OAuth.\" />" +
      "     <!-- v1 -->    <input name=\"Cert\"               description=\"Path for a personal certificate .pfx file." +
      " Only available for OAuth 1.0.\" />" +
      "     <input name=\"Cert_Password\"      description=\"Personal certificate password. Only available for OAuth 1.0.\" />" +
      "     <input name=\"AuthToken\"          description=\"The request token returned by navigating to the URL returned by" +
      " OAuthGetUserAuthorizationURL. Available only for OAuth 1.0.\" />" +
      "     <input name=\"AuthSecret\"         description=\"The request secret key returned by OAuthGetUserAuthorizationURL." +
      " Available only for OAuth 1.0.\" />" +
      "     <input name=\"Sign_Method\"        description=\"The signature method used to calculate the signature for OAuth 1.0.\"" +
      " values=\"HMAC-SHA1,PLAINTEXT\"  default=\"HMAC-SHA1\"/>" +
      "    <!-- end v1 -->    <input name=\"Grant_Type\"         description=\"Authorization grant type. Only available for" +
      " OAuth 2.0.\" values=\"Code,Password,Client,Refresh\" default=\"Code\"/>" +
      "     <input name=\"Post_Data\"          description=\"The post data to submit, if any.\" />" +
      "     <input name=\"Param:*\"            description=\"Other parameters may be defined in the format 'param:paramname'.\" />" +
      "             <output name=\"OAuthAccessToken\"       description=\"The OAuth access token.\"/>" +
      "    <output name=\"OAuthAccessTokenSecret\" description=\"The OAuth access token secret.\"/>" +
      "    <output name=\"*\"                      description=\"Other outputs that may be returned by the data source.\"/>" +
      "\t</rsb:info>\t\t\t<rsb:call op=\"odataadoGetOAuthAccessToken\" output=\"out\">" +
      "\t  <rsb:set attr=\"out.OAuthAccessToken\" value=\"[out.token | def('')]\"/>" +
      "    <rsb:set attr=\"out.OAuthAccessTokenSecret\" value=\"[out.token_secret | def('')]\"/>" +
      "    <rsb:unset attr=\"out.token\"/>    <rsb:unset attr=\"out.token_secret\"/>" +
      "    \t\t<rsb:push item=out />\t\t\t</rsb:call>\t</rsb:script>");
      // Same renaming as the access-token script, but the outputs are AuthToken and AuthSecret.
      d.A("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "\t<rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source." +
      " The authorization URL can be used to generate a verifier required to obtain the OAuth token.\">" +
      "    <input name=\"CallbackURL\"        description=\"The URL the user will be redirected to after authorizing your" +
      " application.\"  default=\"http://127.0.0.1/\" />" +
      "     <input name=\"Other_Options\"      description=\"Other options to control the behavior of OAuth.\" />" +
      "     <!-- v1 -->    <input name=\"Cert\"               description=\"Path for a personal certificate .pfx file." +
      " Only available for OAuth 1.0.\" />" +
      "     <input name=\"Cert_Password\"      description=\"Personal certificate password. Only available for OAuth 1.0.\" />" +
      "     <input name=\"Sign_Method\"        description=\"The signature method used to calculate the signature for OAuth 1.0.\"" +
      " values=\"HMAC-SHA1,PLAINTEXT\"  default=\"HMAC-SHA1\"/>" +
      "    <!-- end v1 -->    <input name=\"Param:*\"            description=\"Other parameters may be defined in the format" +
      " 'param:paramname'.\" />" +
      "         <output name=\"AuthToken\"    description=\"The authorization token, passed into the GetOAuthAccessToken stored procedure.\"/>" +
      "    <output name=\"AuthSecret\"   description=\"The authorization secret token, passed into the GetOAuthAccessToken stored procedure.\"/>" +
      "    <output name=\"URL\"          description=\"The authorization URL. This URL will need to be navigated to so that the user" +
      " can authorize your application to have access. A verifier may be returned when the CallbackURL is redirected to," +
      " which will be used in GetOAuthAccessToken.\"/>" +
      "    <output name=\"*\"            description=\"Other outputs that may be returned by the data source.\"/>" +
      "\t</rsb:info>\t\t  \t<rsb:call op=\"odataadoGetOAuthAuthorizationURL\" output=\"out\">" +
      "\t  <rsb:set attr=\"out.AuthToken\"  value=\"[out.token | def('')]\"/>" +
      "    <rsb:set attr=\"out.AuthSecret\" value=\"[out.token_secret | def('')]\"/>" +
      "    <rsb:unset attr=\"out.token\"/>    <rsb:unset attr=\"out.token_secret\"/>" +
      "    \t\t<rsb:push item=out />\t\t\t</rsb:call>\t</rsb:script>");
      // Maps every output field into the sps namespace before pushing.
      d.A("GETONLINECOOKIES.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"GetOnlineCookies\" description=\"Retrieves the cookies for authentication with SharePoint Online.\">" +
      "    <input name=\"User\" description=\"Your SharePoint Online username.\" />" +
      "    <input name=\"Password\" description=\"Your SharePoint Online password.\" />" +
      "    <input name=\"STSURL\" description=\"Your SharePoint Online STSURL. This only needs to be set if your organization" +
      " uses a local ADFS server for authentication.\" />" +
      "    <output name=\"Cookie\" desc=\"The cookies that will need to be entered in the AuthCookie connection string property.\"/>" +
      "   </rsb:info>\t  <rsb:call op=\"msprojectadoGetOnlineCookie\" output=\"out\">" +
      "    <rsb:map from=\"out\" to=\"toout\" map=\"* = sps:*\" />            <rsb:push item=toout />  </rsb:call></rsb:script>");
      // Like CreateAssociation, but maps the results into the links namespace.
      d.A("LISTASSOCIATIONS.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"ListAssociations\" description=\"Lists associations for a given entity Id." +
      " This will only work for tables that have in-line columns.\">" +
      "    <input name=\"SourceId\" description=\"The Id of the entity you are listing associations for.\" required=\"true\"/>" +
      "    <input name=\"SourceTable\" description=\"The table where the entity comes from that you are listing entities for." +
      " For example, if the SourceId was from a table called Customers, set this parameter to: Customers.\"/>" +
      "    <input name=\"DestinationTable\" description=\"The table you are looking for associations with. For example, if you" +
      " are looking for associations with the Orders table, set this parameter to: Orders.\" required=\"true\"/>" +
      "\t\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>" +
      "\t<rsb:check attr=_input.SourceTable>    <rsb:set attr=_input.SourceEntitySet  value=\"[_input.SourceTable]\" />\t</rsb:check>" +
      "\t<rsb:check attr=_input.DestinationTable>    <rsb:set attr=_input.DestinationEntitySet  value=\"[_input.DestinationTable]\" />\t</rsb:check>" +
      "  <rsb:set attr=\"_input.operationname\" value=\"odataListAssociations\"/>" +
      "\t  <rsb:call op=\"msprojectadoExecuteOperation\" input=_input output=\"out\">" +
      "    <rsb:map from=\"out\" to=\"data\" map=\"* = links:*\"/>    <rsb:push item=data />  </rsb:call></rsb:script>");
      d.A("REMOVEASSOCIATION.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"RemoveAssociation\" description=\"Removes an association between two entities." +
      " This will only work for tables that have in-line columns.\">" +
      "    <input name=\"SourceId\" description=\"The Id of the entity you are removing an association from.\" required=\"true\"/>" +
      "\t\t<input name=\"DestinationId\" description=\"The Id of the entity you are removing as an association.\" required=\"true\"/>" +
      "\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>" +
      "\t  <rsb:set attr=\"_input.operationname\" value=\"odataRemoveAssociation\"/>" +
      "    <rsb:call op=\"msprojectadoExecuteOperation\" input=_input output=\"out\">    <rsb:push item=out />  </rsb:call></rsb:script>");
      // Passes the given URL with urltype "direct" through global into the search operation, then
      // maps the results into the properties namespace.
      d.A("SEARCH.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">" +
      "  <rsb:info title=\"Search\" description=\"Searches OData using the given URL.\">" +
      "    <input name=\"Url\" description=\"Full URL to use while searching OData.\" required=\"true\"/>" +
      "\t\t    <output name=\"*\" description=\"Output will vary for each entity.\"/>  </rsb:info>" +
      "    <rsb:set attr=global.url  value=\"[_input.url]\" />" +
      "\t  <rsb:set attr=global.urltype  value=\"direct\" />" +
      "\t\t  <rsb:set attr=\"global.operationname\" value=\"odataSearch\"/>" +
      "    <rsb:call op=\"msprojectadoExecuteOperation\" input=global output=\"out\">" +
      "    <rsb:map from=\"out\" to=\"data\" map=\"* = properties:*\"/>    <rsb:push item=data />  </rsb:call></rsb:script>");
    }
    
    /// <summary>
    /// Returns null for a null or empty name, or for a name the store does not contain. For
    /// example, "sys_tables.rsd" is upper-cased to "SYS_TABLES.RSD" and found.
    /// </summary>
    public string  GetScript(string d) {
      string e = null;
      
      if (string.IsNullOrEmpty(d)) {
        return e;
      }
      
      // Invariant upper-casing matches the stored keys under every culture.
      string f = d.ToUpperInvariant();
      
      if (c.ContainsKey(f)) {
        e = c.I(f);
      }
      
      return e;
    }
    
    public bool  HasScript(string d) {
      // Does the same lookup as GetScript, so the same null and empty rules apply.
      bool e = (this.GetScript(d) != null);
      return e;
    }
    
    public string[]  GetScriptNames() {
      // Walks the store with a cursor and writes one element per step into an array whose length
      // comes from c.Q(); the names come back in cursor order.
      StringCursor d = c.W();
      string[] e = new string[c.Q()];
      int f = 0;
      
      while (d.sM()) {
        e[f++] = ((string)(d.sx()));
      }
      
      return e;
    }
    
    /// <summary>
    /// "MSProject" upper-cases to "MSPROJECT", the one key registered by the static constructor.
    /// </summary>
    public static ScriptRegistry  GetMSProject() {
      ScriptRegistry d = ScriptRegistry.ForProduct("MSProject");
      
      return d;
    }
    
    public static ScriptRegistry  ForProduct(string d) {
      // A null product name throws here. Each call returns a new instance; the per-product store
      // itself is shared, not copied.
      string e = d.ToUpper();
      ScriptRegistry f = new ScriptRegistry();
      
      // For an unknown product, the instance keeps its own empty store.
      if (awx.ContainsKey(e)) {
        f.c = awx.I(e);
      }
      
      return f;
    }
  }
  
  /// <summary>
  /// Static lookup tables for provider features and filter operators, each built on first use.
  /// </summary>
  internal sealed class ProviderCapabilities {
    
    private static string[]  D;
    
    /// <summary>
    /// Volatile, so a dictionary published by one thread is seen fully built by others. If two
    /// threads race, each builds an identical set and the last assignment stands.
    /// </summary>
    private static volatile Dictionary<string, bool>  k;
    
    /// <summary>
    /// Matches by lower-cased name, and only membership counts. For example, "OrderBy" becomes
    /// "orderby" and returns true, while any unlisted name returns false; a null name throws.
    /// </summary>
    public static bool  IsFeatureSupported(string d) {
      bool e;
      
      if ((k == null)) {
        Dictionary<string, bool> set = new Dictionary<string, bool>();
        set.Add("oauth", true);
        set.Add("transactions", true);
        set.Add("assignedid", true);
        set.Add("bulkinsert", true);
        set.Add("bulkupdate", true);
        set.Add("bulkdelete", true);
        set.Add("joins", true);
        set.Add("innerjoins", true);
        set.Add("outerjoins", true);
        set.Add("orderby", true);
        set.Add("limit", true);
        set.Add("like", true);
        // The local is filled completely before it is assigned, so other threads never see a
        // half-filled set.
        k = set;
      }
      
      e = k.ContainsKey(d.ToLower());
      return e;
    }
    
    /// <summary>
    /// Builds the list once and then returns that same array on every call, so any change a caller
    /// makes to it is seen by all later callers.
    /// </summary>
    public static string[]  GetOperators() {
      List<string> d;
      string[] e;
      
      if ((D == null)) {
        d = new List<string>();
        d.Add("=");
        d.Add("!=");
        d.Add(">");
        d.Add("<");
        d.Add(">=");
        d.Add("<=");
        d.Add("LIKE");
        d.Add("IS NOT NULL");
        d.Add("IS NULL");
        // Order is kept as added, with the multi-word IS NOT NULL listed before IS NULL.
        D = d.ToArray();
      }
      
      e = D;
      return e;
    }
    
    public static bool  Enabled = true;
  }
}
