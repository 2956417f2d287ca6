/*
 * Models rounding modes as eight shared instances, each holding an integer code from 0 to 7; the
 * private constructor allows no others, so a mode can be matched by reference or by the code
 * GetValue returns.
 */
namespace SalesforceConnector{
    internal class RoundingMode{
        /// <summary>
        /// Static initializers run in textual order and these codes are readonly, not constant, so
        /// they must stay above the instances; placed after them, every instance would get code 0.
        /// </summary>
        public static readonly int TowardZeroCode=0;
        public static readonly int AwayFromZeroCode=1;
        public static readonly int TowardPositiveCode=2;
        public static readonly int TowardNegativeCode=3;
        public static readonly int NearestEvenCode=4;
        public static readonly int NearestAwayCode=5;
        public static readonly int NearestTowardZeroCode=6;
        public static readonly int UnnecessaryCode=7;
        public static readonly RoundingMode TowardZero=new RoundingMode(TowardZeroCode);
        public static readonly RoundingMode AwayFromZero=new RoundingMode(AwayFromZeroCode);
        public static readonly RoundingMode TowardPositive=new RoundingMode(TowardPositiveCode);
        public static readonly RoundingMode TowardNegative=new RoundingMode(TowardNegativeCode);
        public static readonly RoundingMode NearestEven=new RoundingMode(NearestEvenCode);
        public static readonly RoundingMode NearestAway=new RoundingMode(NearestAwayCode);
        public static readonly RoundingMode NearestTowardZero=new RoundingMode(NearestTowardZeroCode);
        public static readonly RoundingMode Unnecessary=new RoundingMode(UnnecessaryCode);
        private int value;
        private RoundingMode(int code){
            value=code;
        }
        public int GetValue(){
            return value;
        }
    }
}
