/*
 * Pairs whole Unix seconds with a fraction. ToString joins them with a dot and no padding, so
 * seconds 10 and fraction 5 print "10.5".
 */
namespace DataProvider {
    internal sealed class TimeStampValue {
        public readonly int Seconds;

        public readonly int Fraction;

        public TimeStampValue(int seconds, int fraction) {
            this.Seconds = seconds;
            this.Fraction = fraction;
        }

        public override string ToString() {
            return string.Join("", this.Seconds, ".", this.Fraction);
        }
    }
}
