using EvdeFen.Sql;

namespace QueryRewriting {
    /// <summary>
    /// Holds no members; the private constructor prevents instances.
    /// </summary>
    internal class SapStaticHelpers2 {
        private SapStaticHelpers2() { }
    }
}
