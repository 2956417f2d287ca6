/*
 * Pairs an integer fixed at construction with a boolean flag that starts false and can be read and
 * changed afterwards.
 */
using DataProvider;

namespace DataProvider {
    internal sealed class NumberedFlag {
    internal int number;
        internal bool flag=false;

        internal NumberedFlag(int number) {
            this.number=number;
        }

        public int GetNumber() {
            return number;
        }

        public bool GetFlag() {
            return flag;
        }

        public void SetFlag(bool v) {
            this.flag=v;
        }
    }
}
