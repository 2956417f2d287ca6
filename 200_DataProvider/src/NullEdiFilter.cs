/*
 * Filter component whose IsKnownOption rejects every URI by returning false.
 */
namespace DataProvider {
    internal class NullEdiFilter : BaseComponent {
        public virtual bool IsKnownOption(string uri) {
            return false;
        }
        public NullEdiFilter() {
        }
    }
}
