/*
 * Sends delete and insert requests and builds named statement fragments (query condition, field
 * list, request XML, delete keys) from a parsed statement tree. vEW and vEO each prepare the
 * request through G and let R try a bulk run from a temporary table. If R does not run one, they
 * build a single request through N with "DELETE" or "INSERT" and pass it with bzt to bzs.AE; bulk
 * response rows go to V. vED serves fragments by name: SJ stores the tree in a field that every
 * Build helper then reads, so SJ must run before any of them. vEA forwards nu and SJ to one vED
 * instance, and vEQ.nT hands out a new vEA on each call.
 */
namespace cia160B {
  using System;

  using CoreLib160B;  
  
  /// <summary>
  /// Holds one column's metadata as vEu.t fills it: v is the column name, A the internal name, l
  /// the system data type, Q the key flag, bzv the delete-key flag and S the read-only flag.
  /// </summary>
  internal sealed class vEc {
    public string v = "";
    public string A = "";
    public string l = "";
    public bool Q = false;
    public bool bzv = false;
    public bool S = false;
  }

  internal class vEW : vEu, In {
    /// <summary>
    /// Being static, this flag is shared by every vEW instance and is overwritten on each nv call.
    /// </summary>
    private static bool isBulk = false;

    /// <summary>
    /// Returns an empty string on every call.
    /// </summary>
    public string Av() {
      /* Not Implemented */
      string s_return = "";
      return(s_return);
    }

    /// <summary>
    /// bzs is assigned first because R and N read it, and G fills bzt, which N reads and which
    /// carries the request. When R returns true it has already sent its batches and filled S, so
    /// only the result rows are written through V; otherwise the single DELETE envelope is placed
    /// in the "data" attribute and sent.
    /// </summary>
    public void nv(vuQ service) {
      bzs = service;
      G(bzs);
      isBulk = R();
      if (!isBulk) {
        string requestString = N("DELETE", null);
        this.bzt.SetAttr("data",requestString);
        this.bzs.AE(new vEf(), bzt);
      } else {
        V(S);
      }
    }
  }
  internal class vEO : vEu, In {
    /// <summary>
    /// Static like vEW's flag, so it is shared by all vEO instances and reset on each nv call.
    /// </summary>
    private static bool isBulk = false;

    public string Av() {
      /* Not Implemented */
      string s_return = "";
      return(s_return);
    }

    /// <summary>
    /// Same order as vEW.nv, but the single request is built for "INSERT", which makes s take the
    /// function body from the query's RequestXML attribute.
    /// </summary>
    public void nv(vuQ service) {
      bzs = service;
      G(bzs);
      isBulk = R();
      if (!isBulk) {
        string requestString = N("INSERT", null);
        this.bzt.SetAttr("data",requestString);
        this.bzs.AE(new vEf(), bzt);
      } else {
        V(S);
      }
    }
  }

  /// <summary>
  /// Holds its own vED, so each vEA (one per vEQ.nT call) has its own stored tree.
  /// </summary>
  internal class vEA : Eg {
    private vED extension = new vED();

    public override vAm<string> nu() {
      vAm<string> vAM_kWsp = extension.nu();
      return(vAM_kWsp);
    }

    public override string SJ(string name, Tv tree) {
      string s_return = extension.SJ(name, tree);
      return(s_return);
    }
  }

  internal class vED : En {
    /// <summary>
    /// The four fragment names this class adds to the base list and answers in SJ.
    /// </summary>
    public static string bzw = "Query";
    public static string p = "IntacctColumns";
    public static string bzx = "RequestXML";
    public static string i = "DeleteKeys";
    /// <summary>
    /// Path roots for the request XML; BuildRequestXml picks one by whether the statement is an
    /// UPDATE.
    /// </summary>
    private static string UpdateRoot = "/update/";
    private static string CreateRoot = "/create/";

