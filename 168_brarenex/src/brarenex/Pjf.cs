/*
 * Base state and helpers for Exchange operations such as PjU. d must run first: it stores the
 * context in w and builds o from context.vb(), filled by PgY.j and PjI.s. The instance helpers g,
 * q(folder, itemId) and C each build parameters from the language service's "_connection". Each
 * runs a query through w.Jv with Pjb or Pjz and returns one field of the results, throwing PVQ
 * "ExchangeError" when that field is empty. The static helpers map folder names to XPath roots,
 * map type names to Edm names, and find a string case-insensitively.
 */
using System;

using MelmeTro;
using MelmeTro.Resources;

namespace brarenex {
  internal class Pjf {
    private PUQ connection;
    /// <summary>
    /// PjU clears U before each fI call.
    /// </summary>
    protected internal PMK U = new PMK();
    protected internal PMK h = new PMK();
    protected internal PVI w = null;
    protected internal PUQ o = null;
    protected internal bool cgn = false;
    protected internal void d(PVI context) {      
      this.w = context;
      this.o = context.vb();
      PgY.j(context.kz(), this.o, false);
      PjI.s(context, this.o);
    }
    /// <summary>
    /// Lower-cases the name before matching, and "date" and "datetime" both give "Edm.DateTime".
    /// Any other non-empty name, such as "string", gives "Edm.String". Input that PgY.rj flags is
    /// returned unchanged.
    /// </summary>
    public static string Y(string type) {
      string result;
      if(!PgY.rj(type)) {
        type = type.ToLower();
        if(type.Equals("double"))
          type = "Edm.Double";
        else if(type.Equals("decimal"))
          type = "Edm.Decimal";
        else if(type.Equals("boolean"))
          type = "Edm.Boolean";
        else if(type.Equals("time"))
          type = "Edm.Time";
        else if(type.Equals("datetime")||type.Equals("date"))
          type = "Edm.DateTime";
        else if(type.Equals("integer"))
          type = "Edm.Int32";
        else if(type.Equals("long"))
          type = "Edm.Int64";
        else
          type = "Edm.String";
      }
      result = type;
      return result;
    }
    public string q(string folder, string itemId) {              
      // The item id goes through SecurityElement.Escape before being placed in the Value
      // attribute, so quotes and angle brackets cannot break the filter XML.
      string filter = "<t:IsEqualTo><t:FieldURI FieldURI=\"item:ItemId\" /><t:FieldURIOrConstant><t:Constant Value=\"" + System.Security.SecurityElement.Escape(itemId) + "\" /></t:FieldURIOrConstant></t:IsEqualTo>";
      string changeKey = "";
      PUQ parameters = this.w.vb();
      PLr languageService = (PLr)w.vX("language.service");
      connection = languageService.vf("_connection");
      
      parameters.of("foldername", folder.ToLower());
      parameters.of("connectionobject", connection.IU("connectionobject"));
      parameters.of("fieldname", "itemchangekey");
      parameters.of("server", connection.IU("server"));
      parameters.of("platform", connection.IU("platform"));
      parameters.of("user", connection.IU("user"));
      parameters.of("password", connection.IU("password"));
      parameters.of("logfile", connection.IU("logfile"));      
      // For example, folder "Tasks" gives "/Items/Task/ItemId@ChangeKey".
      parameters.of("fieldotherxpath", Pjf.q(folder) + "/ItemId@ChangeKey");
      parameters.of("url", this.w.vt("server"));
      parameters.of("filter", filter);
      parameters.of("select", "");
      PUQ[] results = this.w.Jv(new Pjb(), parameters);
      string result;
      // The change key is read from results[1], so the Pjb query must return at least two rows. C
      // reads results[0] instead.
      if(!PgY.rj(results[1].IU("ItemChangeKey"))) {
        changeKey = results[1].IU("ItemChangeKey");
      } else {
        throw new PVQ("ExchangeError", "Server did not return ItemChangeKey.");
      }
      result = changeKey;
      return result;
    }
    
