namespace quatedor {
    using System;
    internal sealed class Tin : System.Exception {
        internal Tin() : base("No more elements.") {
        }
    }
}
