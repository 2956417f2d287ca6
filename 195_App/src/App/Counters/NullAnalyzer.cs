/*
 * Declares an analyzer type with no state and only an empty constructor.
 */
namespace App.Counters {
    internal class NullAnalyzer {
        public NullAnalyzer() { }
    }
}
