/*
 * ClientCore subclass whose constructors forward options, or null, to the base.
 */
namespace CodeMessages {
  internal class ConfiguredConnection : ClientCore {

    public ConfiguredConnection() : this(null) {
    }

    public ConfiguredConnection(ConnectorBase options) : base(options) {
    }
  }
}
