/*
 * Value checker like IntegerEdmChecker, covering all eight listed Edm integer, floating and
 * decimal type names.
 */
using System;
using Compression;

namespace Compression
{
    internal class NumericEdmChecker : EdmTypeCheckerBase
    {
        private readonly string[] numericTypeNames = new string[8]
        {
            "Edm.Byte",
            "Edm.SByte",
            "Edm.Int16",
            "Edm.Int32",
            "Edm.Int64",
            "Edm.Single",
            "Edm.Double",
            "Edm.Decimal"
        };

        private readonly string[] specialValues = new string[3]
        {
            "NaN",
            "INF",
            "-INF"
        };

        public override bool IsValidValue(string typeName, string value)
        {
            // True unless StringUtil.Hq returns true for typeName in numericTypeNames and false
            // for value in specialValues.
            bool result = !StringUtil.Hq(numericTypeNames, typeName) || StringUtil.Hq(specialValues, value);
            return result;
        }
    }
}
