/*
 * Updates one item. oP gathers the table's columns and sets url, folder name, item id and change
 * key. It turns the EXCHANGE_Update names|values pair into field entries for matching columns and
 * passes o and itself to cursor.fI with PXf. oz then writes one row with whichever of
 * ResponseCode, MessageText, ItemId and ChangeKey are set.
 */
using System;
using EvdeFen.Dataflow;

namespace brarenex {
  internal class Pja : Pjf, Ob, CY {
    private PUQ connection;
    private PVI cursor;

    /* ABOUT: Executes the query using the cursor information passed in. */
    public void oP(PVI request) {
      cursor = request;
      d(cursor);

      PLr language = (PLr) cursor.vX("language.service");
      connection = language.vf("_connection");
      PUQ query = language.vf("_query");

      string table = query.IU("table");

      PUQ lookup = cursor.vb();
      lookup.of("query:table", table);
      lookup.of("connectionobject", connection.IU("connectionobject"));
      PUQ[] columns = cursor.Jv(new Oz(), lookup);

      o.of("url", cursor.vt("server"));
      o.of("foldername", table.ToLower());
      o.of("itemid", cursor.vt("ItemId"));

      string changeKey = query.IU("EXCHANGE_ItemChangeKey");
      // Without EXCHANGE_ItemChangeKey the key comes from q(table, ItemId).
      if (PgY.rj(changeKey)) {
        changeKey = q(table, cursor.vt("ItemId"));
      }
      o.of("itemchangekey", changeKey);

      string changes = query.IU("EXCHANGE_Update");
      // An update with no field changes is rejected before any request is made.
      if (PgY.rj(changes)) {
        throw new PVQ("ExchangeError", "You must specify column(s) to update");
      }

      // The text before | holds comma-separated names and the text after it holds the values,
      // paired by position: 'Subject,Importance|Hi,High' sets Subject to Hi and Importance to
      // High.
      string[] names = PgY.O(PgY.O(changes, false, "|")[0], false, ",");
      string[] values = PgY.O(PgY.O(changes, false, "|")[1], false, ",");

      foreach (PUQ column in columns) {
        // Columns not named in the update list produce no entry, and a name with no matching
        // column is dropped as well.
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

      U.Clear();
      cursor.fI(new PXf(), o, this);
    }

    /* ABOUT: Returns the rsbinfo for this resource (as a string). */
    public string JP() {
      PHQ info = new PHQ();
      info.yf("<rsb:info                     desc='Updates an entity in Exchange.'>");
      info.yf("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.yf("<output name='*'              desc='Entities may be returned with many values.' />");
      info.yf("</rsb:info>");
      return info.ToString();
    }

    /* ABOUT: Write all of the parameters we processed to our outbound results. */
    public void oz(PUQ result) {
      if (!PgY.rj(result.IU("ResponseCode"))) {
        cursor.JJ("ResponseCode", result.IU("ResponseCode"));
      }

      if (!PgY.rj(result.IU("MessageText"))) {
        cursor.JJ("MessageText", result.IU("MessageText"));
      }

      if (!PgY.rj(result.IU("ItemId"))) {
        cursor.JJ("ItemId", result.IU("ItemId"));
      }

      if (!PgY.rj(result.IU("ChangeKey"))) {
        cursor.JJ("ChangeKey", result.IU("ChangeKey"));
      }

      cursor.vJ();
    }
  }
}
