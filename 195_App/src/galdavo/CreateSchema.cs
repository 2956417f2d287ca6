/*
 * Adapts table listing and write support to the CouchbaseService setting. dEb wraps another nI in
 * the processing chain and lists tables by merging the base layer's views and tables under one
 * type: "TABLE" for n1ql and "VIEW" otherwise. dEd exposes a single key column named from
 * PeriodsSeparator. dEm picks which bulk operations a table offers, and dEu rewrites count_big
 * calls into COUNT.
 */
using System;

namespace galdavo
{
  internal class dEb : lm {
    ////////////
    // Fields //
    ////////////
    private
    bool isN1ql;

    /// <summary>
    /// Shared empty result, returned when the requested types leave out this service's kind.
    /// </summary>
    private static
    IJK[] NoTables = new IJK [0];

    ///////////////
    // Constants //
    ///////////////
    private static
    string[] TableTypes = new string[] {"TABLE"};

    private static
    string[] ViewTypes = new string[] {"VIEW"};

    /////////////////
    // Constructor //
    /////////////////
    public dEb (cz c, nI e) : base(c, e) {
      string service = c.vn("CouchbaseService");
      isN1ql = xF.No(service, "n1ql");
    }

    /////////////
    // Methods //
    /////////////
    private
    bool IncludesViews (string[] types){
      bool result;
      // A null types array stands for every type, so IncludesViews and IncludesTables both return
      // true for it.
      if (types == null){
        result = true;
      }
      else {
        result = false;
        foreach (string type in types){
          if (xF.No(type, "VIEW")){
            result = true;
            break;
          }
        }
      }
      return result;
    }

    private
    bool IncludesTables (string[] types){
      bool result;
      if (types == null){
        result = true;
      }
      else {
        result = false;
        foreach (string type in types){
          if (xF.No(type, "TABLE")){
            result = true;
            break;
          }
        }
      }
      return result;
    }

    private
    IJK WithType (IJK table, string tableType){
      IJK result;
      bool same = xF.No(table.f(), tableType);
      if (same){
        result = table;
        return result;
      }
      // A new IJK is built through IJK.V from table's other parts, with tableType as the type.
      result = IJK.V(table, table.Q(), table.A(), table.N(), tableType, table.H(), table.L(), table.u());
      return result;
    }

    private
    IJK[] GetTables (string catalog, string schema, string table, string tableType){
      IJK[] views = base.t(catalog, schema, table, ViewTypes);
      IJK[] tables = base.t(catalog, schema, table, TableTypes);

      IOF<string, IJK> seen = new IOF<string, IJK>();
      bOy<IJK> result = new bOy<IJK>();

      // Views go first, so when a view and a table share a name ignoring case, such as "Orders"
      // and "orders", only the view is listed.
      foreach (IJK view in views){
        string key = view.N().ToLower();
        bool isNew = ! seen.ContainsKey(key);
        if (isNew){
          seen.d (key,view);
          result.Add(WithType(view, tableType));
        }
      }
      foreach (IJK item in tables){
        string key = item.N().ToLower();
        bool isNew = ! seen.ContainsKey(key);
        if (isNew){
          seen.d (key, item);
          result.Add(WithType(item, tableType));
        }
      }
      IJK[] merged = result.A();
      return merged;
    }

    public override
    IJK[] t (string catalog, string schema, string table, string[] types){
      IJK[] result;
      // n1ql answers only requests that include TABLE, and any other service only requests that
      // include VIEW; each check is skipped in the other mode.
      bool wanted = !isN1ql || IncludesTables(types);
      if (!wanted){
        result = NoTables;
        return result;
      }
      wanted = isN1ql || IncludesViews(types);
      if (!wanted){
        result = NoTables;
        return result;
      }
      if (isN1ql){
        result = GetTables(catalog,schema,table,"TABLE");
      }
      else {
        result = GetTables(catalog,schema,table,"VIEW");
      }
      return result;
    }
  } // CouchbaseServiceOperations

  internal sealed
  class dEd : bmd, bdn {
    ////////////
    // Fields //
    ////////////
    private cz connection;

    private bzJ[] keyColumns;

    public
    void xa(cz c) {
        this.connection = c;
        // With separator ".", the single key column is named "Document.Id", and that name is
        // passed as both of bzJ's name arguments.
        string separator = xF.Nc(this.connection.vn("PeriodsSeparator"), ".");
        
        string name = "Document"+separator+"Id";

        this.keyColumns = new bzJ[] {new bzJ(name, name, 16, 255)};
    }

    public
    cz lG() {
        cz result = this.connection;
        return result;
    }

    public
    bzJ[] ls() {
        bzJ[] result = keyColumns;
        return result;
    }
  }

  internal sealed
  class dEm : bJd, bdn {
    ///////////////
    // Constants //
    ///////////////
    private static
    string[] UpsertOperations = new string[] {"BULK_INSERT", "BULK_UPSERT"};
    private static
    string[] DeleteOperations = new string[] {"BULK_INSERT", "BULK_DELETE"};

    ////////////
    // Fields //
    ////////////
    private cz connection;

    public
    void xa(cz c) {
        connection = c;
    }

    public
    cz lG() {
        cz result = connection;
        return result;
    }

    public
    string[] FD(string catalog, string schema, string table){
      // Without NewChildJoinsMode, only BULK_INSERT and BULK_UPSERT are offered.
      bool newChildJoins = xF.NW(connection.vn("NewChildJoinsMode"), false);
      if (! newChildJoins){
        return UpsertOperations;
      }

      bool isAnalytics = xF.No(connection.vn("CouchbaseService"), "Analytics");

      string[] result;
      try{
        // The first table found is described by a dOn model. When no table is found, or xF.xu
        // holds for the model's VH value, the upsert pair is kept; otherwise insert and delete are
        // returned.
        IJK[] tables = connection.Fv(catalog, schema, table);
        bool flag = (tables.Length == 0);
        if (flag){
          result = UpsertOperations;
          return result;
        }
  
        dOn model = new dOn(isAnalytics, connection.vs());
        model.T (tables[0]);
        flag = xF.xu(model.VH(tables[0].N()));
        if (flag){
          result = UpsertOperations;
          return result;
        }
  
        result = DeleteOperations;
      }
      catch (System.Exception){
        result = UpsertOperations;
      }
      return result;
    }
  }

  internal sealed
  class dEu : bhd {
    public
    bTT GD (bTq c){
      bqc function = (bqc)c;
      // The new function is named COUNT and takes the original's g, H, Ol and L values.
      bqc result = new bqc("COUNT", function.g(), function.H(), function.Ol(), function.L());
      return result;
    }

    public
    bool GC (bTq c){
      // Only bqc instances whose u() matches count_big through xF.No are rewritten by GD.
      bool matches = (c is bqc && xF.No(c.u(), "count_big"));
      return matches;
    }
  }
} // galdavo
