namespace QueryEngine {
    using System;

    internal class IdGenerator {
        public static string NewId() {
            // Only 32 bits of the GUID survive the hash, so ids are short and can collide.
            string id = Guid.NewGuid().GetHashCode().ToString("x");
            return id;
        }
    }
}
