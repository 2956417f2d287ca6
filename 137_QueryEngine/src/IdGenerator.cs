namespace QueryEngine
{
    using System;

    internal class IdGenerator {
        // Methods
        public static string NewId()
        {
            // Returns a GUID's 32-bit hash in hex, with up to 8 digits and no leading zeros. These
            // IDs can repeat.
            return Guid.NewGuid().GetHashCode().ToString("x");
        }
    }
}
