/*
 * Defines SQL-style scalar functions that take their arguments as strings and return their result
 * as a string. SqlFunction.Invoke joins fixed and call-time arguments into one array and passes it
 * to the subclass's Evaluate. Numeric subclasses parse their arguments through NumberParser.k into
 * a one-slot buffer and build the result by string concatenation. GetHelpXml supplies a fixed help
 * fragment describing each function's inputs and output.
 */
namespace App.Buffering {
    using System;

    /// <summary>
    /// Subclasses implement Evaluate only; callers go through Invoke so both argument sources reach
    /// it in one array.
    /// </summary>
    abstract class SqlFunction {
        public abstract String Evaluate(String[] parameters);

        /// <summary>
        /// Items from function come first, then those from extra. function may be null or empty,
        /// but extra is read without a null check. For example, function {"a"} and extra {"b"}
        /// reach Evaluate as {"a", "b"}.
        /// </summary>
        public string Invoke(String[] function, string[] extra) {
            ItemCollection<String> all = new ItemCollection<String>();
            if (function != null && function.Length > 0) {
                foreach (String item in function) {
                    all.Add(item);
                }
            }
            if (extra.Length > 0) {
                foreach (String item in extra) {
                    all.Add(item);
                }
            }
            String[] values = new string[0];
            // The empty array is only a starting value; all.I replaces it.
            values = all.I(typeof(String));
            String result = this.Evaluate(values);
            return result;
        }
    }

    class AbsFunction : SqlFunction, IFunctionInfo {
        /// <summary>
        /// Returns a fixed rsb:info fragment: a title, a description, one input element per
        /// argument and an output element with its xs:type.
        /// </summary>
        public String GetHelpXml() {
            String res = "<rsb:info title='ABS ( numeric_expression )' " + "desc='Returns the absolute (positive) value of the specified numeric expression.'>" + "<ns prefix=SqlMath        name=http://www.sqlformatters.example/formatters/string />" + "<input name='numeric_expression' " + "desc='The expression of an indeterminate numeric data type except for the bit data type.' " + "required='true' />" + "<output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/>" + "</rsb:info>";
            return res;
        }

        /// <summary>
        /// Exactly one argument is allowed. When NumberParser.k cannot parse it, NumberParser.p is
        /// called with the function name and the raw text. For example, "-2.5" gives "2.5".
        /// </summary>
        public override String Evaluate(String[] parameters) {
            if (parameters.Length != 1) {
                throw ErrorFactory.k("ABS", "You must set one parameter.");
            }
            
            double[] v = new double[1];
            if (!NumberParser.k(parameters[0], v)) {
                NumberParser.p("ABS", parameters[0]);
            }
            String c = (v[0] >= 0 ? "" + v[0] : "" + (-(v[0])));
            return c;
        }
    }
    
    class AcosFunction : SqlFunction, IFunctionInfo {
        public String GetHelpXml() {
            String res = "<rsb:info title='ACOS ( float_expression )' " + "desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'>" + "<ns prefix=SqlMath        name=http://www.sqlformatters.example/formatters/string />" + "<input name='float_expression' " + "desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true />" + "<output desc='The angle in radians.' xs:type='double'/>" + "</rsb:info>";
            return res;
        }

        /// <summary>
        /// Arguments outside -1 to 1 return null rather than the NaN that Math.Acos would give. For
        /// example, "0.5" gives about 1.047. A parse failure goes to NumberParser.L rather than p.
        /// </summary>
        public override String Evaluate(String[] parameters) {
            if (parameters.Length != 1) {
                throw ErrorFactory.k("ACOS", "You must set one parameter.");
            }

            double[] v = new double[1];
            if (!NumberParser.k(parameters[0], v)) {
                NumberParser.L("ACOS", parameters[0]);
            }
            String c = (!(v[0] < -1) && !(v[0] > 1) ? "" + Math.Acos(v[0]) : null);
            return c;
        }
    }

	class AsciiFunction : SqlFunction, IFunctionInfo {
		public String GetHelpXml() {
            String res = "<rsb:info title='ASCII(character_expression)' " + "desc='Returns the ASCII code value of the left-most character of the character expression.'>" + "<ns prefix=SqlString         name=http://www.sqlformatters.example/formatters/string />" + "<input name='character_expression' " + "desc='The character expression.' req='true' />" + "<output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/>" + "</rsb:info>";
            return res;
		}
		/// <summary>
		/// There is no argument-count check. A missing, null or empty first argument gives "0";
		/// otherwise the result is the numeric value of its first UTF-16 character, so "Abc" gives
		/// "65".
		/// </summary>
		public override String Evaluate(String[] parameters) {
            String res = (parameters.Length > 0 && parameters[0] != null && parameters[0].Length > 0 ? "" + (int) (parameters[0][0]) : "" + 0);
			return res;
		}
    }

