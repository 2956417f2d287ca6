/*
 * Holds one delivery-rate sample for XiU. k copies the basis packet's prior delivered count, stamp
 * and elapsed times into it, GenerateRateSample derives the interval, delivered amount and rate,
 * and ToString prints the values for debug logging.
 */
using System;
using System.Text;
namespace rys250J
{
    sealed class RateSample
    {
        public double D;
        public bool T;
        public double V;
        public long lcw;
        public long s;
        public double r;
        public double n;

        public double Q;

        public long C;

        public override String ToString()
        {
            StringBuilder text = new StringBuilder();

            text.Append("[")
                .Append("is_app_limited="
                + T)
                .Append("\tinterval=" + V)
                .Append("\tprior_delivered=" + s)
                .Append("\tdelivered=" + lcw)
                .Append("\tdelivery_rate=" + D)
                .Append("\tsend_elapsed=" + n)
                .Append("\tack_elapsed=" + Q);

            return text.ToString();
        }
    }
}
