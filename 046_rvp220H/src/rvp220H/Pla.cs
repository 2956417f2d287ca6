/*
 * Fetches the member principal of one SharePoint role assignment over REST and emits it as one
 * record. When memberdeferred is given, that URL is used as is. Otherwise the URL is built from
 * listname and principalId, at item level when itemid is set. ivc copies the id, loginname, title
 * and description fields and the object's type into the record.
 */
using evdefen.api;
using evdefen.util;
using IPWorksSSL;
using System.IO; // Stream...
using System.Text; // string <=> byte


namespace rvp220H {
  class Pla : ell, Ple {
    private CWh dataManager;

    public void Xc(CWh dataManager) {
      this.dataManager = dataManager;

      // Perform REST API Info Check
      PSn store = new PSn(this, true);
      PSv sor = new PSv(dataManager, store);
      sor.g();

      // Construct service portion of URL. 
      string customDeferredURL = dataManager.jp("memberdeferred");
      if (ShP.wL(customDeferredURL)) {
        string listname = dataManager.jp("listname");
        string itemId = dataManager.jp("itemid");
        string principalId = dataManager.jp("principalId");
        // These checks apply only when memberdeferred is not supplied.
        if (ShP.wL(listname)) {
          throw PSC.J("SharePointException", "An list name must be specified.");
        }
        if (ShP.wL(principalId)) {
          throw PSC.J("SharePointException", "An RoleAssignment principal id must be specified.");
        }
        // Without an item id the URL targets the list's role assignment. With one, the item id is
        // quoted inside items('...').
        if (ShP.wL(itemId))
          customDeferredURL = ShP.by(sor.J() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/member", sor.S(listname, principalId)); // List Supports deferred URI.
        else
          customDeferredURL = ShP.by(sor.J() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/member", sor.S(listname, itemId, principalId));
      }

      sor.J(dataManager, customDeferredURL, "GET", null);
      // A failure recorded by the store during the GET is rethrown here.
      if (store.F() != null) throw store.F();
    }

    public string XL() {
      string result = "";
      return result;
    }

    public void ivc(PSh root) {
      // Only the four listed field names are copied. Every other field of the object is skipped.
      for (int nField = 0; nField < root.c.l(); nField++) {
        string fieldName = (string)root.c.I(nField);
        object fieldValue = root.V.I(nField);
        if (ShP.yW("id", fieldName)) { dataManager.NM("id", (string)fieldValue); }
        else if (ShP.yW("loginname", fieldName)) { dataManager.NM("loginname", (string)fieldValue); }
        else if (ShP.yW("title", fieldName)) { dataManager.NM("title", (string)fieldValue); }
        else if (ShP.yW("description", fieldName)) { dataManager.NM("description", (string)fieldValue); }
      }
      dataManager.NM("type", root.o);
      dataManager.sk(); // Return record to the consumer.
    }
  }
}
