namespace rxo220B {
	///
	/// This class defines the type of relational condition. The operation type
	/// is one of:
	/// <UL>
	/// <LI>NONE</LI>
	/// <LI>EQUAL_TO</LI>
	/// <LI>NOT_EQUAL_TO</LI>
	/// <LI>LESS_OR_EQUAL_TO</LI>
	/// <LI>LESS_THAN</LI>
	/// <LI>GREATE_THAN</LI>
	/// <LI>GREATE_OR_EQUAL_TO</LI>
	/// </UL>
	///
	internal sealed class RelationalOperator {

		private int typeId;
		private string symbol;

		private RelationalOperator(int typeId, string name) {
			this.typeId = typeId;
			symbol = name;
		}

        ///
        /// @return the relational operator id
        ///
        public int q() {
    		return typeId;
    	}

    	///
    	/// @return corresponding operator symbol. If there is none, return an empty string.
    	///
    	public string t() {
    		return symbol;
    	}

		///
		/// Apply this relational operator to the specified boolean value.<br/>
		///
		/// @param x input boolean
		/// @return true if x matches the relational condition.
		///
	       public bool b(bool x) {
			// NONE (0) and "=" (1) both require a true match, and "<>" requires a false one.
			// Ordering operators never match booleans.
			switch (typeId)
			{
				case 0: return x;
				case 1: return x;
				case 2: return !x;
				default: return false;

			}
    	}

		///
		/// Apply this relational operator to the specified double value.<br/>
		///
		/// @param x input double
		/// @return true if x matches the relational condition.
		///
		public bool k(double x) {
			// x is a difference (operand − criterion), so each case compares it with zero. NONE
			// behaves as equality.
			switch (typeId)
			{
				case 0: return x == 0;
				case 1: return x == 0;
				case 2: return x != 0;
				case 4: return x < 0;
				case 3: return x <= 0;
				case 5: return x > 0;
				case 6: return x >= 0;
				default: return false;
			}
		}

		///
		/// Construct a FRelational instance from the specified string
		/// "=", "<", ">",  "<>",  "<=" or  ">=".  The string argument can be
		/// empty. In the case, NONE is used.
		///
		/// @return a FRelational instance for the specified relational operator.
		///
    	public static RelationalOperator A(string s) {
    		int ln = s.Length;
    		if (ln == 0) {
    			return hkh;
    		}

    		char first = s[0];
    		switch (first) {
    			case '=' :
    				return j;
    			case '>' :
    				// ">" followed by anything other than "=" is plain ">".
    				if (ln > 1 && s[1] == '=') {
    					return U;
    				} else {
    					return Y;
    				}
    			case '<' :
    				// "<" followed by "=" or ">" gives "<=" or "<>". Otherwise it is plain "<".
    				if (ln > 1) {
    					char second = s[1];
    					switch (second) {
    						case '=' : return r;
    						case '>' : return c;
    					}
    				}
    				return P;
    		}
    		// An unrecognised first character means no operator, and the caller keeps the whole
    		// string as the value.
    		return hkh;
    	}

    	/// <summary>
    	/// These shared instances are compared by reference, as fDo does with hkh.
    	/// </summary>
    	public static RelationalOperator hkh = new RelationalOperator(0, "");
		public static RelationalOperator j = new RelationalOperator(1, "=");
    	public static RelationalOperator c = new RelationalOperator(2, "<>");
    	public static RelationalOperator r = new RelationalOperator(3, "<=");
    	public static RelationalOperator P = new RelationalOperator(4, "<");
    	public static RelationalOperator Y = new RelationalOperator(5, ">");
    	public static RelationalOperator U = new RelationalOperator(6, ">=");

	}
}
