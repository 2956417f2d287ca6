/*
 * Defines a session type whose state factory produces a new ActiveState bound to this session.
 */
namespace SalesforceConnector
{
 sealed class DefaultSession : StateBase
 {
  /// <summary>
  /// The base receives a null container along with the caller's argument.
  /// </summary>
  public DefaultSession(object a) : base((System.ComponentModel.IContainer) null, a){}

  protected override internal SessionState CreateState()
  {
   SessionState heL = new ActiveState(false, this);
   return heL;
  }
 }
}