	class AsinFunction : SqlFunction, IFunctionInfo {
		public String GetHelpXml() {
            String res = "<rsb:info title='ASIN ( float_expression )' " + "desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'>" + "<ns prefix=SqlMath        name=http://www.sqlformatters.example/formatters/string />" + "<input name='float_expression' " + "desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' />" + "<output desc='The angle in radians.' xs:type='double'/>" + "</rsb:info>";
            return res;
		}
		/// <summary>
		/// There is no range check here, so input outside -1 to 1 returns the text of the NaN from
		/// Math.Asin.
		/// </summary>
		public override String Evaluate(String[] parameters) {
            if (parameters.Length != 1) {
                throw ErrorFactory.k("ASIN", "You must set one parameter.");
            }
            
            double[] v = new double[1];
            if (!NumberParser.k(parameters[0], v)) {
                NumberParser.p("ASIN", parameters[0]);
            }
            String c = "" + Math.Asin(v[0]);
			return c;
		}
	}

	class AtanFunction : SqlFunction, IFunctionInfo {
		public String GetHelpXml() {
            String res = "<rsb:info title='ATAN ( float_expression )' " + "desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'>" + "<ns prefix=SqlMath        name=http://www.sqlformatters.example/formatters/string />" + "<input name='float_expression' " + "desc='The float expression that specifies the tangent of the angle to be returned.' required='true' />" + "<output desc='The angle in radians.' xs:type='double'/>" + "</rsb:info>";
            return res;
		}
		/// <summary>
		/// Any parsed value is passed straight to Math.Atan, so the result always lies between
		/// minus and plus pi over two.
		/// </summary>
		public override String Evaluate(String[] parameters) {
            if (parameters.Length != 1) {
                throw ErrorFactory.k("ATAN", "You must set one parameter.");
            }
            
            double[] v = new double[1];
            if (!NumberParser.k(parameters[0], v)) {
                NumberParser.p("ATAN", parameters[0]);
            }
            String c = "" + Math.Atan(v[0]);
			return c;
		}
    }

	class Atn2Function : SqlFunction, IFunctionInfo {
		public String GetHelpXml() {
            String res = "<rsb:info title='ATN2 ( float_expression1 , float_expression2 )' " + "desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'>" + "<ns prefix=SqlMath        name=http://www.sqlformatters.example/formatters/string />" + 
                    "<input name='float_expression1' " + "desc='The float expression that is the y-coordinate.' required='true' />" + "<input name='float_expression2' " + "desc='The float expression that is the x-coordinate.' required='true' />" + "<output desc='The angle in radians between the two coordinates.' xs:type='double'/>" + "</rsb:info>";
            return res;
		}
		/// <summary>
		/// One buffer serves both parses, so the first value is saved in m before the second parse
		/// overwrites v[0]. The first argument is the y-coordinate, so ("1", "0") gives about
		/// 1.571.
		/// </summary>
		public override String Evaluate(String[] parameters) {
            if (parameters.Length != 2) {
                throw ErrorFactory.k("ATN2", "Two parameters are required.");
            }

            double[] v = new double[1];
            if (!NumberParser.k(parameters[0], v)) {
                NumberParser.p("ATN2", parameters[0]); // FirstInput
            }
            double m = v[0];
            
            if (!NumberParser.k(parameters[1], v)) {
                NumberParser.p("ATN2", parameters[1]); // SecondInput
            }
            double n = v[0];
            String rez = "" + Math.Atan2(m, n);
			return rez;
		}
	}

	class CeilingFunction : SqlFunction, IFunctionInfo {
		public String GetHelpXml() {
            String res = "<rsb:info title='CEILING ( numeric_expression )' " + "desc='Returns the smallest integer greater than or equal to the specified numeric expression.'>" + "<ns prefix=SqlMath        name=http://www.sqlformatters.example/formatters/string />" + "<input name='numeric_expression' " + "desc='The expression of an indeterminate numeric data type except for the bit data type.' " + "required='true' />" + "<output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/>" + "</rsb:info>";
            return res;
        }
        
		/// <summary>
		/// One or more arguments are accepted, but only the first is parsed. The returned text
		/// comes from NumberParser.p applied to that parsed value.
		/// </summary>
		public override String Evaluate(String[] parameters) {
            if (parameters.Length < 1) {
                throw ErrorFactory.k("CEILING", "At least one parameter is required.");
            }

            double[] v = new double[1];
            if (!NumberParser.k(parameters[0], v)) {
                NumberParser.p("CEILING", parameters[0]);
            }
            
            String rez = "" + NumberParser.p(v[0]);
            return rez;
		}
	}
}
