/*
 * ConnectionCore subclass whose constructors forward settings, or null, to the base.
 */
namespace CodeMessages {
  internal class DefaultConnection : ConnectionCore {

    public DefaultConnection() : this(null) {
    }

    public DefaultConnection(ConnectionSettings2 settings) : base(settings) {
    }
  }
}
