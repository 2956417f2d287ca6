/*
 * Declares an empty class whose private constructor blocks outside instantiation.
 */
namespace SapConnector {
    class SapSupportUtil {
        private SapSupportUtil() {
        }
    }
}
