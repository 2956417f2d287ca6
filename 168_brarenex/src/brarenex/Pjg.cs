/*
 * Runs one of six named operations. oP reads operationname, and PrepareParameters checks the
 * inputs that operation needs and adds its entries to o. yM then creates the matching handler,
 * which cursor.fI runs with o and this object. query must be set before PrepareParameters runs,
 * since its folder branches read it. oz writes one row per result.
 */
using System;
using EvdeFen.Dataflow;

namespace brarenex {
  internal class Pjg : Pjf, Ob, CY {
    private PUQ connection;
    private PVI cursor;
    /// <summary>
    /// Set by oP before PrepareParameters, which reads the table and EXCHANGE_* values from it.
    /// </summary>
    private PUQ query;

    /* ABOUT: Create an instance of the requested execute operation. */
    public static Ob yM(string operation) {
      Ob result = null;
      if (operation.Equals("ewsSendItem")) {
        result = new PXL();
      } else if (operation.Equals("ewsCreateFolder")) {
        result = new PjC();
      } else if (operation.Equals("ewsUpdateFolder")) {
        result = new PXV();
      } else if (operation.Equals("ewsDeleteFolder")) {
        result = new PjX();
      } else if (operation.Equals("ewsGetUserOofSettings")) {
        result = new PXP();
      } else if (operation.Equals("ewsGetAttachment")) {
        result = new PjT();
      } else {
        throw new PVQ("operation", "The operation [" + operation + "] has not been mapped.");
      }

      return result;
    }

    /* ABOUT: Executes the query using the cursor information passed in. */
    public void oP(PVI request) {
      cursor = request;
      d(cursor);

      PLr language = (PLr) request.vX("language.service");
      connection = language.vf("_connection");
      query = language.vf("_query");
      // Matched with exact case in both PrepareParameters and yM.
      string operation = cursor.vt("operationname");

      /********************************************************************************/
      /* ALGORITHM: Check for and prune invalid field combinations.                   */
      /********************************************************************************/
      PrepareParameters(operation);

      // Set here for every operation, including those whose branch in PrepareParameters already
      // set it.
      o.of("url", cursor.vt("server"));

      U.Clear();
      // An unmapped name never gets here, because PrepareParameters has already thrown for it.
      request.fI(yM(operation), o, this);
    }

