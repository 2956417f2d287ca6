using System.Net.Sockets;


namespace App.Keyed
{
  /// <summary>
  /// Connection server that keeps the owner's connection factory when one is given.
  /// </summary>
  internal class ServerBase : ConnectionManager, IServerControl
  {

    private IConnectionFactory factory;

    /// <summary>
    /// g(0) is attempted only for owners that supply a connection factory; errors from it are
    /// ignored.
    /// </summary>
    public ServerBase(object x, object ah)
      : base(x, ah) 
    {
      if (x is IConnectionFactory)
      {
        this.factory = (IConnectionFactory) x;
        try 
        {
          g(0);
        }
        catch (ExceptionFormatter) {}
      }
    }

  }

}
