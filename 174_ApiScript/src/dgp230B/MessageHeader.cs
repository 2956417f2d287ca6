/*
 * Holds four integers fixed at construction and returns each through its own accessor; nothing in
 * the class changes them after the constructor runs.
 */
namespace dgp230B {
    internal class MessageHeader {
        public MessageHeader(int first, int second, int third, int fourth) {
            this.first = first;
            this.second = second;
            this.third = third;
            this.fourth = fourth;
        }

        #region Properties

        /// <summary>
        /// The accessors map in declaration order: J returns first, q returns second, t returns
        /// third, E returns fourth.
        /// </summary>
        public int J() {
            return this.first;
        }

        public int q() {
            return this.second;
        }

        public int t() {
            return this.third;
        }

        public int E() {
            return this.fourth;
        }

        #endregion

        #region Private Fields

        private int first;
        private int second;
        private int third;
        private int fourth;

        #endregion
    }
}
