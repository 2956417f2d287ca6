/*
 * Looks up deleted records for one table and forwards them row by row. ga maps the table input to
 * a record name and one of two search operations, then runs that search through mT on itrg. It
 * then handles each row gY queued, passing the row's qb: attributes and an id to bxx. When the
 * _connection settings enable them, it also passes a DELETE statement for that id to a ZF cache
 * connection and calls X on an nn index. gY uses this.bxx, so ga must assign it before mT. Empty
 * or unknown table names throw oYY before any search.
 */
using System;
using System.Collections.Generic;

namespace rno150G
{
    class oJs : oJx, nx, ii
    {
        public string Ym()
        {
            // The table input is the only one here that ga looks up by name and requires; the
            // modified-date inputs are not read by name in ga.
            ohP buf = new ohP();

            buf.kh(@"<rsb:info                            desc='Gets the deleted rows from the specified table in QuickBooks.'>");
            buf.kh(@"<input name='table'                  desc='The table to get deleted items from.' required='true' />");
            buf.kh(@"<input name='endmodifieddate'        desc='Latest modified date to search for. Limits the search to records modified on or before this date.  When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.'/>");
            buf.kh(@"<input name='startmodifieddate'      desc='Earliest modified date to search for. Limits the search to records modified on or after this date. When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.'/>");
            buf.kh(@"<output name='*'              desc='Entities may be returned with many values.' />");
            buf.kh(@"</rsb:info>");

            string ret_str = buf.ToString();
            return ret_str;
        }

