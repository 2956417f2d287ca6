/*
 * Produces column metadata rows for a table. The detection scheme chooses how names and types are
 * found: "None" reads names only from the first row, "ColumnCount" makes names Col0, Col1 and so
 * on, and any other value, or no value, scans rows with an SnP detector. LoadColumns either emits
 * column rows already stored in tableInfo, or starts a row scan that calls back into Of for each
 * row. WriteColumns then emits one row per collected name, with a type that is detected only under
 * "RowScan".
 */
namespace rvp220H {
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    internal class PCt : ell, eCP {
        /// <summary>
        /// The detector is created only in the scanning branch. WriteColumns reads it only when the
        /// scheme is "RowScan" or unset.
        /// </summary>
        private SnP detector;
        private PCW tableInfo;
        private string detectionScheme;
        private eKe<string> columnNames = new eKe<string>();
        /// <summary>
        /// In names-only mode, Of collects column names instead of feeding values to the detector,
        /// and the scan is limited to one row.
        /// </summary>
        private bool namesOnly = false;

        public void Xc(CWh req)
        {
            this.tableInfo = PCW.H(req, req.sL(), ((Stu)req.jY("connection")).At());

            SnX options = new SnX();
            options.A(req.jp("ignoreTypes"));

            String dateFormats = req.jp("PreferredDateFormats");
            if (!ShP.wL(dateFormats))
            {
                // Several preferred date formats can be given, separated by ";".
                options.f = ShP.Di(dateFormats, true, ";");
            }

            string locale = req.jp("culture");
            if (!ShP.wL(locale))
            {
                options.dse = locale;
            }


            this.detectionScheme = req.jp("TypeDetectionScheme");
            // A missing scheme counts as "RowScan".
            if (ShP.yW(ShP.yP(this.detectionScheme, "RowScan"), "None"))
            {
                namesOnly = true;
                this.LoadColumns(req);
            }
            else if (ShP.yW(ShP.yP(this.detectionScheme, "RowScan"), "ColumnCount"))
            {
                // ColumnCount "3" gives Col0, Col1 and Col2. Without the input, 10 names are made.
                int colCount = ShP.yR(req.jp("ColumnCount"), 10);
                for (int i = 0; i < colCount; i++)
                {
                    columnNames.Add("Col" + i);
                }
            }
            else
            {
                this.detector = new SnP(options);
                this.LoadColumns(req);

                // Under scanning, the detector's list replaces the names collected so far.
                columnNames = detector.n();
            }

            this.WriteColumns(req, columnNames, req.jp("tablename"));
        }

        public void Of(IlW row)
        {
            // For each position it searches every name for the one mapped to that position, so
            // columns are handled in position order. For example, {B:1, A:0} yields A and then B.
            for (int i = 0; i < row.sY().Count; i++)
            {
                foreach (string columnName in row.sY().Keys)
                {
                    int index = (int)row.sY()[columnName];

                    if (index == i)
                    {
                        if (!namesOnly)
                        {
                            // The detector receives the value at the same index as the column's
                            // position.
                            this.detector.UG(columnName, (string)row.sX()[index]);
                        }
                        else
                        {
                            columnNames.Add(columnName);
                        }
                    }
                }
            }
        }

        private void LoadColumns(CWh req)
        {
            if (ShP.hp(tableInfo.k))
            {
                // Fails with code 300 when tableInfo.k passes the hp check, naming the requested
                // table.
                throw new SFC("300", ShP.bu("A table could not be found that matches [{0}]", req.jp("tablename")));
            }

            // When column data is stored, those rows are emitted directly and Of is not called. In
            // that case columnNames stays empty for "None", so WriteColumns adds nothing.
            if (tableInfo.P != null && tableInfo.P.l().Gs() > 0)
            {
                eKe<IlW> columns = tableInfo.P.l();

                Stu conn = (Stu)req.jY("connection");

                using (ICM<IlW> iterator = columns.l())
                {
                    while (iterator.MoveNext())
                    {
                        IlW columnData = iterator.Current;

                        IlW newRow = req.sU();
                        newRow.jj("*");

                        foreach (string name in columnData.sh())
                        {
                            newRow.cY("" + name, columnData.jE(name));
                        }

                        // Each stored column row is tagged with the table, schema, catalog and
                        // resource URI before sk emits it.
                        newRow.cY("TableName", req.jp("TableName"));
                        newRow.cY("BaseSchemaName", conn.hk());
                        newRow.cY("BaseCatalogName", conn.ht());
                        newRow.cY("other:uri", tableInfo.k);

                        req.sk();
                    }
                }

            }
            else
            {
                this.ScanRows(req, new PCZ());
            }
        }

        private void WriteColumns(CWh req, eKe<string> columns, string tableName)
        {
            // Types come from the detector only when the scheme is "RowScan" or unset. An
            // unrecognised scheme still scans the rows but reports every column as "string".
            bool hasCsvStructure = ShP.yW(ShP.yP(this.detectionScheme, "RowScan"), "RowScan");
            bool includeCSVResourceColumn = ShP.yO(req.jp("IncludeResourceColumns"), false);
            Stu conn = (Stu)req.jY("connection");

            string schemaName = ShP.yP(req.jp("SchemaName"), conn.hk());

            using (ICM<string> iterator = columns.l())
            {
                while (iterator.MoveNext())
                {
                    string column = iterator.Current;

                    // Empty names are skipped, so no row is emitted for them.
                    if (ShP.wL(column))
                    {
                        continue;
                    }

                    req.sU().jj("*");

                    // tableInfo.f selects whether the displayed name goes through ShP.wN.
                    // other:internalname always keeps the raw name.
                    String fixedColumnName = tableInfo.f ? ShP.wN(column) : column;

                    req.NM("ColumnName", fixedColumnName);
                    // The tablename input must be present, because it is lower-cased here.
                    req.NM("TableName", tableName.ToLower());
                    req.NM("BaseSchemaName", schemaName);
                    req.NM("BaseCatalogName", conn.ht());
                    // Only a column named RowNumber is marked as a key.
                    req.NM("IsKey", (ShP.yW(column, "RowNumber") ? "true" : "false"));

                    String dataType = hasCsvStructure ? detector.D(column) : "string"; // Known as Bug#v1194, if the file haven't a determinated data type, the driver will use string.
                    if (ShP.yW(dataType, "unknown"))
                    {
                        dataType = "string";
                    }

                    // Detected "currency" is reported as "decimal", and "unknown" as "string".
                    if (ShP.yW(dataType, "currency"))
                    {
                        dataType = "decimal";
                    }

                    req.NM("DataTypeName", dataType);
                    req.NM("Description", "null");
                    req.NM("other:uri", req.jp("other:uri"));
                    req.NM("other:internalname", column);

                    // The resource column is reported as a read-only schema column only when
                    // IncludeResourceColumns is set and the name matches tableInfo.L.
                    if (includeCSVResourceColumn && ShP.yW(column, this.tableInfo.L))
                    {
                        req.NM("@isschema", "true");
                        req.NM("Required", "false");
                        req.NM("IsReadOnly", "true");
                        req.NM("Description", "The URI of the CSV Resource.");
                    }

                    req.sk();
                }
            }
        }

        private void ScanRows(CWh req, PCZ action)
        {
            IlW props = req.st();
            ShP.bW(req.sL(), props, false);
            // Empty values are kept in the scan, so each row reaches Of with all its positions.
            props.cY("pushempty", "true");

            // The scan row limit is gok when positive while scanning types. Names-only mode always
            // uses "1", for example, and a scan with gok = 0 gets no limit.
            if (tableInfo.gok > 0 && !namesOnly)
            {
                props.cY("limit", "" + tableInfo.gok);
            }
            else if (namesOnly)
            {
                props.cY("limit", "1");
            }

            // Passing this as the eCP callback routes every scanned row to Of.
            req.tB((ell)action, props, (eCP)this);
        }

        /// <summary>
        /// Returns null.
        /// </summary>
        public string XL() {

            string topText = null;
            return topText;
        }
}
}
