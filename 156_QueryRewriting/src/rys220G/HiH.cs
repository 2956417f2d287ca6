/*
 * Produces metadata rows by running remote reads and turning the records into rows. HiH lists
 * queries from the AQGQCAT and AQLQCAT tables. HiN lists the columns of one query plus a Variant
 * pseudo-column. HiW lists one table's columns with types, initial values, references and an
 * optional replication column. HiA lists tables from DD02L, optionally labelled from DD02T. Each
 * class calls h, reads catalog and schema from dnm, sets options on dnn and passes itself as the
 * KT argument to nP. Its xi method takes PuP records and keeps what it needs in fields, so the
 * flags that xi reads are set before each such nP call.
 */
using System;
using EvdeFen;
using System.Data.Common;
using EvdeFen.ADO;
namespace rys220G
{
    //generating tables from SAPQuery
    internal class HiH : Hex, KT
    {
        /// <summary>
        /// Holds one query's user group (q), internal name (x), name (P) and workspace (C). The
        /// constructor takes name before workspace but stores them in P and C.
        /// </summary>
        internal sealed class Iz
        {
            public string q = "";
            public string x = "";
            public string C = "";
            public string P = "";
            public Iz(string userGroup, string internalName, string name, string workspace)
            {
                this.q = userGroup;
                this.x = internalName;
                this.C = workspace;
                this.P = name;
            }
        }
        /// <summary>
        /// Holds each name once, in first-seen order. Global and Local modes write rows in this
        /// order, and only All sorts it.
        /// </summary>
        private Fgc<string> queryNames = new Fgc<string>();
        private string workspace = "";

        /// <summary>
        /// Keyed by the trimmed internal name. K looks up every name from queryNames here, and xi
        /// adds to both together, so each listed name has an entry.
        /// </summary>
        private Pdb<string, Iz> queries = new Pdb<string, Iz>();

        private string catalog = null;

        private string schema = null;

        /// <summary>
        /// Lists queries according to QueryMode. An empty mode or None writes nothing, Global or
        /// Local reads one catalog table, and All reads both. K writes the rows only after all
        /// reads.
        /// </summary>
        public void U(Pyl row)
        {
            h(row);
            catalog = dnm.EE();
            schema = dnm.El();
            string mode = dnm.nW("QueryMode");
            // Only two columns are requested, and xi reads them by position 0 and 1.
            dnn.OO("Cols", "NUM,QNUM");
            if (!As.Uz(dnm.nW("ReadTableFunction")))
            {
                dnn.OO("ReadTableFunction", dnm.nW("ReadTableFunction"));
            }
            object[] array = new string[0];
            // A mode that matches none of the branches leaves array empty, so K writes nothing.
            if (!As.Uz(mode))
            {
                if (PbT.w(mode, "None"))
                {
                    return;
                }
                else if (As.UM((object)"Global", (object)mode))
                {
                    // xi tags each record with workspace, so workspace is set before the read.
                    workspace = "Global";
                    dnn.OO("Table", "AQGQCAT");
                    ((PyJ)row).nP((sv)new Heo(), dnn, (KT)this);
                    array = queryNames.w();
                }
                else if (As.UM((object)"Local", (object)mode))
                {
                    workspace = "Local";
                    dnn.OO("Table", "AQLQCAT");
                    // The client filter is added only when SupportMANDTFilter is set. Quotes in
                    // Client are doubled, so a'b becomes 'a''b', and a null Client gives an empty
                    // literal.
                    if (As.UB((object)dnn.RA("SupportMANDTFilter"), true))
                    {
                        dnn.OO("Query", "MANDT = '" + (dnm.nW("Client") ?? "").Replace("'", "''") + "'");
                    }
                    ((PyJ)row).nP((sv)new Heo(), dnn, (KT)this);
                    array = queryNames.w();
                }
                else if (As.UM((object)"All", (object)mode))
                {
                    // The global table is read first. workspace is then switched and the client
                    // Query is set, so the second read's records get Local and only that read is
                    // filtered.
                    workspace = "Global";
                    dnn.OO("Table", "AQGQCAT");
                    ((PyJ)row).nP((sv)new Heo(), dnn, (KT)this);
                    workspace = "Local";
                    if (As.UB((object)dnn.RA("SupportMANDTFilter"), true))
                    {
                        dnn.OO("Query", "MANDT = '" + (dnm.nW("Client") ?? "").Replace("'", "''") + "'");
                    }
                    dnn.OO("Table", "AQLQCAT");
                    ((PyJ)row).nP((sv)new Heo(), dnn, (KT)this);
                    // Only All sorts the names, using Hio; Global and Local keep read order.
                    array = As.Px((object[])queryNames.w(), (System.Collections.IComparer)(object)new Hio());
                }

                this.K(array);
            }
        }

