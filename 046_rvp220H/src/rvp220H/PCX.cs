/*
 * Sends a query either to the aggregate handler or to a named operation. PCW.H builds settings
 * from the context, U and E.At(). When its l flag is set, any query type other than Select throws
 * "500", and PCC runs with U. Otherwise, the operation name is a fixed prefix followed by U's
 * "Operation" value.
 */
using System.Data;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic.Devices;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Data.Common;
using System.Xml.Xsl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;
using System.ServiceModel.Channels;
using EvdeFen;


namespace rvp220H {
    internal class PCX : PCS, ell {
        
        public void Xc(CWh context) {
            this.l(context);
            PCW aggregateSettings = PCW.H(context, U, E.At());
            if (aggregateSettings.l) {
                if ((gof.W() != eub.Select)) {
                    throw PCr.H("500", "Invalid Query type with AggregateFile mode, only SELECT queries are supported.");
                }
                context.NB(new PCC(), U);
            }
            else {
                context.NB(("MELMETRO.CSVPROVIDEROPS." + U.jE("Operation")), U);
            }
        }
        
        public string XL() {
            string a = null;
            return a;
        }
    }
}
