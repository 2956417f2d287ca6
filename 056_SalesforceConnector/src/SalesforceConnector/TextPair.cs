/*
 * Declares a sealed ConfigurationError subtype whose constructor passes both strings unchanged to
 * its base.
 */
namespace SalesforceConnector {
    
    
    internal sealed class TextPair : ConfigurationError {
        
        public TextPair(string first, string second) : 
                base(first, second) {
        }
    }
}
