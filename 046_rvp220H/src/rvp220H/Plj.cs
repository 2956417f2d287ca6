/*
 * Lists the attachments of one SharePoint list item. Xc reads the list (or the library when list
 * is empty) and the item id, requires both, configures the controller and passes existing cookies
 * back to it. It then registers this object as the callback and requests the item. NG writes one
 * record per call, with the list, display name, item id, the URL from the row's "." value, and the
 * file name taken from that URL.
 */
using evdefen.api;
using evdefen.util;
using IPWorksSSL;

namespace rvp220H {
  internal class Plj : ell, Sbo {

    #region Constants

    private string customListID = "";
    private string customListItemId = "";
    private string listDisplayName = "";
    private string downloadURL = "";
    /// <summary>
    /// This value carries over between NG calls and changes only when a URL is present.
    /// </summary>
    private string Name = "";

    public void Xc(CWh dataManager) {
      customListID = dataManager.jp("list");
      // The default is taken before the library fallback, so it falls back to the list value only.
      listDisplayName = ShP.yP(dataManager.jp("ListDisplayName"), customListID);
      if (ShP.wL(customListID)) customListID = dataManager.jp("library");
      customListItemId = dataManager.jp("itemid");
      // Fails with code 07007 when either the list or library, or the item id, is missing.
      if (ShP.wL(customListID) || ShP.wL(customListItemId)) throw new Cnu("07007", "SharePointException", PSC.o("Both a List and an ItemId must be specified to return Attachments."));

      PeM spController = new PeM(this);
      PeS.F(dataManager, spController);

      //if the platform supports it, use it.
      if (ShP.F()) { ShP.bP(dataManager, null); spController.T("UsePlatformHTTPClient=true"); }

      spController.u(customListID);
      string customCookies = spController.T("HttpCookies");
      // The cookie setting read from the controller is written back to it, so the attachment
      // request carries the same cookies.
      if (!ShP.wL(customCookies)) spController.T("HttpCookies=" + customCookies); // Pass cookies too.
      try {
        spController.yj(this);
        spController.S(customListItemId); // Set item results.
      } catch (PSY ex) {
        PeS.F(dataManager, spController, ex);
        PeS.C(dataManager, ex);
      } catch (SFC ex) {
        PeS.F(dataManager, spController, ex);
        throw;
      }
      PeS.l(dataManager, spController);
    }

    #endregion

    #region Methods

    public string XL() {
      string result = J();
      return result;
    }

    protected internal virtual string J() {
      string result = "";
      return result;
    }

    protected internal virtual string A() {
      string result = "";
      return result;
    }

    public void NG(CWh dataManager) {
      IlW row = dataManager.sU();
      row.cY("list", customListID);
      row.cY("ListDisplayName", listDisplayName);
      row.cY("itemid", customListItemId);
      // The URL must be set before the url and name fields are written, because they come from it.
      this.SetDownloadUrl(row.jE("."));
      row.cY("url", downloadURL);
      row.cY("name", Name);

      dataManager.sk();
    }

    /// <summary>
    /// The file name is the last "/" segment, so ".../Attachments/1/report.pdf" gives "report.pdf".
    /// When the URL is empty, Name keeps the value from the previous record.
    /// </summary>
    private void SetDownloadUrl(string key) {
      downloadURL = key;
      if (!ShP.wL(key)) { // In error might be empty.
        string[] urlParts = ShP.uv(key, "/");
        Name = urlParts[urlParts.Length - 1];
      }
    }

    #endregion
  }
}
