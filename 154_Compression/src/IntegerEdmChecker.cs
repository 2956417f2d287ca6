/*
 * Value checker for the Edm.Int16 and Edm.Int32 type names.
 */
using System;
using Compression;

namespace Compression
{
    internal class IntegerEdmChecker : EdmTypeCheckerBase
    {
        protected internal string[] integerTypeNames = new string[2]
        {
            "Edm.Int16",
            "Edm.Int32"
        };

        protected internal string[] specialNumericValues = new string[3]
        {
            "NaN",
            "INF",
            "-INF"
        };

        public override bool IsValidValue(string typeName, string value)
        {
            // True unless StringUtil.Hq returns true for typeName in integerTypeNames and false
            // for value in specialNumericValues.
            bool result = !StringUtil.Hq(integerTypeNames, typeName) || StringUtil.Hq(specialNumericValues, value);
            return result;
        }
    }
}