    /// <summary>
    /// Set by every SJ call and read by all Build and Append helpers; it is not reset afterwards.
    /// </summary>
    private Tv tree;

    public override vAm<string> nu() {
      vAm<string> vAM_ekYF = base.nu();
      vAM_ekYF.Add(bzw);
      vAM_ekYF.Add(p);
      vAM_ekYF.Add(bzx);
      vAM_ekYF.Add(i);
      vAm<string> s_return = vAM_ekYF;
      return(s_return);
    }

    /// <summary>
    /// Names other than the four handled here go to base.SJ with the same tree.
    /// </summary>
    public override string SJ(string name, Tv statementTree) {
      tree = statementTree;
      string s_return;
      if (vDK.y(name, bzw)) {
        s_return = BuildQuery();
      }
      else if (vDK.y(name, p)) {
        s_return = BuildIntacctColumns();
      }
      else if (vDK.y(name, bzx)) {
        s_return = BuildRequestXml();
      }
      else if (vDK.y(name, i)) {
        s_return = BuildDeleteKeys();
      }
      else {
        s_return = base.SJ(name, statementTree);
      }
      return(s_return);
    }

    /// <summary>
    /// Returns a comma-separated field list from the selected items of tree.o.w().R(), or an empty
    /// string when either is null. With column metadata, a first item of "*" yields every column's
    /// other:internalName; otherwise each selected name is matched to the first column with that
    /// ColumnName, and names with no match are dropped. Without metadata, "*" is kept as is and the
    /// names are joined as written. For example, selected NAME and ID mapping to internal names
    /// name and recordno give "name,recordno".
    /// </summary>
    private string BuildIntacctColumns() {
      string strConcat = "";

      vAm<vWK> columnList = tree.T;

      if (tree.o.w() != null && tree.o.w().R() != null) {

        if (columnList != null) {

          if (tree.o.w().R().b(0).Equals("*")) {
             vDr<vWK> vWK_Enum = columnList.R();
             while (vWK_Enum.MoveNext()) {
                vWK vWK_fld = vWK_Enum.get_Current();
                // A comma goes before every item except the first.
                if (!strConcat.Equals("")) { strConcat += ","; }
      
                // optimane change to internal name
                strConcat += vWK_fld.GetAttr("other:internalName");

             }
          } else {
            // Lookup each column and add to the IntacctCol
            vDr<string> vAS_Enum = tree.o.w().R().R();
            while (vAS_Enum.MoveNext()) {

              string colName = vAS_Enum.get_Current();
              vDr<vWK> vWK_Enum = columnList.R();
              while (vWK_Enum.MoveNext()) {

                  vWK vWK_fld = vWK_Enum.get_Current();

                  if (vDK.y(colName, vWK_fld.GetAttr("ColumnName"))) {

                    if (!strConcat.Equals("")) { strConcat += ","; }
        
                    strConcat += vWK_fld.GetAttr("other:internalName");

                    // Only the first matching column counts for each selected name.
                    break;
                  }
              }
            }
          }

        } else {
          if (tree.o.w().R().b(0).Equals("*")) {
            // Deal with WS issue on no proper column to DATASOURCETABLE.* return
            strConcat = "*";
          } else {
             // Add each selected column as placde holder should be same as column name
             vDr<string> vAS_Enum = tree.o.w().R().R();
             while (vAS_Enum.MoveNext()) {
                string strCol = vAS_Enum.get_Current();
                if (!strConcat.Equals("")) { strConcat += ","; }
                strConcat += strCol;
             }
          }
        }

      }

      string s_return = strConcat;
      return(s_return);
    }