    /* ABOUT: Perform any pruning of the field values built up in the parameters list. */
    void PrepareParameters(string operation) {
      if (operation.Equals("ewsSendItem")) {
        // Sending needs both the ItemId and ItemChangeKey inputs; if either is missing, the call
        // stops before any request.
        if (PgY.rj(cursor.vt("ItemId"))) {
          throw new PVQ("ExchangeError", "ItemdId is required to send an item.");
        }

        if (PgY.rj(cursor.vt("ItemChangeKey"))) {
          throw new PVQ("ExchangeError", "ItemdChangeKey is required to send an item.");
        }

        o.of("itemid", cursor.vt("ItemId"));
        o.of("itemchangekey", cursor.vt("ItemChangeKey"));
      } else if (operation.Equals("ewsCreateFolder")) {
        // Creating a folder uses the same column lookup as updates, with values taken from
        // EXCHANGE_Add.
        string table = query.IU("table");
        PUQ lookup = cursor.vb();
        lookup.of("query:table", table);
        lookup.of("connectionobject", connection.IU("connectionobject"));
        PUQ[] columns = cursor.Jv(new Oz(), lookup);

        o.of("url", cursor.vt("server"));
        o.of("foldername", query.IU("table"));

        string changes = query.IU("EXCHANGE_Add");
        if (PgY.rj(changes)) {
          throw new PVQ("ExchangeError", "You must specify column(s) to update");
        }
        // EXCHANGE_Add is 'names|values', paired by position, e.g. 'DisplayName|Reports' sets
        // DisplayName to Reports; unlike the update branch, no fieldotheruri entry is added.
        string[] names = PgY.O(PgY.O(changes, false, "|")[0], false, ",");
        string[] values = PgY.O(PgY.O(changes, false, "|")[1], false, ",");
        foreach (PUQ column in columns) {
          int index = V(names, column.IU("columnname").ToString());
          if (index > -1) {
            string xpath = column.IU("other:XPath");
            xpath = PgY.rj(xpath) ? q(table) + "/" + names[index] : xpath;

            o.of("fieldotherxpath#", xpath);
            o.of("fieldotherindex#", PgY.nG(column.IU("other:FieldIndex"), ""));
            o.of("fieldname#", names[index]);
            o.of("fieldvalue#", values[index]);
          }
        }
      } else if (operation.Equals("ewsUpdateFolder")) {
        string table = query.IU("table");
        PUQ lookup = cursor.vb();
        lookup.of("query:table", table);
        lookup.of("connectionobject", connection.IU("connectionobject"));
        PUQ[] columns = cursor.Jv(new Oz(), lookup);

        o.of("url", cursor.vt("server"));
        o.of("foldername", table.ToLower());

        string folderId = cursor.vt("FolderId");
        o.of("folderid", folderId);

        string changeKey = query.IU("EXCHANGE_FolderChangeKey");
        if (PgY.rj(changeKey)) {
          // Without EXCHANGE_FolderChangeKey the change key comes from C(table, folderId).
          changeKey = C(table, folderId);
        }
        o.of("folderchangekey", changeKey);

        string changes = query.IU("EXCHANGE_Update");
        if (PgY.rj(changes)) {
          throw new PVQ("ExchangeError", "You must specify column(s) to update");
        }
        // Parsed the same way as EXCHANGE_Add, with fieldotheruri also added for each matched
        // column.
        string[] names = PgY.O(PgY.O(changes, false, "|")[0], false, ",");
        string[] values = PgY.O(PgY.O(changes, false, "|")[1], false, ",");
        foreach (PUQ column in columns) {
          int index = V(names, column.IU("columnname").ToString());
          if (index > -1) {
            string xpath = column.IU("other:XPath");
            xpath = PgY.rj(xpath) ? q(table) + "/" + names[index] : xpath;

            o.of("fieldotherxpath#", xpath);
            o.of("fieldotherindex#", PgY.nG(column.IU("other:FieldIndex"), ""));
            o.of("fieldotheruri#", column.IU("other:FieldURI"));
            o.of("fieldname#", names[index]);
            o.of("fieldvalue#", values[index]);
          }
        }
      } else if (operation.Equals("ewsDeleteFolder")) {
        // Deleting needs no column lookup; it passes the folder id, the parent folder name from
        // EXCHANGE_ParentFolderName and a change key.
        string table = query.IU("table");
        o.of("url", cursor.vt("server"));
        o.of("foldername", table.ToLower());

        o.of("parentfoldername", query.IU("EXCHANGE_ParentFolderName"));
        o.of("folderid", cursor.vt("FolderId"));

        string changeKey = query.IU("EXCHANGE_FolderChangeKey");
        if (PgY.rj(changeKey)) {
          changeKey = C(table, cursor.vt("FolderId"));
        }
        o.of("folderchangekey", changeKey);
      } else if (operation.Equals("ewsGetUserOofSettings")) {
        // The User input is passed on as OofUser, next to ImpersonationUser.
        o.of("OofUser", cursor.vt("User"));
        o.of("ImpersonationUser", cursor.vt("ImpersonationUser"));
      } else if (operation.Equals("ewsGetAttachment")) {
        // These three inputs are passed through as given, with no check for missing values.
        o.of("AttachmentIds", cursor.vt("AttachmentIds"));
        o.of("IncludeMimeContent", cursor.vt("IncludeMimeContent"));
        o.of("BodyType", cursor.vt("BodyType"));
      } else {
        // Any other name fails here, before any request is made.
        throw new PVQ("operation", "The operation [" + operation + "] has not been mapped.");
      }
    }

    /* ABOUT: Returns the rsbinfo for this resource (as a string). */
    public string JP() {
      PHQ info = new PHQ();
      info.yf("<rsb:info                     desc='Executes on of many operations against an Exchange Server.'>");
      info.yf("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.yf("<output name='*'              desc='Outputs may vary for various operations.' />");
      info.yf("</rsb:info>");
      return info.ToString();
    }

    /* ABOUT: Write all of the parameters we processed to our outbound results. */
    public void oz(PUQ result) {
      // Every ews:* key with a non-empty value is copied to the cursor under the name PHI.T(key,
      // 4) returns, then one row is written.
      string[] keys = result.IX("ews:*");
      foreach (string key in keys) {
        if (!PgY.rj(result.IU(key))) {
          cursor.JJ(PHI.T(key, 4), result.IU(key));
        }
      }

      cursor.vJ();
    }
  }
}
