/*
 * An empty options type with only a parameterless constructor.
 */
namespace DataProviders {
    
    
    internal class ClientOptions {
        public ClientOptions() {
        }
    }
}
