/*
 * Adds an Exchange entity. d initialises the Pjf state. oP then reads the table name and the
 * EXCHANGE_Add value from the language service's "_query", and loads the table's columns through
 * w.Jv with Oz. For every column named in EXCHANGE_Add, it appends an xpath, index, name and value
 * to o. Finally it hands o to context.fI with a Pjj, passing itself as the CY that receives
 * results in oz.
 */
using System;

using MelmeTro;
using MelmeTro.Resources;


namespace brarenex {
  internal class PjU : Pjf, Ob, CY {
    public void oP(PVI context) {
      this.context = context;
      this.d(context);
      PLr languageService = (PLr)context.vX("language.service");
      connection = languageService.vf("_connection");
      PUQ query = languageService.vf("_query");
      string table = query.IU("table");
      
      PUQ tableParameters = this.w.vb();
      tableParameters.of("query:table", table);
      tableParameters.of("connectionobject", this.connection.IU("connectionobject"));
      PUQ[] columns = this.w.Jv(new Oz(), tableParameters);
      
      o.of("url", this.w.vt("server"));
      o.of("foldername", table.ToLower());
      
      string addValue = query.IU("EXCHANGE_Add");
      if(PgY.rj(addValue))
        throw new PVQ("ExchangeError", "You must specify column(s) to " + 
                                        "insert.");
      // The value is split with PgY.O on "|" and then on ",". The first part supplies the names
      // and the second the values, matched by position.
      string[] names = PgY.O(PgY.O(addValue, false, "|")[0], false, ",");
      string[] values = PgY.O(PgY.O(addValue, false, "|")[1], false, ",");
      
      foreach(PUQ column in columns) {
        // Pjf.V matches case-insensitively. Columns not named in EXCHANGE_Add are skipped, and
        // names that match no column are never sent.
        int position = Pjf.V(names, column.IU("columnname").ToString());
        if(position > -1) {
          string xpath = column.IU("other:XPath");
          // Without other:XPath, the path is the table's root plus the field name. For example,
          // table "Calendar" and name "Subject" give "/Items/CalendarItem/Subject".
          xpath = PgY.rj(xpath) ? Pjf.q(table) + "/" + names[position] : xpath;          
          o.of("fieldotherxpath#", xpath);
          o.of("fieldotherindex#", 
               PgY.nG(column.IU("other:FieldIndex"), ""));
          o.of("fieldname#", names[position]);
          o.of("fieldvalue#", values[position]);
        }
      }      
      U.Clear();
      context.fI(new Pjj(), o, this);
    }
    public string JP() {
      PHQ builder = new PHQ();
      builder.yf("<rsb:info                     desc='Adds an entity to Exchange.'>");
      builder.yf("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.yf("<output name='ItemId'         desc='ItemId_Id of the added entity.' />");
      builder.yf("<output name='ItemChangeKey'  desc='ItemId_ChangeKey of the added entity.' />");
      builder.yf("</rsb:info>");
      string info = builder.ToString();
      return info;
    }
    public void oz(PUQ item) {
      // "ID" is set only when the item's "" value is non-empty. vJ is called for every item
      // regardless.
      if(!PgY.rj(item.IU(""))) {
        this.context.JJ("ID", item.IU(""));
      }
      this.context.vJ();
    }
    private PUQ connection;
    private PVI context;
  }
}