        public void ga(oQY bxx)
        {
            // this.bxx must be set before mT below, because gY calls bxx.oo() for every entity it
            // queues.
            this.bxx = bxx;
            oKG isrc, itrg;
            isrc = bxx.oL();
            itrg = bxx.oo();
            // itrg starts from CopyFrom(isrc) and then goes through oJW.d; querytype and txntype
            // are added to it later, just before mT.
            itrg.CopyFrom(isrc);
            oJW.d(bxx, itrg);

            // get cache/index settings from the connection entity.
            oKY ents = ((oQC)bxx).y();
            // The six _connection values are read once per call and reused for every row.
            // autocache, cacheconnection, autoindex and indexlocation are checked for null below,
            // cachedriver falls back when null or empty, and location is passed to nn as it is.
            oQe conn = ents.G(@"_connection");
            string autocache = conn.c(@"autocache");
            string cachedriver = conn.c(@"cachedriver");
            string cacheconnection = conn.c(@"cacheconnection");
            string autoindex = conn.c(@"autoindex");
            string indexlocation = conn.c(@"indexlocation");
            string location = conn.c(@"location");

            String tbl = bxx.oD("table");

            // A table value for which oYG.ud returns true stops the action with oYY before any
            // search is started.
            if ( oYG.ud(tbl)) {
                throw new oYY("The table must be specified to perform the get.");
            }

            // All three start empty; a table name that matches no branch leaves query_name empty,
            // which the check after the chain turns into an oYY.
            String table_name="";
            String query_type="";
            String query_name="";

            // do some name resolution based on table requested.
            // this could be table name or entity name.
            if (tbl.ToLower().Equals("accounts")) {
                // Names are compared after ToLower, so Accounts and ACCOUNTS both match. The list
                // tables in this first group use qbSearchDeletedEntities, and each row's id later
                // comes from qb:listid.
                table_name = "Account";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("class")) {
                table_name = "Class";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("companyinfo")) {
                table_name = "Company";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("customers")) {
                table_name = "Customer";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("datedriventerms")) {
                table_name = "OtherList";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("employees")) {
                table_name = "Employee";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("items")) {
                table_name = "Item";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("salesrep")) {
                table_name = "SalesRep";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("standardterms")) {
                table_name = "StandardTerms";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("vendors")) {
                table_name = "Vendor";
                query_type = "List";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("billpayments")) {
                // From here the transaction tables use qbSearchDeletedTransactions with query_type
                // Transaction, so the id later comes from qb:txnid and the cache key column is ID.
                table_name = "BillPayment";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("bills")) {
                table_name = "Bill";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("checks")) {
                table_name = "Check";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("creditmemos")) {
                table_name = "CreditMemo";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("deposits")) {
                table_name = "Deposit";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("estimates")) {
                table_name = "Estimate";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("invoices")) {
                table_name = "Invoice";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("purchaseorders")) {
                table_name = "PurchaseOrder";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("receivepayments")) {
                table_name = "ReceivePayment";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("salesorders")) {
                table_name = "SalesOrder";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("salesreceipts")) {
                table_name = "SalesReceipt";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("timetracking")) {
                table_name = "TimeTracking";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("vehiclemileage")) {
                table_name = "VehicleMileage";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("vendorcredits")) {
                table_name = "VendorCredit";
                query_type = "Transaction";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("billexpenseitems")) {
                // Line item tables map to their parent record name with query_type LineItem.
                // billexpenseitems and billlineitems get identical settings, as do the check and
                // vendor credit pairs, so each pair runs the same search; only the raw tbl name
                // differs in the cache and index steps.
                table_name = "Bill";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("billlineitems")) {
                table_name = "Bill";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("billpaymentsapplied")) {
                table_name = "BillPayment";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("checkexpenseitems")) {
                table_name = "Check";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("checklineitems")) {
                table_name = "Check";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("creditmemolineitems")) {
                table_name = "CreditMemo";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("depositlineitems")) {
                table_name = "Deposit";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("estimatelineitems")) {
                table_name = "Estimate";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("invoicelineitems")) {
                table_name = "Invoice";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("itemlineitems")) {
                // itemlineitems is the one LineItem table that uses qbSearchDeletedEntities, so
                // its id comes from qb:listid while its cache key column is still ItemId.
                table_name = "Item";
                query_type = "LineItem";
                query_name="qbSearchDeletedEntities";
            } else if (tbl.ToLower().Equals("purchaseorderlineitems")) {
                table_name = "PurchaseOrder";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("receivepaymentsapplied")) {
                table_name = "ReceivePayment";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("salesorderlineitems")) {
                table_name = "SalesOrder";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("salesreceiptlineitems")) {
                table_name = "SalesReceipt";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("vendorcreditexpenseitems")) {
                table_name = "VendorCredit";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            } else if (tbl.ToLower().Equals("vendorcreditlineitems")) {
                table_name = "VendorCredit";
                query_type = "LineItem";
                query_name="qbSearchDeletedTransactions";
            }

            // A name outside the list above, such as the singular invoice, leaves query_name empty
            // and ends here.
            if (oYG.ud(query_name)) {
                throw new oYY("The table may not get deleted items.");
            }

            // update operation parameters with contextual details
            itrg.SetAttr("querytype", table_name);
            // Both querytype and txntype receive table_name, for example Invoice for either
            // invoices or invoicelineitems; query_type is not set on itrg and only steers the
            // cache column below.
            itrg.SetAttr("txntype", table_name);
            
            // execute the operation to get a set of entities.
            ((oQC)bxx).mT(bya.t(query_name), itrg, this);

            // process the known parameter names.
            for (int i = 0; i < q.A(); i++)
            {
                // Rows are read back from q by index and cast to oKG, the type gY queues; each
                // pass handles one row fully, including its cache and index cleanup, before
                // bxx.ok.
                oKG entity = (oKG)q.H(i);

                String listid = "";
                String[] colNames;

                colNames = entity.ListAttrs();
                for (int c = 0; c < colNames.Length; c++)
                {
                    String colName = colNames[c];
                    // Only attributes whose names start with qb: are forwarded; others on the row
                    // are skipped.
                    if (!colName.StartsWith(@"qb:")) 
                        continue;

                    // index is one past the first colon: for qb:txnid, IndexOf returns 2, so index
                    // is 3 and ohs.X gets the name together with 3.
                    int index = colName.IndexOf(@":") + 1;

                    // The value passed is GetAttr(colName, 0), and mh gets 0 as its third
                    // argument.
                    bxx.mh(ohs.X(colName, index), entity.GetAttr(colName, 0), 0);
                }

                // Which attribute becomes the id depends on the search that ran. If oYG.ud returns
                // true for it, listid stays empty and bxx.Lg is not called for id, and that empty
                // listid is what the cache and index steps below use.
                if (query_name.Equals("qbSearchDeletedEntities"))
                {
                    if (!oYG.ud(entity.GetAttr("qb:listid")))
                    {
                        listid = entity.GetAttr("qb:listid");
                        bxx.Lg("id", listid);
                    }
                } else if (query_name.Equals("qbSearchDeletedTransactions"))
                {
                    if (!oYG.ud(entity.GetAttr("qb:txnid")))
                    {
                        listid = entity.GetAttr("qb:txnid");
                        bxx.Lg("id", listid);
                    }
                }

                // clean the cache here.
                if (autocache != null && autocache.ToLower().Equals("true"))
                {
                    // Cache cleanup needs autocache equal to true in any letter case and a
                    // non-empty cacheconnection; a new ZF is built for each row that reaches this
                    // point.
                    if (cacheconnection != null && cacheconnection.Length > 0)
                    {
                        // A missing or empty cachedriver falls back to sqlite.
                        ZF c = new ZF((cachedriver == null || cachedriver.Length == 0 ? "sqlite" : cachedriver),
                            cacheconnection);

                        // c.r() in the finally block runs whether or not c.b(), the statement
                        // building or c.O throws.
                        try
                        {
                            c.b();

                            List<ib> unused = new List<ib>();
                      
                            // The statement names the table by the raw tbl input, for example
                            // invoicelineitems, not by table_name.
                            String sql = "DELETE FROM " + tbl + " WHERE ";
                            String pkcol = "";

                            // get the appropriate column name more sop how passthru/transforms work.
                            if (query_type.ToLower().Equals("lineitem"))
                            {
                                // Line item tables key on the parent name plus Id:
                                // invoicelineitems gives InvoiceId, so the statement becomes
                                // DELETE FROM invoicelineitems WHERE InvoiceId='...'; every other
                                // table uses ID.
                                pkcol = table_name +"Id";
                            }
                            else
                            {
                                pkcol = "ID";
                            }

                            // also update our arguments for passthru/transforms
                            bxx.Lg("table", tbl);
                            // The table, key column, id and the type string are also passed to bxx
                            // through Lg and mh, with the same values used in the statement.
                            bxx.mh("colname", pkcol, 0);
                            bxx.mh("colvalue", listid, 0);
                            bxx.mh("coltype", "string", 0);

                            // generate our default query.
                            sql = sql + pkcol +"='" + listid.Replace("'", "''") + "'";
                            // Each single quote in listid is doubled before it is put between
                            // quotes, so an id a'b appears as 'a''b'; c.O receives the finished
                            // sql and the list cast to ohx<ib>.
                            int result = c.O(sql, (ohx<ib>)unused);
                        }
                        finally
                        {
                            c.r();
                        }
                    }
                }

                // try to clean the index here.
                if (autoindex != null && autoindex.ToLower().Equals("true"))
                {
                    // Index cleanup follows the same pattern: autoindex must equal true in any
                    // case and indexlocation must be non-empty. A new nn is built per row from
                    // indexlocation and location, X gets the raw tbl and listid, and c.t() runs in
                    // finally even if c.q() or c.X throws.
                    if (indexlocation != null && indexlocation.Length > 0)
                    {
                        nn c = new nn(indexlocation, location);
                        try
                        {
                            c.q();
                            c.X(tbl, listid);
                        }
                        finally
                        {
                            c.t();
                        }
                    }
                }

                // bxx.ok is called once per row, after the optional cleanup, whether or not either
                // cleanup was enabled.
                bxx.ok();
            }
        }

        public void gY(oKG ent)
        {
            // queue the entities we receive.
            oKG row = bxx.oo();
            // A new row from bxx.oo() gets CopyFrom(ent), and that row, not ent, is queued; this
            // is why bxx must be set before mT.
            row.CopyFrom(ent);
            q.Add(row);
        }
    }
}