    /// <summary>
    /// Matches the folder name case-insensitively. An unmatched name falls back to MessagePath, so
    /// "Inbox" gives "/Items/Message".
    /// </summary>
    public static string q(string folder) {
      string xpath;
      if(folder.ToLower().Equals("calendar")) {
        xpath = Pjf.CalendarItemPath;
      }
      else if(folder.ToLower().Equals("contacts")) {
        xpath = Pjf.ContactPath;
      }
      else if(folder.ToLower().Equals("tasks")) {
        xpath = Pjf.TaskPath;
      }
      else if(folder.ToLower().Equals("folders")) {
        xpath = Pjf.FolderPath;
      }
      else {
        xpath = Pjf.MessagePath;
      }
      return xpath;
    }
    /// <summary>
    /// Compares lower-cased strings and returns the first matching index, or -1 when nothing
    /// matches.
    /// </summary>
    public static int V(string[] values, string value) {      
      int n;      
      for(n=0; n<values.Length; n++) {
        if(values[n].ToLower().Equals(value.ToLower()))
          return n;
      }
      return -1;
    }
    /// <summary>
    /// Works like q(folder, itemId), but the filter comes from the caller, fieldname is "itemid",
    /// the xpath ends in "/ItemId@Id", and no "url" parameter is added. The id is read from
    /// results[1].
    /// </summary>
    public string g(string folder, string filter) {      
      string itemId = "";
      PLr languageService = (PLr)w.vX("language.service");
      connection = languageService.vf("_connection");
      
      PUQ parameters = this.w.vb();
      parameters.of("foldername", folder.ToLower());
      parameters.of("filter", filter);
      parameters.of("connectionobject", connection.IU("connectionobject"));
      parameters.of("fieldname", "itemid");
      parameters.of("server", connection.IU("server"));
      parameters.of("platform", connection.IU("platform"));
      parameters.of("user", connection.IU("user"));
      parameters.of("password", connection.IU("password"));
      parameters.of("logfile", connection.IU("logfile"));      
      parameters.of("fieldotherxpath", Pjf.q(folder) + "/ItemId@Id");
      parameters.of("select", "");
      PUQ[] results = this.w.Jv(new Pjb(), parameters);
      string result;
      if(!PgY.rj(results[1].IU("ItemId"))) {
        itemId = results[1].IU("ItemId");
      } else {
        throw new PVQ("ExchangeError", "Server did not return ItemId.");
      }
      result = itemId;
      return result;
    }
    /// <summary>
    /// Queries by folder id through Pjz and returns FolderChangeKey from the first result row.
    /// </summary>
    public string C(string folder, string folderId) {      
      string changeKey = "";
      PUQ parameters = this.w.vb();
      PLr languageService = (PLr)w.vX("language.service");      
      connection = languageService.vf("_connection");
                  
      parameters.of("foldername", folder.ToLower());
      parameters.of("folderid", folderId);
      parameters.of("connectionobject", connection.IU("connectionobject"));
      parameters.of("fieldname", "folderchangekey");
      parameters.of("server", connection.IU("server"));
      parameters.of("platform", connection.IU("platform"));
      parameters.of("user", connection.IU("user"));
      parameters.of("password", connection.IU("password"));
      parameters.of("logfile", connection.IU("logfile"));      
      parameters.of("fieldotherxpath", Pjf.q(folder) + "/FolderId@ChangeKey");
      parameters.of("url", this.w.vt("server"));
      parameters.of("select", "");
      PUQ[] results = this.w.Jv(new Pjz(), parameters);
      string result;
      if(!PgY.rj(results[0].IU("FolderChangeKey"))) {
        changeKey = results[0].IU("FolderChangeKey");
      } else {
        throw new PVQ("ExchangeError", "Server did not return FolderChangeKey.");
      }
      result = changeKey;
      return result;
    }
    /// <summary>
    /// XPath roots chosen by q(folder). They are combined with suffixes such as "/ItemId@Id" or a
    /// field name.
    /// </summary>
    private static string MessagePath = "/Items/Message";
    private static string ContactPath = "/Items/Contact";
    private static string CalendarItemPath = "/Items/CalendarItem";
    private static string TaskPath = "/Items/Task";
    private static string FolderPath = "/Folders/Folder";
  }
}
