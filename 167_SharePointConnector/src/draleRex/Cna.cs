using System;

namespace draleRex {
  class Cna : CnE, Rt, EQ {
    public void a(RSM input) {
      this.J(input);

      string operation = "spsInsert";
      string id = input.cQ("id");
      string table = input.cQ("table");

      bool handled;
      string listName;
      nn lists;
      Exception error;
      zt[] columns;
      string columnName;

      // Only null is rejected here; an empty table name passes and is looked up like any other.
      if (table == null) {
        throw Cxt.d("Insert", "The list in which the item is to be inserted must be specified.");
      }

      handled = false;
      handled = this.m(operation, this);

      if (!handled) {
        listName = null;

        try {
          lists = new nn(this.F.Wj(null, null, null));

          // The lookup uses the table name's case as given. If the name is not found, listName
          // stays null and is still written to "list".
          if (lists.F(table)) {
            listName = lists.OB(table, "internaltablename");
          }
        }

        catch (Exception ex) {
          error = ex;
          throw Cxt.d("SharePoint Exception",
            CRg.J(error));
        }

        I.fM("id", id);
        I.fM("list", listName);

        try {
          I.jh("name");
          I.jh("value");
          I.jh("format");

          // Within each triple, name, value and format are added together, so the nth entry of
          // each key describes the same column.
          columns = QQ.A(this.F, table);

          foreach (zt column in columns) {
            columnName = column.r();

            // Columns that are ov, and columns with no input, are skipped. An input of "" is
            // non-null, so it is still sent.
            if (!column.ov() && input.cQ(columnName) != null) {
              I.fM("name#", column.IK("internalcolumnname"));
              I.fM("value#", input.cQ(columnName));
              I.fM("format#", column.IK("systemdatatype"));
            }
          }
        }

        catch (Exception ex) {
          error = ex;
          throw Cxt.d(
            "SharePoint Exception",
            CRg.J(error));
        }

        input.Kx(new CyQ(), I);
      }
      else {
        this.V(H);
      }
    }

    public string y() {
      RxP info = new RxP();

      info.MO("<rsb:info                     " +
        "desc='Insert an item in the SharePoint list.'>");
      info.MO("<input name='*'               " +
        "desc='The columns to be updated.' />");
      info.MO("<output name='*'              " +
        "desc='The Id and other results from the insert.' />");
      info.MO("</rsb:info>");

      string text = info.ToString();
      return text;
    }

    public void ff(RnJ result) {
      RSn row = result.N();
      H.Add(row);
    }
  }
}