        /// <summary>
        /// Writes one view row per name, with every value taken from the Iz stored for that name,
        /// and ends each row with dno.Qd.
        /// </summary>
        private void K(object[] names)
        {
            object[] array = names;
            foreach (object name in array)
            {
                Iz query = queries.f((string)name);
                dno.dH("TableName", query.P);
                dno.dH("TableType", "VIEW");
                dno.dH("other:internaltablename", query.x);
                dno.dH("other:usergroup", query.q);
                dno.dH("other:workspace", query.C);
                dno.dH("other:saptabletype", "SAPQuery");
                dno.dH("BaseCatalogName", catalog);
                dno.dH("BaseSchemaName", schema);
                dno.Qd();
            }
        }

        public void xi(PuP record)
        {
            Pbo values = (Pbo)record.QR();
            // Position 0 becomes the user group and position 1 the internal name; both are
            // trimmed.
            string userGroup = ((string)values.N(0)).Trim();
            string internalName = ((string)values.N(1)).Trim();
            // The first name seen becomes the key. For a second row with the same name, only the
            // internal name gets _LOCAL, and the queries map entry is replaced, so the later row
            // wins. The name is added to queryNames only once, so it is written once.
            string name = internalName;
            if (queries.ContainsKey((object)name))
            {
                internalName += "_LOCAL";
            }
            else
            {
                this.queryNames.Add(name);
            }
            Iz value = new Iz(userGroup, internalName, name, workspace);
            queries.L(name, value);
        }
    }


    //comparing string
    internal sealed class Hio : System.Collections.IComparer
    {
        /// <summary>
        /// Casts both items to string and uses string.CompareTo, so the sort follows the current
        /// culture's rules.
        /// </summary>
        public int Compare(object a, object b)
        {
            string text = (string)a;
            string strB = (string)b;
            int result = text.CompareTo(strB);
            return result;
        }
    }

    //generating schemas from SAPQuery
    internal class HiN : Hex, KT
    {
        /// <summary>
        /// One query field: Q is the column name, T the description, E the field class, b the input
        /// index, A the length and P the pseudo-column flag. The private type name Y is set only
        /// through w.
        /// </summary>
        internal sealed class Nm
        {
            private string Y = "";

            public string T = "";

            public string Q = "";

            public string E = "";

            public string b = "";

            public int A = 0;

            public int doi = 0;

            public bool P = false;

            public string p()
            {
                string result = Y;
                return result;
            }

            public void w(string fieldType)
            {
                Y = r(fieldType);
            }

            /// <summary>
            /// Lower-cases the type first, so DATE and Date both give date. packeddecimal and float
            /// become double, integer stays integer, and any other value, including an empty one,
            /// becomes string.
            /// </summary>
            private string r(string fieldType)
            {
                string dataType = "";
                fieldType = fieldType.ToLower();
                if (fieldType.Equals("date"))
                {
                    dataType = "date";
                }
                else if (fieldType.Equals("time"))
                {
                    dataType = "time";
                }
                else if (fieldType.Equals("integer"))
                {
                    dataType = "integer";
                }
                else if (fieldType.Equals("packeddecimal") || fieldType.Equals("float"))
                {
                    dataType = "double";
                }
                else
                {
                    dataType = "string";
                }

                return dataType;
            }
        }

        /// <summary>
        /// Rebuilt at the start of r, so each call describes a single query.
        /// </summary>
        private Pbo fields = new Pbo();

        private string variants = "";

        /// <summary>
        /// Set by r before each nP call; xi uses it to tell variant records from field records.
        /// </summary>
        private string mode = "";

