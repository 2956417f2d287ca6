namespace bs160q {
    /// <summary>
    /// Returns the result of dividing the numeric attribute value by the specified value of the parameter.
    /// </summary>
    internal class LUr : LBc, Ze {
        /// <summary>
        /// Divides the attribute value by the value of the parameter and returns the result.
        /// </summary>
        /// <param name="str">The value of the attribute.</param>
        /// <param name="args">Contains the number to divide by.</param>
        /// <returns>The attribute value divided by the parameter value.</returns>
        public override string sQ(string str, string[] args) {
            // A non-numeric attribute value is treated as 0.
            double value = LBL.A(str, 0.0);
            // The divisor defaults to 2, and a non-numeric argument also gives 2.
            double divideBy = 2.0;

            if (args != null && args.Length > 0) {
                divideBy = (LBL.A(args[0], 2.0));
            }

            // This is floating-point division, so a divisor of 0 produces infinity or NaN instead
            // of throwing.
            string result = LBL.BC(value / divideBy);
            return result;
        }

        /// <summary>
        /// Returns documentation for the formatter.
        /// </summary>
        public string fx() {
            string str =
                "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'>" +
                "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
                "<input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.'" + " default='2'/>" +
                "<output desc='The results of dividing the numeric attribute value with the specified parameter value.'/>" +
                "</rsb:info>";
            return str;
        }
    }
    /// <summary>
    /// Alias for the attr|divide formatter.
    /// </summary>
    internal class LUp : LUr {
    }
}
