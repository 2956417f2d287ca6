/*
 * Decides whether a query's filter can be handled on the "AggregatedFiles" table. OE starts the
 * recursive IsSupported with negated false and the table name from F.o().D().BU().D(). eQM nodes
 * pass only when their operator is And and both sides pass. eQv nodes recurse with negated set to
 * true. Leaves pass only for column "URI" with an erl u() on that table.
 */
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic.Devices;
using System.Runtime.InteropServices;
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
    internal class PCa : eXM {
        
        protected internal override bool OE(eQC criteria) {
            bool supported = this.IsSupported(criteria, false, this.F.o().D().BU().D());
            return supported;
        }
        
        /// <summary>
        /// A leaf passes when it is an In whose A() is an eQo, or an Equal that is not inside any
        /// eQv. An Equal inside an eQv fails. Criteria that are neither eQM nor eQv must be eQn, or
        /// the cast throws InvalidCastException.
        /// </summary>
        private bool IsSupported(eQC criteria, bool negated, string tableName) {
            if ((criteria is eQM)) {
                eQM binary = ((eQM)(criteria));
                ern logicalOperator = binary.F();
                bool left = false;
                bool right = false;
                if ((logicalOperator == ern.And)) {
                    left = this.IsSupported(binary.D(), negated, tableName);
                    right = this.IsSupported(binary.W(), negated, tableName);
                }
                bool result = (right && left);
                return result;
            }
            if ((criteria is eQv)) {
                bool result = this.IsSupported(((eQv)(criteria)).A(), true, tableName);
                return result;
            }
            eQn comparison = ((eQn)(criteria));
            if ((ShP.yW(tableName, "AggregatedFiles") && (comparison.u() is erl))) {
                string columnName = comparison.r();
                bool result = (ShP.yW(columnName, "URI") 
                            && (((comparison.K() == egY.In) 
                            && (comparison.A() is eQo)) 
                            || ((comparison.K() == egY.Equal) 
                            && !(negated))));
                return result;
            }
            return false;
        }
    }
}
