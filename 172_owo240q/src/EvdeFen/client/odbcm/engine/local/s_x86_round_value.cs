/*
 * Evaluates ROUND(value, length [, function]) and formats the result with as many decimals as the
 * input text had. The value is parsed and first passed through CustomFormulaUtil.Round at its own
 * decimal count. Then, by the function argument, it is either rounded to length places or sent
 * through CustomFormulaUtil.Ceil. Finally it is printed with a mask built by REPLICATE.
 */
using EvdeFen.ODBCm.Engine;
using System;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_ROUND_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' " +
                "desc='Returns the numeric value rounded to the specified length or precision.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='numeric_expression' desc='The expression of a numeric data type.' required='true' />" +
                    "<input name='length' desc='The precision to round the numeric expression to.' required='true' />" +
                    "<input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' />" +
                    "<output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Two or three arguments are required; fewer or more raise an invalid-formula
            // exception.
            if (values.Length < 2) {
                throw CommonUtil.CreateInvalidFormulaException("ROUND", "You must set at least two parameters.");
            }

            if (values.Length > 3) {
                throw CommonUtil.CreateInvalidFormulaException("ROUND", "You can set at most three parameters.");
            }

            // A null value returns null before any parsing.
            if (values[0] == null) {
                return null;
            }
            // decimals counts the characters after the first '.', e.g. "12.345" gives 3; text
            // without a '.' gives 0.
            int decimalLocation = values[0].IndexOf('.');
            int decimals = 0;
            if (decimalLocation > -1) {
                decimals = values[0].Substring(decimalLocation + 1).Length;
            }

            double[] doubleHolder = new double[1];
            bool ok = CustomFormulaUtil.GetDouble(values[0], doubleHolder);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("ROUND", values[0]);
            }

            // Each one-element array is the output slot for GetInt.
            int[] l = new int[1];
            ok = CustomFormulaUtil.GetInt(values[1], l);
            if (!ok) {
                CustomFormulaUtil.InvalidInt("ROUND", values[1]);
            }
            int length = l[0];

            bool round = false;
            int[] funcHolder = new int[1];
            // Any nonzero function value, such as 1 or -1, sets round and so selects the Ceil
            // branch. Zero or an absent third argument keeps the Round branch.
            if (values.Length > 2) {
                ok = CustomFormulaUtil.GetInt(values[2], funcHolder);
                if (!ok) {
                    CustomFormulaUtil.InvalidInt("ROUND", values[2]);
                }
                if (funcHolder[0] != 0) {
                    round = true;
                }
            }

            // This first pass rounds the parsed double to the decimal count of the input text,
            // before length is applied.
            double a = CustomFormulaUtil.Round(decimals, doubleHolder[0]);
            if (round) {
                // A nonzero function argument truncates toward zero via Ceil, not Round, on the value.
                a = a > 0 ? -CustomFormulaUtil.Ceil(length, -a) : CustomFormulaUtil.Ceil(length, a);
            }
            else {
                // length goes straight to CustomFormulaUtil.Round.
                a = CustomFormulaUtil.Round(length, a);
            }
            // "0" always prints the integer digit, so 0.5 formats as "0.500" when decimals is 3.
            String format = "0";
            if (decimals > 0) {
                // Builds the fraction mask with REPLICATE, e.g. 3 decimals gives "0.000", so the
                // output keeps as many decimals as the input had.
                format = format + "." + new S_X86_REPLICATE_VALUE().Evaluate(new string[] { "0", "" + decimals });
            }

            // The mask keeps the input's decimal count even after rounding to fewer places, so
            // ROUND("2.345", 1) still prints three decimals. ToString uses the current culture's
            // decimal separator.
            String s = a.ToString(format);
            return s;
        }
    }
}
