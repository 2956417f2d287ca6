namespace QueryEngine {
    using System;

    internal class IdGenerator {
        public static string NewId() {
            // All 128 bits of the GUID are kept, so ids do not collide in practice.
            string id = Guid.NewGuid().ToString("N");
            return id;
        }
    }
}
