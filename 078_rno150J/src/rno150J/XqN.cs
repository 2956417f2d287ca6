/*
 * Passes each obj given to td to the Dp supplied at construction, wrapped in an XCX with G(true)
 * set; with a null Dp, td does nothing.
 */
using System.Resources;
using System.Web.Caching;
using System.Web.Security;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Management;
using System.Security;
namespace rno150J {
    internal sealed class XqN : XGR
    {
        private Dp E=null;

        public XqN(Dp http)
        {
            E=http;            
        }

        public void td(XJY runtime, XeC obj)
        {            
            if(E!=null) {
                XCX nc=new XCX(obj);
                nc.G(true);
                E.he(nc);
            }            
        }
    }
}