        private bool useSimpleNames = false;

        private string catalog = null;

        private string schema = null;

        /// <summary>
        /// Resets fields, then reads the query's variants and its fields in two nP passes. It
        /// writes one row per field in read order, followed by one Variant row.
        /// </summary>
        public void r(Pyl row)
        {
            h(row);
            fields = new Pbo();
            catalog = dnm.EE();
            schema = dnm.El();
            useSimpleNames = dnm.JE("UseSimpleNames", useSimpleNames);
            // The table found by the row's tablename supplies other:internaltablename,
            // other:usergroup and other:workspace, the same keys HiH.K writes.
            FKP table = ll.I(row, row.sz("tablename"), true);
            string queryName = table.cv("other:internaltablename");
            string userGroup = table.cv("other:usergroup");
            string workspace = table.cv("other:workspace");
            // A '*' at any position stops the call with HeA.N's exception before any remote read.
            if (queryName.IndexOf("*") > -1)
            {
                throw HeA.N("CreateQuerySchema", "The query cannot contain a '*' when creating a schema for the query.", new object[0]);
            }
            dnn.OO("Query", queryName);
            dnn.OO("UserGroup", userGroup);
            dnn.OO("Workspace", workspace);
            // The HeW pass collects variants and the HeF pass collects fields. mode is switched
            // between them, so xi routes each record to the right branch.
            mode = "sapListQueries";
            ((PyJ)row).nP((sv)(object)new HeW(), dnn, (KT)(object)this);
            mode = "sapGetQueryInfo";
            ((PyJ)row).nP((sv)(object)new HeF(), dnn, (KT)(object)this);
            for (int i = 0; i < fields.G(); i++)
            {
                D(row, (Nm)fields.p(i), useSimpleNames);
            }

            // After the real fields, one Variant row is added unconditionally. P is true, so
            // IsPseudoColumn comes from true, and A stays 0, so no size fields are written.
            Nm variant = new Nm();
            variant.Q = "Variant";
            variant.T = "The variant for the query.";
            variant.P = true;
            D(row, variant, useSimpleNames);
        }

        /// <summary>
        /// Size values are written only when A is positive, so a field of length 0 gets no
        /// ColumnSize. An empty T falls back to the column name, so a field Q with no description
        /// is described as Q.
        /// </summary>
        private static void D(Pyl row, Nm field, bool simpleNames)
        {
            string text = field.p();
            row.dH("ColumnName", simpleNames ? As.Pi(field.Q) : field.Q);
            row.dH("DataTypeName", text);
            if (field.A > 0)
            {
                if ("decimal".Equals(text))
                {
                    row.dH("NumericPrecision", "" + field.A);
                    row.dH("NumericScale", "2");
                }
                else if ("int".Equals(text) || "double".Equals(text))
                {
                    row.dH("NumericPrecision", "" + field.A);
                }

                row.dH("ColumnSize", "" + field.A);
            }

            row.dH("Description", field.T.Equals("") ? field.Q : field.T);
            // Only the exact lower-case value output gives false; any other class, including
            // Output, gives true.
            if (field.E.Equals("output"))
            {
                row.dH("other:reflectvalue", "false");
            }
            else
            {
                row.dH("other:reflectvalue", "true");
            }

            // A null input index is written as an empty string.
            row.dH("other:inputindex", field.b ?? "");
            row.dH("IsPseudoColumn", As.Uv(field.P));
            row.Qd();
        }

