namespace dwo220T
{
    /** The abstract super class for two operand PWEs.
	*/
    abstract class Pan : PaQ
    {
        private gHH rhs;
        /** Construct a binary operator expression (PWE)
	* @param op the string rep of the operator
	* @param lhs the left hand side expression
	* @param rhs the right hand side expression
	*/
        public Pan(string op, PWn lhs, gHH rhs): base(op, lhs)
        {
            // The right operand is registered through Pd before it is stored, so the base class
            // sees it before hu can return it.
            this.Pd(rhs);
            this.rhs = rhs;
        }
        protected override gnx Rn(int selectIndex, int itemCount)
        {
            string colname = Bc();
            gnx n0;
            bool b0 = !(colname == null);
            if (!b0)
            {
                // A missing label becomes an empty column name so the result-set node never
                // carries a null name.
                colname = "";
            }
            // The node uses data type 3 with length 1 for every operator result, and the column
            // name doubles as its label.
            n0 = new gnu(selectIndex, "", "", colname, colname,  BE(), BY(), 
                3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return n0;
        }

        public gHH hu()
        {
            gHH a = this.rhs;
            return a;
        }
        public abstract gbi hl();
    }
}
