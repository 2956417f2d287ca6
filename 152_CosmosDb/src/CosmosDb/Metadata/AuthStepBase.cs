/*
 * Default IAuthStep: the virtual PrepareAuth does nothing, and GetLabel always returns an empty
 * label string.
 */
using System.Windows.Forms;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal class AuthStepBase : IAuthStep {
    public virtual void PrepareAuth(RequestContext context) {
      
    }
    public string GetLabel() {
      string label = "";
      return label;
    }
    
  }
  
}
