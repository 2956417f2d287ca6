/*
 * Holds a list of double values with a total field, plus a comparer that orders boxed doubles.
 */
using System;
using System.Collections;

namespace ODBCm.Sample
{
    internal class ValueSeries
    {
        public ValueList<double> Values = new ValueList<double>();
        public double Total = 0d;

        private static DoubleComparer comparer = new DoubleComparer();
    }

    internal sealed class DoubleComparer : IComparer
    {
        /// <summary>
        /// Equal objects give 0. Otherwise both are cast to double, so a non-double argument throws
        /// InvalidCastException. For example, Compare(2.0, 1.5) returns 1.
        /// </summary>
        public int Compare(object a, object b)
        {
            if (object.Equals(a, b)) {
                return 0;
            }
            return (double)a > (double)b ? 1 : -1;
        }
    }
}
