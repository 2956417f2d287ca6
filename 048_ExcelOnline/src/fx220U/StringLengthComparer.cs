/*
 * Orders strings by length, shorter first, and equal lengths by string.CompareTo, so "b" sorts
 * before "aa". Both arguments must be non-null strings.
 */
namespace fx220U
{
    internal sealed class StringLengthComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            string left = (string)x;
            string right = (string)y;
            int result;

            if (left.Length != right.Length) {
                bool shorter = left.Length <= right.Length;

                if (!shorter) {
                    result = 1;
                } else {
                    result = -1;
                }
            } else {
                result = left.CompareTo(right);
            }
            return result;
        }
    }
}
