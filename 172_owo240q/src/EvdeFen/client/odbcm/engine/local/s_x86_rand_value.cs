/*
 * Evaluates RAND. With no argument it returns CustomFormulaUtil.GenerateRandom(). Otherwise it
 * parses the first argument as an int seed and calls the seeded overload.
 */
using EvdeFen.ODBCm.Engine;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_RAND_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='RAND ( [ integer_seed ] )'" +
                " desc='Returns a pseudorandom float value from 0 through 1, exclusive.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' />" +
                    "<output desc='The random number generated.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // An empty argument list takes the unseeded path, so no parsing is attempted.
            if (values.Length == 0) {
                return "" + CustomFormulaUtil.GenerateRandom();
            }
            // The one-element array is GetInt's output slot. Arguments after the first are
            // ignored.
            int[] intHolder = new int[1];
            bool ok = CustomFormulaUtil.GetInt(values[0], intHolder);
            if (!ok) {
                CustomFormulaUtil.InvalidInt("RAND", values[0]);
            }
            return "" + CustomFormulaUtil.GenerateRandom(intHolder[0]);
        }
    }
}
