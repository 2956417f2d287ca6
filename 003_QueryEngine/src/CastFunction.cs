namespace QueryEngine
{
    using System;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal class CastFunction : FixedArityFunction
    {
        private static ValueConverter valueConverter;

        static CastFunction()
        {
            valueConverter = ValueConverter.Default.Clone();
            // Non-strict parsing is set only on a private clone, so the shared default converter
            // stays unchanged.
            valueConverter.SetStrictParsing(false);
        }

        /// <summary>
        /// Takes exactly 3 arguments; the fourth base value is 255.
        /// </summary>
        public CastFunction() : base("_CAST", -1, 3, 0xff)
        {
        }

        public static int ParseTypeCode(string a)
        {
            return CastFunction2.GetTargetType(new object[] { null, a });
        }

        public override bool IsNullable()
        {
            return false;
        }

        public override object Invoke(object[] a)
        {
            // A null or empty argument list, or a null value, yields null before any type parsing.
            if (((a == null) || (a.Length == 0)) || (a[0] == null))
            {
                return null;
            }
            int targetType = CastFunction2.GetTargetType(a);
            int num = CastFunction2.GetScale(a);
            object obj2 = a[0];
            // The value is converted to text first, so every source type goes through the same
            // string parser.
            string s = Convert.ToString(obj2);
            return valueConverter.ConvertValue(s, targetType, num);
        }
    }
}
