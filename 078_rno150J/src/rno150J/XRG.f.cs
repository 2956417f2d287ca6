/*
 * Gets the deleted rows for one named table. ht checks the table input and maps its lower-cased
 * name to an entity type, a category (List, Transaction or LineItem) and one of two search
 * procedures. It runs that procedure through aF with this object as the row callback, and he
 * stores a copy of each returned row in cca. ht then walks cca: for each row it writes the
 * prefixed fields and an id, optionally deletes the matching cache row and updates an index, then
 * calls BL. P must be set before aF, because he builds its copies from P.BB().
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sqlite;

namespace rno150J {
  internal class XRG : XDD, vb, Dp {
    /// <summary>
    /// Returns the XML description of this operation; table is required here and is checked again
    /// in ht before anything is sent.
    /// </summary>
    public String ea() {
      XOW oa = new XOW();
      oa.CB("<rsb:info                            desc='Gets the deleted rows from the specified table in QuickBooks.'>");
      oa.CB("<input name='table'                  desc='The table to get deleted items from.' required='true' />");
      oa.CB("<input name='endmodifieddate'        desc='Latest modified date to search for. Limits the search to records modified on or before this date.  When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.'/>");
      oa.CB("<input name='startmodifieddate'      desc='Earliest modified date to search for. Limits the search to records modified on or after this date. When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.'/>");
      oa.CB("<output name='*'              desc='Entities may be returned with many values.' />");
      oa.CB("</rsb:info>");
      String Gj = oa.ToString();
      return Gj;
    }

    public void ht(XqY a) {
      this.P = a;

      // c1 is the parameter record sent to the procedure: it starts from a.BB() with a.Bn()
      // applied through LZ, and querytype and txntype are added below before aF.
      XCW c1 = a.BB();
      c1.LZ(a.Bn());
      XDY.l(a, c1);

      // The cache and index settings are read once from the _connection entry, so every row in the
      // loop uses the same values. cachedriver is tested for null later, so a missing value is
      // expected there.
      XJY de = ((XqM)a).p();
      XeC df = de.b("_connection");
      String autocache = df.y("autocache");
      String cachedriver = df.y("cachedriver");
      String cacheconnection = df.y("cacheconnection");
      String autoindex = df.y("autoindex");
      String indexlocation = df.y("indexlocation");
      String location = df.y("location");
      String table = a.Bg("table");

      // The table input is mandatory; when XUG.DB flags it, the operation stops before any lookup
      // or procedure call.
      if(XUG.DB(table) == true) {
        throw new XUW("The table must be specified to perform the get.");
      }

      // The chain maps the lower-cased table name to three values. qt is the type sent as
      // querytype and txntype, txt picks the cache id column, and proc is the search to run. For
      // example, "Invoices" becomes "invoices" and yields Invoice, Transaction and
      // qbSearchDeletedTransactions. List tables use qbSearchDeletedEntities, and so does
      // itemlineitems even though it is a LineItem table. Several line-item tables share their
      // parent's qt: billexpenseitems and billlineitems both give Bill.
      String qt = "";
      String txt = "";
      String proc = "";
      if(table.ToLower().Equals("accounts")) {
        qt = "Account";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("class")) {
        qt = "Class";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("companyinfo")) {
        qt = "Company";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("customers")) {
        qt = "Customer";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("datedriventerms")) {
        qt = "OtherList";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("employees")) {
        qt = "Employee";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("items")) {
        qt = "Item";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("salesrep")) {
        qt = "SalesRep";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("standardterms")) {
        qt = "StandardTerms";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("vendors")) {
        qt = "Vendor";
        txt = "List";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("billpayments")) {
        qt = "BillPayment";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("bills")) {
        qt = "Bill";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("checks")) {
        qt = "Check";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("creditmemos")) {
        qt = "CreditMemo";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("deposits")) {
        qt = "Deposit";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("estimates")) {
        qt = "Estimate";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("invoices")) {
        qt = "Invoice";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("purchaseorders")) {
        qt = "PurchaseOrder";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("receivepayments")) {
        qt = "ReceivePayment";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("salesorders")) {
        qt = "SalesOrder";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("salesreceipts")) {
        qt = "SalesReceipt";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("timetracking")) {
        qt = "TimeTracking";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("vehiclemileage")) {
        qt = "VehicleMileage";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("vendorcredits")) {
        qt = "VendorCredit";
        txt = "Transaction";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("billexpenseitems")) {
        qt = "Bill";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("billlineitems")) {
        qt = "Bill";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("billpaymentsapplied")) {
        qt = "BillPayment";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("checkexpenseitems")) {
        qt = "Check";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("checklineitems")) {
        qt = "Check";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("creditmemolineitems")) {
        qt = "CreditMemo";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("depositlineitems")) {
        qt = "Deposit";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("estimatelineitems")) {
        qt = "Estimate";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("invoicelineitems")) {
        qt = "Invoice";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("itemlineitems")) {
        qt = "Item";
        txt = "LineItem";
        proc = "qbSearchDeletedEntities";
      } else if(table.ToLower().Equals("purchaseorderlineitems")) {
        qt = "PurchaseOrder";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("receivepaymentsapplied")) {
        qt = "ReceivePayment";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("salesorderlineitems")) {
        qt = "SalesOrder";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("salesreceiptlineitems")) {
        qt = "SalesReceipt";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("vendorcreditexpenseitems")) {
        qt = "VendorCredit";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      } else if(table.ToLower().Equals("vendorcreditlineitems")) {
        qt = "VendorCredit";
        txt = "LineItem";
        proc = "qbSearchDeletedTransactions";
      }

      // A name the chain did not match leaves proc at its initial value; this check rejects it
      // before any procedure runs.
      if(XUG.DB(proc) == true) {
        throw new XUW("The table may not get deleted items.");
      }

      // Both keys receive the same qt. The call that follows runs proc with c1, and rows reach cca
      // through he before the loop below starts.
      c1.en("querytype", qt);
      c1.en("txntype", qt);
      ((XqM)a).aF(XDD.w.r(proc), c1, this);

      // Each collected row yields one output record: the prefixed fields first, then id, then the
      // optional cache and index work, then BL.
      for (int i = 0; i < this.cca.c(); i++) {
        XCW c = ((XCW)this.cca.K(i));
        String[] tx = c.Ls();

        String vid = "";
        for (int j = 0; j < tx.Length; j++) {
          String Go = tx[j];
          // Only names with the qb: prefix are copied out. c2 is the position just past the first
          // colon (3 for "qb:listid"), and XFY.A gets the name with that offset to form the output
          // name. The value is taken from et at index 0.
          if(Go.StartsWith("qb:") == true) {
            int c2 = Go.IndexOf(":") + 1;
            a.aq(XFY.A(Go, c2), c.et(Go, 0), 0);
          }
        }

        // The id source depends on the procedure: listid for the entities search, txnid for the
        // transactions search. If XUG.DB flags that field, vid stays empty and id is not written.
        if(proc.Equals("qbSearchDeletedEntities")) {
          if(XUG.DB(c.LP("qb:listid")) == false) {
            vid = c.LP("qb:listid");
            a.nh("id", vid);
          }
        } else if(proc.Equals("qbSearchDeletedTransactions")) {
          if(XUG.DB(c.LP("qb:txnid")) == false) {
            vid = c.LP("qb:txnid");
            a.nh("id", vid);
          }
        }

        // Cache cleanup runs only when autocache equals true (ignoring case) and a cache
        // connection is given. An empty or null cachedriver falls back to the "sqlite" driver
        // name.
        if(XUG.DB(autocache) == false && autocache.ToLower().Equals("true") && XUG.DB(cacheconnection) == false && cacheconnection.Length > 0) {
          // Cleanup
          SR cm = new SR((cachedriver == null || cachedriver.Length == 0 ? "sqlite" : cachedriver), cacheconnection);
          try {
            cm.Q();
            List<HK> z = new List<HK>();
            // The row is deleted by id from the cache table that has the same name as the input
            // table. Line-item tables key on their parent type plus Id, so invoicelineitems uses
            // InvoiceId; all other tables use ID. Single quotes in vid are doubled inside the
            // literal, so a'b becomes 'a''b'.
            String sql = "DELETE FROM " + table + " WHERE ";
            String idcol = "";
            if(txt.ToLower().Equals("lineitem")) {
              idcol = qt + "Id";
            } else {
              idcol = "ID";
            }

            // The cleanup target is also recorded on the output row as table, colname, colvalue
            // and coltype before BL is called.
            a.nh("table", table);
            a.aq("colname", idcol, 0);
            a.aq("colvalue", vid, 0);
            a.aq("coltype", "string", 0);

            sql = sql + idcol + "='" + vid.Replace("'", "''") + "'";
            int r1 = cm.G(sql, z);
          } finally {
            cm.c();
          }
        }

        // Indexing is gated the same way as cleanup, by autoindex equal to true and a non-empty
        // indexlocation. The finally block makes cv.N() run even if b throws.
        if(XUG.DB(autoindex) == false && autoindex.ToLower().Equals("true") && XUG.DB(indexlocation) == false && indexlocation.Length > 0) {
          // Index
          Hp cv = new Hp(indexlocation, location);
          try {
            cv.v();
            cv.b(table, vid);
          } finally {
            cv.N();
          }
        }

        this.P.BL();
      }
    }

    /// <summary>
    /// Stores a new record built from P.BB() with the incoming row applied through LZ, not the
    /// incoming object itself, so this depends on ht having set P first.
    /// </summary>
    public void he(XCW a) {
      XCW c = this.P.BB();
      c.LZ(a);
      cca.Add(c);
    }
  }
}
