/*
 * Negates one numeric argument and keeps its numeric kind. Short, int, long, double, float and
 * decimal are tested in that order, and any other type raises a function error. An argument for
 * which IsTrueValue reports true yields null instead.
 */
namespace DataProvider {
    /// <summary>
    /// The NEGATE function reverses the sign of the specified numeric argument.
    /// </summary>
    internal class NegateFunction : ScalarFunction {
        
        public NegateFunction() : 
                base("NEGATE", -99, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            short shortValue;
            int intValue;
            long longValue;
            double doubleValue;
            float floatValue;
            decimal decimalValue;
            decimal zero;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                check = (args[0] is short);
                if ((check == true)) {
                    shortValue = ((short)(args[0]));
                    // Unary minus promotes a short to int, so the boxed result is an int; for
                    // example (short)5 returns int -5.
                    result = -shortValue;
                }
                else {
                    check = (args[0] is int);
                    if ((check == true)) {
                        intValue = ((int)(args[0]));
                        // In an unchecked context, negating int.MinValue gives int.MinValue again,
                        // and long.MinValue below behaves the same way.
                        result = -intValue;
                    }
                    else {
                        check = (args[0] is long);
                        if ((check == true)) {
                            longValue = ((long)(args[0]));
                            result = -longValue;
                        }
                        else {
                            check = (args[0] is double);
                            if ((check == true)) {
                                doubleValue = ((double)(args[0]));
                                // Doubles and floats are subtracted from 0 rather than negated, so
                                // 0.0 gives positive 0.0 and never -0.0.
                                result = (0 - doubleValue);
                            }
                            else {
                                check = (args[0] is float);
                                if ((check == true)) {
                                    floatValue = ((float)(args[0]));
                                    // The int literal 0 is converted to float here, so the result
                                    // stays a float.
                                    result = (0 - floatValue);
                                }
                                else {
                                    check = (args[0] is decimal);
                                    if ((check == true)) {
                                        decimalValue = ((decimal)(args[0]));
                                        zero = new decimal(0);
                                        // Decimal follows the same pattern, subtracting from a
                                        // decimal zero, and the result stays decimal.
                                        result = (zero - decimalValue);
                                    }
                                    else {
                                        // Any other boxed type ends here without conversion,
                                        // including strings that hold digits.
                                        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid dataTypes for Function NEGATE.", new object[0]), new object[0]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
