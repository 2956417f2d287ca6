using evdefen.api;
using evdefen.util;

namespace rvp220H {
  class PlX : ell {

    #region Methods

    public string XL() {
      string result = "";
      return result;
    }

    public void Xc(CWh dataManager) {
      IdS OAuth = PlP.u(dataManager);

      // If parameters (like scope) have been set in the connection string, set in the consent screen request query.
      if (!ShP.wL(dataManager.jp("scope"))) { OAuth.mQ().l("scope", dataManager.jp("scope")); }
      if (!ShP.wL(dataManager.jp("grant_type"))) { OAuth.mQ().l("response_type", dataManager.jp("grant_type")); }

      // Generate a URL based on embedded and Connection setting parameters.
      string url = Ivu.kL(OAuth, dataManager, true);

      dataManager.NM("url", url);
      dataManager.sk();
    }

    #endregion
  }
}
