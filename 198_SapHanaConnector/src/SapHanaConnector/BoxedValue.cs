/*
 * Holds one object value with an integer index; both fields are public and writable.
 */
using System;
namespace SapHanaConnector {
    internal sealed class BoxedValue {
        public int Index;
        public object Value;
    }
}
