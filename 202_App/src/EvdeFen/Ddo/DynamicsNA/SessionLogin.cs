/*
 * Holds a private session status starting at SessionStatus.None and a provider state mode starting
 * at ProviderState.Mode.Unset.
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

  class SessionLogin {
    #region Private Variables
    private SessionStatus status = SessionStatus.None;
    private ProviderState.Mode state = ProviderState.Mode.Unset;
    #endregion
  }
}
