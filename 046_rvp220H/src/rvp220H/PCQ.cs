/*
 * Runs a SELECT statement from the "query" input against the request's connection and writes every
 * result row to the request output. Each column value is read through reader.fa with argument 16
 * and cast to string. Any error during reading becomes SFC code 300.
 */
namespace rvp220H {
    using System;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    internal class PCQ : ell {
        #region Public Methods

        public void Xc(CWh req)
        {
            string qS = req.jp("query");

            etC sql = etC.o(qS);

            // Validate the input values.
            if (qS == null || sql.W() != eub.Select)
            {
                throw new SFC("300", "You need to specify a select query to execute read a csv query.");
            }

            Sgu conn = (Sgu)req.jY("connection");

            // CKr is built around the same connection as the Peo and edj layers it wraps.
            CKr select = new CKr(conn, (ShY)new Peo(conn, new edj(conn, null)));
            try
            {
                this.ReadRows(req, sql, select, conn);
            }
            catch (Exception exception1)
            {
                // Every failure from ReadRows reaches the caller as SFC "300", and only the
                // message text of the original exception is kept.
                throw new SFC("300", ShP.YR(exception1));
            }
        }

        private void ReadRows(CWh req, etC sql, CKr select, Sgu conn)
        {
            // aR is called once on the select object before LE opens the reader.
            select.aR();

            SdX reader = select.LE(new SYh(conn, new CeX(sql, 1)), new Cel(), 0);

            while (reader.cj())
            {
                // Each result row gets its own output row, which is emitted by sk before the next
                // cj advances the reader.
                IlW row = req.sU();
                row.jZ(true);

                CSe[] columns = reader.cZ();

                for (int index = 0; index < columns.Length; index++)
                {
                    // Output keys are the column names from x(), in reader column order.
                    row.cY(columns[index].x(), (string)reader.fa(index, 16));
                }

                req.sk();
            }
        }
        /// <summary>
        /// Returns null.
        /// </summary>
        public string XL() {

            string topText = null;
            return topText;
        }
        #endregion
    }
}
