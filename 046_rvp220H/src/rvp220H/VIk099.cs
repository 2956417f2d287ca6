/*
 * Two PIr subclasses that add nothing but constructors forwarding their arguments to PIr.
 */
#region


#endregion

namespace rvp220H {
    internal class PIt : PIr {
        public PIt(int number, string text) : base(number, text) {
        }
    }

    internal class PIu : PIr {
        /// <summary>
        /// Passes 0 to PIr's one-argument constructor.
        /// </summary>
        public PIu() : base(0) {
        }

        public PIu(int number, string text) : base(number, text) {
        }

        public PIu(string text) : base(text) {
        }
    }
}