    /// <summary>
    /// Builds path/value pairs and returns the text of the vgu built from them. Keys and values
    /// stay in step, one value per key. For an insert into ORDER, the keys begin "/create/" and
    /// "/create/ORDER", both with empty values. Then comes one path per assigned column; for an
    /// update, the filter keys come first.
    /// </summary>
    private string BuildRequestXml() {
      string s_return;

      // CRUD - IUD
      int statementAliasCount = -1;
      // The statement text from tree.o.j() decides the mode; anything not starting with "UPDATE"
      // is built as a create.
      bool bUpdate = tree.o.j().StartsWith("UPDATE");
      vAm<Tu> vl_strList = tree.O;
      vAm<vWK> columnList = tree.T;

      if (bUpdate) {
        statementAliasCount = tree.o.q().M.D();
      }
      else {
        statementAliasCount = tree.o.P().M.D();
      }

      string root = (bUpdate ? vED.UpdateRoot : vED.CreateRoot);

      vAs batchkeys = new vAs();
      vAs batchvalues = new vAs();

      batchkeys.Add(root);
      batchvalues.Add("");

      string tableName = (bUpdate ? tree.o.q().d : tree.o.P().d);
      root += tableName;

      batchkeys.Add(root);
      batchvalues.Add("");

      // Filter paths are added before the column assignments so they follow the table path
      // directly.
      if (bUpdate) {
        // Set the filter is only for CRUD - IUD
        AddUpdateFilter(batchkeys, batchvalues, root);
      }

      for (int i = 0; i < statementAliasCount; i++) {
        ns vEp_cs = null;

        if (bUpdate) {
          vEp_cs = tree.o.q().M.b(i);
        }
        else {
          vEp_cs = tree.o.P().M.b(i);
        }

        // The column name goes through vEu.D, and dots become path steps; for example, internal
        // name ship.city gives "/create/ORDER/ship/city".
        string rootRow = root + "/" + vEu.D(columnList, vEp_cs.Y).Replace(".","/");
        // When U.m() holds, the value comes from the tree's O list through Tl.m; otherwise the
        // literal bca text is used.
        string rootValue = (vEp_cs.U.m() ? Tl.m(vl_strList, vEp_cs.U.bca).c.ToString() : vEp_cs.U.bca);

        batchkeys.Add(rootRow);
        batchvalues.Add(rootValue);

      }

      vgu vgu_xmlData = new vgu(batchkeys, batchvalues);
      vgu_xmlData.y(false);
      string strXML = vgu_xmlData.ToString();

      // Get the strXML
      s_return = strXML;
      return(s_return);
    }

    /// <summary>
    /// Returns the comma-joined delete keys from the condition of tree.o.h(), or an empty string
    /// when the statement, that part or its condition is null.
    /// </summary>
    private string BuildDeleteKeys() {
      string s_return;
      vDI vDI_out = new vDI();
      if (!((tree.o == null) || (tree.o.h() == null) || (tree.o.h().p == null))) {
        AppendDeleteKeys(tree.o.h().p, vDI_out);
      }
      s_return = vDI_out.ToString();
      return(s_return);
    }

    /// <summary>
    /// Recurses through nf nodes, left (A) before right (e). Every other node is cast to nE, so any
    /// other node type throws InvalidCastException. A leaf contributes its right-hand value only
    /// when its left name is a column flagged other:isDeleteKey. For example, ID = 999 OR ID = 111
    /// gives "999,111".
    /// </summary>
    private void AppendDeleteKeys(nI node, vDI output) {
      if (node is nf) {
        AppendDeleteKeys(((nf)node).A, output);
        AppendDeleteKeys(((nf)node).e, output);
      }
      else {
        vAm<Tu> vl_strList = tree.O;
        vAm<vWK> columnList = tree.T;

        nE c_statement = (nE)node;
        string strKey = c_statement.i.bca;
        if (vEu.P(columnList, strKey, true)) {

          string tableVal = (c_statement.y.m() ? Tl.m(vl_strList, c_statement.y.bca).c.ToString() : c_statement.y.bca);

          // Values for which vBf.uH holds are skipped, and so add no comma.
          if (!vBf.uH(tableVal)) {
            if (!output.ToString().Equals("")) { output.Bu(","); }
            output.Bu(System.Security.SecurityElement.Escape(tableVal));
          }

        }
      }
    }

