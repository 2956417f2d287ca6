namespace QueryEngine
{
    using System;

    internal class IdGenerator {
        // Methods
        public static string NewId()
        {
            // Returns a GUID in hex, using all 128 bits so that IDs do not repeat in practice.
            return Guid.NewGuid().ToString("N");
        }
    }
}
