/*
 * Reads the field values of one list item through the SharePoint controller and writes them to a
 * single output record. Xc checks that list and itemid are present, selects the list, sets the
 * included fields, and filters by a CAML query that matches ID to the item id. When a subfolder is
 * set, it limits the query to it. Each returned field is written under its name with any "ows_"
 * prefix removed, and isfolder is derived from ContentType. PSY failures are reported and passed
 * to PeS.C, and SFC failures are reported and rethrown.
 */
using evdefen.api;
using evdefen.util;
using IPWorksSSL;
using System; 

namespace rvp220H {
  class PlS : ell, IZI {
    private string represent = "";
    private string represent2 = "";
    private string represent3 = "";
    private string represent4 = "";
    private string represent5 = "";
    private string represent6 = "";
    /// <summary>
    /// Holds the same data manager passed to Xc.
    /// </summary>
    internal protected CWh context;
    private PeM spController;
    
    public void Xc(CWh dataManager) {
      context = dataManager;

      spController = new evdefen.api.PeM(this);
      PeS.F(dataManager, spController);

      //if the platform supports it, use it.
      if (ShP.F()) { ShP.bP(dataManager, null); spController.T("UsePlatformHTTPClient=true"); }

      PeS.W("list", dataManager);
      PeS.W("itemid", dataManager);
      try {
        spController.u(dataManager.jp("list"));
      } catch (PSY ex) {
        PeS.F(dataManager, spController, ex);
        PeS.C(dataManager, ex);
      } catch (SFC ex) {
        PeS.F(dataManager, spController, ex);
        throw;
      }

      // "*" sends an empty IncludedFields setting. Any other value sends the requested names
      // followed by a fixed list of system fields.
      string sFields = ShP.yP(dataManager.jp("fields"), "");
      if (sFields.Equals("*")) {
        spController.T("IncludedFields=");
      } else {
        spController.T("IncludedFields="
          + sFields + ",Author,Modified,EncodedAbsUrl,FileSizeDisplay,_CheckinComment,CheckedOutTitle,CheckoutUser,ContentType,"
          + "_CheckinComment,_ModerationComments,_ModerationStatus,_SourceUrl,Author,BaseName,CheckedOutTitle,CheckedOutUserId,CheckoutUser,ContentType,"
          + "ContentTypeId,Created,Created_x0020_By,Created_x0020_Date,DocIcon,Edit,Editor,EncodedAbsUrl,File_x0020_Size,File_x0020_Type,"
          + "FileDirRef,FileLeafRef,FileRef,FileSizeDisplay,FSObjType,GUID,HTML_x0020_File_x0020_Type,ID,IsCheckedoutToLocal,"
          + "Last_x0020_Modified,LinkCheckedOutTitle,LinkFilename,Modified,Modified_x0020_By,ServerUrl,TemplateUrl,Title,UniqueId,"
          + "VirusStatus,xd_ProgID,xd_Signature");
      }

      // The item id is inserted into the CAML XML exactly as given, compared as a Counter value.
      spController.q("<Query><Where><Eq><FieldRef Name=\"ID\" /><Value Type=\"Counter\">"
              + dataManager.jp("itemid")
              + "</Value></Eq></Where></Query>");

      if (!(ShP.wL(dataManager.jp("subfolder")))) {
        // The subfolder setting defaults to "*" when PeS.J supplies no value.
        spController.T("Subfolder=" + PeS.J("subfolder", dataManager, "*"));
      }

      try {
        spController.J();
        PeS.l(dataManager, spController);
        if (spController.T()>0) {
          for (int r = 0; r < spController.T(); r++) {
            for (int c = 0; c < spController.x(r); c++) {
              spController.K(r, c);

              string name = spController.A(r);
              if (name.StartsWith("ows_")) {
                // For example, "ows_Title" is written as "Title".
                name = ICY.J(name, 4);
              }
              dataManager.NM(name, spController.m(r));
              if (name.ToLower().Equals("contenttype")) {
                // String.Concat of a bool gives "True" or "False", so isfolder is "True" only when
                // ContentType equals "folder", ignoring case.
                dataManager.NM("isfolder", String.Concat(spController.m(r).ToLower().Equals("folder")));
              }
            }
          }
          context.NG(represent2, null);
        }
      } catch (PSY ex) {

        PeS.F(dataManager, spController, ex);
        PeS.C(dataManager, ex);
      } catch (SFC ex) {
        PeS.F(dataManager, spController, ex);
        throw;
      }
    }

    public string XL() {
      string result = "";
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