        public void xi(PuP record)
        {
            if (mode.Equals("sapListQueries"))
            {
                // Variant values are joined with commas: A after the first record, then A,B after
                // a second one.
                if (variants.Length > 0)
                {
                    variants = variants + "," + As.Pd(record.RA("Variant"));
                }
                else
                {
                    variants = As.Pd(record.RA("Variant"));
                }
            }
            else
            {
                Nm field = new Nm();
                field.T = record.RA("FieldDescription");
                field.E = record.RA("FieldClass");
                // A field of class output is a real column; any other class is flagged as a
                // pseudo-column.
                if (As.UM(field.E, "output"))
                {
                    field.P = false;
                }
                else
                {
                    field.P = true;
                }

                field.b = record.RA("FieldInputIndex");
                // The API name is used unless As.Uz accepts it; only then is FieldName used.
                if (!As.Uz(record.RA("FieldApiName")))
                {
                    field.Q = As.PP(record.RA("FieldApiName"));
                }
                else
                {
                    field.Q = As.PP(record.RA("FieldName"));
                }

                field.w(record.RA("FieldType"));
                // Decimals and length are parsed only when present. Otherwise A stays 0, which
                // makes D skip the size fields.
                if (!As.Uz(record.RA("FieldDecimals")))
                {
                    field.doi = As.UM(record.RA("FieldDecimals"));
                }

                if (!As.Uz(record.RA("FieldLength")))
                {
                    field.A = As.UM(record.RA("FieldLength"));
                }

                fields.Add(field);
            }

        }
    }


    //generating table columns
    internal class HiW : Hex, KT
    {
        /// <summary>
        /// Filled by xi through GetField, with one IO per result row, and rebuilt in h before the
        /// field read.
        /// </summary>
        private Pbo fields = new Pbo();

        /// <summary>
        /// The row number whose cells xi is applying.
        /// </summary>
        private int currentRow = 0;

        private bool useSimpleNames = false;

        private bool useInternalNames = false;

        private bool useLabels = false;

        /// <summary>
        /// Keys are lower-cased labels already given out, so UniqueLabel keeps labels distinct
        /// regardless of case.
        /// </summary>
        private Pdb<string, string> usedLabels = new Pdb<string, string>();

        private string catalog = null;

        private string schema = null;

