/*
 * Routine call statement that passes its cursor flags and output parameters to the base.
 */
namespace fpp220m {
    internal class Bul : BuX {
        public Bul(Bdn conn, string statement, bool hasCursors, int[] cursorColumns, JhP<Jay> outputParameters) : base(conn, statement, true, hasCursors, cursorColumns, outputParameters) {
        }
    }
}
