/*
 * Carries one volatile exit flag that starts false and that mark sets to true; volatile makes the
 * write visible to other threads that read the flag, and nothing here resets it.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  using System.Collections.Concurrent;
  using System.Data.Common;
  using System.ComponentModel.Design;
  using System.Diagnostics.CodeAnalysis;
  using System.Security.Permissions;
  using System.Security.Principal;
  using System.Windows.Forms;
  using System.Data.SqlTypes;
  using EvdeFen.Ddo.DynamicsNA.Utilities;

  class RequestLogger {
    #region Constructors
            public RequestLogger() { }
    #endregion
    #region Public Methods
    public void mark() {
      this.exit = true;
    }
    #endregion

    #region Private Variables
    private volatile bool exit = false;
    #endregion
  }
}
