namespace dno200d {

    /// <summary>
    /// Lists, for one table named in the where clause, each column that carries enumeration values,
    /// one row per such column. A missing table name yields no rows.
    /// </summary>
    internal class EnumerationValuesCommand : eAA, LF, qj {

        public void oo(wvy request)
        {
            this.e(request);

            string tableName = Uj.ch(E.I().dZ(), "tablename");

            // Enumerations are keyed off of the table name. To access enum values for a given
            // column name, all we have to do is specify the tablename in a where clause.
            if (!Av.ky(tableName)) {
                xLP table = Uj.L((Bz) request.Hs("connection"), null, null, tableName, true, true);

                if (Av.VB(table.dH("other:iscustomtable"), false)) {
                    throw evU.q("EnumerationValues", "Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.");
                }

                xyv[] columns = Uj.n(request, tableName);

                foreach (xyv column in columns) {
                    if (!Av.ky(column.dH("other:values"))) {
                        string values = column.dH("other:values");
                        this.cmo.MK("values", values);

                        this.cmo.MK("tablename", column.V());
                        this.cmo.MK("columnname", column.n());

                        this.cmo.bt();
                    }
                }
            }
        }

        public string oJ()
        {
            string metadata = "";
            return metadata;
        }

        public void ME(whK b)
        {
            this.cmn.Add(b);
        }
    }
}
