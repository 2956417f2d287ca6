/*
 * Turns an insert, update or delete into a record request. La checks that the table allows the
 * operation and picks the method name and object path; for update and delete, AddKeyValues adds
 * equality conditions from the condition tree to the value list. c then writes matching values
 * into the WC record, expanding temp-table values through AddTempTableItems. La wraps the record
 * in the object path element and passes record, gpobject and method to request.GP with a BqV
 * handler.
 */
namespace dpp230u
{
  using System;
  using System.Data.SqlClient;
  using System.Xml.Schema;

    class Bqp : Bqd, ma
    {
        private string gpObject;

        public void La(dms request) {
            base.i(request);

            GXz operation = base.P.i();
            this.gpObject = base.P.J().H();
            string method = "";
            dVr table = ha.i(request, this.gpObject, true);
            this.gpObject = table.F();
            GOn<GOT> values = base.P.J().oS();
            GOJ condition = base.P.J().oa();
            mJ columns = ha.k(request, table.F());
            WC record = new WC();
            record.U(false);
            BBB builder = new BBB();
            string objectPath = "";
            // Each operation throws rB "500" when YW.Qb, with fallback false, rejects its
            // OTHER:SUPPORTS flag. Any other operation leaves method and objectPath empty.
            if(operation == GXz.Insert) {
              if(!YW.Qb(table.DP("OTHER:SUPPORTSINSERT"), false)) {
                throw new rB("500", "Table does not support INSERT operations.");
              }
              method = "Create" + this.gpObject;
              objectPath = table.DP("OTHER:CREATEOBJECTPATH");
            } else if(operation == GXz.Delete) {
              if(!YW.Qb(table.DP("OTHER:SUPPORTSDELETE"), false)) {
                throw new rB("500", "Table does not support DELETE operations.");
              }
              // Key values from the condition are added before c runs, so they reach the record
              // too.
              this.AddKeyValues(condition, values);
              objectPath = table.DP("OTHER:DELETEOBJECTPATH");
              method = "Delete" + this.gpObject;
            } else {
              if(operation == GXz.Update) {
                if(!YW.Qb(table.DP("OTHER:SUPPORTSUPDATE"), false)) {
                  throw new rB("500", "Table does not support UPDATE operations.");
                }
                this.AddKeyValues(condition, values);
                objectPath = table.DP("OTHER:UPDATEOBJECTPATH");
                method = "Update" + this.gpObject;
              }
            }

            c(record, values, columns, request, operation);

            // The record text sits on its own line between the objectPath tags.
            builder.Mj("<").Mj(objectPath).Mj(">").Mj("\r\n");
            builder.Mj(record.ToString()).Mj("\r\n");
            builder.Mj("</").Mj(objectPath).Mj(">");
            this.p.yu("record", builder.ToString());
            this.p.yu("gpobject", this.gpObject);
            this.p.yu("method", method);

            request.GP(new BqV(), this.p);
        }

        /// <summary>
        /// For each table column, takes the first value YW.QK matches by name and writes it at the
        /// column's DP("") path. Later duplicates and values matching no column are ignored. On
        /// delete, the first path segment is emptied and non-aggregate BatchID is skipped.
        /// Aggregate columns write with record.W, except that values YW.FK matches to "#TEMP" go to
        /// AddTempTableItems.
        /// </summary>
        protected internal static void c(WC record, GOn<GOT> values, mJ columns, dms request, GXz operation) {
            for(int i = 0; i < columns.c(); i++) {
                GzG column = columns.Y(i);
                GOE<GOT> enumerator = values.T();
                try {
                    while(enumerator.MoveNext()) {
                        GOT current = enumerator.get_Current();
                        if(YW.QK(column.i(), current.i())) {
                            string value = current.Pf().oz().H("");
                            string name = column.i();
                            string path = column.DP("");
                            if(operation == GXz.Delete) {
                                string[] parts = YW.yP(path, "/");
                                parts[0] = "";
                                path = YW.FM("/", parts, true);
                            }
                            if(YW.Qb(column.DP("OTHER:ISAGGREGATE"), false)) {
                                if(YW.FK(value, "#TEMP", true)) {
                                    AddTempTableItems(record, name, value, request);
                                } else {
                                    record.W(path, value, false);
                                }
                            } else {
                                if(operation == GXz.Delete) {
                                    if(!YW.QK(name, "BatchID")) {
                                        record.R(path, value);
                                    }
                                } else {
                                    record.R(path, value);
                                }
                            }
                            break;
                        }
                    }
                } finally {
                    if(enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        private static void AddTempTableItems(WC record, string columnName, string tempTable, dms request) {
            // tableName comes from Bdz.X with 0 and the position of "#TEMP" in an uppercased copy,
            // so any case matches.
            string tableName = Bdz.X(tempTable, 0, tempTable.ToUpper().IndexOf("#TEMP"));
            BVp[] items;
            try {
                Xd connection = (Xd)request.Nr("CONNECTION");
                items = GWC.m(connection.Co(), tempTable, columnName, tableName, false, false);
            } catch(Exception) {
                throw new rB("500", "Failed to get items from temp table: " + tempTable);
            }
            mJ columns = ha.k(request, tableName);
            // The loops run by column, then by item row, so writes are grouped per column. Any
            // item field missing from the table throws rB "500". The row index and the column's
            // path format go to YW.fT, giving each item row its own path.
            if(items.Length != 0) {
                for(int i = 0; i < columns.c(); i++) {
                    GzG column = columns.Y(i);
                    for(int row = 0; row < items.Length; row++) {
                        string[] names = items[row].Sr();
                        for(int j = 0; j < names.Length; j++) {
                            string name = names[j];
                            if(!columns.m(name, name)) {
                                throw new rB("500", "Could not find column: " + name + " in table: " + tableName);
                            }
                            if(YW.QK(name, column.i())) {
                                string pathFormat = column.DP("");
                                string path = YW.fT(pathFormat, row.ToString());
                                string value = items[row].Nw(name);
                                record.R(path, value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks both sides of And groups. A comparison with a GFF left side, GEp.Equal and a GXs
        /// right side adds a new GFF to values. Other conjunctions and comparisons add nothing.
        /// </summary>
        private void AddKeyValues(GOF condition, GOn<GOT> values) {
            if(condition is GOz) {
                GOz group = (GOz)condition;
                GTB conjunction = group.A();
                if(conjunction == GTB.And) {
                    this.AddKeyValues(group.U(), values);
                    this.AddKeyValues(group.H(), values);
                    return;
                }
            } else if(condition is GFG) {
                GFG comparison = (GFG)condition;
                if(comparison.q() is GFF && comparison.Y() == GEp.Equal && comparison.W() is GXs) {
                    GFF item = new GFF(((GFF)comparison.q()).i(), (GXs)comparison.W());
                    values.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns null, hiding the base member through new.
        /// </summary>
        public new string ut() {
            string empty = null;
            return empty;
        }
   }
}
