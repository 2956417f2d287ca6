/*
 * Handles UPDATE and DELETE by preparing connection properties and delegating to a PCY writer.
 * FixedLength files are refused. When the statement has no WHERE clause and resolves to no
 * document path, only insertMethod.J runs, and 1 is recorded through Igj.H. Otherwise the CSV file
 * name is built from URI and table, and the input stream, output stream, GenerateKey and Delimiter
 * properties are set. The PCY is handed to req.NB and then flushed through I.
 */
namespace rvp220H {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    internal class PCg : PCS, ell {
        #region Public Methods

        public void Xc(CWh req)
        {
            this.l(req);

            PCo insertMethod = new PCo(this.s, ShP.yP(this.U.jE("InsertMode"), "SingleFile"), this.E);
            string delimiter = J();

            if (ShP.yW(delimiter, "FixedLength"))
            {
                throw new SFC("", "Operations Update and Delete are not supported for FixedLength files.");
            }

            // gof.V() must exist and have no WHERE clause, and the statement's document path must
            // be empty, for this shortcut to apply.
            if (gof.V() != null && gof.V().Bt() == null && ShP.wL(SoS.JP(gof.D())))
            {
                insertMethod.J();
                Igj.H(this.Q, 1);
                return;
            }

            string URI = this.U.jE("URI");
            string table = this.U.jE("table");

            if (table != null && table.ToLower().EndsWith(".csv"))
            {
                try
                {
                    // ShP.cs is applied only to table names ending in .csv, in any case. On
                    // IOException the name is kept as given.
                    table = ShP.cs(table);
                }
                catch (IOException) { }
            }

            string dir = null;

            // dir is set only when a table is named and URI fails the hp check. Otherwise URI
            // itself is used as the base.
            if (table != null && !ShP.hp(URI))
            {
                dir = ShP.hc(URI);
            }

            // With no table, URI is the file name. Otherwise the table is joined onto dir or URI.
            string csvName = table == null ? URI : ShP.W(dir != null ? dir : URI, table);
            string ext = ShP.cE(csvName);

            if (ShP.wL(ext))
            {
                ext = ".csv";
            }
            else
            {
                // The extension is removed so that "_target" can go before it. If cE returns
                // ".txt" for "data/orders.txt", the output is "data/orders_target.txt"; with no
                // extension, ".csv" is used.
                csvName = csvName.Substring(0, csvName.Length - ext.Length);
            }

            if (ShP.wL(this.U.jE("InputStreamURI")))
            {
                // An InputStreamURI that is already set is kept, but OutputStreamURI below is
                // always overwritten.
                this.U.cY("InputStreamURI", csvName + ext);
            }

            this.U.cY("OutputStreamURI", csvName + "_target" + ext);
            this.U.cY("GenerateKey", "true");
            this.U.cY("Delimiter", J());

            PCY writer = new PCY();

            req.NB(writer, this.U);
            writer.I(req);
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
