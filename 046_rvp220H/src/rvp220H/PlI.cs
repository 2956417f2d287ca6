/*
 * Prepares a SharePoint controller for one list item and requests its Version property by list
 * GUID and item id. A field map is built with Version at position 0 and the lowercased requested
 * field names after it. Failures of type PSY are reported and passed to PeS.C, while SFC failures
 * are reported and rethrown. The three callback members have empty bodies.
 */
using evdefen.api;
using evdefen.util;
using IPWorksSSL;
using System;
using System.Collections.Generic;

namespace rvp220H {
  class PlI : ell, IZI {
    private PeM spController;
    private CWh dataManager;
    private ICS<string> processedFieldOrder = new ICS<string>();
    private String topLevelProperty = null;

    public void Xc(CWh consumerDataManager) {
      dataManager = consumerDataManager;
      spController = new evdefen.api.PeM(this);
      PeS.F(dataManager, spController);

      if (ShP.F()) { ShP.bP(dataManager, null); spController.T("UsePlatformHTTPClient=true"); }
      string customListID = dataManager.jp("listid"); // List GUID.
      string customItemID = dataManager.jp("itemid"); // ItemID.
      int nIndexQty = dataManager.jk("fieldName");
      // With no fieldName entries the method returns before any request is made.
      if (nIndexQty <= 0) return;

      // Create field name mapping.
      ICb nlFieldMap = new ICb();
      int nCounter = 0;
      // nCounter is 1 after this line, so field n gets position n+1. For example, Title and Author
      // give Version→0, title→1 and author→2.
      int nThisRowIndex = nCounter++; // Version.
      nlFieldMap.l("Version", nThisRowIndex);

      for (int nFields = 0; nFields < nIndexQty; nFields++) {
        string fieldName = (string)dataManager.NO("fieldName", nFields);
        nlFieldMap.l(fieldName.ToLower(), nCounter);
        nCounter++;
      }

      IlW[] fields = null;
      try {
        processedFieldOrder.Clear();
        // The field order and the top-level property are reset before each request.
        this.topLevelProperty = "Version";
        spController.x(customListID, customItemID, "Version");


      } catch (PSY ex) {
        PeS.F(dataManager, spController, ex);
        PeS.C(dataManager, ex);
      } catch (SFC ex) {
        PeS.F(dataManager, spController, ex);
        throw;
      }

      for (int v = 0; v < fields.Length; v++) {
        dataManager.sU().jZ(true);
        dataManager.sU().js(fields[v]);
        dataManager.sk();
      }
    }

    public string XL() {
      string result = null;
      return result;
    }

    public void ivN(string text) {
    }
    public void hN(int c, string newtext) {
    }
    public void Uw(int col, string columnName, string attributeText, string attName) {
    }

  }
}
