namespace quatedor {
    using System;
    internal sealed class NoMoreElementsException : System.Exception {
        internal NoMoreElementsException() : base("No more elements.") {
        }
    }
}
