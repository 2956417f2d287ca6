/*
 * Evaluates RTRIM by checking for exactly one argument and passing it, null included, to a shared
 * TrimFunction's RTrim.
 */
using EvdeFen.ODBCm.Engine;
using System.Web.UI;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_RTRIM_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='RTRIM(character_expression)' " +
                "desc='Returns the character expression after it removes trailing blanks.'>" +
                "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
            "<input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Any count other than one raises an invalid-formula exception.
            if (values.Length != 1) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set one parameter.");
            }

            // There is no null check here; a null argument is handled by whatever RTrim does with
            // it.
            return TrimFunction.RTrim(values[0]);
        }

        /// <summary>
        /// A single static instance is shared by every evaluation of this class.
        /// </summary>
        private static TrimFunction TrimFunction = new TrimFunction();
    }
}
