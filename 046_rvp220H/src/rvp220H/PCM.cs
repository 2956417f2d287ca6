/*
 * Finishes or truncates an insert writer for the current query. Xc calls the inherited l, then
 * builds a PCo from this.s, the InsertMode option (given to ShP.yP with "SingleFile") and this.E.
 * It then acts on the query type in gof.W().
 */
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
    internal class PCM : PCS, ell {
        
        public void Xc(CWh context) {
            this.l(context);
            PCo writer = new PCo(this.s, ShP.yP(this.U.jE("InsertMode"), "SingleFile"), this.E);
            // Commit calls writer.J. Truncate calls writer.x only when the statement is an eYn.
            // Any other query type does nothing.
            if ((this.gof.W() == eub.Commit)) {
                writer.J();
            }
            else if ((this.gof.W() == eub.Truncate)) {
                egM statement = ((eYg)(this.gof.D())).S();
                if ((statement is eYn)) {
                    writer.x(((eYn)(statement)).P().D());
                }
            }
        }
        
        public string XL() {
            string a = null;
            return a;
        }
    }
}
