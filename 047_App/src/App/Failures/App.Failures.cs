/*
 * Declares a sealed exception type whose constructor passes its two strings, in order, to
 * ExcelException.
 */
namespace App.Failures {
    internal sealed class StringPairItem : ExcelException {
        public StringPairItem(string first, string second) : base(first, second) { }
    }
}
