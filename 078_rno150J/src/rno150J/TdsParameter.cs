/*
 * Bundles a parameter's name, status byte, type and value.
 */
namespace rno150J {
    using System;

    internal class TdsParameter
    {
        public string Name;
        public byte Status;
        public TdsType Type;
        public object Value;
    }
}
