using System;

namespace dwo220T
{
    /** map of Pog keyed by label and qualifier.
	*/
    class Pox : PoP<string, Pog>
    {
        private static string KeyOf(PWn expression)
        {
            // Keys ignore case and join label and qualifier, so a label of "A" with qualifier "t"
            // becomes "a->t"; a later operand with the same key replaces the earlier one.
            string a0 = expression.Bc() + "->" + expression.BY();
            string a = a0.ToLower();
            return a;
        }
        public Pog e(PWn expression){
            Pog a;
            bool b0 = expression == null;
            if (!b0) {
                string key = KeyOf(expression);
                a = this.H(key);
            } else {
                a = null;
            }
            return a;
        }
        /** Add a new value.
	* @param operand the value to add
	*/
        public void H(Pog operand){
            bool b0 = operand == null;
            if (!b0) {
                string key = KeyOf(operand);
                Rf(key, operand);
            }
        }
    }
}
