/*
 * Pairs a slicing kind with a degree. The constructor normalizes the degree and folds an Outer
 * kind with degree 1 into ExplicitTrue.
 */
namespace DataProviders {
    internal partial class SlicingMode {
        /// <summary>
        /// Passes -1 as the requested degree, so ExplicitTrue or None end up with degree 1 and
        /// Outer keeps -1.
        /// </summary>
        public SlicingMode(SlicingKind kind) : this(kind, -1) {
        }
        private int degree = -1;
        private SlicingKind mode = SlicingKind.Never;
        public SlicingMode(SlicingKind kind, int requestedDegree) {
            // ExplicitTrue and None take the requested degree, raised to 1 when it is zero or
            // negative, so (None, 0) gives degree 1. Outer keeps its requested degree but becomes
            // ExplicitTrue when that degree is exactly 1: (Outer, 4) stays Outer with 4, and
            // (Outer, 1) becomes ExplicitTrue with 1. Any other kind keeps degree -1.
            bool check = kind != SlicingKind.ExplicitTrue && kind != SlicingKind.None;
            if (!check) {
                degree = requestedDegree;
                check = degree <= 0;
                if (check) {
                    degree = 1;
                }
            } else {
                check = kind != SlicingKind.Outer;
                if (!check) {
                    degree = requestedDegree;
                    check = degree != 1;
                    if (!check) {
                        kind = SlicingKind.ExplicitTrue;
                    }
                }
            }
            mode = kind;
        }
        public bool HasMode() {
            bool result = mode != SlicingKind.Never;
            return result;
        }
        public bool IsSliced() {
            bool result = mode == SlicingKind.ExplicitTrue || mode == SlicingKind.Outer;
            return result;
        }
        public bool IsPartitioned() {
            bool result = mode == SlicingKind.Outer;
            return result;
        }
        public bool IsDeferred() {
            bool result = mode == SlicingKind.None;
            return result;
        }
        public int GetDegree() {
            int result = degree;
            return result;
        }
        public override string ToString() {
            string text;
            object[] parts = new object[5];
            parts[0] = "<SlicingMode:";
            parts[1] = mode;
            parts[2] = "(";
            parts[3] = degree;
            parts[4] = ")>";
            // Gives text such as "<SlicingMode:Outer(4)>".
            text = string.Concat(parts);
            return text;
        }
        public override bool Equals(object other) {
            // Equal only when kind and degree both match, so (Outer, 1) equals (ExplicitTrue, 1),
            // since the constructor folds the first into the second.
            bool equal = other is SlicingMode && ((SlicingMode)other).mode == mode && ((SlicingMode)other).degree == degree;
            return equal;
        }
    }
}
