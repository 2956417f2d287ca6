/*
 * Handles schema requests by turning the "op" input into a call to one of two named operations run
 * through req.NB. For "columns", it adds the preferred date formats and, for aggregated folders,
 * points URI at one file. For "tables", it passes the properties unchanged. Any other op is
 * rejected.
 */
namespace rvp220H {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// XL returns an empty string.
    /// </summary>
    internal class PCv : PCS, ell {     public string XL() {

            string topText = String.Empty;
            return topText;
    }
    public void Xc(CWh req) {

            string op = req.jp("op");
            ShP.bG(op, "op input is required to execute SysSchema.");
            // The op is lower-cased so that, for example, "Columns" and "columns" are handled the
            // same way.
            op = op.ToLower();

            g(req, op);
    }
    /// <summary>
    ///  Schema detection
    /// </summary>
    public void g(CWh req,string op)
        {
            // o runs before PCW.H reads the table information, and it is told whether this is a
            // columns request.
            o(req, op.Equals("columns"));

            PCW tableInfo = PCW.H(req, this.U, this.E.At());
            string storedProc;

            //lists all the columns
            if (op.Equals("columns"))
            {
                storedProc = "MELMETRO.CSVV3OPS.LISTCOLUMNS";
                U.cY("PreferredDateFormats", GetPreferredDateFormats());

                if (tableInfo.l)
                {
                    // With no file given for the aggregated folder, the first entry from F() is
                    // used. An empty folder fails with code 500.
                    if (ShP.wL(tableInfo.V))
                    {
                        string[] aggregatedFiles = F();

                        if (aggregatedFiles.Length == 0)
                        {
                            throw PCr.H("500", "No file found in the specified aggregated folder.");
                        }

                        U.cY("URI", aggregatedFiles[0]);
                    }
                    else
                    {
                        U.cY("URI", tableInfo.V);
                    }

                    // Aggregated folders are always described under the table name
                    // "AggregatedFiles".
                    U.cY("Tablename", "AggregatedFiles");
                }
            }
            else if (op.Equals("tables"))
            {
                storedProc = "MELMETRO.CSVV3OPS.LISTTABLES";
            }
            else
            {
                // Anything other than "columns" or "tables" fails before any operation runs.
                throw PCr.H("", "Invalid value for input: 'op'.");
            }

            req.NB(storedProc, this.U);
        }
        #region Private Methods

        /// <summary>
        /// Places the URL's date formats first and appends the connector's defaults, joined with
        /// ";". For example, "yyyy-MM-dd" plus "dd/MM/yyyy" gives "yyyy-MM-dd;dd/MM/yyyy".
        /// </summary>
        private string GetPreferredDateFormats()
        {
            string dateFormats = "";

            string urlDateFormats = this.E.wL("PreferredDateFormats");
            string internalConnectorDateFormats = ShP.uX(";", PCl.A.P(CSj.DateFormats, new string[0]));

            if (!ShP.wL(urlDateFormats))
            {
                dateFormats += urlDateFormats;
            }

            if (!ShP.wL(internalConnectorDateFormats))
            {
                // No separator is added when the URL list already ends with ";", and an empty
                // result stays "".
                if (dateFormats.Length > 0 && !dateFormats.EndsWith(";"))
                {
                    dateFormats += ";";
                }

                dateFormats += internalConnectorDateFormats;
            }

            return dateFormats;
        }

        #endregion
    }
}
