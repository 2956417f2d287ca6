/*
 * Converts degrees to radians as a double, or gives null when X holds.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class RadiansFunction : Clr
    {
        // RADIANS(numeric_expression)
        public RadiansFunction() : base("RADIANS", 8, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]))
            {
                value = null;
            }
            else
            {
                double num = Clr.K.SZ(b[0], 0.0);
                // Multiplying by π/180 maps 180 to Math.PI and 90 to about 1.5708.
                value = num * (Math.PI / 180.0);
            }

            return value;
        }
    }
}
