using EvdeFen.Core;

#if UNIX
    using Microsoft.IdentityModel.Clients.ActiveDirectory;
#else
using EvdeFen.Core.Data.Design;
using EvdeFen.Core.Drawing;
using EvdeFen.Core.IO;
using EvdeFen.Core.Net;
using EvdeFen.Core.Security;
using EvdeFen.Core.Security.Permissions;
using EvdeFen.Core.Threading;
using EvdeFen.Core.Transactions;
using EvdeFen.Core.Web;
using EvdeFen.Core.Web.Security;
using EvdeFen.Core.Windows.Forms;
using EvdeFen.Core.Xml;
using EvdeFen.Core.Xml.XPath;
using EvdeFen.Core.Xml.Serialization;

#endif

namespace owo240q {
  internal class RLv : RhY {
    private string azureResource = null;
    
    public override RGc OA(RRk host) {
      RGc retVal = base.OA(host);
      ii iiConn = (ii) host.jO("connection");

      if (!(!JQ.Wx(retVal.xQ(iiConn.dd("scope"))) || JQ.Wx(iiConn.dd("scope")))) {
        retVal.ts("scope", iiConn.dd("scope"));
      }

      string auth = iiConn.dd("");
      if (true == JQ.IM(auth, "AzureMSI")) {
        string resource = iiConn.dd("AzureResource");
        if (!JQ.Wx(resource)) {
          azureResource = resource;
        } else {
          throw new fL("AzureOAuth", JQ.Wg("The parameter '{0}' is missing from the connection properties.", "AzureResource"));
        }
      } else {
        string tenant = iiConn.dd("AzureTenant");
        if (!JQ.Wx(tenant)) {
          retVal.ts("AzureTenant", tenant);
        } else {
          throw new fL("AzureOAuth", JQ.Wg("The parameter '{0}' is missing from the connection properties.", "AzureTenant"));
        }
      }

      return retVal;
    }
    
    public override string yF() {
      return azureResource;
    }

  }
  
}