    /// <summary>
    /// Renders the condition of tree.o.w() as query text, or an empty string when there is none.
    /// </summary>
    private string BuildQuery() {
      string s_return;
      vDI vDI_output = new vDI();
      if (!((tree.o == null) || (tree.o.w() == null) || (tree.o.w().p == null))) {
        AppendQueryCondition(tree.o.w().p, vDI_output);
      }
      s_return = vDI_output.ToString();
      return(s_return);
    }

    private void AppendQueryCondition(nI node, vDI output) {
      if (node is nf) {
        AppendQueryCondition(((nf)node).A, output);
        // The nf operator is written lowercased between spaces, so a = x AND b = y comes out as "a
        // ... x and b ... y".
        output.Bu(" " + ((nf)node).O.ToString().ToLower() + " ");
        AppendQueryCondition(((nf)node).e, output);
      }
      else {
        vAm<Tu> vl_strList = tree.O;
        vAm<vWK> columnList = tree.T;
        nE c_statement = (nE)node;
        string strKey = vEu.D(columnList, c_statement.i.bca);
        string strOpe = c_statement.bbw;
        // Same value source as the delete keys: from the O list via Tl.m when y.m() holds, else
        // the literal.
        string strVal = (c_statement.y.m() ? Tl.m(vl_strList, c_statement.y.bca).c.ToString() : c_statement.y.bca);

        // When vBf.vD does not hold, a value matching "false" or "true" under vDK.y becomes F or
        // T, and the value is escaped and single-quoted, so "true" becomes 'T'; otherwise it is
        // written unquoted and unescaped.
        if (!vBf.vD(strVal)) {
          if (vDK.y(strVal, "false")) {
            strVal = "F";
          } else if (vDK.y(strVal, "true")) {
            strVal = "T";
          }
          strVal = "'" + System.Security.SecurityElement.Escape(strVal) + "'";
        }

        // SecurityElement.Escape replaces <, >, &, " and ' with XML entities, so the key stays
        // well-formed inside the request XML.
        output.Bu(System.Security.SecurityElement.Escape(strKey));
        output.Bu(" " + vBf.ur(strOpe) + " ");
        output.Bu(strVal);
      }
    }

    /// <summary>
    /// Adds nothing when the update statement or its condition is null.
    /// </summary>
    private void AddUpdateFilter(vAs keys, vAs values, string root) {
      if (tree.o != null && tree.o.q() != null && tree.o.q().p != null) {
        AppendUpdateKeys(tree.o.q().p, keys, values, root);
      }


    }

    /// <summary>
    /// Walks nf nodes left then right. Each leaf whose column is a key (isKey, through vEu.V) adds
    /// the path root/internal name with its value, which is not escaped here.
    /// </summary>
    private void AppendUpdateKeys(nI node, vAs keys, vAs values, string root) {
      if (node is nf) {
        AppendUpdateKeys(((nf)node).A, keys, values, root);
        AppendUpdateKeys(((nf)node).e, keys, values, root);
      }
      else {

        nE c_statement = (nE)node;
        vAm<Tu> vl_strList = tree.O;
        vAm<vWK> columnList = tree.T;
        string strKey = c_statement.i.bca;

        if (vEu.V(columnList, strKey)) {

          string strVal = (c_statement.y.m() ? Tl.m(vl_strList, c_statement.y.bca).c.ToString() : c_statement.y.bca);

          // Create the Optimized XML
          keys.Add(root + "/" + vEu.D(columnList, strKey));
          values.Add(strVal);
        }
      }
    }

  }

  /// <summary>
  /// Each nT call returns a fresh vEA, so fragment builders never share a stored tree.
  /// </summary>
  internal sealed class vEQ : gh {
    public override Eg nT() {
      Eg vC_gMtR = new vEA();
      return(vC_gMtR);
    }
  }
}
