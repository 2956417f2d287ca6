/*
 * Evaluates STARTSWITH by requiring exactly two arguments and delegating the test to a shared
 * CharIndexFunction. The strings "1" and "0" are passed along with the two arguments, matching the
 * 1/0 output the descriptor declares.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Web.UI;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_STARTSWITH_VALUE : CustomFormulaValue {

        public string GetSignature() {
            string desc =
    "<rsb:info title='STARTSWITH(character_expression, character_prefix)' "
        + "desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'>"
        + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
        + "<input name='character_expression' desc='The character expression.' req='true'/>"
        + "<input name='character_prefix' desc='The character prefix to search for.' req='true'/>"
        + "<output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(String[] values) {
            // Any count other than two raises an invalid-formula exception.
            if (values.Length != 2) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "Two parameters are required.");
            }
            // Null handling and comparison rules belong to CharIndexFunction.CharIndex; no
            // argument is checked here.
            return CharIndexFunction.CharIndex(values[0], values[1], "1", "0");
        }

        /// <summary>
        /// A single static instance is shared by every evaluation of this class.
        /// </summary>
        private static CharIndexFunction CharIndexFunction = new CharIndexFunction();
    }
}
