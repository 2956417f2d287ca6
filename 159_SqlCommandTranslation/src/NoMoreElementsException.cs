/*
 * Signals that an enumeration has no further item to return.
 */
using System;
namespace SqlCommandTranslation {
    internal sealed class NoMoreElementsException : Exception {
        internal NoMoreElementsException() :  base("No more elements.") {
        }
    }
}
