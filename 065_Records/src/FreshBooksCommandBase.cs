/*
 * Shared base for the XML request commands. Initialize must run before BuildRequest or any use of
 * rows, because it sets context, connection, languageService and rows. Initialize gives the
 * connection the fixed content type and POST method, lets ConnectionConfigurator add credentials
 * and network settings, and adds "connectionobject" and the lower-cased query table. BuildRequest
 * assembles the request XML under "data" and sets the element-mapping and "RepeatElement" keys
 * that describe the reply.
 */
namespace Records
{
  using System;

  internal class FreshBooksCommandBase
  {
    protected internal RequestCollection requests = new RequestCollection();
    protected internal ConnectorRequest context = null;
    protected internal DataRecord connection = null;
    protected internal ILanguageService languageService = null;
    protected internal DataRecord[] rows = null;

    protected internal void Initialize(ConnectorRequest rw_transaction)
    {
      this.context = rw_transaction;
      connection = rw_transaction.OI();
      StringSplitter.DD(rw_transaction.OR(), connection, false);
      connection.RR("contenttype", "application/xml");
      connection.RR("method", "POST");

      // Runs after StringSplitter.DD has processed rw_transaction.OR(). It throws
      // ActivityException when the company name or the non-OAuth token is missing, which leaves
      // languageService and rows unset.
      ConnectionConfigurator.ApplyConnectionSettings(rw_transaction, connection);

      languageService = (ILanguageService)rw_transaction.Oz("language.service");
      DataRecord ref_conn = languageService.OQ("_connection");
      connection.RR("connectionobject", ref_conn.Im("connectionobject"));

      DataRecord ref_queryObject = languageService.OQ("_query");
      // E.g. a table "Invoices" becomes "invoices".
      connection.RR("query:table", ref_queryObject.Im("table").ToLower()); // re-written from system to common naming

      // rows is what rw_transaction.SD returns for a new ResponseHandler and the connection built
      // so far. DeleteCommand scans it for key columns.
      rows = rw_transaction.SD(new ResponseHandler(), connection);
    }

    protected internal void BuildRequest(String method, String body)
    {
      // The method attribute is itemName, a dot and method, e.g. "invoice" and "delete" give
      // <request method="invoice.delete">.
      String thisTransactionName = this.context.OW("itemName");
      String tableName = (String)this.context.OW("tableName");
      TextBuilder req = new TextBuilder();
      req.QQ("<request method=\"");
      req.QQ(thisTransactionName);
      req.QQ("."); // prefix .
      req.QQ(method);
      req.QQ("\">");
      req.QQ(body);
      // A <page> element is added only when "rows@next" is non-null, so a request without that
      // value carries no paging element.
      if (connection.Im("rows@next") != null)
      {
        req.QQ("<page>");
        req.QQ((connection.Im("rows@next") == null) ? "" : connection.Im("rows@next"));
        req.QQ("</page>");
      }
      req.QQ("</request>");

      connection.RR("data", req.ToString());

      if (method.Equals("list") || method.Equals("get"))
      {
        // Keys #1 to #3 map the pages, page and per_page attributes found under
        // /response/<tableName>.
        connection.RR("elementmappath#1", "/response/" + tableName + "@pages");
        connection.RR("elementmapname#1", "response@pages");
        connection.RR("elementmappath#2", "/response/" + tableName + "@page");
        connection.RR("elementmapname#2", "response@page");
        connection.RR("elementmappath#3", "/response/" + tableName + "@per_page");
        connection.RR("elementmapname#3", "response@per_page");
        connection.RR("elementmappath#4", "/response/" + tableName + "@total");
        connection.RR("elementmapname#4", "response@total");
        connection.RR("elementmappath#4", "/response@status");
        connection.RR("elementmapname#4", "response@status");
      }
      // A "RepeatElement" already present is kept. Otherwise, with tableName "invoices" and
      // itemName "invoice", a list gives /response/invoices/invoice and a get gives
      // /response/invoice.
      String repPath = connection.Im("RepeatElement");
      if (repPath == null)
      {//if this is a list method, then by default use path /response/{$TableName}/{$ItemName}
        if (method.Equals("list"))
        {
          repPath = "/response/" + tableName + "/" + thisTransactionName;
        }
        else
        {//otherwise just use path /response/{$ItemName}
          repPath = "/response/" + thisTransactionName;
        }
      }
      connection.RR("RepeatElement", repPath);
    }
  }
}
