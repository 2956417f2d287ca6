/*
 * Declares SharePointDefaults as an internal class with no members.
 */
#pragma warning disable 1591
namespace SharePointConnector {
    internal class SharePointDefaults {
    
    }
}
