/*
 * Bundles a digit count with a rounding mode into an immutable context and defines shared presets
 * with 0, 7, 16 and 34 digits. The constructor validates both values, and the two getters return
 * them unchanged.
 */
using System;
namespace SalesforceConnector{
    internal class PrecisionContext{
        public static readonly int MinDigits=0;
        public static readonly int NineDigits=9;
        public static readonly RoundingMode DefaultRoundingMode=RoundingMode.NearestEven;
        public static readonly PrecisionContext ZeroPrecisionContext=new PrecisionContext(0,RoundingMode.NearestEven);
        public static readonly PrecisionContext Decimal32Context=new PrecisionContext(7,RoundingMode.NearestTowardZero);
        public static readonly PrecisionContext Decimal64Context=new PrecisionContext(16,RoundingMode.NearestTowardZero);
        public static readonly PrecisionContext Decimal128Context=new PrecisionContext(34,RoundingMode.NearestTowardZero);
        private int digits;
        private RoundingMode roundingMode;
        public PrecisionContext(int digitCount,RoundingMode mode){
            // Zero digits is accepted, and ZeroPrecisionContext relies on that; a count such as -1
            // fails here with a plain System.Exception.
            bool valid=digitCount>=MinDigits;
            if(!valid){throw new System.Exception("Digits < 0");}
            valid=!(mode==null);
            if(!valid){throw new System.Exception("MyRoundingMode is null");}
            // Only the constructor assigns these fields, so a context's values never change after
            // creation.
            this.digits=digitCount;
            roundingMode=mode;
        }
        public int GetDigits(){
            return this.digits;
        }
        public RoundingMode GetRoundingMode(){
            return roundingMode;
        }
    }
}