        /// <summary>
        /// Hides the base h and calls it first, because the settings read from dnm below are needed
        /// later.
        /// </summary>
        public void h(Pyl row)
        {
            base.h(row);
            catalog = dnm.EE();
            schema = dnm.El();
            // UseLabels can be a flag or a mode. Columns or TablesAndColumns turn labels on even
            // when JE gives false, while Tables alone does not.
            useLabels = dnm.JE("UseLabels", useLabels);
            string labelMode = dnm.nW("UseLabels");
            if (As.UM((object)labelMode, (object)"Columns") || As.UM((object)labelMode, (object)"TablesAndColumns"))
            {
                useLabels = true;
            }

            useSimpleNames = dnm.JE("UseSimpleNames", useSimpleNames);
            useInternalNames = dnm.JE("UseInternalNames", useInternalNames);
            string tableName = row.sz("tablename");
            // With labels on, the name is replaced by the table's other:internaltablename before
            // any remote call.
            if (useLabels)
            {
                tableName = ll.I(row, tableName, true).cv("other:internaltablename");
            }
            // Quotes are doubled for the query literals below, and a null name gives an empty
            // literal.
            string quotedTableName = (tableName ?? "").Replace("'", "''");

            dnn.OO("param:tabname", tableName);
            dnn.OO("Function", "DDIF_FIELDINFO_GET");
            fields = new Pbo();
            // usedLabels is cleared before the read so labels from an earlier table cause no
            // number suffixes. xi fills fields from the DFIES_TAB cells of this read.
            usedLabels = new Pdb<string, string>();
            ((PyJ)row).nP((sv)(object)new HgK(), dnn, (KT)(object)this);
            bool customReadFunction = false;
            // A read function other than RFC_READ_TABLE makes column sizes and padded initial
            // values use the output length dnp.
            if (!As.Uz(dnm.nW("ReadTableFunction")) && !dnm.nW("ReadTableFunction").Equals("RFC_READ_TABLE"))
            {
                customReadFunction = true;
                dnn.OO("ReadTableFunction", dnm.nW("ReadTableFunction"));
            }

            Pdb<string, string> references = null;
            // References are looked up only when labels are off. With labels on, references stays
            // null and no References value is written.
            if (!useLabels)
            {
                references = new Pdb<string, string>();
                if (!As.Uz(dnm.nW("ReadTableFunction")))
                {
                    dnn.OO("ReadTableFunction", dnm.nW("ReadTableFunction"));
                }

                dnn.OO("Cols", "FORKEY,FIELDNAME,CHECKTABLE,CHECKFIELD");
                dnn.OO("table", "DD05Q");
                dnn.OO("Query", "( FORTABLE <> '*' AND TABNAME = '" + quotedTableName + "' )");
                dnn.OO("GET_SORTED", "false");
                PuP[] foreignKeys = row.dR((sv)(object)new Heo(), dnn);
                foreach (PuP foreignKey in foreignKeys)
                {
                    string foreignKeyField = foreignKey.RA("FORKEY").Trim();
                    string fieldName = foreignKey.RA("FIELDNAME").Trim();
                    // Only rows where FORKEY equals FIELDNAME are used. A reference is kept only
                    // when the check table resolves to exactly one table: check table CT with
                    // field CF gives [CT].[CF]. Any exception from the lookup is ignored, and that
                    // field then gets no reference.
                    if (foreignKeyField.Equals(fieldName))
                    {
                        string checkTable = foreignKey.RA("CHECKTABLE").Trim();
                        string checkField = foreignKey.RA("CHECKFIELD").Trim();
                        try
                        {
                            FKP[] tables = dnm.tv(dnm.EE(), dnm.El(), checkTable);
                            if (tables != null && tables.Length == 1)
                            {
                                references.L(fieldName, "[" + checkTable + "].[" + checkField + "]");
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }

            // One row per IO, in the order xi created them.
            for (int i = 0; i < fields.G(); i++)
            {
                Hex.IO field = (Hex.IO)fields.p(i);
                // With a custom read function and a type other than s or b, the size is dnp.
                // Otherwise types C, N and P use M, and all others keep n. For example, type C
                // with M of 10 and no custom function gives 10.
                int columnSize = field.n;
                if (customReadFunction && !field.V.Equals("s") && !field.V.Equals("b"))
                {
                    columnSize = field.dnp;
                }
                else if (field.V.Equals("C") || field.V.Equals("N") || field.V.Equals("P"))
                {
                    columnSize = field.M;
                }

                string initialValue = "";
                // Key fields get an empty initial value; other fields get a zero value shaped by
                // their type.
                if (!field.k)
                {
                    // Decimal-like types give 0, then a point and one zero per count from r(). An
                    // r() of 3 gives 0.000, and an r() of 0 gives 0.
                    if (field.p.Equals("QUAN") || field.p.Equals("DEC") || field.p.Equals("D34D") || field.p.Equals("D34R") || field.p.Equals("D34S") || field.p.Equals("D16D") || field.p.Equals("D16R") || field.p.Equals("D16S"))
                    {
                        initialValue = "0";
                        for (int j = 0; j < field.r(); j++)
                        {
                            if (j == 0)
                            {
                                initialValue += ".";
                            }

                            initialValue += "0";
                        }
                    }
                    else if (field.T().Equals("int"))
                    {
                        initialValue += "0";
                    }
                    else if (field.p.Equals("TIMS"))
                    {
                        initialValue = "000000";
                    }
                    else if (field.p.Equals("DATS"))
                    {
                        initialValue = "00000000";
                    }
                    else if (field.V.Equals("N") || field.V.Equals("P") || field.V.Equals("N") || field.V.Equals("X") || field.V.Equals("D") || field.V.Equals("T"))
                    {
                        // Zero-filled to the field length, so M of 4 gives 0000; a custom read
                        // function uses dnp instead.
                        int length = field.M;
                        if (customReadFunction)
                        {
                            length = field.dnp;
                        }

                        for (int k = 0; k < length; k++)
                        {
                            initialValue += "0";
                        }
                    }
                    else if (field.V.Equals("C"))
                    {
                        // Space-filled to the length in the same way.
                        int length = field.M;
                        if (customReadFunction)
                        {
                            length = field.dnp;
                        }

                        for (int k = 0; k < length; k++)
                        {
                            initialValue += " ";
                        }
                    }
                    else if (field.V.Equals("F"))
                    {
                        initialValue = "0.000000000E+00";
                    }
                }

                string dataTypeName = field.T();
                string columnName = "";
                // With internal names, E is used; otherwise w is used. In both cases
                // UseSimpleNames passes the name through As.Pi.
                if (useInternalNames)
                {
                    if (useSimpleNames)
                    {
                        columnName = As.Pi(field.E);
                    }
                    else
                    {
                        columnName = field.E;
                    }
                }
                else
                {
                    columnName = ((!useSimpleNames) ? field.w : As.Pi(field.w));
                }

                row.dH("ColumnName", columnName);
                row.dH("DataTypeName", dataTypeName);
                row.dH("IsKey", "" + field.k);
                // Only string columns get ColumnSize; the three numeric types get scale from r()
                // and precision from M instead.
                if (dataTypeName.Equals("string"))
                {
                    row.dH("ColumnSize", "" + columnSize);
                }

                row.dH("Description", field.A);
                if ("decimal".Equals(dataTypeName) || "int".Equals(dataTypeName) || "double".Equals(dataTypeName))
                {
                    row.dH("NumericScale", "" + field.r());
                    row.dH("NumericPrecision", "" + field.M);
                }

                // Uses w when the field text is empty, otherwise the text through As.Pd.
                row.dH("Description", field.A.Equals("") ? field.w : As.Pd(field.A));
                row.dH("other:internalname", field.E);
                if (references != null && references.ContainsKey((object)field.E))
                {
                    row.dH("References", references.f(field.E));
                }

                row.dH("other:datatype", field.p);
                row.dH("other:abaptype", field.V);
                row.dH("other:leng", "" + field.M);
                row.dH("other:outputlen", "" + field.dnp);
                row.dH("other:initialvalue", initialValue);
                row.Qd();
            }

            // UseAdvancedReplication defaults to true. When the TCDOB read returns at least one
            // record for this table, a datetime pseudo-column is appended after the real columns.
            if (dnm.JE("UseAdvancedReplication", true))
            {
                dnn.OO("Cols", "TABNAME");
                dnn.OO("Query", "( TABNAME = '" + quotedTableName + "' )");
                dnn.OO("RowCount", "1");
                dnn.OO("Table", "TCDOB");
                PuP[] changeDocuments = row.dR((sv)(object)new Heo(), dnn);
                if (changeDocuments.Length > 0)
                {
                    row.dH("ColumnName", "ReplicateDateTimeColumn");
                    row.dH("IsPseudoColumn", "true");
                    row.dH("DataTypeName", "datetime");
                    row.Qd();
                }
            }
        }

        public void xi(PuP record)
        {
            // Only DFIES_TAB records are read. Each one has a Row number and Name and Value cells,
            // read in pairs by index i for i below record.RB("Name").
            if (!As.Uz(record.RA("Table")) && "DFIES_TAB".Equals(record.RA("Table")))
            {
                for (int i = 0; i < record.RB("Name"); i++)
                {
                    // When the row number changes, currentRow moves forward, and that pair is
                    // read again. So cells are assumed to be grouped by row.
                    if (As.UM(record.RA("Row")) == currentRow)
                    {
                        string name = record.Od("Name", i);
                        // FIELDNAME sets E, and sets w from Hex.T only while w is empty, so a
                        // label set earlier through SCRTEXT_M is kept.
                        if ("FIELDNAME".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            string value = record.Od("Value", i);
                            string displayName = Hex.T(value);
                            field.E = value;
                            if (As.Uz(field.w))
                            {
                                field.w = displayName;
                            }
                        }
                        else if (useLabels && "SCRTEXT_M".Equals(name))
                        {
                            // Used only when labels are on and the text is not empty; UniqueLabel
                            // makes it distinct.
                            Hex.IO field = GetField(currentRow);
                            if (!As.Uz(record.Od("Value", i)))
                            {
                                field.w = UniqueLabel(record.Od("Value", i));
                            }
                        }
                        else if ("INTLEN".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            field.n = As.UM(record.Od("Value", i));
                        }
                        else if ("LENG".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            field.M = As.UM(record.Od("Value", i));
                        }
                        else if ("OUTPUTLEN".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            field.dnp = As.UM(record.Od("Value", i));
                        }
                        else if ("INTTYPE".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            field.V = record.Od("Value", i);
                        }
                        else if ("DATATYPE".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            field.p = record.Od("Value", i);
                        }
                        else if ("FIELDTEXT".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            field.A = record.Od("Value", i);
                        }
                        else if ("DECIMALS".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            field.t = record.Od("Value", i);
                        }
                        else if ("KEYFLAG".Equals(name))
                        {
                            Hex.IO field = GetField(currentRow);
                            // Only the value X marks a key; any other value, including an empty
                            // one, clears k.
                            if (record.Od("Value", i).Equals("X"))
                            {
                                field.k = true;
                            }
                            else
                            {
                                field.k = false;
                            }
                        }
                    }
                    else
                    {
                        currentRow = As.UM(record.RA("Row"));
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the IO at index, or appends a new one at the end. The new one is at index only
        /// when index equals the current count, so rows are expected to come in order 0, 1, 2 with
        /// no gaps.
        /// </summary>
        private Hex.IO GetField(int index)
        {
            Hex.IO result;
            if (fields.G() > index)
            {
                result = (Hex.IO)fields.p(index);
            }
            else
            {
                Hex.IO field = new Hex.IO();
                fields.Add((object)field);
                result = field;
            }

            return result;
        }

        /// <summary>
        /// Adds 2, 3 and so on until the lower-cased text is unused. Passing Name, name and Name in
        /// turn returns Name, name2 and Name3.
        /// </summary>
        private string UniqueLabel(string label)
        {
            string text = label;
            int num = 2;
            while (usedLabels.ContainsKey((object)text.ToLower()))
            {
                text = label + "" + num;
                num++;
            }

            usedLabels.L(text.ToLower(), text);
            string result = text;
            return result;
        }
    }


    //generating tables
    internal class HiA : Hex, KT
    {

        /// <summary>
        /// Indexed in step with TableModeNames. Each of the first five names picks the matching
        /// filter, and All, at index 5, gives an empty Query.
        /// </summary>
        private static string[] TableModeQueries = new string[6]
{
    "NOT TABNAME LIKE '%/%' AND TABCLASS = 'TRANSP' AND CONTFLAG = 'A'",
    "NOT TABNAME LIKE '%/%' AND TABCLASS = 'TRANSP' AND ( CONTFLAG = 'C' OR CONTFLAG = 'G' )",
    "NOT TABNAME LIKE '%/%' AND TABCLASS = 'TRANSP' AND ( CONTFLAG = 'E' OR CONTFLAG = 'S' OR CONTFLAG = 'W' )",
    "NOT TABNAME LIKE '%/%' AND TABCLASS = 'POOL'",
    "NOT TABNAME LIKE '%/%' AND TABCLASS = 'CLUSTER'",
    ""
};

        private bool useSimpleNames = false;

        private bool useLabels = false;

        /// <summary>
        /// False during the table-name read and true during the DD02T label read; xi branches on
        /// it.
        /// </summary>
        private bool readingLabels = false;


        /// <summary>
        /// Filled only when labels are on, so that labels from the second read can be matched to
        /// these names.
        /// </summary>
        private PbN<string> tableNames = new PbN<string>(20000);

        /// <summary>
        /// The position in tableNames that the label merge has reached; it only moves forward.
        /// </summary>
        private int labelIndex = 0;

        private string catalog = null;

        private string schema = null;

        private static string[] TableModeNames = new string[7]
        {
    "TransparentApplication",
    "TransparentCustomer",
    "TransparentSystem",
    "Pooled",
    "Cluster",
    "All",
    "None"
        };



        public void b(Pyl row)
        {
            this.h(row);

            this.catalog = dnm.EE();

            this.schema = dnm.El();

            string mode = dnm.nW("TableMode");
            this.useSimpleNames = dnm.JE("UseSimpleNames", this.useSimpleNames);

            this.useLabels = dnm.JE("UseLabels", this.useLabels);
            string labelMode = dnm.nW("UseLabels");
            if (As.UM((object)labelMode, (object)"Tables") || As.UM((object)labelMode, (object)"TablesAndColumns"))
            {
                this.useLabels = true;
            }

            dnn.OO("Cols", "TABNAME");

            dnn.OO("Table", "DD02L");
            bool skip = false;
            if (!As.Uz(dnm.nW("ReadTableFunction")))
            {
                dnn.OO("ReadTableFunction", dnm.nW("ReadTableFunction"));
            }

            // An empty mode uses the first filter, None skips every read and * sets no Query. A
            // known name uses its filter, so TransparentSystem gives the third one. Any other text
            // is used as the filter itself, and a leading WHERE plus a space, six characters, is
            // passed to PbT.U with 6.
            if (!As.Uz(mode))
            {
                if (PbT.w(mode, "None"))
                {
                    skip = true;
                }
                else if (!mode.Equals("*"))
                {
                    bool found = false;
                    for (int i = 0; i < TableModeQueries.Length; i++)
                    {
                        if (As.UM((object)TableModeNames[i], (object)mode))
                        {
                            dnn.OO("Query", TableModeQueries[i]);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        if (mode.ToUpper().StartsWith("WHERE "))
                        {
                            mode = PbT.U(mode, 6);
                        }

                        dnn.OO("Query", mode);
                    }
                }
            }
            else
            {
                dnn.OO("Query", TableModeQueries[0]);
            }

            if (!skip)
            {
                ((PyJ)(object)row).nP((sv)(object)new Heo(), dnn, (KT)(object)this);
                // With labels on, the first read only stores names. A second read of DD02T,
                // filtered by Language through Hex.U, then produces the labelled rows in xi.
                if (this.useLabels)
                {
                    this.readingLabels = true;
                    dnn.OO("Cols", "TABNAME,DDTEXT");
                    dnn.OO("Table", "DD02T");
                    dnn.OO("Query", "DDLANGUAGE = '" + Hex.U(dnm.nW("Language")) + "'");
                    ((PyJ)(object)row).nP((sv)(object)new Heo(), dnn, (KT)(object)this);
                }

                // Rows are written here from the list. When labels are off, the list is empty,
                // because xi wrote each row as its record came in.
                for (int i = 0; i < this.tableNames.p(); i++)
                {
                    string tableName = this.tableNames.o(i);
                    this.dno.dH("TableName", this.useSimpleNames ? As.Pi(tableName) : tableName);
                    this.dno.dH("other:internaltablename", tableName);
                    this.dno.dH("other:saptabletype", "SAPTable");
                    this.dno.dH("TableType", "VIEW");
                    this.dno.Qd();
                }
            }
        }

        public void xi(PuP record)
        {
            Pbo values = (Pbo)(object)record.QR();
            // Three cases: without labels a row is written directly, during the first read with
            // labels the name is stored, and during the label read the label is merged with the
            // stored names.
            if (!this.useLabels)
            {
                string tableName = ((string)values.N(0)).Trim();
                this.dno.dH("TableName", this.useSimpleNames ? As.Pi(tableName) : tableName);
                this.dno.dH("other:internaltablename", tableName);
                this.dno.dH("other:saptabletype", "SAPTable");
                this.dno.dH("TableType", "VIEW");
                this.dno.Qd();
            }
            else if (!this.readingLabels)
            {
                this.tableNames.Add((object)((string)values.N(0)).Trim());
            }
            else
            {
                string tableName = ((string)values.N(0)).Trim();
                // Each name is compared with CompareTo against tableNames, starting at labelIndex.
                // A match writes the labelled row. A name that sorts before the current entry is
                // skipped without moving labelIndex, and a later one advances it. Names pair up
                // only when both reads return them in the same CompareTo order.
                while (this.labelIndex < this.tableNames.p())
                {
                    int comparison = tableName.CompareTo(this.tableNames.o(this.labelIndex));
                    if (comparison == 0)
                    {
                        string label = ((string)values.N(1)).Trim();
                        // An empty label falls back to the internal name, without As.Pi.
                        if (!As.Uz(label))
                        {
                            this.dno.dH("TableName", this.useSimpleNames ? As.Pi(label) : label);
                        }
                        else
                        {
                            this.dno.dH("TableName", tableName);
                        }

                        this.dno.dH("Description", label);
                        this.dno.dH("other:internaltablename", tableName);
                        this.dno.dH("other:saptabletype", "SAPTable");
                        this.dno.dH("TableType", "VIEW");
                        this.dno.Qd();
                        this.tableNames.K(this.labelIndex);
                        break;
                    }

                    if (comparison < 0)
                    {
                        break;
                    }

                    this.labelIndex++;
                }
            }
        }
    }
}
