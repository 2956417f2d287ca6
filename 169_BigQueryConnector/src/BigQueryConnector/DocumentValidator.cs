/*
 * Base class whose IsSupported answers false for every name; the method is virtual, so a derived
 * class can answer differently.
 */
namespace BigQueryConnector {
    using System.Data.Common;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;
    
    
    internal class DocumentValidator : SchemaItemBase {
        
        public virtual bool IsSupported(string name) {
            bool supported;
            supported = false;
            return supported;
        }
    }
}
