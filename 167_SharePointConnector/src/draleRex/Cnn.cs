/*
 * Updates one list item from an update statement. The statement is checked first: it must be tx,
 * and each entry in its set clause must be xh with a value that can be evaluated. The "spsUpdate"
 * hook in m() then gets the first chance to handle the update. Otherwise, the list's internal name
 * is found by a case-insensitive match, name#/value#/format# triples are built for the supplied
 * columns and for the set-clause columns to clear, and Cxz runs the update through input.Kx with
 * the item id.
 */
using System;

namespace draleRex {
  class Cnn : CnE, Rt, EQ {
    /// <summary>
    /// Holds the reason for the latest IsValidUpdate failure; a() puts it into the error message.
    /// It is reset to null at the start of each check.
    /// </summary>
    private string validationError = null;

    public void a(RSM input) {
      this.J(input);

      string operation = "spsUpdate";
      string itemId = "";
      string table = input.cQ("table");

      if (table == null) {
        throw Cxt.d(
          "Update",
          "The list must be specified.");
      }

      bool handled;
      tS tableInfo;

      handled = false;

      // Validation runs before the m() hook, so an invalid statement fails even when the hook
      // would have handled it.
      if (!this.IsValidUpdate(q.q())) {
        throw Cxt.d(
          "SharePointException",
          "The {0} query is invalid. Error: {1}",
          q.u(),
          this.validationError);
      }

      handled = this.m(operation, this);

      tableInfo = q.q().IG();

      if (!handled) {
        RnJ results = input.jE();
        string listName = null;
        RFa list;
        Exception error;
        string setColumns;
        RoE<string> clearedColumns;
        zt[] columns;
        string columnName;

        try {
          RFa[] lists = this.F.Wj(tableInfo.F(), tableInfo.o(), null);

          for (int i = 0; i < lists.Length; i++) {
            list = lists[i];

            // The list's l() name is compared with the table name ignoring case, and the first
            // match wins. With no match, listName stays null and is still written to "list".
            if (list.l().ToLower().Equals(table.ToLower())) {
              listName = list.IK("internaltablename");
              break;
            }
          }
        }

        catch (Exception ex) {
          error = ex;
          throw Cxt.d("SharePoint Exception",
            CRg.J(error));
        }

        I.fM("list", listName);

        setColumns = ctj.S(q.q()).ToLower();

        // The set-clause columns are lowercased and split on commas, so "Title,Status" yields
        // "title" and "status". Such a column is sent with value "" when its input is null.
        clearedColumns = LE.dV(RxL.V(setColumns, ","));

        try {
          columns = QQ.q(this.F, tableInfo.F(), tableInfo.o(),
            tableInfo.V());

          I.jh("name");
          I.jh("value");
          I.jh("format");

          foreach (zt column in columns) {
            columnName = column.r();

            if (!column.ov()) {
              if (input.cQ(columnName) != null) {
                I.fM("name#", column.IK("internalcolumnname"));
                I.fM("value#", input.cQ(columnName));
                I.fM("format#", column.IK("systemdatatype"));
              }
              else if (clearedColumns.IndexOf(columnName.ToLower()) != -1) {
                I.fM("name#", column.IK("internalcolumnname"));
                I.fM("value#", "");
                I.fM("format#", column.IK("systemdatatype"));
              }
            }
            else if (column.oJ() && !columnName.Equals("FileRef")) {
              if (input.cQ(columnName) != null) {
                itemId = input.cQ(columnName);
              }
              else {
                throw Cxt.d("Update",
                  "Specify the {0} column  to update data in the {1} table.",
                  columnName,
                  table);
              }
            }
          }
        }

        catch (Exception ex) {
          error = ex;
          throw Cxt.d(
            "SharePoint Exception",
            CRg.J(error));
        }

        // itemid is "" when no oJ column was found.
        I.fM("itemid", itemId);

        input.Kx(new Cxz(), I);
      }
      else {
        this.V(H);
      }
    }

    public string y() {
      RxP info = new RxP();

      info.MO("<rsb:info                     " +
        "desc='Updates a SharePoint list.'>");
      info.MO("<input name='Id'              " +
        "desc='The Id of the list item to be updated.' />");
      info.MO("<input name='*'               " +
        "desc='Other columns that need to be updated.' />");
      info.MO("<output name='*'              " +
        "desc='The Id and other results from the update.' />");
      info.MO("</rsb:info>");

      string text = info.ToString();
      return text;
    }

    public void ff(RnJ result) {
      RSn row = result.N();
      H.Add(row);
    }

    /// <summary>
    /// Returns false and sets validationError when the statement is not tx, when any set-clause
    /// entry is not xh, or when an entry's IQ() is non-null and IE() is false. An xh entry whose
    /// IQ() is null passes.
    /// </summary>
    private bool IsValidUpdate(oV statement) {
      this.validationError = null;

      if (statement is tx) {
        foreach (og from in statement.ID().r()) {
          if (from is xh) {
            oS o = from.IQ();

            if (o != null && !o.IE()) {
              this.validationError = Co.o(
                Cxt.c,
                "The value in set clause could not be evaluated.");
              return false;
            }
          }
          else {
            this.validationError = Co.o(
              Cxt.c,
              "The column in set clause MUST be the"
              + " general column.");
            return false;
          }
        }
      }
      else {
        this.validationError = Co.o(
          Cxt.c,
          "The statement is not the update statement.");
        return false;
      }

      return true;
    }
  }
}
