/*
 * Plain statement wrapper that tells its base it is not a routine call.
 */
namespace fpp220m {
    internal class BuB : BuX {
        public BuB(Bdn conn, string statement) : base(conn, statement, false, false, null, null) {
        }
    }
}
