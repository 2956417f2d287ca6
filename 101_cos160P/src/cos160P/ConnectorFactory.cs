/*
 * Supplies the connector's provider: CreateProvider returns a new ConnectionProvider on every
 * call.
 */
namespace cos160P {
    sealed class ConnectorFactory : DataItem {
        public override Provider CreateProvider() {
            Provider provider = new ConnectionProvider();
            return provider;
        }
    }
}
